/*
 * Describes the report variables of a spectral library on top of the common data item category:
 * name, directory, data vault and title as strings, the spectra count as a number, the version as
 * a nested version-info object, creation and last-update time and operator, and the URL. Some
 * inherited identifiers get no description of their own but are still registered as known.
 * NeutralInstance builds the description once and shares it among all spectral library objects.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SpectraLibrary
{
    /// <summary>
    /// Report category of a spectral library (SpecLibRepObject): the common data item variables plus
    /// the number of spectra and the version.
    /// </summary>
    public class SpecLibRepCategory : DataItemReportCategory
    {
        public const string NumberOfSpectraId = "nSpectra";
        public const string VersionId = "version";

        private static SpecLibRepCategory s_NeutralInstance;

        private SpecLibRepCategory() : base(SpecLibRepResources.Name_SpecLib_Category, HelpTopicId.RepVar_SpecLib)
        {
            AddStringVariableDescription(NameId, SpecLibRepResources.Name_DisplayName, SpecLibRepResources.Name_ShortName, HelpTopicId.RepVar_SpecLib_Name);
            // Cm6PathId, Cm6DatasourceId and CommentId are only registered as known identifiers,
            // with no display name, type or help topic of their own.
            AddKnownVariableIdentifier(Cm6PathId);
            AddStringVariableDescription(DirectoryId, SpecLibRepResources.Directory_DisplayName, SpecLibRepResources.Directory_ShortName, HelpTopicId.RepVar_SpecLib_Directory);
            AddKnownVariableIdentifier(Cm6DatasourceId);
            AddStringVariableDescription(DataVaultId, SpecLibRepResources.Datavault_DisplayName, SpecLibRepResources.Datavualt_ShortName, HelpTopicId.RepVar_SpecLib_Datavault);
            AddKnownVariableIdentifier(CommentId);
            AddStringVariableDescription(Cm6TitleId, SpecLibRepResources.Title_DisplayName, SpecLibRepResources.Title_ShortName, HelpTopicId.RepVar_SpecLib_Title);
            // Unlike the other variables here, the spectra count uses the format "0" instead of
            // the general format.
            AddVariableDescription(NumberOfSpectraId, SpecLibRepResources.NSpectra_DisplayName, SpecLibRepResources.NSpectra_ShortName,
                ReportValue.ValueType.Numeric, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SpecLib_NumberOfSpectra);
            // The version variable is typed by the VersionInfoReportCategory description rather
            // than a plain value type, so its value is described as a version-info object with its
            // own variables.
            AddVariableDescription(VersionId, SpecLibRepResources.Version_DisplayName, SpecLibRepResources.Version_ShortName,
                VersionInfo.VersionInfoReportCategory.NeutralInstance, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.RepVar_SpecLib_Version);
            AddDateTimeVariableDescription(CreationDateTimeId, SpecLibRepResources.CreationDateTime_DisplayName, SpecLibRepResources.CreationDateTime_ShortName, HelpTopicId.RepVar_SpecLib_CreationDateTime);
            AddUserDataVariableDescription(CreationOperatorId, SpecLibRepResources.CreationOperator_DisplayName, SpecLibRepResources.CreationOperator_ShortName, HelpTopicId.RepVar_SpecLib_CreationOperator);
            AddDateTimeVariableDescription(UpdateDateTimeId, SpecLibRepResources.LastUpdateDateTime_DisplayName, SpecLibRepResources.LastUpdateDateTime_ShortName, HelpTopicId.RepVar_SpecLib_LastUpdateDateTime);
            AddUserDataVariableDescription(UpdateOperatorId, SpecLibRepResources.LastUpdateOperator_DisplayName, SpecLibRepResources.LastUpdateOperator_ShortName, HelpTopicId.RepVar_SpecLib_LastUpdateOperator);
            // The URL variable is added by the base category and needs no arguments here.
            AddUrlVariableDescription();
        }

        /// <summary>
        /// Lazily built single description shared by all spectral library report objects.
        /// </summary>
        public static SpecLibRepCategory NeutralInstance
        {
            get
            {
                // The description is built on first access and returned unchanged afterwards.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new SpecLibRepCategory();
                }
                return s_NeutralInstance;
            }
        }
    }
}
