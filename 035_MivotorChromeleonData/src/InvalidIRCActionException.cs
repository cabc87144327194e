using System;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Exception class for <see cref="IRCAction"/>.
  /// </summary>
  public class InvalidIRCActionException : Exception
  {
    # region Constructor

    /// <summary>
    /// Contructor for empty message.
    /// </summary>
    public InvalidIRCActionException()
    {
    }

    /// <summary>
    /// Constructor for the specified message.
    /// </summary>
    /// <param name="message"> The message that should be assigned to this exception. </param>
    public InvalidIRCActionException( string message )
      : base(message)
    {
    }

    #endregion
  }
}
