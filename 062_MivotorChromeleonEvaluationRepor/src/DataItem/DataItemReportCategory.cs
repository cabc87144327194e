/*
 * Declares the variable identifiers shared by report categories for data items, plus helper
 * methods that subclasses call to register those variables with the ReportCategory base. Each
 * helper passes one identifier, its resource name and header text, and the caller's help topic to
 * a typed base method: string, date/time or user data. Some helpers also register a second
 * identifier through AddKnownVariableIdentifier, and that one gets no description of its own.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem
{
	public abstract class DataItemReportCategory : ReportCategory
	{
		#region Public Constants

		/// <summary>
		/// Each value is the identifier handed to the base registration methods; the Cm6-prefixed
		/// ones are only ever passed to AddKnownVariableIdentifier here.
		/// </summary>
		public const string NameId = "name";
		public const string Cm6PathId = "path";
		public const string DirectoryId = "directory";
		public const string Cm6DatasourceId = "dsn";
		public const string DataVaultId = "dataVault";
		public const string CreationDateTimeId = "creation_time";
		public const string CreationOperatorId = "creation_operator";
		public const string UpdateDateTimeId = "update_time";
		public const string UpdateOperatorId = "update_operator";
		public const string Cm6TitleId = "title";
		public const string CommentId = "comment";
		public const string UrlId = "url";

		#endregion

		#region Protected Constructor(s)

		/// <summary>
		/// Passes objectName and helpTopic unchanged to ReportCategory and adds no state of its
		/// own.
		/// </summary>
		protected DataItemReportCategory(string objectName, HelpTopicId helpTopic) : base(objectName, helpTopic)
		{
		}

		#endregion

		#region Helper Methods

		protected void AddNameVariableDescription(HelpTopicId helpTopicId)
		{
			AddStringVariableDescription(NameId, DataItemVariableResources.NAME, DataItemVariableResources.NAME_HEADER, helpTopicId);
		}

		protected void AddDirectoryVariableDescription(HelpTopicId helpTopicId)
		{
			// Registers "path" as known next to the "directory" description, so one call covers
			// both identifiers.
			AddKnownVariableIdentifier(Cm6PathId);
			AddStringVariableDescription(DirectoryId, DataItemVariableResources.DIRECTORY, DataItemVariableResources.DIRECTORY_HEADER, helpTopicId);
		}

		protected void AddDataVaultVariableDescription(HelpTopicId helpTopicId)
		{
			AddKnownVariableIdentifier(Cm6DatasourceId);
			AddStringVariableDescription(DataVaultId, DataItemVariableResources.DATA_VAULT, DataItemVariableResources.DATA_VAULT_HEADER, helpTopicId);
		}

		protected void AddCreationDateTimeVariableDescription(HelpTopicId helpTopicId)
		{
			AddDateTimeVariableDescription(CreationDateTimeId, DataItemVariableResources.CREATION_DATE_TIME, DataItemVariableResources.CREATION_DATE_TIME_HEADER, helpTopicId);
		}

		protected void AddCreationOperatorVariableDescription(HelpTopicId helpTopicId)
		{
			// Operator variables use AddUserDataVariableDescription rather than the plain string
			// form used for name, directory and comment.
			AddUserDataVariableDescription(CreationOperatorId, DataItemVariableResources.CREATION_OPERATOR, DataItemVariableResources.CREATION_OPERATOR_HEADER, helpTopicId);
		}

		protected void AddLastUpdateDateTimeVariableDescription(HelpTopicId helpTopicId)
		{
			AddDateTimeVariableDescription(UpdateDateTimeId, DataItemVariableResources.LAST_UPDATE_DATE_TIME, DataItemVariableResources.LAST_UPDATE_DATA_TIME_HEADER, helpTopicId);
		}

		protected void AddLastUpdateOperatorVariableDescription(HelpTopicId helpTopicId)
		{
			AddUserDataVariableDescription(UpdateOperatorId, DataItemVariableResources.LAST_UPDATE_OPERATOR, DataItemVariableResources.LAST_UPDATE_OPERATOR_HEADER, helpTopicId);
		}

		protected void AddCommentVariableDescription(HelpTopicId helpTopicId)
		{
			AddKnownVariableIdentifier(Cm6TitleId);
			AddStringVariableDescription(CommentId, DataItemVariableResources.COMMENT, DataItemVariableResources.COMMENT_HEADER, helpTopicId);
		}
		
		/// <summary>
		/// Unlike the other helpers, this takes no help topic and adds no description; it only
		/// registers "url" as a known identifier.
		/// </summary>
		protected void AddUrlVariableDescription()
		{
			AddKnownVariableIdentifier(UrlId);
		}

		#endregion
	}
}
