namespace Zentevik.EvvaVex.Public.Interfaces.Miscellaneous
{
  /// <summary>
  /// Hands out implementations by interface name.
  /// </summary>
  public interface IBroker
  {
    /// <summary>
    /// Creates a new instance for the name; null when the broker has no entry for it.
    /// </summary>
    object CreateInstance( string name );

    /// <summary>
    /// Gives the one instance this broker keeps for the name; null when the broker has no entry for it.
    /// </summary>
    object CreateInstanceFromCache( string name );
  }//interface IBroker
}//namespace
