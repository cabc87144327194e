/*
 * The base class for scheduler task actions. Each subclass reports its ActionType and capability
 * flags and supplies its own Clone, while the base holds ActionId and ExtensionData. A newly built
 * action gets a fresh GUID string as its ActionId. The copy constructor that subclasses use for
 * Clone keeps the source's ActionId, so all clones of one action share the same ID.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
  using System;

  using Mivotor.Common.Serialization;

  /// <summary>
  /// Description of TaskAction.
  /// </summary>
  [CmDataContract]
  public abstract class TaskAction : ICmExtensibleDataObject, ICloneable
  {
    #region Constructors

    protected TaskAction()
    {
      // Guid.ToString() gives the 36-character hyphenated form, so every new action starts with a
      // unique ActionId.
      this.ActionId = Guid.NewGuid().ToString();
    }

    protected TaskAction(TaskAction other)
    {
      // Keeping the source's ActionId lets a copied action still be matched to the original by ID.
      this.ActionId = other.ActionId;
      this.ExtensionData = other.ExtensionData;
    }

    #endregion Constructors

    #region Public Methods

    public abstract ActionType ActionType { get; }

    public abstract object Clone();

    public abstract string GetParameterDescription();

    public abstract bool CanStartWithoutSourceItems();

    public abstract bool SupportsRedirectItems();

    public abstract bool SupportsCopyItems();

    public abstract bool SupportsQueryItems();

    #endregion Public Methods

    #region Public Properties

    /// <summary>
    /// The 'ActionId' field is the ID form of the action, set by the scheduler when the task's object handles are set.
    /// This property shall be set only by the Scheduler Utility Server service, when a task's actions are copied
    /// from the service queue to the utility process queue.  It will be used by the Scheudler Utility Process software
    /// to check if the corresponding UtilityResult file exists, for task item recovery on failure. SetProcessed
    /// on the object handle method will be protected by this check.
    /// </summary>
    [CmDataMember]
    public String ActionId { get; set; }

    public CmExtensionDataObject ExtensionData { get; set; }

    #endregion Public Properties

    #region Interface Implementations

    /// <summary>
    /// Produces a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    object ICloneable.Clone()
    {
      // Sends calls made through ICloneable to the abstract Clone, so those callers get the
      // subclass's copy.
      return this.Clone();
    }

    #endregion Interface Implementations
  }
}
