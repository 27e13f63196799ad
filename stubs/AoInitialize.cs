// Stand-in for the host framework's licence manager. It always refuses: no product or extension
// is ever available or checked out here, and nothing changes that.
namespace ESRI.ArcGIS.esriSystem
{
  public enum esriLicenseStatus
  {
    esriLicenseAvailable,
    esriLicenseNotLicensed,
    esriLicenseUnavailable,
    esriLicenseFailure,
    esriLicenseAlreadyInitialized,
    esriLicenseCheckedOut
  }

  /// <summary>
  /// Only two product levels here; the real enum lists more.
  /// </summary>
  public enum esriLicenseProductCode { esriLicenseProductCodeAdvanced, esriLicenseProductCodeStandard }

  public enum esriLicenseExtensionCode { esriLicenseExtensionCodeJTX }

  public interface IAoInitialize
  {
    esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode);
    esriLicenseStatus Initialize(esriLicenseProductCode productCode);
    bool IsExtensionCheckedOut(esriLicenseExtensionCode extensionCode);
    esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode);
    esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode);
    esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode);
    void Shutdown();
  }

  public class AoInitializeClass : IAoInitialize
  {
    public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
    {
      return esriLicenseStatus.esriLicenseNotLicensed;
    }

    public esriLicenseStatus Initialize(esriLicenseProductCode productCode)
    {
      return esriLicenseStatus.esriLicenseNotLicensed;
    }

    public bool IsExtensionCheckedOut(esriLicenseExtensionCode extensionCode)
    {
      return false;
    }

    public esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode)
    {
      return esriLicenseStatus.esriLicenseNotLicensed;
    }

    public esriLicenseStatus CheckOutExtension(esriLicenseExtensionCode extensionCode)
    {
      return esriLicenseStatus.esriLicenseNotLicensed;
    }

    // Nothing was checked out, so nothing is released.
    public esriLicenseStatus CheckInExtension(esriLicenseExtensionCode extensionCode)
    {
      return esriLicenseStatus.esriLicenseNotLicensed;
    }

    /// <summary>
    /// Does nothing here; the real Shutdown releases the licences taken through Initialize and any
    /// checked-out extensions.
    /// </summary>
    public void Shutdown()
    {
    }
  }
}
