// Stand-in for the host framework's runtime binding. The stand-in runtime is always there.
namespace ESRI.ArcGIS
{
  public enum ProductCode { Desktop }

  public static class RuntimeManager
  {
    public static bool Bind(ProductCode product)
    {
      return true;
    }
  }
}
