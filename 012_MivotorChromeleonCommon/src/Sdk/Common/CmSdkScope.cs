// Written from its callers in 005 (ShellApplication) and 063 (Program): the scope in which the SDK's callers (add-ins,
// programs started beside the client) resolve the client's assemblies from its folder.
using System;
using System.IO;
using System.Reflection;

namespace Brimerel.Chromeleon.Sdk.Common
{
    /// <summary>
    /// While the scope is open, an assembly the process cannot find is loaded from the client's folder (the folder
    /// given, or that of the program). Disposing the scope ends it.
    /// </summary>
    public sealed class CmSdkScope : IDisposable
    {
        private readonly string m_AssemblyFolder;
        private bool m_Disposed;

        public CmSdkScope()
            : this(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(CmSdkScope).Assembly).Location), false, false)
        {
        }

        /// <param name="assemblyFolder">The client's folder.</param>
        /// <param name="preloadAssemblies">Loads every assembly of the folder now.</param>
        /// <param name="failOnLoadError">A preloaded assembly that does not load ends the constructor with its error.</param>
        public CmSdkScope(string assemblyFolder, bool preloadAssemblies, bool failOnLoadError)
        {
            if (assemblyFolder == null)
            {
                throw new ArgumentNullException("assemblyFolder");
            }

            m_AssemblyFolder = assemblyFolder;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            if (preloadAssemblies)
            {
                foreach (string file in Directory.GetFiles(m_AssemblyFolder, "*.dll"))
                {
                    try
                    {
                        Assembly.LoadFrom(file);
                    }
                    catch (Exception ex) when (!failOnLoadError && (ex is BadImageFormatException || ex is FileLoadException))
                    {
                    }
                }
            }
        }

        public void Dispose()
        {
            if (!m_Disposed)
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
                m_Disposed = true;
            }
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string file = Path.Combine(m_AssemblyFolder, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }
    }
}
