using Mivotor.Chromeleon.Help;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
	/// <summary>
	/// Each <see cref="IAdminConsolePlugin"/> used in the Admin-Console have to implement the IAdminConsole interface and should
	/// store the instance in a static property. Per convention, the property is named Console and is placed as static property
	/// directly into the plugin class.
	/// </summary>
	public interface IAdminConsole
	{
		/// <summary>
		/// Select the given plugin. This means, that the hierarchy to the given plugin is displayed in the tree view and its edit control
		/// is shown.
		/// </summary>
		/// <param name="delayLoadEditor">
		/// If <b>true</b>, the edit control is not visibly loaded, yet. The selected plugin's initialization according to
		/// <see cref="IAdminEditControl.OnActivate"/> is done lazily.
		/// </param>
		/// <param name="pluginPath">The plugin hierarchy path.</param>
		/// <returns>Returns false, if a plugin path was specified not describing a valid hierarchy.</returns>
		bool SelectPlugin(bool delayLoadEditor, params IAdminConsolePlugin[] pluginPath);

		/// <summary>
		/// Expand the plugin hierarchy to the given plugin.
		/// </summary>
		/// <param name="pluginPath">The plugin hierarchy path.</param>
		void ExpandPlugin(params IAdminConsolePlugin[] pluginPath);

		/// <summary>
		/// The help manager singleton.
		/// </summary>
		HelpManager HelpManager { get; }

		/// <summary>
		/// Resynchronize a plugin's children due to a changed condition.
		/// </summary>
		/// <param name="plugin">The plugin.</param>
		void ResynchronizePluginChildren(IAdminConsolePlugin plugin);
		
		/// <summary>
		/// Return the active plugin, or sets a new one.
		/// </summary>
		/// <see cref="SelectPlugin"/>		
		IAdminConsolePlugin ActivePlugin { get; set; }

		/// <summary>
		/// Shows the editor view to the user.
		/// </summary>
		void ShowEditorView(Control view);

		/// <summary>
		/// Sets the status bar text the user will see in his user interaface.
		/// </summary>
		string StatusBarText { get; set; }

		/// <summary>
		/// Sets the user info text the user will see in their user interface.
		/// </summary>
		string StatusBarUserInfoText { get; set; }
		
	}
}
