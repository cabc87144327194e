namespace Brimerel.TriPlusII.Properties {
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
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((object.ReferenceEquals(resourceMan, null))) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.TriPlusII.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string DoubleTextBox_Out_Of_Range {
            get {
                return ResourceManager.GetString("DoubleTextBox_Out_Of_Range", resourceCulture);
            }
        }

        internal static string DoubleTextBox_ValidateError {
            get {
                return ResourceManager.GetString("DoubleTextBox_ValidateError", resourceCulture);
            }
        }

        internal static string IntegerTextBox_Out_Of_Range {
            get {
                return ResourceManager.GetString("IntegerTextBox_Out_Of_Range", resourceCulture);
            }
        }

        internal static string IntegerTextBox_ValidateError {
            get {
                return ResourceManager.GetString("IntegerTextBox_ValidateError", resourceCulture);
            }
        }

        internal static string IPAddressControl_ValidateError {
            get {
                return ResourceManager.GetString("IPAddressControl_ValidateError", resourceCulture);
            }
        }

        internal static string ValidateError_Title {
            get {
                return ResourceManager.GetString("ValidateError_Title", resourceCulture);
            }
        }
    }
}
