using Mivotor.Chromeleon.Help;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// Provides methods to control the behavior of the admin console.
  /// </summary>
  public static class AdminConsoleCommands
  {
    private static IAdminConsole s_CurrentConsole;

    /// <summary>
    /// Register the console as the current console. This will be excecuted in the Admin Console constructor.
    /// </summary>
    /// <param name="console">The console to use as the current one.</param>
    public static void Register(IAdminConsole console)
    {
      // The last registered console wins; passing null turns every command below into a no-op.
      s_CurrentConsole = console;
    }
    /// <summary>
    /// Select a plugin.
    /// </summary>
    /// <param name="pluginPath">The plugin path of the plugin.</param>
    /// <param name="delayLoadEditor">True to delay loading the editor or false to load it with selecting the plugin.</param>
    /// <returns>False if the plugin cannot be selected because it is not visible or true if the plugin was selected.</returns>
    public static bool SelectPlugin(bool delayLoadEditor, params IAdminConsolePlugin[] pluginPath)
    {
      // With no registered console nothing can be selected, so false is returned rather than
      // throwing.
      if (s_CurrentConsole == null)
      {
        return false;
      }
      return s_CurrentConsole.SelectPlugin(delayLoadEditor, pluginPath);
    }

    /// <summary>
    /// Select a plugin with delay loading the editor
    /// </summary>
    /// <param name="pluginPath">The plugin path of the plugin.</param>
    /// <returns>False if the plugin cannot be selected because it is not visible or true if the plugin was selected.</returns>
    public static bool SelectPlugin(params IAdminConsolePlugin[] pluginPath)
    {
      if (s_CurrentConsole == null)
      {
        return false;
      }
      // This overload always delays loading the editor.
      return s_CurrentConsole.SelectPlugin(true, pluginPath);
    }

    /// <summary>
    /// Expands a plugin in the plugin tree of the admin console.
    /// </summary>
    /// <param name="pluginPath">The plugin path of the plugin.</param>
    public static void ExpandPlugin(params IAdminConsolePlugin[] pluginPath)
    {
      if (s_CurrentConsole == null)
      {
        return;
      }
      s_CurrentConsole.ExpandPlugin(pluginPath);
    }

    /// <summary>
    /// Re-creates the child plugins of the specified plugin.
    /// </summary>
    /// <param name="plugin">The plugin.</param>
    public static void ResynchronizePluginChildren(IAdminConsolePlugin plugin)
    {
      // No console means no resynchronization and the flag is left untouched.
      if (s_CurrentConsole == null)
      {
        return;
      }
      // The flag brackets the console call; resetting it to false raises the plugin's
      // Resynchronized event. If the console call throws, the flag stays true and the event is not
      // raised.
      plugin.IsResynchronizingChildren = true;
      s_CurrentConsole.ResynchronizePluginChildren(plugin);
      plugin.IsResynchronizingChildren = false;
    }

    /// <summary>
    /// Gets the help manager of the current <see cref="IAdminConsole"/>.
    /// </summary>
    public static HelpManager HelpManager
    {
      get
      {
        if (s_CurrentConsole != null)
        {
          return s_CurrentConsole.HelpManager;
        }

        return null;
      }
    }

    /// <summary>
    /// Display help for the given control and topic id.
    /// </summary>
    /// <param name="control">The control that requests help.</param>
    /// <param name="topic">The HelpTopicId</param>
    public static void ShowHelp(Control control, HelpTopicId topic)
    {
      if (s_CurrentConsole == null)
      {
        return;
      }

      // Resolves to the IAdminConsole extension, which shows the index for an unknown topic.
      s_CurrentConsole.ShowHelp(control, topic);
    }

    /// <summary>
    /// For internal use!
    /// </summary>
    public static string StatusBarText
    {
      get
      {
        // Returns null rather than an empty string when no console is registered.
        if (s_CurrentConsole == null)
          return null;

        return s_CurrentConsole.StatusBarText;
      }
      set
      {
        // Values written while no console is registered are dropped.
        if (s_CurrentConsole == null)
          return;

        s_CurrentConsole.StatusBarText = value;
      }
    }

    /// <summary>
    /// Show an editor view.
    /// </summary>
    /// <param name="view">The view to show.</param>
    public static void ShowEditorView(Control view)
    {
      if (s_CurrentConsole == null)
        return;
      s_CurrentConsole.ShowEditorView(view);
    }
  }
}
