// The strings of the instrument control framework panel controls (ICFPanelResources.resx and
// ICFSoftConfigResources.resx beside this file).
using System.Globalization;
using System.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Each property reads one fixed key from the lazily created manager, using Culture. An unknown
    /// key gives null rather than an exception. A base name that matches no embedded resource
    /// throws MissingManifestResourceException on the first read.
    /// </summary>
    internal static class ICFPanelResources
    {
        /// <summary>
        /// Null until ResourceManager is first read; nothing here resets it afterwards.
        /// </summary>
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must equal the embedded resource's full name: namespace plus file
                // name without the .resx extension.
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.ICFPanelResources", typeof(ICFPanelResources).Assembly);
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// Null by default, so GetString falls back to the current thread's UI culture. Setting it
        /// switches every property of this class at once.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string Err_EmptyDevice { get { return ResourceManager.GetString("Err_EmptyDevice", Culture); } }
        internal static string Err_InitializingICFStatusUI { get { return ResourceManager.GetString("Err_InitializingICFStatusUI", Culture); } }
        internal static string Err_LoadingICFAssemblies { get { return ResourceManager.GetString("Err_LoadingICFAssemblies", Culture); } }
        internal static string Info_PleaseWait { get { return ResourceManager.GetString("Info_PleaseWait", Culture); } }
    }

    /// <summary>
    /// Same lazy pattern, but with its own manager and Culture. Setting one class's Culture leaves
    /// the other alone, and same-named keys such as Err_EmptyDevice or Info_PleaseWait may read
    /// different texts.
    /// </summary>
    internal static class ICFSoftConfigResources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.ICFSoftConfigResources", typeof(ICFSoftConfigResources).Assembly);
                return s_ResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Err_EmptyDevice { get { return ResourceManager.GetString("Err_EmptyDevice", Culture); } }
        internal static string Err_InitializingICFSoftConfigUI { get { return ResourceManager.GetString("Err_InitializingICFSoftConfigUI", Culture); } }
        internal static string Err_LoadingICFAssemblies { get { return ResourceManager.GetString("Err_LoadingICFAssemblies", Culture); } }
        internal static string Info_PleaseWait { get { return ResourceManager.GetString("Info_PleaseWait", Culture); } }
    }
}
