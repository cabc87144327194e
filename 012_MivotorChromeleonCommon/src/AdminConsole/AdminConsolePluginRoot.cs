using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// Used to initialize the admin console root plugin.
  /// </summary>
  public class AdminConsolePluginRoot : IAdminConsolePluginRoot
  {
    private List<IAdminConsolePlugin> m_RootPlugins;
    private bool                      m_PluginsAreInitializingInternal;
    private bool                      m_PluginsAreInitialized;

    /// <summary>
    /// Gets the root plugins.
    /// </summary>
    public IEnumerable<IAdminConsolePlugin> RootPlugins
    {
      get
      {
        // The internal flag keeps a setter called from InitPluginsIfNotInitialized from raising
        // RootPluginsChanged.
        if (!m_PluginsAreInitialized)
        {
          m_PluginsAreInitializingInternal = true;
          try
          {
            InitPluginsIfNotInitialized();
            // Set only on success, so a throwing initializer is retried on the next read.
            m_PluginsAreInitialized = true;
          }
          finally
          {
            m_PluginsAreInitializingInternal = false;
          }
        }

        return m_RootPlugins;
      }
      set
      {
        // Any assignment, even null, counts as initialized, so the initializer will not run
        // afterwards.
        m_PluginsAreInitialized = true;
        if (m_RootPlugins == value)
          return;

        // The list is copied, so later changes to the caller's collection are not seen.
        m_RootPlugins = value != null ? new List<IAdminConsolePlugin>(value) : null;

        if (!m_PluginsAreInitializingInternal)
          OnRootPluginsChanged(EventArgs.Empty);
      }
    }

    // can't be abstract because VS designer cannot create an instance of this object if it
    // is abstract
    /// <summary>
    /// For internal use.
    /// </summary>
    protected virtual void InitPluginsIfNotInitialized()
    {
    }

    private event EventHandler m_RootPluginsChanged;
    /// <summary>
    /// For internal use.
    /// </summary>
    public event EventHandler RootPluginsChanged
    {
      add
      {
        m_RootPluginsChanged += value;
      }
      remove
      {
        m_RootPluginsChanged -= value;
      }
    }
    /// <summary>
    /// For internal use.
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnRootPluginsChanged(EventArgs e)
    {
      if (m_RootPluginsChanged != null)
        m_RootPluginsChanged(this, e);
    }
  }
}
