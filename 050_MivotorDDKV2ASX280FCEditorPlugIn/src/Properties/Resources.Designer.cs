namespace Mivotor.DDK.V2.ASX280FC.EditorPlugIn.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Mivotor.DDK.V2.ASX280FC.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The collect mode SawVertical cannot be used with the movement mode Continue..
        /// </summary>
        internal static string Collect_mode_movement_mode_incompatible {
            get {
                return ResourceManager.GetString("Collect_mode_movement_mode_incompatible", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only racks of the 10Pos_WPS, 22Pos_WPS and 40Pos_WPS group may follow this rack..
        /// </summary>
        internal static string Rack_combination_error_10PosWPS_22PosWPS_40PosWPSGroup {
            get {
                return ResourceManager.GetString("Rack_combination_error_10PosWPS_22PosWPS_40PosWPSGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A rack must be defined in the first position..
        /// </summary>
        internal static string Rack_combination_error_1st_not_used {
            get {
                return ResourceManager.GetString("Rack_combination_error_1st_not_used", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only racks of the 21Pos, 24Pos, 40Pos, 60Pos and 90Pos group may follow this rack..
        /// </summary>
        internal static string Rack_combination_error_21Pos_24Pos_40Pos_60Pos_90PosGroup {
            get {
                return ResourceManager.GetString("Rack_combination_error_21Pos_24Pos_40Pos_60Pos_90PosGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only 54Pos and 96Pos racks may follow this rack..
        /// </summary>
        internal static string Rack_combination_error_54Pos_96Pos {
            get {
                return ResourceManager.GetString("Rack_combination_error_54Pos_96Pos", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only another 96Pos_Foxy rack may follow this rack..
        /// </summary>
        internal static string Rack_combination_error_96PosFoxy {
            get {
                return ResourceManager.GetString("Rack_combination_error_96PosFoxy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A bottle may only follow a bottle..
        /// </summary>
        internal static string Rack_combination_error_bottle {
            get {
                return ResourceManager.GetString("Rack_combination_error_bottle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not all racks are defined..
        /// </summary>
        internal static string Rack_undefined_message1 {
            get {
                return ResourceManager.GetString("Rack_undefined_message1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose a rack type or NotUsed for every position..
        /// </summary>
        internal static string Rack_undefined_message2 {
            get {
                return ResourceManager.GetString("Rack_undefined_message2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rack undefined.
        /// </summary>
        internal static string Rack_undefined_title {
            get {
                return ResourceManager.GetString("Rack_undefined_title", resourceCulture);
            }
        }
    }
}
