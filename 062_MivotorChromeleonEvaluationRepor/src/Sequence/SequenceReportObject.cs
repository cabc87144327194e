/*
 * Turns a sequence into values for the report-formula engine, chosen by a variable identifier
 * string. GetSpecializedCategoryValue is the single entry point: it returns an error when no
 * sequence is set and otherwise dispatches to direct property reads or to private helpers. Any
 * identifier it does not know is looked up in the sequence's custom field values. The
 * signature-related identifiers all read one lazily built ElectronicSignatureData. Injection
 * lookups wrap the matching injection in an InjectionReportObject, passing on the query and custom
 * formula source given at construction.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence
{
	public class SequenceReportObject : DataItemReportObject
	{
		/// <summary>
		/// Passes null for signature data, query and formula source, so the signature data is built
		/// from the sequence the first time it is needed.
		/// </summary>
		public SequenceReportObject(ISequence sequence)
			: this(sequence, null, null, null)
		{
		}

		/// <summary>
		/// Nothing here rejects a null sequence; GetSpecializedCategoryValue turns that case into a
		/// report error instead.
		/// </summary>
		public SequenceReportObject(ISequence sequence, IElectronicSignatureData signatureData, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			Sequence = sequence;
			m_SignatureData = signatureData;
			m_CustomFormulaSource = customFormulaSource;
			m_Query = query;
		}

		protected override IDataItem DataItem => Sequence;

		public ISequence Sequence { get; private set; }

		private IElectronicSignatureData ElectronicSignatureData
		{
			get
			{
				// Built once and cached in m_SignatureData. A value passed to the constructor is
				// used as is and never rebuilt. With no sequence, the wrapper is created around a
				// null signature.
				if (m_SignatureData == null)
				{
					IElectronicSignature signature = null;
					ISequence sequence = Sequence;
					if (sequence != null)
						signature = sequence.ElectronicSignature;
					m_SignatureData = new ElectronicSignatureData(signature);
				}
				return m_SignatureData;
			}
		}

		public override IReportObjectDescription Description
		{
			get { return SequenceReportCategory.NeutralInstance; }
		}

		/// <summary>
		/// Pairs of case labels are aliases for the same value, for example "prefChl" and
		/// "defaultChannel". The null-sequence check runs before any identifier is examined, so
		/// every identifier reports the same error in that case.
		/// </summary>
		protected override ReportValue GetSpecializedCategoryValue(string identifier, IReportVariableArguments arguments)
		{
			if (Sequence == null)
				return ReportUtilities.Error(SequenceVariableResources.ERR_NO_SEQUENCE);

			switch (identifier)
			{
				case "nInjections":
				case "nSamples":
					return new ReportValue(Sequence.Injections.Count);

				case "defaultChannel":
				case "prefChl":
					return new ReportValue(Sequence.PreferredChannel);

				case "defaultReportDefinition":
				case "prefRdf":
					return new ReportValue(Sequence.PreferredReportDefinitionName);

				case "defaultViewSettings":
				case "prefLayout":
					return new ReportValue(Sequence.PreferredDataPresentationLayoutName);

				case "instrument":
				case "timebase":
					return new ReportValue(Sequence.Instrument);

				case "signStatus":
					return GetSignatureStatus();

				case "signatureSteps":
					return ComputeSignatureSteps();

				// Each submit, review and approve trio reads its log entry from the same cached
				// ElectronicSignatureData. A state that was never signed yields an error, not an
				// empty value.
				case "submitComment":
					return GetComment(ElectronicSignatureData.SubmitLogEntry);

				case "submitOperator":
					return GetOperator(ElectronicSignatureData.SubmitLogEntry);

				case "submitTime":
					return GetTime(ElectronicSignatureData.SubmitLogEntry);

				case "reviewComment":
					return GetComment(ElectronicSignatureData.ReviewLogEntry);

				case "reviewOperator":
					return GetOperator(ElectronicSignatureData.ReviewLogEntry);

				case "reviewTime":
					return GetTime(ElectronicSignatureData.ReviewLogEntry);

				case "approveComment":
					return GetComment(ElectronicSignatureData.ApproveLogEntry);

				case "approveOperator":
					return GetOperator(ElectronicSignatureData.ApproveLogEntry);

				case "approveTime":
					return GetTime(ElectronicSignatureData.ApproveLogEntry);

				case "lastInjectionOfStandards":
					return ComputeCm6LastInjectionOfStandardsId();

				case "eWorkflowName":
					return ComputeEWorkflowName();

				case "customVar":
					return ComputeCustomVar(Sequence.CustomFieldValues, arguments);

				case "version":
					return ComputeVersion(Sequence, arguments);

				case "injection":
					return ComputeInjection(arguments);

				case "imported":
					return new ReportValue(Sequence.Imported);

				case "createdByQualRun":
					return new ReportValue(Sequence.CreatedByQualificationRun);

				case "imported_results":
					return new ReportValue(Sequence.DisplayingImportedResults);

				case "notificationsEnabled":
					// The notification flags and recipients are passed through unchanged from the
					// sequence's notification settings.
					return new ReportValue(Sequence.NotificationSettings.NotificationsEnabled);
				case "notifySequenceFinished":
					return new ReportValue(Sequence.NotificationSettings.NotifySequenceFinished);
				case "notifySequenceAborted":
					return new ReportValue(Sequence.NotificationSettings.NotifySequenceAborted);
				case "notifySequenceCancelled":
					return new ReportValue(Sequence.NotificationSettings.NotifySequenceCancelled);
				case "notifyFinishedRecipient":
					return new ReportValue(Sequence.NotificationSettings.NotifyFinishedRecipient);
				case "notifyAbortedRecipient":
					return new ReportValue(Sequence.NotificationSettings.NotifyAbortedRecipient);
				case "notifyCancelledRecipient":
					return new ReportValue(Sequence.NotificationSettings.NotifyCancelledRecipient);
				case "notifyIncludeQueueStarter":
					return new ReportValue(Sequence.NotificationSettings.IncludeQueueStarter);
				case "notifyIncludeCanceller":
					return new ReportValue(Sequence.NotificationSettings.IncludeCanceller);
				case "notifyIncludeCreator":
					return new ReportValue(Sequence.NotificationSettings.IncludeCreator);
				// The identifiers starting with "$" report chromatogram cache diagnostics. Only
				// the default cache mode is read from ItemCache.Current rather than from this
				// sequence.
				case "$default_cache_mode":
					return new ReportValue(ChromatogramCacheManager.GetDefaultCacheMode(
						ItemCache.Current).ToString());
				case "$cache_mode":
					return new ReportValue(ChromatogramCacheManager.GetCacheMode(Sequence).ToString());
				case "$num_cache_write_registrations":
					return new ReportValue(ChromatogramCacheManager.GetNumberOfCacheWriteRegistrations(
						Sequence));
				// Each of these counters fetches the statistics again on every request through
				// ComputeCacheStatistics.
				case "$num_cache_hits":
					return
						ComputeCacheStatistics(s => s.NumberOfHits);
				case "$num_cache_data_missing":
					return
						ComputeCacheStatistics(s => s.NumberOfMissingCacheData);
				case "$num_outdated_cached_component_match_results":
					return
						ComputeCacheStatistics(s => s.NumberOfOutdatedComponentMatchResults);
				case "$num_outdated_cached_peak_lists":
					return
						ComputeCacheStatistics(s => s.NumberOfOutdatedPeakLists);
				case "$num_outdated_cached_primary_results":
					return
						ComputeCacheStatistics(s => s.NumberOfOutdatedPrimaryResults);
				case "$num_cache_tries":
					return
						ComputeCacheStatistics(s => s.NumberOfTries);
				case "$total_cache_size":
					return
						new ReportValue(ChromatogramCacheManager.GetRecursiveCacheSize(Sequence));
				default:
					// Unknown identifiers fall back to the sequence's custom fields. The category
					// name is passed along for use in the error when no field matches.
					return ReportUtilities.GetReportValueOrError(
						SequenceVariableResources.NAME_SEQUENCE_CATEGORY, Sequence.CustomFieldValues, identifier);
			}
		}

		private ReportValue ComputeCm6LastInjectionOfStandardsId()
		{
			// Reports the 1-based position of the last standard injection. Example: for injections
			// [Unknown, Standard, Standard, Blank], the last standard is at index 2, so the result
			// is 3. With no standard at all, an error is returned.
			IInjection lastStandardInjection = Sequence.Injections.LastOrDefault<IInjection>(i => i.Type.Value == InjectionType.Standard);
			if (lastStandardInjection != null)
				return new ReportValue(Sequence.Injections.IndexOf(lastStandardInjection) + 1);
			return ReportUtilities.Error(SequenceVariableResources.ERR_NO_STANDARDS);
		}

		private ReportValue ComputeInjection(IReportVariableArguments arguments)
		{
			// Expects exactly two arguments: a search mode and a key, as in injection("by number",
			// 3). The mode is lower-cased before matching, so "By Name" is accepted too.
			if (arguments.Count != 2)
				return InvalidParameterCountError(2);
			ReportValue search = arguments[0];
			if (!search.IsString)
				return StringExpectedError(0);
			string searchString = search.StringValue;
			switch (searchString.ToLower())
			{
				case "by name":
					return ComputeInjectionByName(arguments[1]);
				case "by number":
					return ComputeInjectionByNumber(arguments[1]);
				default:
					return InvalidParameterValueError(searchString);
			}
		}

		private ReportValue ComputeInjectionByNumber(ReportValue reportValue)
		{
			// The numeric argument goes through ToIndex and is then bounds-checked against 0 to
			// Count-1. An out-of-range value is reported back as the original numeric argument,
			// not the converted index.
			if (!reportValue.IsNumeric)
				return NumberExpectedError(1);
			int i = ToIndex(reportValue);
			IInjectionList injections = Sequence.Injections;
			if (i >= 0 && i < injections.Count)
				return ToReportValue(injections[i], m_Query, m_CustomFormulaSource);
			return InvalidParameterValueError(reportValue.NumericValue);
		}

		private ReportValue ComputeInjectionByName(ReportValue reportValue)
		{
			if (!reportValue.IsString)
				return StringExpectedError(1);
			string name = reportValue.StringValue;
			// Names are compared ignoring case under the current culture. If names are duplicated,
			// the first matching injection wins.
			IInjection injection = Sequence.Injections.FirstOrDefault(
				i => string.Equals(i.Name, name, StringComparison.CurrentCultureIgnoreCase));
			if (injection == null)
				return ReportUtilities.Error("no injection found");
			return ToReportValue(injection, m_Query, m_CustomFormulaSource);
		}

		private static ReportValue ToReportValue(IInjection injection, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			return new ReportValue(new InjectionReportObject(injection, query, customFormulaSource, null));
		}

		private ReportValue ComputeEWorkflowName()
		{
			// The name comes from the sequence's original procedure. If there is none, an error is
			// returned rather than an empty string.
			IProcedure eWorkflow = Sequence.OriginalProcedure;
			if (eWorkflow == null)
				return ReportUtilities.Error(SequenceVariableResources.ERR_NO_PROCEDURE_AVAILABLE);
			return new ReportValue(eWorkflow.Name);
		}

		private ReportValue ComputeSignatureSteps()
		{
			return new ReportValue(Sequence.DesignatedSignatureStates.ToLocalizedDesignatedString());
		}

		private ReportValue GetSignatureStatus()
		{
			// The status is first narrowed to SignatureStates and then rendered by that type's
			// TypeConverter, so the text is whatever the registered converter produces.
			var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(SignatureStates));
			SignatureStates currentStatus = GetCurrentStatus(ElectronicSignatureData.Status);
			string statusString = converter.ConvertToString(currentStatus);
			return new ReportValue(statusString);
		}

		private static SignatureStates GetCurrentStatus(SignatureStatus status)
		{
			// Any status not listed maps to Unknown instead of throwing.
			switch (status)
			{
				case SignatureStatus.None:
					return SignatureStates.None;
				case SignatureStatus.Submitted:
					return SignatureStates.Submitted;
				case SignatureStatus.Reviewed:
					return SignatureStates.Reviewed;
				// An approval with or without a review step reports as Approved.
				case SignatureStatus.Approved:
				case SignatureStatus.SubmittedApproved:
					return SignatureStates.Approved;
				default:
					return SignatureStates.Unknown;
			}
		}

		/// <summary>
		/// GetComment, GetOperator and GetTime share one rule: a null log entry becomes the "no
		/// signature data for state" error.
		/// </summary>
		private ReportValue GetComment(ITransactionLogEntry entry)
		{
			if (entry == null)
				return ReportUtilities.Error(SequenceVariableResources.ERR_NO_SIGNATURE_DATA_FOR_STATE);

			return new ReportValue(entry.Comment);
		}

		private ReportValue GetOperator(ITransactionLogEntry entry)
		{
			if (entry == null)
				return ReportUtilities.Error(SequenceVariableResources.ERR_NO_SIGNATURE_DATA_FOR_STATE);

			// Returns a nested report object for the user rather than a plain string.
			return new ReportValue(new UserDataReportObject(entry.User));
		}

		private ReportValue GetTime(ITransactionLogEntry entry)
		{
			if (entry == null)
				return ReportUtilities.Error(SequenceVariableResources.ERR_NO_SIGNATURE_DATA_FOR_STATE);

			// The whole log entry is wrapped, not only its timestamp.
			return new ReportValue(new TimeReportObject(entry));
		}

		protected override string Comment
		{
			// Unlike GetSpecializedCategoryValue, this property has no null-sequence check.
			get { return Sequence.Title; }
		}

		/// <summary>
		/// The selector picks one counter from the statistics snapshot, and that counter is always
		/// reported as a double.
		/// </summary>
		private ReportValue ComputeCacheStatistics(Func<ChromatogramCacheStatistics, double> select)
		{
			var allStatistics = ChromatogramCacheManager.GetStatistics(Sequence);
			double value = select(allStatistics);

			return new ReportValue(value);
		}

		/// <summary>
		/// Not readonly because the ElectronicSignatureData property fills it lazily on first
		/// access.
		/// </summary>
		private IElectronicSignatureData m_SignatureData;
		private readonly ICustomFormulaSource m_CustomFormulaSource;
		private readonly IInjectionQueryDataItem m_Query;
	}
}
