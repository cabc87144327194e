/*
 * Describes the report variables of an instrument method. The constructor registers the shared
 * data item variables first: name, vault, directory, creation and update times and operators,
 * comment and URL. It then adds instrument, server and version, each linked to a help topic.
 * Timebase is registered as a known identifier without a description of its own. The constructor
 * is private, so the cached NeutralInstance is the only way to obtain the category.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod
{
    public class InstrumentMethodReportCategory : DataItem.DataItemReportCategory
    {
        private InstrumentMethodReportCategory() : base(InstrumentMethodVariableResources.NAME_INSTRUMENT_METHOD_CATEGORY, Help.HelpTopicId.RepVar_InstrumentMethod)
        {
            AddNameVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_name);
            AddDataVaultVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_dataVault);
            AddDirectoryVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_directory);
            AddCreationDateTimeVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_creation_time);
            AddCreationOperatorVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_creation_operator);
            AddLastUpdateDateTimeVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_update_time);
            AddLastUpdateOperatorVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_update_operator);

            AddStringVariableDescription(InstrumentId, InstrumentMethodVariableResources.INSTRUMENT, InstrumentMethodVariableResources.INSTRUMENT_HEADER, Help.HelpTopicId.RepVar_InstrumentMethod_instrument);

            // Timebase has no display name, but formulas that use it are still accepted.
            // InstrumentMethodReportObject answers it with the same value as instrument.
            AddKnownVariableIdentifier(Cm6TimebaseId);

            AddStringVariableDescription(ServerId, InstrumentMethodVariableResources.SERVER, InstrumentMethodVariableResources.SERVER_HEADER, Help.HelpTopicId.RepVar_InstrumentMethod_server);

            AddCommentVariableDescription(Help.HelpTopicId.RepVar_InstrumentMethod_comment);
            AddVersionVariable(VersionId, Help.HelpTopicId.RepVar_InstrumentMethod_version);

            AddUrlVariableDescription();
        }

        /// <summary>
        /// These identifiers are the names used in formulas, and InstrumentMethodReportObject
        /// switches on them to produce values. Renaming one therefore changes both the accepted
        /// formula text and the value lookup.
        /// </summary>
        public const string InstrumentId = "instrument";
        public const string ServerId = "server";
        public const string Cm6TimebaseId = "timebase";
        public const string VersionId = "version";

        private static InstrumentMethodReportCategory s_NeutralInstance;
        public static InstrumentMethodReportCategory NeutralInstance
        {
            get
            {
                // The instance is built on first access and reused on every later access.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new InstrumentMethodReportCategory();
                }
                return s_NeutralInstance;
            }
        }
    }
}
