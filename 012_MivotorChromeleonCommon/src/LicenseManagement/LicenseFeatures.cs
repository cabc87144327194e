#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.Common.Properties;

#endregion   

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// Contains the core string constants that define the license features
    /// </summary>
    public class LicenseFeatures
    {
        private const string DisplayNameSuffix = "_DisplayName";
        private const string DescriptionSuffix = "_Description";

        /// <summary>
        /// Feature representing InstrumentController
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string InstrumentController = "InstrumentController";

        /// <summary>
        /// Feature for instrument device development kit
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string DDKDeveloper = "DDKDeveloper";

        /// <summary>
        /// Feature for a Class-1 CPS License for an MS Instrument
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Count)]
        public const string InstrumentClassOne = "InstrumentClassOne";

        /// <summary>
        /// Feature for a Class-2 CPS License for an MS Instrument
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Count)]
        public const string InstrumentClassTwo = "InstrumentClassTwo";

        /// <summary>
        /// Feature for a Class-3 CPS License for an MS Instrument
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Count)]
        public const string InstrumentClassThree = "InstrumentClassThree";

        /// <summary>
        /// Feature for 3D data acquisition
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string ThreeDimensionalDataAcquisition = "ThreeDimensionalDataAcquisition";

        /// <summary>
        /// Feature for IC Control SE
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string IC_Control_SE = "IC_Control_SE";

        /// <summary>
        /// Feature for the ICS 2x00 gradient generation module
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string ICS_2x00_GradientGeneration = "ICS_2x00_GradientGeneration";

        /// <summary>
        /// Feature representing the DataClient
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string DataClient = "DataClient";
        
        /// <summary>
        /// Feature for instrument control
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string InstrumentOperation = "InstrumentOperation";

        /// <summary>
        /// Feature for Compliance tools (Auditing, E-Signature)
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string ComplianceTools = "ComplianceTools";

        /// <summary>
        /// This flag is only relevant for Chromeleon 6.8!!
        /// Chromeleon 7 no longer supports the legacy report designer.
        /// Feature for advanced features in Report Designer
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string ReportDesignerPro = "ReportDesignerPro";
        
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string VirtualColumnIsocratic = "VirtualColumnIsocratic";

        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string VirtualColumnLinearGradient = "VirtualColumnLinearGradient";

        /// <summary>
        /// SDK (Client-Service) development (Chroneleon-Software-Kit)
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string SdkDeveloper = "SdkDeveloper";

        /// <summary>
        /// SDK (Client-Service) runtime (Chroneleon-Software-Kit)
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string SdkRuntime = "SdkRuntime";

        /// <summary>
        /// Chromeleon MS Framework (CrossLynx) Feature for GC-MS, SQ-MS and TQ-MS devices. (CrossLynx)
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string SqTqGcMsDataAcquisition = "SqTqGcMsDataAcquisition";

        /// <summary>
        /// Chromeleon MS Framework (CrossLynx) Feature for LC-MS devices.
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string LcMsDataAcquisition = "LcMsDataAcquisition";

        /// <summary>
        /// Fraction collection support for Vanquish and Mivotor-Series LC instruments and MS data
        /// handling.
        /// </summary>
        [Feature(FeatureCategory.ServerFeature, FeatureType.Flag)]
        public const string FractionCollection = "FractionCollection";
        
        /// <summary>
        /// Chromeleon's Standard Instrument Integrator (Component-View)
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string StandardInstrumentIntegration = "StandardInstrumentIntegration";

        /// <summary>
        /// Non Target MS data processing (NTA Application) (MS-View)
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string NonTargetedMsDataProcessing = "NonTargetedMsDataProcessing";

        /// <summary>
        /// Enables XPosure (Terminal-Services). Not part of the core features!
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string XPSOperation = "XPSOperation";

        /// <summary>
        /// Feature for Intact Protein Deconvolution
        /// </summary>
        [Feature(FeatureCategory.ClientFeature, FeatureType.Flag)]
        public const string IntactProteinDeconvolution = "IntactProteinDeconvolution";

        /// <summary>
        /// Maps each feature constant's field name to its Feature attribute; filled once in the
        /// static constructor and read-only afterwards.
        /// </summary>
        static readonly Dictionary<string, FeatureAttribute> s_FieldDict;

        /// <summary>
        /// These features are no core features but are listed by <see cref="FeatureSet.GetKnownFeatureNames"/>. 
        /// </summary>
        static readonly string[] s_NonCoreFeature = new string[] { XPSOperation };


        /// <summary>
        /// Reflects over the public fields and registers every one that carries a Feature
        /// attribute. Keys are field names, so a constant whose value differs from its field name
        /// would be found under the field name only.
        /// </summary>
        static LicenseFeatures()
        {
            var type = typeof(LicenseFeatures);
            s_FieldDict = new Dictionary<string, FeatureAttribute>();

            // GetFields returns public fields only, so a private constant with the attribute would
            // not be registered.
            foreach (var fieldInfo in type.GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(FeatureAttribute)) as FeatureAttribute;

                if (attribute != null)
                {
                    // Add throws on a duplicate key, but field names in one class are unique.
                    s_FieldDict.Add(fieldInfo.Name, attribute);
                }
            }
        }

        /// <summary>
        /// Create a LicenseFlagAssignments object with CHARGED FLAGS =  ZERO 
        /// based on <see cref="LicenseFeatures"/>.
        /// </summary>
        /// <returns>A <see cref="LicenseFlagAssignments"/> object</returns>
        public static LicenseFlagAssignments CreateEmptyLicenseFlagAssignments()
        {
            // Covers every known feature, client and server alike, each set to 0.
            var flagAssignments = new LicenseFlagAssignments();

            foreach (var featureId in GetKnownFeatureIds())
            {
                flagAssignments[featureId] = 0;
            }

            return flagAssignments;
        }

        /// <summary>
        /// Create a LicenseFlagAssignments object with CHARGED FLAGS = ONE based on <see cref="LicenseFeatures"/> client features.
        /// </summary>
        /// <remarks>
        /// This creates a set of flags which represents a complete Chromeleon license installation. To reduce unnecessary traffic
        /// the server will automatically filter non-available features by comparing it with the available server features.
        /// </remarks>
        /// <returns>A <see cref="LicenseFlagAssignments"/> object.</returns>
        public static LicenseFlagAssignments CreateClientFeaturesLicenseFlagAssignments()
        {
            // Client features only. Core features are set to 1 and non-core ones to 0, so a
            // non-core feature is listed without being charged.
            var flagAssignments = new LicenseFlagAssignments();

            foreach (var featureId in GetKnownFeatureIds(FeatureCategory.ClientFeature))
            {                
                flagAssignments[featureId] = IsNonCoreFeature(featureId) ? 0 : 1;
            }

            return flagAssignments;
        }

        /// <summary>
        /// Linear scan of a short array using ordinal string equality.
        /// </summary>
        static bool IsNonCoreFeature(string featureId)
        {
            return s_NonCoreFeature.Contains(featureId);
        }

        /// <summary>
        /// Get the display name of a license or feature name.
        /// </summary>
        /// <remarks>
        /// This method is not defined in any interface since the localized name in 
        /// the Resources class is expected to be generated by a V6 IT without knowing 
        /// about the feature name and the relation to the resource key. 
        /// It is expected to support this case by translating any non-found resource key 
        /// to the feature name without raising an exception.
        /// </remarks>
        public static string GetDisplayName(string featureId)
        {
            // The resource key is the feature id plus a suffix, e.g. "DataClient" becomes
            // "DataClient_DisplayName". A missing or empty resource falls back to the id itself,
            // so this never returns null for a non-null id.
            var name = Resources.ResourceManager.GetString(featureId + DisplayNameSuffix);
            if (string.IsNullOrEmpty(name))
            {
                // at least use featureId as nameDisplay
                name = featureId;
            }

            return name;
        }

        /// <summary>
        /// Gets the type of a feature.
        /// </summary>
        /// <param name="featureId">The name of the feature.</param>
        /// <returns>The feature's type or <see cref="FeatureType.Unknown"/>.</returns>
        public static FeatureType GetFeatureType(string featureId)
        {
            // Unregistered ids, including ids from a newer server, give Unknown instead of
            // throwing. A null id makes ContainsKey throw.
            if (s_FieldDict.ContainsKey(featureId))
            {
                return s_FieldDict[featureId].Type;
            }

            return FeatureType.Unknown;
        }

        public static FeatureCategory GetFeatureCategory(string featureId)
        {
            // Same lookup as GetFeatureType; an unregistered id gives Unknown, and a null id
            // throws.
            if (s_FieldDict.ContainsKey(featureId))
            {
				return s_FieldDict[featureId].Category;
            }

            return FeatureCategory.Unknown;
        }

        /// <summary>
        /// Gets the description of a feature.
        /// </summary>
        /// <param name="featureId">The name of the feature.</param>
        /// <returns>The feature description. If the description could not be found in the resource file, the name of the feature will be returned.</returns>
        public static string GetDescription(string featureId)
        {
            // Uses the "_Description" key and falls back to the id when the resource is missing or
            // empty.
            var description = Resources.ResourceManager.GetString(featureId + DescriptionSuffix);
            if (string.IsNullOrEmpty(description))
            {
                description = featureId;
            }

            return description;
        }

        /// <summary>
        /// Gets the list of feature ids.
        /// </summary>
        /// <returns>The feature ids.</returns>
        public static IEnumerable<string> GetKnownFeatureIds(FeatureCategory type)
        {
            // Lazily evaluated over the static dictionary; order follows dictionary enumeration,
            // which is not guaranteed to match declaration order.
            return s_FieldDict
                .Where(kvp => kvp.Value.Category == type)
                .Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Gets the list of feature ids.
        /// </summary>
        /// <returns>The feature ids.</returns>
        public static IEnumerable<string> GetKnownFeatureIds()
        {
            // Returns all registered ids from both categories, non-core ones included.
            return s_FieldDict
                .Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Gets the license flags identifying the client instrument control licenses.
        /// </summary>
        public static IEnumerable<LicenseFlagInfo> InstrumentControllerLicenseFlags
        {
            // Server features, each marked as a count license only when its type is Count, such as
            // the three instrument class features.
            get
            {
                foreach (var licenseId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ServerFeature))
                {
                    yield return new LicenseFlagInfo
                    {
                        LicenseId = licenseId,
                        LicenseName = LicenseFeatures.GetDisplayName(licenseId),
                        IsCountLicense = LicenseFeatures.GetFeatureType(licenseId) == FeatureType.Count,
                    };
                }
            }
        }

        /// <summary>
        /// Gets the license flags identifying a User or Group license.
        /// </summary>
        public static IEnumerable<LicenseFlagInfo> UserOrGroupLicenseFlags
        {
            // Client features without the non-core ones, matching the features charged in
            // CreateClientFeaturesLicenseFlagAssignments.
            get
            {
                foreach (var licenseId in LicenseFeatures.GetKnownFeatureIds(FeatureCategory.ClientFeature))
                {
                    // Skip non-core features
                    if (IsNonCoreFeature(licenseId))
                        continue;

                    yield return new LicenseFlagInfo
                    {
                        LicenseId = licenseId,
                        LicenseName = LicenseFeatures.GetDisplayName(licenseId),
                        IsCountLicense = LicenseFeatures.GetFeatureType(licenseId) == FeatureType.Count,
                    };
                }
            }
        }
    }
}
