// The strings of the panel buttons and the generic container (AcquityLaunchButtonResources.resx,
// TriPlusRSHResources.resx, GenericContainerResources.resx, Trace1300Resources.resx beside this file).
using System.Globalization;
using System.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Like every class in this file, nothing is loaded until a property is first read; each
    /// property then asks the cached manager for its one key.
    /// </summary>
    internal static class AcquityLaunchButtonResources
    {
        /// <summary>
        /// Null until ResourceManager is first read, then reused for every lookup.
        /// </summary>
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the embedded resource exactly. A mismatch shows up only
                // at the first GetString call, as MissingManifestResourceException, not when the
                // manager is created here.
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.AcquityLaunchButtonResources", typeof(AcquityLaunchButtonResources).Assembly);
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// Null means the thread's current UI culture is used. A value set here affects only this
        /// class's strings, not the other classes in this file.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string AcquityLaunchButtonControlName
        {
            get { return ResourceManager.GetString("AcquityLaunchButtonControlName", Culture); }
        }

        /// <summary>
        /// The same key exists in other classes, but each lookup goes through this class's own
        /// manager and file, so the texts can differ.
        /// </summary>
        internal static string Err_EmptyDevice
        {
            get { return ResourceManager.GetString("Err_EmptyDevice", Culture); }
        }

        internal static string Err_FailedToLaunchConsoleNotInstalled
        {
            get { return ResourceManager.GetString("Err_FailedToLaunchConsoleNotInstalled", Culture); }
        }

        internal static string Err_FailedToLaunchConsoleReasonUnknown
        {
            get { return ResourceManager.GetString("Err_FailedToLaunchConsoleReasonUnknown", Culture); }
        }

        internal static string Err_FrameworkInstallationMissing
        {
            get { return ResourceManager.GetString("Err_FrameworkInstallationMissing", Culture); }
        }

        /// <summary>
        /// Property names can change freely, but the key string must keep matching the resource
        /// entry, lower-case "version" included. The default lookup is case-sensitive and returns
        /// null for an unknown key.
        /// </summary>
        internal static string Err_WrongFrameworkversion
        {
            get { return ResourceManager.GetString("Err_WrongFrameworkversion", Culture); }
        }

        internal static string Info_NotConnected
        {
            get { return ResourceManager.GetString("Info_NotConnected", Culture); }
        }

        internal static string Info_SimulationMode
        {
            get { return ResourceManager.GetString("Info_SimulationMode", Culture); }
        }

        /// <summary>
        /// Three classes here have a MessageBoxCaption; each resolves against its own resource
        /// file.
        /// </summary>
        internal static string MessageBoxCaption
        {
            get { return ResourceManager.GetString("MessageBoxCaption", Culture); }
        }
    }

    /// <summary>
    /// Same lazy pattern for a second button. Its Err_EmptyDevice, Info_NotConnected and
    /// Info_PleaseWait are separate entries from the same-named ones elsewhere.
    /// </summary>
    internal static class TriPlusRSHResources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Created on first use; the name must match the embedded resource, as in the class
                // above.
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.TriPlusRSHResources", typeof(TriPlusRSHResources).Assembly);
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// Independent of the other classes' Culture values.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string Err_EmptyDevice
        {
            get { return ResourceManager.GetString("Err_EmptyDevice", Culture); }
        }

        internal static string Err_LoadingTriPlusRSH
        {
            get { return ResourceManager.GetString("Err_LoadingTriPlusRSH", Culture); }
        }

        internal static string Err_VirtualTerminalControlDisable
        {
            get { return ResourceManager.GetString("Err_VirtualTerminalControlDisable", Culture); }
        }

        internal static string Info_NotConnected
        {
            get { return ResourceManager.GetString("Info_NotConnected", Culture); }
        }

        internal static string Info_PleaseWait
        {
            get { return ResourceManager.GetString("Info_PleaseWait", Culture); }
        }

        internal static string MessageBoxCaption
        {
            get { return ResourceManager.GetString("MessageBoxCaption", Culture); }
        }

        /// <summary>
        /// The control's display name, read by the same on-demand lookup.
        /// </summary>
        internal static string TriPlusRSHButtonControlName
        {
            get { return ResourceManager.GetString("TriPlusRSHButtonControlName", Culture); }
        }
    }

    /// <summary>
    /// The only class in this file with neither a control-name nor a MessageBoxCaption entry.
    /// </summary>
    internal static class GenericContainerResources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Same on-demand creation; the base name selects this class's own resource file.
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.GenericContainerResources", typeof(GenericContainerResources).Assembly);
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// Null means the current UI culture; setting it changes only these four strings.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string Err_EmptyDevice
        {
            get { return ResourceManager.GetString("Err_EmptyDevice", Culture); }
        }

        internal static string Err_InitializingGenericContainerUI
        {
            get { return ResourceManager.GetString("Err_InitializingGenericContainerUI", Culture); }
        }

        internal static string Err_LoadingAssemblies
        {
            get { return ResourceManager.GetString("Err_LoadingAssemblies", Culture); }
        }

        internal static string Info_PleaseWait
        {
            get { return ResourceManager.GetString("Info_PleaseWait", Culture); }
        }
    }

    /// <summary>
    /// The only class here with DialogTitle and Error_SendCommand entries.
    /// </summary>
    internal static class Trace1300Resources
    {
        private static ResourceManager s_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Built on first use from this class's own base name.
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300Resources", typeof(Trace1300Resources).Assembly);
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// Independent of the other classes' Culture values.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string DialogTitle
        {
            get { return ResourceManager.GetString("DialogTitle", Culture); }
        }

        internal static string Err_EmptyDevice
        {
            get { return ResourceManager.GetString("Err_EmptyDevice", Culture); }
        }

        internal static string Err_LoadingTrace1300
        {
            get { return ResourceManager.GetString("Err_LoadingTrace1300", Culture); }
        }

        /// <summary>
        /// The key uses the prefix "Error_" where the others use "Err_". It must stay exactly as
        /// the resource file spells it, or the property returns null.
        /// </summary>
        internal static string Error_SendCommand
        {
            get { return ResourceManager.GetString("Error_SendCommand", Culture); }
        }

        internal static string Info_NotConnected
        {
            get { return ResourceManager.GetString("Info_NotConnected", Culture); }
        }

        internal static string MessageBoxCaption
        {
            get { return ResourceManager.GetString("MessageBoxCaption", Culture); }
        }

        /// <summary>
        /// The control's display name for this button.
        /// </summary>
        internal static string Trace1300ButtonControlName
        {
            get { return ResourceManager.GetString("Trace1300ButtonControlName", Culture); }
        }
    }
}
