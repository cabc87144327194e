using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions
{
  /// <summary>
  /// Defines the various modification-state values (of object(s) / container(s)).
  /// </summary>
  [Flags]
  public enum ModificationState
  {
    /// <summary>
    /// No modification
    /// </summary>
    None = 0,

    /// <summary>
    /// No modification (the names its users give <see cref="None"/>).
    /// </summary>
    UnModified = None,

    /// <summary>
    /// No modification.
    /// </summary>
    Unmodified = None,

    /// <summary>
    /// The data has been modified
    /// </summary>
    Modified = 0x0000001,

    /// <summary>
    /// A warning has been detected for this sequence
    /// </summary>
    HasWarning = 0x0000002,

    /// <summary>
    /// This document has been modified 
    /// (without knowing the details) and imported format
    /// has to be dropped when saving
    /// </summary>
    DocumentModified = 0x0000004,

    /// <summary>
    /// The data has been changed (the name its users give <see cref="Modified"/>).
    /// </summary>
    Changed = Modified,

    /// <summary>
    /// The data has been edited (the name its users give <see cref="Modified"/>).
    /// </summary>
    Edited = Modified
  };

  /// <summary>
  /// ModificationState extension methods.
  /// </summary>
  static public class ModificationStateExtensions
  {
    /// <summary>
    /// Determines whether this instance of ModificationState is set to Modified.
    /// </summary>
    /// <param name="state">
    /// The state to check for Modified.
    /// </param>
    /// <returns>
    /// <c>true</c> if this member is Modified; otherwise, <c>false</c>.
    /// </returns>
    static public bool IsModified(this ModificationState state)
    {
      return ((state & ModificationState.Modified) != 0);
    }

    /// <summary>
    /// Determines whether this instance of ModificationState has a warning.
    /// </summary>
    /// <param name="state">
    /// The state to check for warning.
    /// </param>
    /// <returns>
    /// <c>true</c> if  this member has a warning; otherwise, <c>false</c>.
    /// </returns>
    static public bool HasWarning(this ModificationState state)
    {
      return ((state & ModificationState.HasWarning) != 0);
    }
  }
}
