/*
 * Registers connection files by starting MainForm.Initialize with a /register:path argument,
 * answering the message boxes it raises in a given order. Each test points the connection
 * directory at a folder that does not exist yet, inside a random temp folder, and sets the default
 * alias to "Before". The checks cover the files copied into that directory, the DEFAULT_JTX_DB
 * value and the captions and texts of the boxes. Source and DefaultConnection are shared with
 * MainWindowTests.
 */
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
  public class RegisterTests : IDisposable
  {
    private readonly RegistryScope m_registry = new RegistryScope();
    private readonly string m_temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// Set in the constructor inside m_temp, so Dispose's recursive delete removes it too.
    /// </summary>
    private readonly string m_connections;

    public RegisterTests()
    {
      // The connection directory does not exist yet: registering creates it.
      m_connections = Path.Combine(m_temp, "connections");
      m_registry.Set(Registry.LocalMachine, Constants.LOCALMACHINE_JTX_KEY, Constants.CONNPATH_KEY, m_connections);
      m_registry.Set(Registry.CurrentUser, "Environment", "DEFAULT_JTX_DB", "Before");
    }

    public void Dispose()
    {
      m_registry.Dispose();
      Directory.Delete(m_temp, true);
    }

    internal static string DefaultConnection
    {
      get { return (string)Registry.CurrentUser.OpenSubKey("Environment").GetValue("DEFAULT_JTX_DB"); }
    }

    /// <summary>
    /// Creates the folder if needed, overwrites any file of that name and returns the full path for
    /// use in /register:.
    /// </summary>
    internal static string Source(string folder, string name, string text)
    {
      Directory.CreateDirectory(folder);
      string path = Path.Combine(folder, name);
      File.WriteAllText(path, text);
      return path;
    }

    private MessageBoxes Register(string path, params DialogResult[] answers)
    {
      bool run = true;
      // Initialize runs on the thread MessageBoxes starts, so run is captured there; answers go to
      // the boxes in order, and any box beyond them gets OK.
      MessageBoxes boxes = MessageBoxes.Answer(() => run = new MainForm().Initialize(new[] { "/register:" + path }), answers);
      // A registration never goes on to open the main window, so Initialize returns false.
      Assert.False(run);
      return boxes;
    }

    private string Connection(string name)
    {
      return File.ReadAllText(Path.Combine(m_connections, name));
    }

    [Fact]
    public void RegisteringTwoFilesOfOneNameKeepsBothAndMakesTheSecondTheDefault()
    {
      Register(Source(Path.Combine(m_temp, "first"), "Prod.jtc", "first"));
      // "Prod.JTC" differs from the first file only in case, yet it counts as the same name;
      // answering No keeps Prod.jtc and copies the new file as Prod1.jtc.
      MessageBoxes boxes = Register(Source(Path.Combine(m_temp, "a folder with spaces"), "Prod.JTC", "second"), DialogResult.No);

      Assert.Equal("first", Connection("Prod.jtc"));
      Assert.Equal("second", Connection("Prod1.jtc"));
      Assert.Equal("Prod1", DefaultConnection);
      Assert.Equal(new[] { "Connection Already Exists", "Connection Created" }, boxes.Captions);
      Assert.StartsWith("Connection 'Prod1' has been created", boxes.Texts[1]);
    }

    [Fact]
    public void AWrongExtensionOrAMissingFileIsRefusedAndCopiesNothing()
    {
      string missing = Path.Combine(m_temp, "Missing.jtc");
      // A .txt file, a file with no extension and a .jtc path that does not exist; each one gives
      // a single Error box.
      foreach (string path in new[] { Source(m_temp, "Prod.txt", ""), Source(m_temp, "Prod", ""), missing })
      {
        MessageBoxes boxes = Register(path);
        Assert.Equal(new[] { "Error" }, boxes.Captions);
        Assert.Equal(path == missing ? missing + " does not exist." : "The input file must have extension .jtc.", boxes.Texts[0]);
      }
      // Refused files never create the connection directory or change the default alias.
      Assert.False(Directory.Exists(m_connections));
      Assert.Equal("Before", DefaultConnection);
    }

    [Fact]
    public void AnExistingConnectionIsOverwrittenOnYesAndKeptOnCancel()
    {
      Register(Source(m_temp, "Prod.jtc", "first"));
      // Yes replaces the existing Prod.jtc with the new content.
      Register(Source(Path.Combine(m_temp, "yes"), "Prod.jtc", "second"), DialogResult.Yes);
      Assert.Equal("second", Connection("Prod.jtc"));

      File.WriteAllText(Path.Combine(m_temp, "Prod.jtc"), "third");
      // Cancel on the "Already Exists" question stops the registration: the content stays
      // "second", no second copy is made and the default alias keeps the "Prod" set by the earlier
      // registrations.
      MessageBoxes boxes = Register(Path.Combine(m_temp, "Prod.jtc"), DialogResult.Cancel);
      Assert.Equal(new[] { "Connection Already Exists" }, boxes.Captions);
      Assert.Equal("second", Connection("Prod.jtc"));
      Assert.Single(Directory.GetFiles(m_connections));
      Assert.Equal("Prod", DefaultConnection);
    }
  }
}
