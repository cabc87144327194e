/*
 * Evaluates device information variables for one injection by reading the header of its first mass
 * spectrometry raw item. GetValue resolves the identifier case-insensitively through the shared
 * DeviceInformationReportCategory, then dispatches to one getter per variable. Each getter repeats
 * the same guard and returns a no-raw-item error when there is no injection, no raw item, or the
 * first item is not an MSRawItem. Unknown identifiers produce an unknown-variable error naming the
 * category.
 */
using System;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry {
    public class DeviceInformationReportObject : ReportObjectBase {
        /// <summary>
        /// Leaves the injection null, so every variable on an object built this way yields the
        /// no-raw-item error.
        /// </summary>
        private DeviceInformationReportObject()
            : base() {
        }

        public DeviceInformationReportObject(IInjection injection)
            : base() {
            // Stored once. The getters read it on each call, so values follow the injection's
            // current raw items.
            m_injection = injection;
        }

        private IInjection Injection {
            get { return m_injection; }
        }
        readonly IInjection m_injection;

        /// <summary>
        /// Every instance reports the same shared category as its description.
        /// </summary>
        public override IReportObjectDescription Description {
            get { return DeviceInformationReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// For example, "Model" is resolved to "model" and routed to GetDeviceModelValue. An
        /// identifier the category does not know resolves to null and falls through to the
        /// unknown-variable error. The arguments are not used by any of these variables.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments) {
            // figure out the ID of the variable
            var category = DeviceInformationReportCategory.NeutralInstance as DeviceInformationReportCategory;
            // NeutralInstance is typed as the description interface, so the cast is checked, and a
            // failure reports the identifier as not computable.
            if (category == null) {
                return ReportUtilities.CantComputeError(identifier);
            }

            string caseCorrectedIdentifier = category.GetIdCaseInsensitively(identifier);
            if (caseCorrectedIdentifier != null) {
                switch (caseCorrectedIdentifier) {
                    case DeviceInformationReportCategory.NameId:
                        return GetNameValue();

                    case DeviceInformationReportCategory.DeviceModelId:
                        return GetDeviceModelValue();

                    case DeviceInformationReportCategory.FirmwareVersionId:
                        return GetFirmwareVersionValue();

                    case DeviceInformationReportCategory.HardwareVersionId:
                        return GetHardwareVersionValue();

                    case DeviceInformationReportCategory.DeviceNameId:
                        return GetDeviceNameValue();
                }
            }

            return ReportObjectBase.UnknownVariableError(MassSpectrometryVariableResources.NAME_DEVICE_INFO_CATEGORY, identifier);
        }

        /// <summary>
        /// The name variable is the default, so the default value is the header name, or whichever
        /// error GetNameValue returns.
        /// </summary>
        public override ReportValue GetDefaultValue() {
            return this.GetValue(DeviceInformationReportCategory.NameId, ReportVariableArguments.Empty);
        }

        private ReportValue GetNameValue() {
            if (this.Injection == null || this.Injection.MSRawItems.Count < 1) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            // Only the first raw item is consulted, and a non-MSRawItem entry gives the same error
            // as an empty list.
            MSRawItem msRawItem = this.Injection.MSRawItems[0] as MSRawItem;
            if (msRawItem == null) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            return new ReportValue(msRawItem.FileHeader.Name);
        }

        private ReportValue GetDeviceNameValue() {
            if (this.Injection == null || this.Injection.MSRawItems.Count < 1) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            MSRawItem msRawItem = this.Injection.MSRawItems[0] as MSRawItem;
            if (msRawItem == null) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            // The device name is taken from the first entry of the header's user text.
            return new ReportValue(msRawItem.FileHeader.UserText[0]);
        }

        private ReportValue GetDeviceModelValue() {
            if (this.Injection == null || this.Injection.MSRawItems.Count < 1) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            MSRawItem msRawItem = this.Injection.MSRawItems[0] as MSRawItem;
            if (msRawItem == null) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            return new ReportValue(msRawItem.FileHeader.Model);
        }

        private ReportValue GetFirmwareVersionValue() {
            if (this.Injection == null || this.Injection.MSRawItems.Count < 1) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            MSRawItem msRawItem = this.Injection.MSRawItems[0] as MSRawItem;
            if (msRawItem == null) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            // The firmware version is reported from the header's software version field.
            return new ReportValue(msRawItem.FileHeader.SoftwareVersion);
        }

        private ReportValue GetHardwareVersionValue() {
            if (this.Injection == null || this.Injection.MSRawItems.Count < 1) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            MSRawItem msRawItem = this.Injection.MSRawItems[0] as MSRawItem;
            if (msRawItem == null) {
                return ReportUtilities.Error(MassSpectrometryVariableResources.ERR_NO_MSRAWITEM);
            }

            return new ReportValue(msRawItem.FileHeader.HardwareVersion);
        }
    }
}
