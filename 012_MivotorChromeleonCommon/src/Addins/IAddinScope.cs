using System;
using MonoAddins = Mono.Addins;

namespace Mivotor.Chromeleon.Common.Addins
{
    /// <summary>
    /// Scope for the add-in infrastructure. Disposing it ends the scope. Initialize settles the
    /// configuration directory only once, so a later call with another directory keeps the first
    /// one.
    /// </summary>
    public interface IAddinScope : IDisposable
    {
        /// <summary>
        /// Initializes the Chromeleon Mono.Addins framework. Establishes use of the given user and system XML configuration files
        /// for persistence of installation details. Registers the Chromeleon built-in objectmodel addins.
        /// </summary>
        /// <param name="configurationDirectory">
        /// When null, the current configuration directory is used. Otherwise sets up the Chromeleon addin infrastructure to use the
        /// given directory. This setting is ignored if the configuration directory has already been set.
        /// </param>
        /// <param name="updateRegistry">
        /// On first Initialize call, determines whether the infrastructure uses addins as installed or obtain the addins from the
        /// configuration files.
        /// </param>
        void Initialize(string configurationDirectory, bool updateRegistry);        
    }
}
