// Stand-in for the host framework's main view control: a label that shows the open connection
// and the last shortcut command it was handed.
using System;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
  public delegate void OnApplicationResumeEventHandler(EventArgs e);
  public delegate void OnApplicationSuspendEventHandler(EventArgs e);
  public delegate void OnApplicationShutdownEventHandler(EventArgs e);

  public class JTXMainControl : UserControl
  {
    private readonly Label m_label = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
    private IJTXApplication m_application;

    public JTXMainControl()
    {
      Controls.Add(m_label);
    }

    public event OnApplicationResumeEventHandler OnApplicationResume;
    public event OnApplicationSuspendEventHandler OnApplicationSuspend;
    public event OnApplicationShutdownEventHandler OnApplicationShutdown;

    /// <summary>The shortcut of the last command run; null before any.</summary>
    public Shortcut? LastCommand { get; private set; }

    public void Attach(IJTXApplication application)
    {
      m_application = application;
      application.ShuttingDown += delegate
      {
        if (OnApplicationShutdown != null)
          OnApplicationShutdown(EventArgs.Empty);
      };
      ShowState();
    }

    public void ExecuteCommand(Shortcut shortcut)
    {
      LastCommand = shortcut;
      ShowState();
    }

    /// <summary>(host) The host hands the screen to another program.</summary>
    public void Suspend()
    {
      if (OnApplicationSuspend != null)
        OnApplicationSuspend(EventArgs.Empty);
    }

    /// <summary>(host) The host hands the screen back.</summary>
    public void Resume()
    {
      if (OnApplicationResume != null)
        OnApplicationResume(EventArgs.Empty);
    }

    private void ShowState()
    {
      m_label.Text = "Connection: " + m_application.DatabaseAlias
        + (LastCommand == null ? "" : Environment.NewLine + "Last command: " + LastCommand);
    }
  }
}
