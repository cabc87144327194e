/*
 * Describes the report variables of a sequence: their identifiers, value types, display texts,
 * formats, parameters and help topics. One shared description is built by the private constructor
 * on the first read of NeutralInstance, and GetInstance returns that same object for any data
 * item. The constructor registers the common data-item variables through base helpers, then the
 * sequence-specific ones, the signature group and the notification flags. Obsolete identifiers are
 * only registered as known, never described. UsesElectronicSignature lets callers test whether an
 * identifier belongs to the signature group that AddSignatureVariables registers.
 */
using System;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence
{
  public class SequenceReportCategory : DataItemReportCategory
  {
    #region Constants

    /// <summary>
    /// Identifiers that report formulas use to name sequence variables; each is registered in the
    /// constructor, and the ones prefixed Cm6 only through AddKnownVariableIdentifier, without a
    /// description.
    /// </summary>
    public const string CustomVarId = "customVar";
    public const string InstrumentId = "instrument";
    public const string NumOfInjectionsId = "nInjections";
    /// <summary>
    /// Sits beside nInjections, which is the described variable; nSamples is only registered as
    /// known.
    /// </summary>
    public const string Cm6NumOfInjectionsId = "nSamples";
    /// <summary>
    /// Like prefChl and prefLayout below, this obsolete name is paired with a described default...
    /// identifier.
    /// </summary>
    public const string Cm6PreferredRdfId = "prefRdf";
    public const string DefaultReportDefinitionId = "defaultReportDefinition";
    public const string Cm6PreferredChannelId = "prefChl";
    public const string DefaultChannelId = "defaultChannel";
    public const string Cm6PreferredViewSettingsId = "prefLayout";
    public const string Cm6TimebaseId = "timebase";
    public const string DefaultViewSettingsId = "defaultViewSettings";
    public const string Cm6LastInjectionOfStandardsId = "lastInjectionOfStandards";
    /// <summary>
    /// The ten identifiers from signStatus to approveComment are exactly the ones
    /// UsesElectronicSignature matches and AddSignatureVariables registers.
    /// </summary>
    public const string SignStatusId = "signStatus"; 
    public const string SubmitTimeId = "submitTime";
    public const string SubmitOperatorId = "submitOperator";
    public const string SubmitCommentId = "submitComment";
    public const string ReviewTimeId = "reviewTime";
    public const string ReviewOperatorId = "reviewOperator";
    public const string ReviewCommentId = "reviewComment";
    public const string ApproveTimeId = "approveTime";
    public const string ApproveOperatorId = "approveOperator";
    public const string ApproveCommentId = "approveComment";
    public const string EWorkflowNameId = "eWorkflowName";
    /// <summary>
    /// Not part of that signature group: UsesElectronicSignature returns false for signatureSteps
    /// and for eWorkflowName.
    /// </summary>
    public const string SignatureStepsId = "signatureSteps";
    public const string VersionId = "version";
    public const string InjectionId = "injection";
    public const string ImportedId = "imported";
    public const string ImportedResultsId = "imported_results";
    public const string CreatedByQualificationRunId = "createdByQualRun";
    /// <summary>
    /// Notification settings: the enable flags and the include flags are described as Boolean
    /// variables, the three recipients as strings.
    /// </summary>
    public const string NotificationsEnabledId = "notificationsEnabled";
    public const string NotifySequenceFinishedId = "notifySequenceFinished";
    public const string NotifySequenceAbortedId = "notifySequenceAborted";
    public const string NotifySequenceCancelledId = "notifySequenceCancelled";
    public const string NotifyFinishedRecipientId = "notifyFinishedRecipient";
    public const string NotifyAbortedRecipientId = "notifyAbortedRecipient";
    public const string NotifyCancelledRecipientId = "notifyCancelledRecipient";
    public const string NotifyIncludeQueueStarterId = "notifyIncludeQueueStarter";
    public const string NotifyIncludeCancellerId = "notifyIncludeCanceller";
    public const string NotifyIncludeCreatorId = "notifyIncludeCreator";

    #endregion

    #region Fields And Properties

    /// <summary>
    /// Created on the first read of NeutralInstance and then returned to every caller.
    /// </summary>
    private static SequenceReportCategory s_NeutralInstance;

    #endregion

    #region Construction And Disposal

    /// <summary>
    /// Private, so NeutralInstance is the only way to obtain an instance.
    /// </summary>
    private SequenceReportCategory()
      : base(SequenceVariableResources.NAME_SEQUENCE_CATEGORY, HelpTopicId.RepVar_Sequence)
    {
      // One shared no-parameter description, reused by every variable here that takes no
      // arguments.
      var noParameterDescription = ReportCategory.NoParameters;
      // Built from the Sequence data type; each overload below that takes it is also given a
      // property name of that type, such as "Instrument".
      var globPropInfo = new GlobalizedPropertyAttributeInfo(typeof(Mivotor.Chromeleon.Data.Sequence));

      // The common data-item variables come from base-class helpers and differ here only in their
      // help topics; the URL helper takes no topic.
      AddNameVariableDescription(HelpTopicId.RepVar_Sequence_name);
      AddDirectoryVariableDescription(HelpTopicId.RepVar_Sequence_directory);
      AddUrlVariableDescription();
      AddDataVaultVariableDescription(HelpTopicId.RepVar_Sequence_dataVault);
      
      // This is just a trick to hide the obsolete variable from completion proposal.
      AddKnownVariableIdentifier(Cm6TimebaseId);

      AddStringVariableDescription(globPropInfo, "Instrument", InstrumentId, HelpTopicId.RepVar_Sequence_instrument);

      // The only variable here with its own parameter description: arguments are held in a
      // ByNameOrNumberParameters container and edited with SelectInjectionParameterEditorControl.
      var injectionArgsDescription = new ReportVariableParameterDescription(2, 2);
      injectionArgsDescription.ParameterContainerType = typeof(ByNameOrNumberParameters);
      injectionArgsDescription.EditorControlType = typeof(SelectInjectionParameterEditorControl);
      // This overload takes a report object description where the others take a value type, so the
      // result is described by the injection category's own variables and not by a scalar type.
      AddVariableDescription(
        InjectionId,
        SequenceVariableResources.SELECT_INJECTION,
        "\"\"",
        InjectionReportCategory.NeutralInstance,
        "\"\"",
        Constants.GeneralFormat,
        injectionArgsDescription,
        HelpTopicId.RepVar_Sequence_injection);

      AddCommentVariableDescription(HelpTopicId.RepVar_Sequence_comment);
      // The version variable is registered under VersionId through a dedicated helper.
      AddVersionVariable(VersionId, HelpTopicId.RepVar_Sequence_version);

      // This is just a trick to hide the obsolete variable from completion proposal.
      AddKnownVariableIdentifier(Cm6NumOfInjectionsId);
        
      // Integer variable; the format "0" shows the count as a whole number with no decimals.
      AddVariableDescription(
        NumOfInjectionsId,
        SequenceVariableResources.NUMBER_OF_INJECTIONS,
        SequenceVariableResources.NUMBER_OF_INJECTIONS_HEADER,
        ReportValue.ValueType.Integer,
        "\"\"",
        "0",
        noParameterDescription,
        HelpTopicId.RepVar_Sequence_nInjections);

      // Creation and last-update time and operator, again through base helpers with sequence help
      // topics.
      AddCreationDateTimeVariableDescription(HelpTopicId.RepVar_Sequence_creation_time);
      AddCreationOperatorVariableDescription(HelpTopicId.RepVar_Sequence_creation_operator);
      AddLastUpdateDateTimeVariableDescription(HelpTopicId.RepVar_Sequence_update_time);
      AddLastUpdateOperatorVariableDescription(HelpTopicId.RepVar_Sequence_update_operator);
     
      // This is just a trick to hide the obsolete variable from completion proposal.
      AddKnownVariableIdentifier(Cm6PreferredRdfId);

      // Described from the PreferredReportDefinitionName property under the new identifier, while
      // prefRdf above stays only known.
      AddStringVariableDescription(globPropInfo ,"PreferredReportDefinitionName", DefaultReportDefinitionId, HelpTopicId.RepVar_Sequence_defaultReportDefinition);

      // Not taken from a Sequence property: the texts come from the resources and the variable
      // explicitly takes no parameters.
      AddStringVariableDescription(EWorkflowNameId, SequenceVariableResources.E_WORKFLOW_NAME, SequenceVariableResources.E_WORKFLOW_NAME_HEADER, noParameterDescription, HelpTopicId.RepVar_Sequence_eWorkflowName);

      // This is just a trick to hide the obsolete variable from completion proposal.
      AddKnownVariableIdentifier(Cm6PreferredViewSettingsId);

      // Described from the PreferredDataPresentationLayoutName property; prefLayout above is the
      // obsolete name.
      AddStringVariableDescription(globPropInfo, "PreferredDataPresentationLayoutName", DefaultViewSettingsId, HelpTopicId.RepVar_Sequence_defaultViewSettings);


      // This is just a trick to hide the obsolete variable from completion proposal.
      AddKnownVariableIdentifier(Cm6PreferredChannelId);

      // Described from the PreferredChannel property; prefChl above is the obsolete name.
      AddStringVariableDescription(globPropInfo, "PreferredChannel", DefaultChannelId, HelpTopicId.RepVar_Sequence_defaultChannel);


      // This is just a trick to hide the obsolete variable from completion proposal.
      AddKnownVariableIdentifier(Cm6LastInjectionOfStandardsId);

      // Registered ahead of the signature group, but it is not matched by UsesElectronicSignature.
      AddStringVariableDescription(SignatureStepsId, SequenceVariableResources.SIGNATURE_STEPS, SequenceVariableResources.SIGNATURE_STEPS_HEADER, HelpTopicId.RepVar_Sequence_signatureSteps);
      // Adds the ten signature variables in one block, so the constructor and
      // UsesElectronicSignature list the same set.
      AddSignatureVariables();

      // The custom variable is bound to ISequence through the generic argument.
      AddCustomVarVariable<ISequence>(CustomVarId, HelpTopicId.RepVar_Sequence_customVar);

      // Boolean flags share GeneralFormat and take no parameters; imported, imported_results and
      // createdByQualRun are registered first, then the notification settings.
      AddVariableDescription(ImportedId, SequenceVariableResources.IMPORTED, SequenceVariableResources.IMPORTED_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_imported);
      AddVariableDescription(CreatedByQualificationRunId, SequenceVariableResources.CREATED_BY_QUALIFICATION_RUN, SequenceVariableResources.CREATED_BY_QUALIFICATION_RUN_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_createdByQualRun);
      AddVariableDescription(ImportedResultsId, SequenceVariableResources.IMPORTED_RESULTS, SequenceVariableResources.IMPORTED_RESULTS_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_importedResults);
      AddVariableDescription(NotificationsEnabledId, SequenceVariableResources.NOTIFICATIONS_ENABLED, SequenceVariableResources.NOTIFICATIONS_ENABLED_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notificationsEnabled);
      AddVariableDescription(NotifySequenceFinishedId, SequenceVariableResources.NOTIFY_SEQ_FINISHED, SequenceVariableResources.NOTIFY_SEQ_FINISHED_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notifySequenceFinished);
      AddVariableDescription(NotifySequenceAbortedId, SequenceVariableResources.NOTIFY_SEQ_ABORTED, SequenceVariableResources.NOTIFY_SEQ_ABORTED_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notifySequenceAborted);
      AddVariableDescription(NotifySequenceCancelledId, SequenceVariableResources.NOTIFY_SEQ_CANCELLED, SequenceVariableResources.NOTIFY_SEQ_CANCELLED_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notifySequenceCancelled);
      // The recipients are plain string variables, unlike the Boolean notification flags around
      // them.
      AddStringVariableDescription(NotifyFinishedRecipientId, SequenceVariableResources.NOTIFY_FINISHED_RECIPIENT, SequenceVariableResources.NOTIFY_FINISHED_RECIPIENT_HEADER, HelpTopicId.RepVar_Sequence_notifyFinishedRecipient);
      AddStringVariableDescription(NotifyAbortedRecipientId, SequenceVariableResources.NOTIFY_ABORTED_RECIPIENT, SequenceVariableResources.NOTIFY_ABORTED_RECIPIENT_HEADER, HelpTopicId.RepVar_Sequence_notifyAbortedRecipient);
      AddStringVariableDescription(NotifyCancelledRecipientId, SequenceVariableResources.NOTIFY_CANCELLED_RECIPIENT, SequenceVariableResources.NOTIFY_CANCELLED_RECIPIENT_HEADER, HelpTopicId.RepVar_Sequence_notifyCancelledRecipient);
      AddVariableDescription(NotifyIncludeQueueStarterId, SequenceVariableResources.NOTIFY_INCLUDE_QUEUE_STARTER, SequenceVariableResources.NOTIFY_INCLUDE_QUEUE_STARTER_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notifyIncludeQueueStarter);
      AddVariableDescription(NotifyIncludeCancellerId, SequenceVariableResources.NOTIFY_INCLUDE_CANCELLER, SequenceVariableResources.NOTIFY_INCLUDE_CANCELLER_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notifyIncludeCanceller);
      AddVariableDescription(NotifyIncludeCreatorId, SequenceVariableResources.NOTIFY_INCLUDE_CREATOR, SequenceVariableResources.NOTIFY_INCLUDE_CREATOR_HEADER, ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, noParameterDescription, HelpTopicId.RepVar_Sequence_notifyIncludeCreator);
    }

    /// <summary>
    /// Registers the sign status and then the submit, review and approve steps; each step gets a
    /// comment as a string, an operator as user data and a time as a date-time.
    /// </summary>
    private void AddSignatureVariables()
    {
      AddStringVariableDescription(SignStatusId, SequenceVariableResources.SIGN_STATUS, SequenceVariableResources.SIGN_STATUS_HEADER, HelpTopicId.RepVar_Sequence_signStatus);

      AddStringVariableDescription(SubmitCommentId, SequenceVariableResources.SUBMIT_COMMENT, SequenceVariableResources.SUBMIT_COMMENT_HEADER, HelpTopicId.RepVar_Sequence_submitComment);
      AddUserDataVariableDescription(SubmitOperatorId, SequenceVariableResources.SUBMIT_OPERATOR, SequenceVariableResources.SUBMIT_OPERATOR_HEADER, HelpTopicId.RepVar_Sequence_submitOperator);
      AddDateTimeVariableDescription(SubmitTimeId, SequenceVariableResources.SUBMIT_TIME, SequenceVariableResources.SUBMIT_TIME_HEADER, HelpTopicId.RepVar_Sequence_submitTime);

      AddStringVariableDescription(ReviewCommentId, SequenceVariableResources.REVIEW_COMMENT, SequenceVariableResources.REVIEW_COMMENT_HEADER,HelpTopicId.RepVar_Sequence_reviewComment);
      AddUserDataVariableDescription(ReviewOperatorId, SequenceVariableResources.REVIEW_OPERATOR, SequenceVariableResources.REVIEW_OPERATOR_HEADER, HelpTopicId.RepVar_Sequence_reviewOperator);
      AddDateTimeVariableDescription(ReviewTimeId, SequenceVariableResources.REVIEW_TIME, SequenceVariableResources.REVIEW_TIME_HEADER, HelpTopicId.RepVar_Sequence_reviewTime);

      AddStringVariableDescription(ApproveCommentId, SequenceVariableResources.APPROVE_COMMENT, SequenceVariableResources.APPROVE_COMMENT_HEADER, HelpTopicId.RepVar_Sequence_approveComment);
      AddUserDataVariableDescription(ApproveOperatorId, SequenceVariableResources.APPROVE_OPERATOR, SequenceVariableResources.APPROVE_OPERATOR_HEADER, HelpTopicId.RepVar_Sequence_approveOperator);
      AddDateTimeVariableDescription(ApproveTimeId, SequenceVariableResources.APPROVE_TIME, SequenceVariableResources.APPROVE_TIME_HEADER, HelpTopicId.RepVar_Sequence_approveTime);
    }
     
    #endregion

    #region Methods

    /// <summary>
    /// Lazily creates the single shared description on first access and returns the same object
    /// afterwards.
    /// </summary>
    public static IReportObjectDescription NeutralInstance
    {
      get
      {
        if (s_NeutralInstance == null)
          s_NeutralInstance = new SequenceReportCategory();

        return s_NeutralInstance;
      }
    }

    /// <summary>
    /// The item is not read, so every data item, null included, gets the same description.
    /// </summary>
    public static IReportObjectDescription GetInstance(IDataItem item)
    {
      return NeutralInstance;
    }

    public static bool UsesElectronicSignature(string variableId)
    {
      // Ordinal, case-insensitive comparison: "REVIEWTIME" matches reviewTime. It returns true
      // only for the ten signature identifiers, and the static string.Equals gives false for a
      // null variableId rather than throwing.
      return
        //general sign
        string.Equals(SignStatusId, variableId, StringComparison.OrdinalIgnoreCase) ||

        //review sign
        string.Equals(ReviewTimeId, variableId, StringComparison.OrdinalIgnoreCase) || 
        string.Equals(ReviewCommentId, variableId, StringComparison.OrdinalIgnoreCase) ||
        string.Equals(ReviewOperatorId, variableId, StringComparison.OrdinalIgnoreCase) ||

        //submit sign
        string.Equals(SubmitCommentId, variableId, StringComparison.OrdinalIgnoreCase) || 
        string.Equals(SubmitOperatorId, variableId, StringComparison.OrdinalIgnoreCase) ||
        string.Equals(SubmitTimeId, variableId, StringComparison.OrdinalIgnoreCase) || 

        //approve sign
        string.Equals(ApproveCommentId, variableId, StringComparison.OrdinalIgnoreCase) || 
        string.Equals(ApproveOperatorId, variableId, StringComparison.OrdinalIgnoreCase) || 
        string.Equals(ApproveTimeId, variableId, StringComparison.OrdinalIgnoreCase);
    }

    #endregion
 
  }

}
