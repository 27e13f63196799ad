using ESRI.ArcGIS;
using ESRI.ArcGIS.JTXUI.Properties;
using System;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The Desktop runtime must be bound before any ArcObjects type is created, including
            // the AoInitialize in MainForm.Initialize.
            if (!ESRI.ArcGIS.RuntimeManager.Bind(ProductCode.Desktop))
            {
                MessageBox.Show(Resources.ErrorDesktopBind);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Make this instance of the MainForm available application-wide for error handling purposes.
            MainForm mainForm = new MainForm();
            try
            {
                // The form runs only when Initialize returns true. Register mode and start-up
                // failures end the process here.
                if (mainForm.Initialize(args))
                    Application.Run(mainForm);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
