using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Forms;
using ESRI.ArcGIS.JTXUI.Properties;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
  internal sealed class MainForm : Form
  {
    private const string JTXRegEnvironment = "Environment";
    private IContainer components;
    private JTXMainControl m_jtxViewControl;
    private IAoInitialize m_AoInitialize;
    private IJTXApplication m_ipApplication;
    private FormWindowState m_eLastWindowState;
    private string JTXRegConnPath = "";
    private string JTXRegRoot = "";
        private LicenseTimer m_pLicenseTimer;

    /// <summary>Clean up any resources being used. </summary>
    /// <param name="disposing">
    /// true if managed resources should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_jtxViewControl = new ESRI.ArcGIS.JTXUI.JTXMainControl();
            this.SuspendLayout();
            // 
            // m_jtxViewControl
            // 
            resources.ApplyResources(this.m_jtxViewControl, "m_jtxViewControl");
            this.m_jtxViewControl.Name = "m_jtxViewControl";
            this.m_jtxViewControl.OnApplicationResume += new ESRI.ArcGIS.JTXUI.OnApplicationResumeEventHandler(this.m_jtxViewControl_OnApplicationResume);
            this.m_jtxViewControl.OnApplicationSuspend += new ESRI.ArcGIS.JTXUI.OnApplicationSuspendEventHandler(this.m_jtxViewControl_OnApplicationSuspend);
            this.m_jtxViewControl.OnApplicationShutdown += new ESRI.ArcGIS.JTXUI.OnApplicationShutdownEventHandler(this.m_jtxViewControl_OnApplicationShutdown);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_jtxViewControl);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.ResumeLayout(false);

    }

    #endregion

    public MainForm()
    {
      // Save these strings locally in case needed after the assemblies are unloaded;
      // exceptions can occur if we try to reload the strings.
      this.JTXRegConnPath = Constants.CONNPATH_KEY;
      this.JTXRegRoot = Constants.LOCALMACHINE_JTX_KEY;

      // The form stays hidden until Initialize succeeds.
      this.Visible = false;

      this.InitializeComponent();

      this.Icon = global::ESRI.ArcGIS.JTXUI.Properties.Resources.JTX_Application;
    }

    /// <summary>
    /// Returns true only when the form should be run. Visible is set to true only at the very end,
    /// after the licence checkout, the application and the attach have all succeeded.
    /// </summary>
    public bool Initialize(string[] args)
    {
      // Initialize the AO initialization object.
      try
      {
        m_AoInitialize = new AoInitializeClass();
      }
      catch (Exception)
      {
        MessageBox.Show(Resources.UnableToInitialize, Resources.Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      // Set the user's locale information settings

            JTXUtilities.SetLocale();

      // GetArgument works on an object array passed by ref, so the string arguments are copied
      // into one first.
      object[] argList = Array.ConvertAll<string, object>(args, s => s);

      // Check for a registry argument before the AO license checkout
      // Register the connection file that has already been copied up
      string regfilename = "";
      if (StepUtilities.GetArgument(ref argList, "register", true, out regfilename))
      {
        // Confirm that it is a valid JTX Connection File
        string ext = System.IO.Path.GetExtension(regfilename);
        // ToLower makes the check case-insensitive, so .JTC is accepted. A path with no extension
        // gives an empty string and is rejected.
        if (ext.ToLower() != ".jtc")
        {
          MessageBox.Show(Resources.InputMustBeJTC, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }

        if (System.IO.File.Exists(regfilename))
        {
          // Get the file name without the extension
          string connname = System.IO.Path.GetFileNameWithoutExtension(regfilename);

          // Get the directory where the connection files are stored
          string connpath = (Registry.LocalMachine.OpenSubKey(
                             JTXRegRoot).GetValue(this.JTXRegConnPath) as string);
          connpath = System.Environment.ExpandEnvironmentVariables(connpath);
          if (!System.IO.Directory.Exists(connpath))
          {
            // Create the directory if it doesn't exist
            try
            {
              System.IO.Directory.CreateDirectory(connpath);
            }
            catch (Exception)
            {
              MessageBox.Show(String.Format(Resources.UnableToCreateConnDir, connpath),
                   Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
              return false;
            }
          }

          // Check to see if the file already exists.
          // If it does, then overwrite it or create a new name for it.
          string newfilename = System.IO.Path.Combine(connpath, connname + ".jtc");
          // Numbering starts at 1. If Prod.jtc and Prod1.jtc already exist, answering No gives
          // Prod2.jtc, and that suffixed name, not the source name, becomes the default
          // connection.
          int number = 0;
          string regconnname = connname;
          if (System.IO.File.Exists(newfilename))
          {
            DialogResult overwriteexistingfile = MessageBox.Show(Resources.ConnExistsDoYouWantToOverwrite,
                    Resources.ConnExists, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (overwriteexistingfile == DialogResult.Cancel)
            {
              return false;
            }
            else if (overwriteexistingfile == DialogResult.No)
            {
              // Stops at the first suffix number with no existing file.
              while (System.IO.File.Exists(newfilename))
              {
                number++;
                regconnname = connname + number.ToString();
                newfilename = System.IO.Path.Combine(connpath, regconnname + ".jtc");
              }
            }
            // else it is a yes, so simply overwrite it
          }

          // Copy the file to the connection directory
          // If the file exists, it has been confirmed to overwrite above.
          System.IO.File.Copy(regfilename, newfilename, true);

          // Register it as the default connection file.
          (Registry.CurrentUser.OpenSubKey(JTXRegEnvironment, true)).SetValue("DEFAULT_JTX_DB",
                           regconnname);

          // Return a message that registration complete.
          MessageBox.Show(String.Format(Resources.ConnectionCreatedDetail,
                                regconnname), Resources.ConnectionCreated, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
          MessageBox.Show(String.Format(Resources.ConnFileNoExist, regfilename), Resources.Error,
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        // Every register outcome, success or error, ends here with false, so Main never runs the
        // form. Registration happens before and without any licence checkout.
        return false;
      }

      // Check for a database connection type argument
      string conntype = "";
      // The alias is optional. Whatever GetArgument yields is passed to JTXApplication.
      StepUtilities.GetArgument(ref argList, "databasealias", true, out conntype);

      // Perform the AO license checkout.
      if (LicenseCheck())
      {
        // Show the splash
        MainSplash splash = null;
        try
        {
          splash = new MainSplash();
          splash.ProgressMin = 0;
          splash.ProgressMax = 2;
          splash.SetBitmap(global::ESRI.ArcGIS.JTXUI.Properties.Resources.WMX_App_Splash);
          splash.Update();
          splash.Show();

          splash.ProgressValue = 0;
          splash.ProgressCaption = Resources.InitializingApplication;
          splash.Refresh();
          // The application must exist before Attach. An exception in either step closes the
          // splash, releases the licence and aborts start-up.
          m_ipApplication = new JTXApplication(this, conntype);
          splash.ProgressValue = 1;

          splash.ProgressCaption = Resources.AttachingApplication;
          splash.Refresh();
          m_jtxViewControl.Attach(m_ipApplication);
          splash.Refresh();

          // Close the splash
          splash.Close();
        }
        catch (Exception e)
        {
          MessageBox.Show(e.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
          // The splash is null only if its constructor threw.
          if (splash != null)
            splash.Close();
          m_AoInitialize.CheckInExtension(esriLicenseExtensionCode.esriLicenseExtensionCodeJTX);
          m_AoInitialize.Shutdown();
          return false;
        }

                    // Start the license timer to check license state every 2 minutes.
                    m_pLicenseTimer = new LicenseTimer();
                    // When the timer raises ShutdownCallback, Shutdown closes this form, which
                    // goes through FormClosing and checks the licence back in.
                    m_pLicenseTimer.ShutdownCallback += new ShutdownCallbackHandler(Shutdown);
                    m_pLicenseTimer.Interval = 120000;
                    m_pLicenseTimer.Enabled = true;

        // Initialize was successful. Show the form.
        this.Visible = true;

      }
      else
      {
        return false;
      }

      return true;
    }

    private void MainForm_Load(object sender, System.EventArgs e)
    {
      // Once the main form loads, set the size and position of the main form
      // to that of the last time it was closed down,
      // otherwise open with the main form window maximized.
      try
      {
        // Only Normal or Maximized are restored. A saved Minimized or any other integer keeps the
        // designer's state, so the window never opens minimized. A failure reading settings falls
        // to the empty catch and keeps the defaults.
        if ((ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormState == (int)FormWindowState.Normal) ||
            (ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormState == (int)FormWindowState.Maximized))
        {
          this.WindowState = (FormWindowState)ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormState;
        }

        if (this.WindowState != FormWindowState.Maximized)
        {
          this.Size = ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormSize;

          // Position is restored only when both X and Y are above -100. A saved (-150, 40) is
          // ignored and the default location is kept.
          if (ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormPosition.X > -100)
          {
            if (ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormPosition.Y > -100)
            {
              this.Location = ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormPosition;
            }
          }
        }
      }
      catch (System.Exception)
      {
      }
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      try
      {
        // A user close is cancelled and handed to m_ipApplication.Shutdown. When that ends in
        // Application.Exit, the form closes again with a different reason, and only that second
        // pass saves the window settings, shuts down the database and releases the licence.
        if (e.CloseReason == CloseReason.UserClosing)
        {
          // Cancel so we can fire the ESRIJTXApplication.Shutdown.
          // We'll then allow it close when we close the form.
          e.Cancel = true;

          m_ipApplication.Shutdown();
        }
        else
        {
          // Save the size and position of the main form window
          // at the time it is closed.
          if (this.WindowState != FormWindowState.Minimized)
          {
            // Skipped while minimized, so minimized geometry never overwrites the last Normal or
            // Maximized values.
            ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormState = (int)this.WindowState;
            ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormPosition = this.Location;
            ESRI.ArcGIS.JTXUI.Properties.Settings.Default.FormSize = this.Size;
            ESRI.ArcGIS.JTXUI.Properties.Settings.Default.Save();
          }
          ((IJTXApplicationAdmin)m_ipApplication).ShutdownDatabase();
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        // Release the license and shutdown the license manager, unless the close was cancelled.
        if (!e.Cancel)
        {
          m_AoInitialize.CheckInExtension(esriLicenseExtensionCode.esriLicenseExtensionCodeJTX);
          // The extension is checked in before Shutdown, since it was checked out through this same
          // AoInitialize.
          m_AoInitialize.Shutdown();
        }
      }
    }

    private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
      this.Shutdown();
    }

    /// <summary>
    /// Requires m_AoInitialize from Initialize. It initializes the default product, then checks out
    /// the JTX extension unless it is already checked out. It returns true only on that path; any
    /// other status or an exception returns false.
    /// </summary>
    private bool LicenseCheck()
    {
      if (m_AoInitialize == null)
      {
        MessageBox.Show(Resources.UnableToInitialize, Resources.Error,
                         MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      try
      {
        esriLicenseStatus licenseStatus = esriLicenseStatus.esriLicenseFailure;

                    esriLicenseProductCode pjtxLicense = JTXUtilities.GetDefaultProductCode();

                    // Other product levels are refused before any product is initialized.
                    if (pjtxLicense != esriLicenseProductCode.esriLicenseProductCodeAdvanced && pjtxLicense != esriLicenseProductCode.esriLicenseProductCodeStandard)
                    {
                        MessageBox.Show(Resources.ErrorNotLicensed, Resources.Error,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    // Check for the default product code and license availability.
                    if (m_AoInitialize.IsProductCodeAvailable(pjtxLicense) == esriLicenseStatus.esriLicenseAvailable)
                        licenseStatus = m_AoInitialize.Initialize(pjtxLicense);
                    else
                    {
                        MessageBox.Show(Resources.ErrorNotLicensed, Resources.Error,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

        // Initialize depends on the return type.
        if (licenseStatus == esriLicenseStatus.esriLicenseNotLicensed)
        {
          MessageBox.Show(Resources.ErrorNotLicensed, Resources.Error,
                           MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
        else if (licenseStatus == esriLicenseStatus.esriLicenseUnavailable)
        {
          MessageBox.Show(Resources.ErrorLicenseInUse, Resources.Error,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
        else if (licenseStatus == esriLicenseStatus.esriLicenseFailure)
        {
          MessageBox.Show(Resources.ErrorLicenseFailure, Resources.Error,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
        else if (licenseStatus == esriLicenseStatus.esriLicenseAlreadyInitialized)
        {
          MessageBox.Show(Resources.ErrorLicenseInitialized, Resources.Error,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
        else if (licenseStatus == esriLicenseStatus.esriLicenseCheckedOut)
        {
          // Check if the extension is already checked out, for instance, within Desktop.
          if (m_AoInitialize.IsExtensionCheckedOut(esriLicenseExtensionCode.esriLicenseExtensionCodeJTX) == false)
          {
            // Reset the license status since it is available to check out.
            licenseStatus = m_AoInitialize.IsExtensionCodeAvailable(pjtxLicense, esriLicenseExtensionCode.esriLicenseExtensionCodeJTX);

            // Extension is not already in use, try to check one out.
            // Make sure that all extensions are available.
            if (licenseStatus != esriLicenseStatus.esriLicenseAvailable)
            {
              MessageBox.Show(this, Resources.AllLicensesUsed, Resources.LicenseUnavailable,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
              return false;
            }

            // Check out the extension.
            licenseStatus = m_AoInitialize.CheckOutExtension(esriLicenseExtensionCode.esriLicenseExtensionCodeJTX);
            if (licenseStatus != esriLicenseStatus.esriLicenseCheckedOut)
            {
              MessageBox.Show(this, Resources.UnspecifiedLicenseError, Resources.LicenseUnavailable,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
              return false;
            }
          }
          return true;
        }
      }
      catch (Exception)
      {
        MessageBox.Show(Resources.UnableToInitialize, Resources.Error,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      return false;
    }

    private void m_jtxViewControl_OnApplicationShutdown(EventArgs e)
    {
      // Application.Exit raises FormClosing with CloseReason.ApplicationExitCall, so this is the
      // path that reaches the saving branch after a user close was cancelled.
      System.Windows.Forms.Application.Exit();
    }

    /// <summary>
    /// Restores the state saved on suspend. Before any suspend the field holds its default,
    /// FormWindowState.Normal.
    /// </summary>
    private void m_jtxViewControl_OnApplicationResume(EventArgs e)
    {
      this.WindowState = m_eLastWindowState;
    }

    /// <summary>
    /// The state is stored before minimizing, so resume returns to Normal or Maximized rather than
    /// Minimized.
    /// </summary>
    private void m_jtxViewControl_OnApplicationSuspend(EventArgs e)
    {
      m_eLastWindowState = this.WindowState;
      this.WindowState = FormWindowState.Minimized;
    }

    /// <summary>
    /// Ctrl+S, Ctrl+N and Ctrl+F run only with Control held, and F5 to F7 only without it. Handled
    /// is never set, so the key still reaches the focused control after the command.
    /// </summary>
    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Control)
      {
        if (e.KeyCode == Keys.S)
        {
          m_jtxViewControl.ExecuteCommand(Shortcut.CtrlS);
          return;
        }
        if (e.KeyCode == Keys.N)
        {
          m_jtxViewControl.ExecuteCommand(Shortcut.CtrlN);
          return;
        }
        if (e.KeyCode == Keys.F)
        {
          m_jtxViewControl.ExecuteCommand(Shortcut.CtrlF);
          return;
        }
      }
      else
      {
        if (e.KeyCode == Keys.F5)
        {
          m_jtxViewControl.ExecuteCommand(Shortcut.F5);
          return;
        }
        if (e.KeyCode == Keys.F6)
        {
          m_jtxViewControl.ExecuteCommand(Shortcut.F6);
          return;
        }
        if (e.KeyCode == Keys.F7)
        {
          m_jtxViewControl.ExecuteCommand(Shortcut.F7);
          return;
        }
      }
    }

    private void Shutdown()
    {
      this.Close();
    }
  }
}
