// Stand-in for the host framework's splash window: a bitmap, a progress bar and a caption.
using System.Drawing;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI.Forms
{
  public class MainSplash : Form
  {
    private readonly PictureBox m_picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
    private readonly ProgressBar m_progress = new ProgressBar { Dock = DockStyle.Bottom };
    private readonly Label m_caption = new Label { Dock = DockStyle.Bottom };

    public MainSplash()
    {
      FormBorderStyle = FormBorderStyle.None;
      StartPosition = FormStartPosition.CenterScreen;
      Size = new Size(400, 260);
      Controls.Add(m_picture);
      Controls.Add(m_caption);
      Controls.Add(m_progress);
    }

    public int ProgressMin { get { return m_progress.Minimum; } set { m_progress.Minimum = value; } }
    public int ProgressMax { get { return m_progress.Maximum; } set { m_progress.Maximum = value; } }
    public int ProgressValue { get { return m_progress.Value; } set { m_progress.Value = value; } }
    public string ProgressCaption { get { return m_caption.Text; } set { m_caption.Text = value; } }

    public void SetBitmap(Bitmap bitmap)
    {
      m_picture.Image = bitmap;
    }
  }
}
