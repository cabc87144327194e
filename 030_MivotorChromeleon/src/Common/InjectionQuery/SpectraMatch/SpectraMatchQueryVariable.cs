/*
 * Catalogues the library-spectrum properties a spectra-match query can test. Each entry maps a
 * variable name to a display name, a report expression and a value kind. The catalogue is a static
 * dictionary, built once under a lock on the first read of AvailableVariables and returned on
 * every later read. Variable and DisplayName read through the stored DisplayVariable, and only the
 * constructor sets the properties.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch;
using DataTypes = Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
    /// <summary>
    /// The catalogue uses all three kinds; for example, ExtremumCount is Numeric, AcquisitionDate
    /// is DateTime and Title is String.
    /// </summary>
    public enum ValueType
    {
        Numeric,
        DateTime,
        String,
    }

    public class SpectraMatchQueryVariable
    {
        private static readonly Object s_Sync = new Object();
        /// <summary>
        /// SequenceName and InjectionName double as catalogue keys. InjectionName's key text is
        /// SampleName, so look it up through the constant.
        /// </summary>
        public const String SequenceName = "SequenceName";
        public const String InjectionName = "SampleName";
        public const String RelativeMaximumDeviation = "RelativeMaximumDeviation";
        /// <summary>
        /// Absolute difference between the relMax1 scan values of the library spectrum and the
        /// peak's UV spectrum, rounded to one decimal; for example, 12.34 and 10.0 give 2.3.
        /// </summary>
        public const String RelativeMaximumDeviationFormula = "round(abs(libSpec.specData.scanValue(\"relMax1\") - peak.uvSpectrum.scanValue(\"relMax1\")), 1)";
        private static Dictionary<String, SpectraMatchQueryVariable> s_AvailableVariables;

        public SpectraMatchQueryVariable(String variable, String displayName, String reportVariable, ValueType valueType)
        {
            ReportVariable = reportVariable;
            DisplayVariable = new DisplayVariable(variable, displayName, true);
            ValueType = valueType;
        }

        /// <summary>
        /// Entries are keyed by variable name; for example, RetentionTime yields ReportVariable
        /// libSpec.specData.retTime with ValueType Numeric.
        /// </summary>
        public static IDictionary<String, SpectraMatchQueryVariable> AvailableVariables
        {
            get
            {
                // The check and the build both run inside the lock, so no reader sees a
                // half-filled dictionary, and every read takes the lock even after the build.
                lock (s_Sync)
                {
                    // Dictionary.Add throws on a duplicate key, so every key added below must be
                    // distinct.
                    if (s_AvailableVariables == null)
                    {
                        s_AvailableVariables = new Dictionary<string, SpectraMatchQueryVariable>();
                        // This is the only entry whose report expression is a computed formula
                        // rather than a single libSpec path.
                        s_AvailableVariables.Add(RelativeMaximumDeviation, new SpectraMatchQueryVariable(RelativeMaximumDeviation, SpectraMatchResources.RelativeMaximumDeviation, RelativeMaximumDeviationFormula, ValueType.Numeric));
                        // The library properties from here on take display names from
                        // SpectraLibraryPropertyNames and map to a libSpec path, such as
                        // libSpec.name.
                        s_AvailableVariables.Add("Title", new SpectraMatchQueryVariable("Title", Data.Properties.SpectraLibraryPropertyNames.LibSpec_Title_DisplayName, "libSpec.name", ValueType.String));
                        s_AvailableVariables.Add("Comment", new SpectraMatchQueryVariable("Comment", Data.Properties.SpectraLibraryPropertyNames.LibSpec_Comment_DisplayName, "libSpec.comment", ValueType.String));
                        s_AvailableVariables.Add("ExtremumCount", new SpectraMatchQueryVariable("ExtremumCount", Data.Properties.SpectraLibraryPropertyNames.LibSpec_ExtremumCount_DisplayName, "libSpec.nExtrema", ValueType.Numeric));
                        s_AvailableVariables.Add("AcquisitionDate", new SpectraMatchQueryVariable("AcquisitionDate", Data.Properties.SpectraLibraryPropertyNames.LibSpec_AcquisitionDate_DisplayName, "libSpec.injTime", ValueType.DateTime));
                        s_AvailableVariables.Add("ExtractDate", new SpectraMatchQueryVariable("ExtractDate", Data.Properties.SpectraLibraryPropertyNames.LibSpec_ExtractDate_DisplayName, "libSpec.extrTime", ValueType.DateTime));
                        s_AvailableVariables.Add("ExtractUser", new SpectraMatchQueryVariable("ExtractUser", Data.Properties.SpectraLibraryPropertyNames.LibSpec_ExtractUser_DisplayName, "libSpec.extrUser", ValueType.String));
                        s_AvailableVariables.Add("OriginalInjectionUrl", new SpectraMatchQueryVariable("OriginalInjectionUrl", Data.Properties.SpectraLibraryPropertyNames.LibSpec_OriginalInjectionUrl_DisplayName, "libSpec.injUrl", ValueType.String));
                        s_AvailableVariables.Add("RetentionIndex", new SpectraMatchQueryVariable("RetentionIndex", Data.Properties.SpectraLibraryPropertyNames.LibSpec_RetentionIndex_DisplayName, "libSpec.retIndex", ValueType.Numeric));
                        s_AvailableVariables.Add("DetectorSerialNumber", new SpectraMatchQueryVariable("DetectorSerialNumber", Data.Properties.SpectraLibraryPropertyNames.LibSpec_DetectorSerialNumber_DisplayName, "libSpec.detSerNo", ValueType.String));
                        s_AvailableVariables.Add("Instrument", new SpectraMatchQueryVariable("Instrument", Data.Properties.SpectraLibraryPropertyNames.LibSpec_Instrument_DisplayName, "libSpec.instrument", ValueType.String));
                        s_AvailableVariables.Add("InstrumentMethodName", new SpectraMatchQueryVariable("InstrumentMethodName", Data.Properties.SpectraLibraryPropertyNames.LibSpec_InstrumentMethodName_DisplayName, "libSpec.instMethod", ValueType.String));
                        s_AvailableVariables.Add("SolventComposition", new SpectraMatchQueryVariable("SolventComposition", Data.Properties.SpectraLibraryPropertyNames.LibSpec_SolventComposition_DisplayName, "libSpec.solvents", ValueType.String));
                        s_AvailableVariables.Add("RetentionTime", new SpectraMatchQueryVariable("RetentionTime", Data.Properties.SpectraLibraryPropertyNames.LibSpec_RetTime_DisplayName, "libSpec.specData.retTime", ValueType.Numeric));
                        s_AvailableVariables.Add("DetectorDevice", new SpectraMatchQueryVariable("DetectorDevice", Data.Properties.SpectraLibraryPropertyNames.LibSpec_DetectorDevice_DisplayName, "libSpec.detName", ValueType.String));
                        // The key Name maps to libSpec.id and uses the unique-ID display name.
                        s_AvailableVariables.Add("Name", new SpectraMatchQueryVariable("Name", Data.Properties.SpectraLibraryPropertyNames.LibSpec_UniqueID_DisplayName, "libSpec.id", ValueType.String));
                        // The last two entries are keyed by the public constants and take display
                        // names from SpectraMatchResources.
                        s_AvailableVariables.Add(SequenceName, new SpectraMatchQueryVariable(SequenceName, SpectraMatchResources.SequenceName, "libSpec.seqName", ValueType.String));
                        s_AvailableVariables.Add(InjectionName, new SpectraMatchQueryVariable(InjectionName, SpectraMatchResources.InjectionName, "libSpec.injName", ValueType.String));
                    }
                    return s_AvailableVariables;
                }
            }
        }

        public DisplayVariable DisplayVariable
        {
            get;
            private set;
        }

        public String Variable
        {
            get { return DisplayVariable.Variable; }
        }

        public String DisplayName
        {
            get { return DisplayVariable.DisplayName; }
        }

        /// <summary>
        /// Either a libSpec path or, for RelativeMaximumDeviation, the formula above.
        /// </summary>
        public String ReportVariable
        {
            get;
            private set;
        }

        public ValueType ValueType
        {
            get;
            private set;
        }
    }
}
