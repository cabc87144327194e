using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.InstrumentMethod
{
    /// <summary>
    /// Report category for instrument methods: the common data item variables plus instrument,
    /// server, comment, version and URL.
    /// </summary>
    public class InstrumentMethodReportCategory : DataItem.DataItemReportCategory
    {
        private InstrumentMethodReportCategory() : base(InstrumentMethodVariableResources.NAME_INSTRUMENT_METHOD_CATEGORY, Help.HelpTopicId.InstrMeth_OVERVIEW)
        {
            AddNameVariableDescription(Help.HelpTopicId.InstrMeth_NAME_VARIABLE);
            AddDataVaultVariableDescription(Help.HelpTopicId.InstrMeth_VAULT_VARIABLE);
            AddDirectoryVariableDescription(Help.HelpTopicId.InstrMeth_DIR_VARIABLE);
            AddCreationDateTimeVariableDescription(Help.HelpTopicId.InstrMeth_CREATION_TIME_VARIABLE);
            AddCreationOperatorVariableDescription(Help.HelpTopicId.InstrMeth_CREATION_OPERATOR_VARIABLE);
            AddLastUpdateDateTimeVariableDescription(Help.HelpTopicId.InstrMeth_LASTUPDATE_TIME_VARIABLE);
            AddLastUpdateOperatorVariableDescription(Help.HelpTopicId.InstrMeth_LASTUPDATE_OPERATOR_VARIABLE);

            AddStringVariableDescription(InstrumentId, InstrumentMethodVariableResources.INSTRUMENT, InstrumentMethodVariableResources.INSTRUMENT_HEADER, Help.HelpTopicId.InstrMeth_INSTNAME_VARIABLE);

            // "timebase" is accepted in formulas but gets no description, so it is resolved
            // without being offered; the report object answers it with the instrument name.
            AddKnownVariableIdentifier(Cm6TimebaseId);

            AddStringVariableDescription(ServerId, InstrumentMethodVariableResources.SERVER, InstrumentMethodVariableResources.SERVER_HEADER, Help.HelpTopicId.InstrMeth_SERVER_VARIABLE);

            AddCommentVariableDescription(Help.HelpTopicId.InstrMeth_COMMENT_VARIABLE);
            AddVersionVariable(VersionId, Help.HelpTopicId.InstrMeth_VERSION_VARIABLE);

            AddUrlVariableDescription();
        }

        /// <summary>
        /// These identifiers are the names used in formulas and are matched in
        /// InstrumentMethodReportObject, so renaming one breaks existing formulas.
        /// </summary>
        public const string InstrumentId = "instrument";
        public const string ServerId = "server";
        public const string Cm6TimebaseId = "timebase";
        public const string VersionId = "version";

        private static InstrumentMethodReportCategory s_NeutralInstance;
        /// <summary>
        /// Lazily built single description shared by all report objects; the null check is not
        /// locked, so two threads may each build one.
        /// </summary>
        public static InstrumentMethodReportCategory NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new InstrumentMethodReportCategory();
                }
                return s_NeutralInstance;
            }
        }
    }
}
