using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// Base class for all admin module plugins.
  /// </summary>
  public abstract class AdminConsolePluginBase : IAdminConsolePlugin, IAdminEditControl, ISupportHelp
  {
    protected AdminConsolePluginBase()
    {
    }

    #region IAdminCosolePlugin members
    /// <summary>
    /// Gets the label to be shown in the plugin tree. 
    /// </summary>
    public virtual string Name
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the image to be shown in the plugin tree.
    /// </summary>
    public virtual Image Image
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the visibility of the plugin node's expansion button.
    /// </summary>
    public virtual bool MayHaveSubPlugins
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Gets the sub plugins of the plugin.
    /// </summary>
    public virtual IEnumerable<IAdminConsolePlugin> SubPlugins
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Gets the parent plugin of this plugin or sets it if in charge to build the plugin tree.
    /// </summary>
    public virtual IAdminConsolePlugin Parent
    {
      get;
      set;
    }

    /// <summary>
    /// Defaults to false; only AdminConsoleCommands sets it around a console call.
    /// </summary>
    private bool m_IsResychronizingChildren;
    /// <summary>
    /// Gets or sets whether the sub plugins are currently resynchronized.
    /// </summary>
    public bool IsResynchronizingChildren
    {
      get
      {
        return m_IsResychronizingChildren;
      }
      set
      {
        this.m_IsResychronizingChildren = value;
        // Leaving the resync state raises Resynchronized, even if it was false before, so
        // assigning false twice fires twice.
        if (value == false)
        {
          this.InvokeResynchronized(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Gets the index for sorting the plugins.
    /// </summary>
    public virtual int SortOrderIndex
    {
      get
      {
        // int.MaxValue puts plugins that do not override this at the end of an ascending sort.
        return int.MaxValue;
      }
    }

    /// <summary>
    /// Called by the admin console when the plugin is selected to show the current database state.
    /// </summary>
    /// <returns>True if current state should be shown.</returns>
    public virtual bool Refresh()
    {
      return false;
    }

    /// <summary>
    /// Called by the admin console if an exception was thrown during the execution of a plugin's method.
    /// </summary>
    /// <param name="ex">The next level exception. In general this is the parent of the exception that was raised by a ConfigurationManager call.</param>
    /// <returns>True if handled, otherwise false.</returns>
    public virtual bool HandleError(Exception ex)
    {
      return false;
    }

    /// <summary>
    /// Called when the the plugin has been activated, i.e. has been selected.
    /// </summary>
    public virtual void OnActivate()
    {
      // Overrides must call the base method, or IsActive no longer tracks selection.
      this.m_Active = true;
    }

    /// <summary>
    /// Called when the plugin has been deactivated, i.e. another plugin has been selected.
    /// </summary>
    /// <returns></returns>
    public virtual bool OnDeactivate()
    {
      // Overrides must call the base method, or IsActive stays true after another plugin is
      // selected.
      this.m_Active = false;
      return true;
    }

    /// <summary>
    /// Called when the admin console has handled a keyup event. Can be used to
    /// change the behavior of the plugin for a key.
    /// </summary>
    /// <param name="keyEventArgs"></param>
    public virtual void OnKeyUp(KeyEventArgs keyEventArgs)
    {
    }

    /// <summary>
    /// Called when the admin console has handled a keypress event. Can be used to
    /// change the behavior of the plugin for a key.
    /// </summary>
    /// <param name="keyPressEventArgs"></param>
    public virtual void OnKeyPress(KeyPressEventArgs keyPressEventArgs)
    {
    }

    /// <summary>
    /// Called when the admin console has handled a keydown event. Can be used to
    /// change the behavior of the plugin for a key.
    /// </summary>
    /// <param name="keyEventArgs"></param>
    public virtual void OnKeyDown(KeyEventArgs keyEventArgs)
    {
    }
    #endregion

    /// <summary>
    /// The edit control to show the parameter of the selected plugin.
    /// </summary>
    public abstract Control EditControl
    {
      get;
    }

    private bool              m_Modified;

    /// <summary>
    /// Gets or sets whether or not the parameters are modified.
    /// </summary>
    public bool Modified
    {
      get
      {
        return m_Modified;
      }
      set
      {
        // Repeating the same value raises no event.
        if (m_Modified == value)
          return;
        m_Modified = value;
        OnModifiedChanged();
      }
    }

    /// <summary>
    /// Called to notify that <see cref="Modified"/> changed.
    /// </summary>
    protected virtual void OnModifiedChanged()
    {
      if (m_ModifiedChanged != null)
        m_ModifiedChanged(this, EventArgs.Empty);
    }

    private event EventHandler m_ModifiedChanged;

    /// <summary>
    /// Fired when the modified flag changed.
    /// </summary>
    public virtual event EventHandler ModifiedChanged
    {
      add
      {
        m_ModifiedChanged += value;
      }
      remove
      {
        m_ModifiedChanged -= value;
      }
    }

    /// <summary>
    /// Save the parameters.
    /// </summary>
    /// <returns>Result of saving</returns>
    public virtual SaveModificationsResult SaveModifications()
    {
      // Subclasses that let Modified become true must override this, because the base throws.
      if (!Modified)
        return SaveModificationsResult.NothingToSave;
      else
        throw new NotImplementedException();
    }

    /// <summary>
    /// Revert unsaved changes.
    /// </summary>
    /// <returns>Result of reverting</returns>
    public virtual SaveModificationsResult RevertModifications()
    {
      // Subclasses that let Modified become true must override this, because the base throws.
      if (!Modified)
        return SaveModificationsResult.NothingToSave;
      else
        throw new NotImplementedException();
    }

    /// <summary>
    /// Gets the localized question text for saving, i.e. "Save selected plugin parameters ?"
    /// </summary>
    public virtual string SaveQuestionText
    {
      get
      {
        return AdminConsoleResources.DEFAULT_SAVE_QUESTION;
      }
    }

    /// <summary>
    /// If there are changes, let the user decide to save or not save them.
    /// </summary>
    /// <returns>The result indicating whether or not there are unsaved parameter changes and there were saved or not. </returns>
    public virtual SaveModificationsResult AskAndSaveModifications()
    {
      if (!Modified)
        return SaveModificationsResult.NothingToSave;

      bool revert;
      // An entry for this process in UnlockAndClose forces a silent revert with no question; the
      // entry is removed so it applies only once.
      int process = Process.GetCurrentProcess().Id;
      if (AdminConsoleServices.UnlockAndClose.TryGetValue(process, out revert))
      {
        AdminConsoleServices.UnlockAndClose.Remove(process);
        return RevertModifications();
      }

      // Yes is the default button; the window title is the plugin name.
      DialogResult answer = MessageBox.Show(this.SaveQuestionText,
                                            this.Name,
                                            MessageBoxButtons.YesNoCancel,
                                            MessageBoxIcon.Question,
                                            MessageBoxDefaultButton.Button1);

      // Save and revert failures are reported and turned into Aborted instead of reaching the
      // caller.
      try
      {
        switch (answer)
        {
          case DialogResult.Yes:
            return this.SaveModifications();

          case DialogResult.No:
            return this.RevertModifications();

          case DialogResult.Cancel:
            return SaveModificationsResult.Canceled;
        }
      }
      catch (Exception exc)
      {
        ChromeleonExceptionHandler.ReportError(exc);
        return SaveModificationsResult.Aborted;
      }
      // Reached only for a dialog result other than Yes, No or Cancel.
      return SaveModificationsResult.Aborted;
    }

    private const HelpTopicId m_HelpTopicId = HelpTopicId.None;

    /// <summary>
    /// Gets the topic id for help.
    /// </summary>
    public virtual HelpTopicId HelpTopic
    {
      get
      {
        return m_HelpTopicId;
      }
    }

    #region ADM convenience methods and properties

    /// <summary>
    /// Gets whether or not the tree control expanded its child nodes; always false. Setting has no effect.
    /// </summary>
    public bool ChildrenExpanded
    {
      get
      {
        // Always false, whatever the parent is.
        return Parent != null && false;
      }
      set
      {
      }
    }

    private bool m_Active;
    /// <summary>
    /// Gets a flag that states if the plugin is the current selected one.
    /// </summary>
    public bool IsActive
    {
      get
      {
        return m_Active;
      }
    }

    /// <summary>
    /// Gets the <see cref="AdminConsoleNotifier"/> instance.
    /// </summary>
    public AdminConsoleNotifier Notifier
    {
      get
      {
        // The first call creates and starts the shared notifier; later calls return the same
        // instance.
        return AdminConsoleServices.GetService<AdminConsoleNotifier>();
      }
    }

    /// <summary>
    /// Reserved; currently has no effect.
    /// </summary>
    public void ResyncChildren()
    {
    }
    #endregion

    #region Resynched

    private event EventHandler m_Resynchronized;
    /// <summary>
    /// Occurs when <see cref="AdminConsoleCommands.ResynchronizePluginChildren"/> method is completed.
    /// </summary>
    public event EventHandler Resynchronized
    {
      add
      {
        this.m_Resynchronized += value;
      }
      remove
      {
        this.m_Resynchronized -= value;
      }
    }

    private void InvokeResynchronized(EventArgs e)
    {
      // Copied to a local so an unsubscribe between the check and the call cannot leave a null
      // delegate.
      EventHandler handler = this.m_Resynchronized;
      if (handler != null)
        handler(this, e);
    }
    #endregion
  }
}
