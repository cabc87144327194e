namespace Mivotor.Chromeleon.Data.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the names of the
    ///   electronic signature values in formatted exports.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ElectronicSignatureResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ElectronicSignatureResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.Properties.ElectronicSignatureResources", typeof(ElectronicSignatureResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ElectronicSignature.
        /// </summary>
        internal static string SignatureNodeName {
            get {
                return ResourceManager.GetString("SignatureNodeName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ElectronicSignature.
        /// </summary>
        internal static string SignatureNodeType {
            get {
                return ResourceManager.GetString("SignatureNodeType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Signature Status.
        /// </summary>
        internal static string SignStatus_DisplayName {
            get {
                return ResourceManager.GetString("SignStatus_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submitted By.
        /// </summary>
        internal static string SubmitOperator_DisplayName {
            get {
                return ResourceManager.GetString("SubmitOperator_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Time.
        /// </summary>
        internal static string SubmitTime_DisplayName {
            get {
                return ResourceManager.GetString("SubmitTime_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Submit Comment.
        /// </summary>
        internal static string SubmitComment_DisplayName {
            get {
                return ResourceManager.GetString("SubmitComment_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reviewed By.
        /// </summary>
        internal static string ReviewOperator_DisplayName {
            get {
                return ResourceManager.GetString("ReviewOperator_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Review Time.
        /// </summary>
        internal static string ReviewTime_DisplayName {
            get {
                return ResourceManager.GetString("ReviewTime_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Review Comment.
        /// </summary>
        internal static string ReviewComment_DisplayName {
            get {
                return ResourceManager.GetString("ReviewComment_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approved By.
        /// </summary>
        internal static string ApproveOperator_DisplayName {
            get {
                return ResourceManager.GetString("ApproveOperator_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approve Time.
        /// </summary>
        internal static string ApproveTime_DisplayName {
            get {
                return ResourceManager.GetString("ApproveTime_DisplayName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Approve Comment.
        /// </summary>
        internal static string ApproveComment_DisplayName {
            get {
                return ResourceManager.GetString("ApproveComment_DisplayName", resourceCulture);
            }
        }
    }
}
