namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UnidentifiedPeakGroupVariableResources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UnidentifiedPeakGroupVariableResources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ( object.ReferenceEquals( resourceMan, null ) )
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager( "Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup.UnidentifiedPeakGroupVariableResources", typeof( UnidentifiedPeakGroupVariableResources ).Assembly );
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
        internal static global::System.Globalization.CultureInfo Culture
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

        /// <summary>
        ///   Looks up a localized string similar to Invalid unidentified peak group encountered during runtime..
        /// </summary>
        internal static string ERR_NO_UI_PEAK_GROUP
        {
            get
            {
                return ResourceManager.GetString( "ERR_NO_UI_PEAK_GROUP", resourceCulture );
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unidentified peak group is not part of the processing method at runtime..
        /// </summary>
        internal static string ERR_UI_PEAK_GROUP_NOT_PART_OF_PROCESSINGMETHOD
        {
            get
            {
                return ResourceManager.GetString( "ERR_UI_PEAK_GROUP_NOT_PART_OF_PROCESSINGMETHOD", resourceCulture );
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unidentified peak group.
        /// </summary>
        internal static string NAME_UI_PEAK_GROUP_CATEGORY
        {
            get
            {
                return ResourceManager.GetString( "NAME_UI_PEAK_GROUP_CATEGORY", resourceCulture );
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        internal static string NUMBER
        {
            get
            {
                return ResourceManager.GetString( "NUMBER", resourceCulture );
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        internal static string NUMBER_HEADER
        {
            get
            {
                return ResourceManager.GetString( "NUMBER_HEADER", resourceCulture );
            }
        }
    }
}
