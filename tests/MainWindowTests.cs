using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
  /// <summary>Tests of the main window behind the licence check, which the licence stand-in refuses.</summary>
  public class MainWindowTests : IDisposable
  {
    /// <summary>Records what the main window checks back in; the stand-in has nothing checked out to show.</summary>
    private sealed class LicenceRecorder : IAoInitialize
    {
      /// <summary>
      /// Records CheckInExtension and Shutdown in call order; every other member throws, so any
      /// other licence call the window makes during a test fails that test.
      /// </summary>
      public readonly List<string> Calls = new List<string>();
      public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode) { throw new NotSupportedException(); }
      public esriLicenseStatus Initialize(esriLicenseProductCode productCode) { throw new NotSupportedException(); }
      public bool IsExtensionCheckedOut(esriLicenseExtensionCode extensionCode) { throw new NotSupportedException(); }
      public esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode) { throw new NotSupportedException(); }
      public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode) { throw new NotSupportedException(); }
      public esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode) { Calls.Add("CheckInExtension"); return esriLicenseStatus.esriLicenseCheckedOut; }
      public void Shutdown() { Calls.Add("Shutdown"); }
    }

    /// <summary>
    /// Restores each value it set, in reverse order, on Dispose; the registry and Settings.Default
    /// are process-wide, which is why Ui.cs turns off parallel test runs.
    /// </summary>
    private readonly RegistryScope m_registry = new RegistryScope();
    /// <summary>
    /// A random name under the temp directory, so runs never share a connection folder; Source
    /// creates it in the constructor.
    /// </summary>
    private readonly string m_connections = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly LicenceRecorder m_licence = new LicenceRecorder();
    private MainForm m_form;

    public MainWindowTests()
    {
      // JTXApplication looks for alias + ".jtc" under this value, so the alias "Prod" resolves to
      // m_connections\Prod.jtc.
      m_registry.Set(Registry.LocalMachine, Constants.LOCALMACHINE_JTX_KEY, Constants.CONNPATH_KEY, m_connections);
      m_registry.Set(Registry.CurrentUser, "Environment", "DEFAULT_JTX_DB", "Prod");
      // An empty file is enough, since JTXApplication only checks that the file exists.
      RegisterTests.Source(m_connections, "Prod.jtc", "");
    }

    public void Dispose()
    {
      // Application.Exit closes every open form, including an earlier window a test replaced in
      // m_form, so its closing code still runs before the registry is restored.
      if (m_form != null && !m_form.IsDisposed)
        Application.Exit();
      m_registry.Dispose();
      Directory.Delete(m_connections, true);
    }

    /// <summary>
    /// A field read by name: if MainForm renames it, GetField returns null and the test fails with
    /// a NullReferenceException.
    /// </summary>
    private JTXMainControl Control { get { return Reflect.Get<JTXMainControl>(m_form, "m_jtxViewControl"); } }
    private IJTXApplication App { get { return Reflect.Get<IJTXApplication>(m_form, "m_ipApplication"); } }

    /// <summary>Creates the main window and gives it what Initialize gives it behind the licence check.</summary>
    private void Show(string databaseAlias = "")
    {
      m_form = new MainForm();
      // Set before the window can close, so every check-in reaches the recorder rather than a real
      // licence manager.
      Reflect.Set(m_form, "m_AoInitialize", m_licence);
      // An empty alias makes JTXApplication fall back to DEFAULT_JTX_DB, which is "Prod" here.
      var application = new JTXApplication(m_form, databaseAlias);
      Reflect.Set(m_form, "m_ipApplication", application);
      // Attach comes before Show, so the view control's label already names the connection when
      // the window loads.
      Control.Attach(application);
      m_form.Show();
      // Handles queued window messages so the assertions see the window as loaded and shown.
      Application.DoEvents();
    }

    /// <summary>Lets the window manager answer until the condition holds, five seconds at most.</summary>
    private static void Pump(Func<bool> done)
    {
      // On timeout this returns without failing; the assertion that follows reports the wrong
      // state.
      DateTime deadline = DateTime.Now.AddSeconds(5);
      while (!done() && DateTime.Now < deadline)
        Application.DoEvents();
    }

    private void Press(Keys keys)
    {
      // OnKeyDown is protected, so it is invoked by reflection; the call still reaches MainForm's
      // override, and no real key message, focus or KeyPreview is involved.
      typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_form, new object[] { new KeyEventArgs(keys) });
    }

    [Fact]
    public void StartUpOpensTheRegisteredDefaultOrTheGivenAlias()
    {
      Show();
      Assert.True(m_form.Visible);
      Assert.Equal("Prod", App.DatabaseAlias);

      RegisterTests.Source(m_connections, "Other.jtc", "");
      // Opens a second window with a given alias; m_form now names it, and the first stays open
      // until Dispose.
      Show("Other");
      Assert.Equal("Other", App.DatabaseAlias);

      // No Nowhere.jtc exists, so the constructor throws, and the message carries the full path it
      // looked for.
      var missing = Assert.Throws<InvalidOperationException>(() => new JTXApplication(m_form, "Nowhere"));
      Assert.Contains(Path.Combine(m_connections, "Nowhere.jtc"), missing.Message);
    }

    [Fact]
    public void PlacementIsRestoredOnLoadAndSavedOnClose()
    {
      // Set before Show, because the window reads its placement from these values when it loads.
      Settings.Default.FormState = (int)FormWindowState.Normal;
      Settings.Default.FormSize = new Size(600, 400);
      Settings.Default.FormPosition = new Point(30, 40);
      Show();
      Assert.Equal(FormWindowState.Normal, m_form.WindowState);
      Assert.Equal(new Size(600, 400), m_form.Size);
      Assert.Equal(new Point(30, 40), m_form.Location);

      m_form.Location = new Point(50, 60);
      // Closing through Application.Exit runs the window's closing code, which is where the new
      // location has to be written back.
      Application.Exit();
      Assert.Equal(new Point(50, 60), Settings.Default.FormPosition);
    }

    [Fact]
    public void PlacementSkipsAFarOffPositionAndAMinimizedWindow()
    {
      Settings.Default.FormState = (int)FormWindowState.Normal;
      // An x of -150 is off screen; the window is expected to ignore such a stored position.
      Settings.Default.FormPosition = new Point(-150, 40);
      Show();
      Assert.NotEqual(new Point(-150, 40), m_form.Location);

      m_form.WindowState = FormWindowState.Minimized;
      // The window manager applies the state change later, so the loop waits until it is read
      // back.
      Pump(() => m_form.WindowState == FormWindowState.Minimized);
      Application.Exit();
      // The setting still holds the value the test stored, so a minimized window writes no
      // placement on close.
      Assert.Equal(new Point(-150, 40), Settings.Default.FormPosition);
    }

    [Fact]
    public void AUserCloseEndsThroughTheApplicationsShutdown()
    {
      Show();
      IJTXApplication application = App;
      // A user close has to pass through the application's ShuttingDown event, which shuts the
      // database down and clears the alias.
      m_form.Close();
      Assert.True(m_form.IsDisposed);
      Assert.Null(application.DatabaseAlias);
      // Only the pass that closes releases the licence, not the cancelled user-close pass.
      Assert.Equal(new[] { "CheckInExtension", "Shutdown" }, m_licence.Calls);
    }

    [Fact]
    public void SuspendMinimizesAndResumeBringsTheStateBack()
    {
      // Mono on 64 bits never reads Maximized back from the window manager, so the window starts Normal.
      Settings.Default.FormState = (int)FormWindowState.Normal;
      Show();
      // Raises OnApplicationSuspend, which the window answers by minimizing.
      Control.Suspend();
      Pump(() => m_form.WindowState == FormWindowState.Minimized);
      Assert.Equal(FormWindowState.Minimized, m_form.WindowState);
      Control.Resume();
      Pump(() => m_form.WindowState == FormWindowState.Normal);
      Assert.Equal(FormWindowState.Normal, m_form.WindowState);
    }

    [Fact]
    public void ShortcutsReachTheViewControl()
    {
      Show();
      // Each press replaces LastCommand, so the value is checked after every press, not once at
      // the end.
      var shortcuts = new Dictionary<Keys, Shortcut> {
        { Keys.Control | Keys.S, Shortcut.CtrlS }, { Keys.Control | Keys.N, Shortcut.CtrlN }, { Keys.Control | Keys.F, Shortcut.CtrlF },
        { Keys.F5, Shortcut.F5 }, { Keys.F6, Shortcut.F6 }, { Keys.F7, Shortcut.F7 } };
      foreach (var pair in shortcuts)
      {
        Press(pair.Key);
        Assert.Equal(pair.Value, Control.LastCommand);
      }
    }

    [Fact]
    public void OtherKeysAndCtrlF5AreNotShortcuts()
    {
      Show();
      // F5 alone is a shortcut but F5 with Control is not; S lacks Control, and Ctrl+A is not in
      // the list.
      Press(Keys.Control | Keys.F5);
      Press(Keys.S);
      Press(Keys.Control | Keys.A);
      Assert.Null(Control.LastCommand);
    }

    [Fact]
    public void TheLicenceTimerClosesTheWindowWhenTheExtensionIsNotCheckedOut()
    {
      Show();
      // The stub's IsExtensionCheckedOut is false on every tick, so the first tick, about 50 ms
      // after start, already calls the callback.
      var timer = new LicenseTimer { Interval = 50 };
      // Binds the callback by name to the window's Shutdown method.
      timer.ShutdownCallback += (ShutdownCallbackHandler)Delegate.CreateDelegate(typeof(ShutdownCallbackHandler), m_form, "Shutdown");
      timer.Enabled = true;
      Pump(() => m_form.IsDisposed);
      // Disposed after the wait so the timer stops firing.
      timer.Dispose();
      Assert.True(m_form.IsDisposed);
    }
  }
}
