/*
 * Declares the device information category: the string report variables an MS raw file header can
 * supply, namely name, device name, model, firmware version and hardware version. The constructor
 * registers each variable with its display text, value type, empty-string default formula, general
 * format and help topic. One lazily built instance is shared through NeutralInstance.
 * DeviceInformationReportObject resolves incoming identifiers against that instance and switches
 * on the constants declared here, and MassSpectrometryReportCategory nests it as the value type of
 * its device variable.
 */
using System;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry {
    public class DeviceInformationReportCategory : ReportCategory {
        /// <summary>
        /// Variable identifiers: the report object's GetValue matches its case-corrected input
        /// against these exact strings, so renaming one changes what report formulas must write.
        /// </summary>
        public const string NameId = "name";

        public const string DeviceModelId = "model";

        public const string FirmwareVersionId = "firmwareVersion";

        public const string HardwareVersionId = "hardwareVersion";

        public const string DeviceNameId = "deviceName";

        /// <summary>
        /// Private, so NeutralInstance is the only way to obtain the category. Every variable takes
        /// no parameters and has a default formula that is an empty quoted string literal.
        /// </summary>
        private DeviceInformationReportCategory()
            : base(MassSpectrometryVariableResources.NAME_DEVICE_INFO_CATEGORY, HelpTopicId.RepVar_MassSpectrometry_device) {
            // name
            this.AddVariableDescription(NameId,
                                        MassSpectrometryVariableResources.Name_DisplayName,
                                        MassSpectrometryVariableResources.Name_ShortName,
                                        ReportValue.ValueType.String,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_device_name);

            // device
            this.AddVariableDescription(DeviceNameId,
                                        MassSpectrometryVariableResources.DeviceName_DisplayName,
                                        MassSpectrometryVariableResources.DeviceName_ShortName,
                                        ReportValue.ValueType.String,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_device_deviceName);

            // model
            this.AddVariableDescription(DeviceModelId,
                                        MassSpectrometryVariableResources.DeviceModel_DisplayName,
                                        MassSpectrometryVariableResources.DeviceModel_ShortName,
                                        ReportValue.ValueType.String,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_device_model);

            // firmware version
            this.AddVariableDescription(FirmwareVersionId,
                                        MassSpectrometryVariableResources.FirmwareVersion_DisplayName,
                                        MassSpectrometryVariableResources.FirmwareVersion_ShortName,
                                        ReportValue.ValueType.String,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_device_firmwareVersion);

            // hardware version
            this.AddVariableDescription(HardwareVersionId,
                                        MassSpectrometryVariableResources.HardwareVersion_DisplayName,
                                        MassSpectrometryVariableResources.HardwareVersion_ShortName,
                                        ReportValue.ValueType.String,
                                        "\"\"",
                                        Constants.GeneralFormat,
                                        NoParameters,
                                        HelpTopicId.RepVar_MassSpectrometry_device_hardwareVersion);
        }

        /// <summary>
        /// Builds the category on first read and returns that same object on every later read.
        /// Callers that need the concrete type, such as the report object's GetValue, cast it back.
        /// </summary>
        public static IReportObjectDescription NeutralInstance {
            get {
                return m_neutralInstance ?? (m_neutralInstance = new DeviceInformationReportCategory());
            }
        }

        /// <summary>
        /// Backing field for NeutralInstance, which stays null until the first read.
        /// </summary>
        private static DeviceInformationReportCategory m_neutralInstance;
    }
}
