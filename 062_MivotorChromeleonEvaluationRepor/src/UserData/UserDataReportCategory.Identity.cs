using System.CodeDom.Compiler;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UserData
{
    /// <summary>
    /// A <see cref="IReportObjectDescription"/> describing a user profile in a report.
    /// </summary>
    public class UserDataReportCategory : ReportCategory
    {
        /// <summary>
        /// Id of the job title variable.
        /// </summary>
        public const string JobTitleId = "jobTitle";

        /// <summary>
        /// Id of the user name variable.
        /// </summary>
        public const string UserNameId = "userName";

        /// <summary>
        /// Id of the user id variable.
        /// </summary>
        public const string UserIdId = "userId";

        /// <summary>
        /// Only the neutral instance is cached. GetInstance builds a new one on every call.
        /// </summary>
        private static UserDataReportCategory s_NeutralInstance;
        /// <summary>
        /// Each variable gets its own help topic. The category itself always uses
        /// HelpTopicId.None.
        /// </summary>
        private UserDataReportCategory( HelpTopicId jobTitle, HelpTopicId userName, HelpTopicId userId )
            : base( UserDataVariableResources.NAME_USER_DATA_CATEGORY, HelpTopicId.None )
        {
            AddStringVariableDescription( JobTitleId, UserDataVariableResources.JOB_TITLE, UserDataVariableResources.JOB_TITLE_HEADER, jobTitle );
            AddStringVariableDescription( UserNameId, UserDataVariableResources.USER_NAME, UserDataVariableResources.USER_NAME_HEADER, userName );
            AddStringVariableDescription( UserIdId, UserDataVariableResources.USER_ID, UserDataVariableResources.USER_ID_HEADER, userId );
        }

        /// <summary>
        /// The <see cref="IReportObjectDescription"/> which creates a neutral report object.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The neutral instance has no help topic on any of its variables.
                return s_NeutralInstance ?? ( s_NeutralInstance = new UserDataReportCategory( HelpTopicId.None, HelpTopicId.None, HelpTopicId.None ) );
            }
        }

        /// <summary>
        /// Creates a <see cref="IReportObjectDescription"/> using the given help topic for all variables.
        /// </summary>
        /// <param name="helpTopic">The help topic of the variables.</param>
        /// <returns>The new description.</returns>
        public static IReportObjectDescription GetInstance( HelpTopicId helpTopic )
        {
            // The same topic is applied to all three variables. The result is not cached, so every
            // call allocates a new instance.
            return new UserDataReportCategory( helpTopic, helpTopic, helpTopic );
        }
    }
}
