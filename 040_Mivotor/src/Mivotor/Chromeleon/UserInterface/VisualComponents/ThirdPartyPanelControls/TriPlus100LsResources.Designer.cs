using System.Globalization;
using System.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class TriPlus100LsResources
    {
        private static ResourceManager resourceMan; /// <summary>
                                                    ///   Returns the cached ResourceManager instance used by this class.
                                                    /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.TriPlus100LS.TriPlus100LsResources", typeof(TriPlus100LsResources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        private static CultureInfo resourceCulture; /// <summary>
                                                    ///   Overrides the current thread's CurrentUICulture property for all
                                                    ///   resource lookups using this strongly typed resource class.
                                                    /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal TriPlus100LsResources()
        {
        }

        internal static string CommandTypeDescription
        {
            get
            {
                return ResourceManager.GetString("CommandTypeDescription", resourceCulture);
            }
        }

        internal static string CommandTypeDisplayName
        {
            get
            {
                return ResourceManager.GetString("CommandTypeDisplayName", resourceCulture);
            }
        }

        internal static string Err_EmptyDevice
        {
            get
            {
                return ResourceManager.GetString("Err_EmptyDevice", resourceCulture);
            }
        }

        internal static string Err_LoadingTriPlus100Ls
        {
            get
            {
                return ResourceManager.GetString("Err_LoadingTriPlus100Ls", resourceCulture);
            }
        }

        internal static string Err_VirtualTerminalControlDisable
        {
            get
            {
                return ResourceManager.GetString("Err_VirtualTerminalControlDisable", resourceCulture);
            }
        }

        internal static string Info_NotConnected
        {
            get
            {
                return ResourceManager.GetString("Info_NotConnected", resourceCulture);
            }
        }

        internal static string Info_PleaseWait
        {
            get
            {
                return ResourceManager.GetString("Info_PleaseWait", resourceCulture);
            }
        }

        internal static string MessageBoxCaption
        {
            get
            {
                return ResourceManager.GetString("MessageBoxCaption", resourceCulture);
            }
        }

        internal static string TriPlus100LsButtonControlName
        {
            get
            {
                return ResourceManager.GetString("TriPlus100LsButtonControlName", resourceCulture);
            }
        }
    }
}
