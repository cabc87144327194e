using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
	/// <summary>
	/// The root of all plugin hierarchies.
	/// <see cref="RootPlugins"/> represents a collection of top-level plugins in the Admin Console. Plugins may subscribe
	/// to the <see cref="RootPluginsChanged"/> event in order to be notified about root-level plugins changing at runtime.
	/// </summary>
	/// <see cref="RootPlugins"/>
	/// <see cref="RootPluginsChanged"/>
	public interface IAdminConsolePluginRoot
	{
		/// <summary>
		/// All root-level plugins of the Admin Console.
		/// </summary>
		IEnumerable<IAdminConsolePlugin> RootPlugins { get; }

		/// <summary>
		/// Sent after an update of the <see cref="RootPlugins"/>.
		/// </summary>
		event EventHandler RootPluginsChanged;
	}
}
