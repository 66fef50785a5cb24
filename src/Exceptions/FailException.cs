using System;

namespace Zentevik.EvvaVex.Public.Exceptions
{
  /// <summary>
  /// The exception thrown when a framework operation fails.
  /// </summary>
  public class FailException : Exception
  {
    /// <summary>
    /// Creates the exception with a message.
    /// </summary>
    public FailException( string message )
      : base( message )
    {
    }

    /// <summary>
    /// Creates the exception with a message and the exception that caused it.
    /// </summary>
    public FailException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
  }//class FailException
}//namespace
