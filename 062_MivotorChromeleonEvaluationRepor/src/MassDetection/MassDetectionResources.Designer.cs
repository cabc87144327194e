namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class MassDetectionResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal MassDetectionResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection.MassDetectionResource" +
                            "s", typeof(MassDetectionResources).Assembly);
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

		internal static string ADDUCT_MASSES_HEADER {
			get {
				return ResourceManager.GetString("ADDUCT_MASSES_HEADER", resourceCulture);
			}
		}

		internal static string ADDUCT_MASSES_NAME {
			get {
				return ResourceManager.GetString("ADDUCT_MASSES_NAME", resourceCulture);
			}
		}

		internal static string ADDUCTS_HEADER {
			get {
				return ResourceManager.GetString("ADDUCTS_HEADER", resourceCulture);
			}
		}

		internal static string ADDUCTS_NAME {
			get {
				return ResourceManager.GetString("ADDUCTS_NAME", resourceCulture);
			}
		}

		internal static string CHEMICAL_FORMULA_AND_ADDUCT_MASSES_HEADER {
			get {
				return ResourceManager.GetString("CHEMICAL_FORMULA_AND_ADDUCT_MASSES_HEADER", resourceCulture);
			}
		}

		internal static string CHEMICAL_FORMULA_AND_ADDUCT_MASSES_NAME {
			get {
				return ResourceManager.GetString("CHEMICAL_FORMULA_AND_ADDUCT_MASSES_NAME", resourceCulture);
			}
		}

		internal static string CHEMICAL_FORMULA_AND_ADDUCTS_HEADER {
			get {
				return ResourceManager.GetString("CHEMICAL_FORMULA_AND_ADDUCTS_HEADER", resourceCulture);
			}
		}

		internal static string CHEMICAL_FORMULA_AND_ADDUCTS_NAME {
			get {
				return ResourceManager.GetString("CHEMICAL_FORMULA_AND_ADDUCTS_NAME", resourceCulture);
			}
		}

		internal static string CHOICE_LIST_OUTPUTFORMAT_MULTILINE {
			get {
				return ResourceManager.GetString("CHOICE_LIST_OUTPUTFORMAT_MULTILINE", resourceCulture);
			}
		}

		internal static string CHOICE_LIST_OUTPUTFORMAT_SINGLELINE {
			get {
				return ResourceManager.GetString("CHOICE_LIST_OUTPUTFORMAT_SINGLELINE", resourceCulture);
			}
		}

		internal static string DETECTED_MASS_ACCURACIES_HEADER {
			get {
				return ResourceManager.GetString("DETECTED_MASS_ACCURACIES_HEADER", resourceCulture);
			}
		}

		internal static string DETECTED_MASS_ACCURACIES_NAME {
			get {
				return ResourceManager.GetString("DETECTED_MASS_ACCURACIES_NAME", resourceCulture);
			}
		}

		internal static string DETECTED_MASSES_HEADER {
			get {
				return ResourceManager.GetString("DETECTED_MASSES_HEADER", resourceCulture);
			}
		}

		internal static string DETECTED_MASSES_NAME {
			get {
				return ResourceManager.GetString("DETECTED_MASSES_NAME", resourceCulture);
			}
		}

		internal static string MASS_DETECTED_FORMULAS_HEADER {
			get {
				return ResourceManager.GetString("MASS_DETECTED_FORMULAS_HEADER", resourceCulture);
			}
		}

		internal static string MASS_DETECTED_FORMULAS_NAME {
			get {
				return ResourceManager.GetString("MASS_DETECTED_FORMULAS_NAME", resourceCulture);
			}
		}

		internal static string MASS_DETECTED_HEADER {
			get {
				return ResourceManager.GetString("MASS_DETECTED_HEADER", resourceCulture);
			}
		}

		internal static string MASS_DETECTED_NAME {
			get {
				return ResourceManager.GetString("MASS_DETECTED_NAME", resourceCulture);
			}
		}
	}
}
