// Stand-in for the host framework's application object: it opens a registered connection file.
using ESRI.ArcGIS.JTX.Utilities;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
  public interface IJTXApplication
  {
    /// <summary>The alias of the open connection; null once the database is shut down.</summary>
    string DatabaseAlias { get; }
    event EventHandler ShuttingDown;
    void Shutdown();
  }

  public interface IJTXApplicationAdmin
  {
    void ShutdownDatabase();
  }

  public class JTXApplication : IJTXApplication, IJTXApplicationAdmin
  {
    public JTXApplication(IWin32Window owner, string databaseAlias)
    {
      string alias = databaseAlias;
      if (string.IsNullOrEmpty(alias))
      {
        RegistryKey environment = Registry.CurrentUser.OpenSubKey("Environment");
        alias = environment == null ? null : environment.GetValue("DEFAULT_JTX_DB") as string;
        if (string.IsNullOrEmpty(alias))
          throw new InvalidOperationException("No default connection is registered.");
      }
      RegistryKey jtxKey = Registry.LocalMachine.OpenSubKey(Constants.LOCALMACHINE_JTX_KEY);
      string connpath = jtxKey == null ? "" : jtxKey.GetValue(Constants.CONNPATH_KEY) as string ?? "";
      string file = Path.Combine(Environment.ExpandEnvironmentVariables(connpath), alias + ".jtc");
      if (!File.Exists(file))
        throw new InvalidOperationException("The connection file " + file + " does not exist.");
      DatabaseAlias = alias;
    }

    public string DatabaseAlias { get; private set; }

    public event EventHandler ShuttingDown;

    public void Shutdown()
    {
      if (ShuttingDown != null)
        ShuttingDown(this, EventArgs.Empty);
    }

    public void ShutdownDatabase()
    {
      DatabaseAlias = null;
    }
  }
}
