/*
 * Declares the top-level mass spectrometry category and its variables: a nested device information
 * category, tune data and status log tables, a spectra count, and a nested mass spectrum category.
 * Each parameterised variable pairs a parameter container type with an editor control type. Nested
 * variables take another category's shared description as their value type, so report formulas can
 * reach into them. One lazily built instance is shared through NeutralInstance.
 */
using System;

using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry {
    public class MassSpectrometryReportCategory : ReportCategory {
        public const string DeviceInformationId = "device";

        /// <summary>
        /// Registered in the constructor only as a known identifier, with no description, display
        /// text or help topic.
        /// </summary>
        public const string Cm6InstrumentInfoId = "instrument";

        public const string TuneDataId = "tune";

        public const string StatusLogId = "statusLog";

        public const string SpectraCountId = "spec_count";

        public const string MassSpectrumId = "spectrum";

        private MassSpectrometryReportCategory()
            : base(MassSpectrometryVariableResources.NAME_MASSSPECTROMETRY_CATEGORY, HelpTopicId.RepVar_MassSpectrometry) {
            this.AddKnownVariableIdentifier(Cm6InstrumentInfoId);

            // The value type here is DeviceInformationReportCategory's shared description rather
            // than a plain value type, which makes that category's variables reachable beneath
            // this one.
            this.AddVariableDescription(DeviceInformationId,
                                        MassSpectrometryVariableResources.DeviceInfo_DisplayName,
                                        MassSpectrometryVariableResources.DeviceInfo_ShortName,
                                        DeviceInformationReportCategory.NeutralInstance,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_device);

            // Parameters are held in a TuneDataParameters container and edited with
            // TuneDataPropertiesControl. The status log below uses the same 1 and 3 arguments with
            // its own pair of types.
            var tuneDataParameters = new ReportVariableParameterDescription(1, 3);
            tuneDataParameters.ParameterContainerType = typeof(TuneDataParameters);
            tuneDataParameters.EditorControlType = typeof(TuneDataPropertiesControl);

            // Registered as a table value, unlike the string variables of the device category.
            this.AddVariableDescription(TuneDataId,
                                        MassSpectrometryVariableResources.TuneData_DisplayName,
                                        MassSpectrometryVariableResources.TuneData_ShortName,
                                        ReportValue.ValueType.Table,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        tuneDataParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_tune);

            // status log
            var statusLogParameters = new ReportVariableParameterDescription(1, 3);
            statusLogParameters.ParameterContainerType = typeof(StatusLogParameters);
            statusLogParameters.EditorControlType = typeof(StatusLogPropertiesControl);

            this.AddVariableDescription(StatusLogId,
                                        MassSpectrometryVariableResources.StatusLog_DisplayName,
                                        MassSpectrometryVariableResources.StatusLog_ShortName,
                                        ReportValue.ValueType.Table,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        statusLogParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_statusLog);

            // spectra count
            this.AddVariableDescription(SpectraCountId,
                                        MassSpectrometryVariableResources.SpectraCount_DisplayName,
                                        MassSpectrometryVariableResources.SpectraCount_ShortName,
                                        ReportValue.ValueType.Number,
                                        "\"\"",
                                        "0",
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_spec_count);

            // mass spec
            var massSpectrumParams = new ReportVariableParameterDescription(1,
                                                                            Int32.MaxValue);
            // Parameters live in a MassSpectrumParameters container with
            // MassSpectrumParameterEditor as the editor. The second argument passed above is
            // Int32.MaxValue, where tune data and status log pass 3.
            massSpectrumParams.ParameterContainerType = typeof(MassSpectrumParameters);
            massSpectrumParams.EditorControlType = typeof(MassSpectrumParameterEditor);
            // Like the device variable, this one nests a category, here
            // MassSpectrumReportCategory's shared description. Unlike the device variable, it also
            // takes parameters.
            this.AddVariableDescription(MassSpectrumId,
                                        MassSpectrometryVariableResources.MassSpectrum_DisplayName,
                                        MassSpectrometryVariableResources.MassSpectrum_ShortName,
                                        MassSpectrumReportCategory.NeutralInstance,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        massSpectrumParams,
                                        HelpTopicId.RepVar_MassSpectrometry_spectrum);
        }

        /// <summary>
        /// Creates the category on first read and keeps returning that object. The device
        /// information and mass spectrum descriptions it references are taken from their own shared
        /// instances during that construction.
        /// </summary>
        public static IReportObjectDescription NeutralInstance {
            get {
                if (s_NeutralInstance == null) {
                    s_NeutralInstance = new MassSpectrometryReportCategory();
                }

                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// Null until NeutralInstance is first read.
        /// </summary>
        private static MassSpectrometryReportCategory s_NeutralInstance;
    }
}
