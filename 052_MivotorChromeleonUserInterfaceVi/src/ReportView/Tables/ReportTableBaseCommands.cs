/*
 * Exposes a change command target through a ChangeCommandTargetLink and reads status values from
 * that link by string query keys. Each assignment of a different target reference replaces the
 * link's target and raises CommandTargetChanged. StatusChanged subscriptions are not stored here
 * but passed straight to the link. Environment and InteractiveMode query the link again each time
 * they are read.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.LogicUtil.Commands;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
  /// <summary>
  /// Provides IViewModel implementation for report tables.
  /// </summary>
  class ReportTableBaseCommands :
    IViewModel,
    IObjectWithChangeCommandTarget
  {
    /// <summary>
    /// These are the keys passed to the link's QueryStatusObject. This class itself reads only
    /// Environment and InteractiveMode.
    /// </summary>
    public const String QueryId_Environment = "Environment";
    public const string QueryId_EnvironmentContextHelper = "EnvironmentContextHelper";
    public const String QueryId_PrinterLayoutCategoryName = "PrinterLayoutCategoryName";
    public const String QueryId_ProcessingCategoryName = "ProcessingCategoryName";
    public const String QueryId_InteractiveMode = "InteractiveMode";
    public const String QueryId_IsLinkTarget = "IsLinkTarget";

    /// <summary>
    /// The link starts with no target. The constructor assigns its argument through the property,
    /// so a null argument leaves the link as created and raises no event.
    /// </summary>
    private readonly ChangeCommandTargetLink m_ChangeCommandTargetLink =
      new ChangeCommandTargetLink(null);

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTableBaseCommands"/> class.
    /// </summary>
    /// <param name="commandTarget">The command target.</param>
    public ReportTableBaseCommands (IChangeCommandTarget commandTarget)
    {
      ChangeCommandTarget = commandTarget;
    }

    /// <summary>
    /// Gets or sets the change command target.
    /// </summary>
    /// <value>The change command target.</value>
    public IChangeCommandTarget ChangeCommandTarget
    {
      get
      {
        return m_ChangeCommandTargetLink.CommandTarget;
      }

      set
      {
        // Assigning the reference that is already set does nothing, so CommandTargetChanged fires
        // only on a real change.
        if (!ReferenceEquals (m_ChangeCommandTargetLink.CommandTarget, value))
        {
          m_ChangeCommandTargetLink.CommandTarget = value;
          OnCommandTargetChanged ();
        }
      }
    }

    public ChangeCommandTargetLink ChangeCommandTargetLink
    {
      get { return m_ChangeCommandTargetLink; }
    }

    public event EventHandler<StatusChangedEventArgs> StatusChanged
    {
      add
      {
        // Handlers belong to the link, so they stay attached when the target is replaced.
        ChangeCommandTargetLink.StatusChanged += value;
      }

      remove
      {
        ChangeCommandTargetLink.StatusChanged -= value;
      }
    }

    public IDataPresentationEnvironment Environment
    {
      get
      {
        return ChangeCommandTargetLink.QueryStatusObject<IDataPresentationEnvironment>(QueryId_Environment);
      }
    }

    public bool InteractiveMode
    {
      get
      {
        return ChangeCommandTargetLink.QueryStatusObject<bool> (QueryId_InteractiveMode);
      }
    }

    public event EventHandler CommandTargetChanged;

    protected virtual void OnCommandTargetChanged ()
    {
      // The delegate is copied first so that a handler removed between the null check and the call
      // cannot cause a null invocation.
      EventHandler handler = CommandTargetChanged;
      if (handler != null)
      {
        handler (this, EventArgs.Empty);
      }
    }
  }
}
