using System.Reflection;

namespace Zentevik.EvvaVex.Private.InformationModels
{
  /// <summary>
  /// Locates the assembly whose embedded resources hold the information models.
  /// </summary>
  public static class InfoModelResourceLocator
  {
    /// <summary>
    /// The toolkit assembly; its resources are named by the models' paths, with '/' separators.
    /// </summary>
    public static readonly Assembly assembly = typeof( InfoModelResourceLocator ).Assembly;
  }//class InfoModelResourceLocator
}//namespace
