// Stand-in for the host framework's utilities: registry names, argument parsing, locale,
// product level and the licence timer.
using ESRI.ArcGIS.esriSystem;
using System;
using System.Threading;

namespace ESRI.ArcGIS.JTX.Utilities
{
  public static class Constants
  {
    /// <summary>The HKLM subkey that the host's installer writes (stubs/setup.sh here).</summary>
    public const string LOCALMACHINE_JTX_KEY = @"SOFTWARE\JTX";
    /// <summary>The value in that key naming the connection-file directory; it may hold %VARIABLES%.</summary>
    public const string CONNPATH_KEY = "ConnectionPath";
  }

  public static class StepUtilities
  {
    /// <summary>
    /// Finds an argument of the form /name:value (name case-insensitive). The value is all that
    /// follows the first colon. With remove, a found entry leaves the array.
    /// </summary>
    public static bool GetArgument(ref object[] args, string name, bool remove, out string value)
    {
      string prefix = "/" + name + ":";
      for (int i = 0; i < args.Length; i++)
      {
        string arg = args[i] as string;
        if (arg != null && arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
          value = arg.Substring(prefix.Length);
          if (remove)
          {
            object[] rest = new object[args.Length - 1];
            Array.Copy(args, 0, rest, 0, i);
            Array.Copy(args, i + 1, rest, i, args.Length - i - 1);
            args = rest;
          }
          return true;
        }
      }
      value = "";
      return false;
    }
  }

  public static class JTXUtilities
  {
    public static void SetLocale()
    {
      Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
    }

    /// <summary>The product level this machine is set up for.</summary>
    public static esriLicenseProductCode GetDefaultProductCode()
    {
      return esriLicenseProductCode.esriLicenseProductCodeAdvanced;
    }
  }

  public delegate void ShutdownCallbackHandler();

  /// <summary>On each tick, asks the licence manager whether the JTX extension is still checked out.</summary>
  public class LicenseTimer : System.Windows.Forms.Timer
  {
    public event ShutdownCallbackHandler ShutdownCallback;

    protected override void OnTick(EventArgs e)
    {
      base.OnTick(e);
      if (!new AoInitializeClass().IsExtensionCheckedOut(esriLicenseExtensionCode.esriLicenseExtensionCodeJTX)
          && ShutdownCallback != null)
        ShutdownCallback();
    }
  }
}
