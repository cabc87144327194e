/*
 * Shows admin audit trail records in a grid with a toolbar for a From/To date range, refresh, HTML
 * report, change comparison, and filter and group toggles. Date edits, F5, the refresh button and
 * construction all arm the one-shot timerLoadData, whose tick starts LoadingProgressNotifier. Its
 * work reads records for the current range and fills a clone of the grid's table, and its
 * completion swaps that table in and may move the From date to a server limit. Reporting follows
 * the same notifier pattern, and both share one lazily created ProgressDialog. The grid layout is
 * saved per user profile key on deactivation and restored whenever Context is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.LogicUtil.Progress;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.DiffModule.UI.Report;
using Mivotor.Chromeleon.Help;
using Mivotor.DiffModule.UI.Report.GridReporter;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
	public class AuditTrailControl : UserControl
	{
		#region Constants

		/// <summary>
		/// Upper and lower bounds used by CallLoadRecordsInMilliseconds to clamp any requested
		/// delay before it is given to the timer.
		/// </summary>
		private const int RELOAD_DELAY_MAX = 10000;	// [ms]
		private const int RELOAD_DELAY_MIN = 1;     // [ms]
		/// <summary>
		/// The debounce delay for date edits, so that several quick picker changes within 1.2 s
		/// lead to a single reload.
		/// </summary>
		private const int RELOAD_DELAY_DEFAULT = 1200; // [ms]
		private const int RELOAD_DELAY_INITIAL = 1;    // [ms]

		/// <summary>
		/// Loading progress is split into ranges: reading records reports into 0..60, filling the
		/// table into 61..95, and completion sets 100.
		/// </summary>
		private const int LOADING_PROGRESS_READING_AUDITTRAIL_MAX = 60;
		private const int LOADING_PROGRESS_UPDATING_UI_MAX = 95;
		private const int LOADING_PROGRESS_MAX = 100;
		/// <summary>
		/// Passed as the notifier delay when IsUsedInForm; the progress dialog then appears only if
		/// the operation is still running once this delay expires.
		/// </summary>
		private const int PROGRESS_DELAY = 2;        // [sec]

		#endregion

        #region Classes
        /// <summary>
        /// Carries the outcome of the loading work to the completion handler; Table stays null when
        /// nothing was read or the load was cancelled.
        /// </summary>
        private class LoadDataResult {
            public DataTable Table { get; set; }
            public ReadAdminAuditTrailResult ReadResult { get; set; }
            public bool NetworkFailed
            {
                // Reports no network failure when no read took place.
                get { return (ReadResult != null) ? ReadResult.NetworkFailed : false; }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Owns the grid and its DataTable; every Grid, GridData and Context access in this control
        /// goes through it.
        /// </summary>
        private AuditTrailRecordListControl m_RecordListControl;
		/// <summary>
		/// Holds a clone of the record filters taken while the filter bar is hidden, so that
		/// showing the bar again restores them.
		/// </summary>
		private RecordFilterDescriptorCollection m_FiltersEntries;

		/// <summary>
		/// Holds the grouped column names taken while the group drop area is hidden; null means
		/// there is nothing to restore.
		/// </summary>
		private List<string> m_GroupedColumns = new List<string>();

		private ProgressDialog m_ProgressDialog;

		private ProgressNotifier m_LoadingProgressNotifier;
		private ProgressNotifier m_ReportingProgressNotifier;

		/// <summary>
		/// The committed time range used by LoadRecords; compared with the picker values to detect
		/// real edits.
		/// </summary>
		private DateTime m_CurrentTimeFrom;
		private DateTime m_CurrentTimeTo;

		/// <summary>
		/// Captured once so the Show Changes tooltip can be reset after a failure hint replaced it.
		/// </summary>
		private string m_DefaultToolTipText_ShowChangesButton;

		private HelpManager m_HelpManager;

        #endregion

        #region Construction

        public AuditTrailControl()
		{
			InitializeComponent();
			m_RecordListControl = new AuditTrailRecordListControl();
			m_RecordListControl.Dock = DockStyle.Fill;
			// Selection changes re-evaluate whether Show Changes can be enabled.
			m_RecordListControl.Grid.SelectedRecordsChanged += GridOnSelectedRecordsChanged;
			m_RecordListControl.Grid.TableControlCellDoubleClick += Grid_TableControlCellDoubleClick;
			splitContainerMainArea.Panel1.Controls.Add(m_RecordListControl);
			splitContainerMainArea.Panel2Collapsed = true;     // disable until full implementation

			m_DefaultToolTipText_ShowChangesButton = toolStripButtonShowChanges.ToolTipText;

			ShowNfpIndicator(false);
			// Does nothing here unless Context is already set; the Context setter repeats it.
			ComputeInitialTimeRange();
			// The first load runs on a timer tick after 1 ms, so it happens after construction and
			// any immediate Context assignment.
			CallLoadRecordsInMilliseconds(RELOAD_DELAY_INITIAL);
		}

		#endregion

		#region Properties

		public GridGroupingControl Grid => m_RecordListControl.Grid;

	    /// <summary>
	    /// Null when no context is set, which LoadRecords treats the same as an empty slot list.
	    /// </summary>
	    public IEnumerable<AdminAuditTrailSlot> Slots => Context?.Slots;

	    public AuditTrailViewContext Context
		{
			get { return m_RecordListControl.Context; }
			// Assigning a context resets the date range to the context's initial one and reapplies
			// the saved layout for its profile key; it does not itself start a reload.
			set
				{
				m_RecordListControl.Context = value;
				ComputeInitialTimeRange();
				RestoreSavedGridSettings();
				}
		}

		/// <summary>
		/// Created on first use and titled after the hosting form if one exists; both the loading
		/// and the reporting notifiers display through this instance.
		/// </summary>
		private ProgressDialog ProgressDialog
		{
			get
				{
				if (m_ProgressDialog == null)
					{
					m_ProgressDialog = new ProgressDialog();

					Form parentForm = this.FindForm();
					if (parentForm != null)
						m_ProgressDialog.Text = parentForm.Text;
					}

				return m_ProgressDialog;
				}
		}

		/// <summary>
		/// Lazily created with its three handlers attached; Dispose detaches them again.
		/// </summary>
		private ProgressNotifier LoadingProgressNotifier
		{
			get
				{
				if (m_LoadingProgressNotifier == null)
					{
					m_LoadingProgressNotifier = new ProgressNotifier();
					m_LoadingProgressNotifier.DoWork += LoadingProgressNotifierOnDoWork;
					m_LoadingProgressNotifier.OperationCompleted += LoadingProgressNotifierOnOperationCompleted;
					m_LoadingProgressNotifier.DelayExpired += LoadingProgressNotifierOnDelayExpired;
					}

				return m_LoadingProgressNotifier;
				}
		}

		private ProgressNotifier ReportingProgressNotifier
		{
			get
				{
				if (m_ReportingProgressNotifier == null)
					{
					m_ReportingProgressNotifier = new ProgressNotifier();
					m_ReportingProgressNotifier.DoWork += ReportingProgressNotifierOnDoWork;
					m_ReportingProgressNotifier.OperationCompleted += ReportingProgressNotifierOnOperationCompleted;
					m_ReportingProgressNotifier.DelayExpired += ReportingProgressNotifierOnDelayExpired;
					}

				return m_ReportingProgressNotifier;
				}
		}

		public ToolStrip MainToolStrip => toolStripMain;

	    internal bool IsUsedInForm { get; set; }

	    /// <summary>
	    /// Hiding the area moves the current grouping into m_GroupedColumns and clears it from the
	    /// grid; showing it puts back those names that still exist as fields.
	    /// </summary>
	    private bool ShowGroupArea
		{
			get { return Grid.ShowGroupDropArea; }
			set
				{
				// Early return keeps a repeated assignment from clearing or overwriting the saved
				// grouping.
				if (Grid.ShowGroupDropArea == value)
					return;

				Grid.ShowGroupDropArea = value;

				if (value)
					{
					Grid.TableDescriptor.GroupedColumns.Clear();

					if (m_GroupedColumns != null)
						{
						foreach (string columnName in m_GroupedColumns)
							{
							if (Grid.TableDescriptor.Fields.Contains(columnName))
								Grid.TableDescriptor.GroupedColumns.Add(columnName);
							}
						}
					}
				else
					{
					if (m_GroupedColumns == null)
						m_GroupedColumns = new List<string>();
					else
						m_GroupedColumns.Clear();

					foreach (SortColumnDescriptor descriptor in Grid.TableDescriptor.GroupedColumns)
						{
						m_GroupedColumns.Add(descriptor.Name);
						}

					Grid.TableDescriptor.GroupedColumns.Clear();
					}

				// Keeps the toolbar button in step when grouping is switched on from code, as in
				// RestoreSavedGridSettings.
				if (toolStripButtonGrouping.Checked != value)
					toolStripButtonGrouping.Checked = value;
				}
		}

		public HelpManager HelpManager
		{
			get
				{
				if (m_HelpManager == null)
					m_HelpManager = new HelpManager();

				return m_HelpManager;
				}
		}

		#endregion

		#region Private Methods

		private void ShowNfpIndicator(bool show)
		{
			// Skips the assignment when the visibility already matches.
			if (toolStripButtonNfpIndicator.Visible == show)
				return;

			toolStripButtonNfpIndicator.Visible = show;
		}

		// returns full name if available; returns null otherwise
		private string GetGridLayoutSaveNameFromContext()
		{
			if (Context == null)
				return null;

			string userProfileKeyName = Context.UserProfileKeyName;
			if (string.IsNullOrEmpty(userProfileKeyName))
				return null;

			// For example a key "k" gives "AuditTrail/k/GridLayout"; null is returned when there
			// is no context or no key, which turns layout save and restore into no-ops.
			return @"AuditTrail/" + userProfileKeyName + "/GridLayout";
		}

		/// <summary>
		/// Commits the From picker; if it now lies after To, To is pulled up to the same value so
		/// the range never inverts.
		/// </summary>
		private void DoTimeFromUpdate()
		{
			DateTime timeFrom = toolStripDateTimePickerFrom.Value;
			// Both Leave and TextChanged call this, so the equality check stops a second reload
			// request for the same value.
			if (timeFrom == m_CurrentTimeFrom)
				return;

			m_CurrentTimeFrom = timeFrom;
			if (m_CurrentTimeTo < m_CurrentTimeFrom)
				{
				m_CurrentTimeTo = m_CurrentTimeFrom;
				toolStripDateTimePickerTo.Value = m_CurrentTimeTo;
				}

			CallLoadRecords();
		}

		/// <summary>
		/// Mirror of DoTimeFromUpdate: a To value before From pulls From down to it.
		/// </summary>
		private void DoTimeToUpdate()
		{
			DateTime timeTo = toolStripDateTimePickerTo.Value;
			if (timeTo == m_CurrentTimeTo)
				return;

			m_CurrentTimeTo = timeTo;
			if (m_CurrentTimeTo < m_CurrentTimeFrom)
				{
				m_CurrentTimeFrom = m_CurrentTimeTo;
				toolStripDateTimePickerFrom.Value = m_CurrentTimeFrom;
				}

			CallLoadRecords();
		}

		private void ComputeInitialTimeRange()
		{
			AuditTrailViewContext context = Context;
			if (context == null)
				return;

			// The context fills both range fields, and the pickers are then set to match so the
			// later equality checks see no change.
			context.ComputeInitialTimeRange(out m_CurrentTimeFrom, out m_CurrentTimeTo);

			toolStripDateTimePickerFrom.Value = m_CurrentTimeFrom;
			toolStripDateTimePickerTo.Value = m_CurrentTimeTo;
		}

		private void RestoreSavedGridSettings()
		{
			string gridLayoutSaveName = GetGridLayoutSaveNameFromContext();
			if (string.IsNullOrEmpty(gridLayoutSaveName))
				return;

			GridGroupingControl grid = Grid;
			if (grid == null)
				return;

			var gridLayoutSettings = new GridLayoutSettings();
			try
				{
				// Returns without touching the grid when no setting is stored under the name.
				if (!LogonData.ReadUserProfileSetting(gridLayoutSaveName, gridLayoutSettings))
					return;

				// must restore grouping to make column sorting effective
				if (gridLayoutSettings.HasGroupColumns)
					{
					// Clearing the remembered list makes the ShowGroupArea setter start with empty
					// grouping, leaving ApplyToGrid to supply the stored groups.
					m_GroupedColumns = null;
					ShowGroupArea = true;
					}

				gridLayoutSettings.ApplyToGrid(grid);
				}
			catch (Exception ex)
				{
				// Failures are shown to the user and not rethrown, so a bad stored layout does not
				// stop the view.
				MessageBox.Show(ex.Message, Resources.ERR_CAPTION_RESTORING_GRID_LAYOUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
		}

		private void SaveGridSettings()
		{
			try
				{
				string gridLayoutSaveName = GetGridLayoutSaveNameFromContext();
				if (string.IsNullOrEmpty(gridLayoutSaveName))
					return;

				GridGroupingControl grid = Grid;
				if (grid == null)
					return;

				// Captures the grid's current layout and writes it under the context-specific
				// profile name.
				var gridLayoutSettings = new GridLayoutSettings(grid);
				LogonData.WriteUserProfileSetting(gridLayoutSaveName, gridLayoutSettings);
				}
			catch (Exception ex)
				{
				MessageBox.Show(ex.Message, Resources.ERR_CAPTION_SAVING_GRID_LAYOUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
		}

		/// <summary>
		/// Restarting the timer moves the deadline forward on every call; for example 0 becomes 1
		/// ms, 20000 becomes 10000 ms and 1200 stays unchanged.
		/// </summary>
		private void CallLoadRecordsInMilliseconds(int ms)
		{
			timerLoadData.Stop();
			timerLoadData.Interval = Math.Min(RELOAD_DELAY_MAX, Math.Max(RELOAD_DELAY_MIN, ms));
			timerLoadData.Start();
		}

		private void CallLoadRecords()
		{
			CallLoadRecordsInMilliseconds(RELOAD_DELAY_DEFAULT);
		}

        /// <summary>
        /// Runs as the loading notifier's work and returns null when there are no slots, which
        /// leaves the grid unchanged.
        /// </summary>
        private ReadAdminAuditTrailResult LoadRecords(IProgressNotifier progressNotifier = null)
        {
            if (Slots == null || !Slots.Any())
                return null;

            var filter = new AdminAuditTrailFilter();
            // The end is midnight after the To day, so records anywhere on the To day are
            // included.
            filter.SetTimeRange(new DateTimeOffset(m_CurrentTimeFrom), new DateTimeOffset(BeginOfNextDay(m_CurrentTimeTo)));
            // The context may adjust the filter further before the read.
            Context.ModifyAdminAuditTrailFilter(filter);

            string serverHost = Context.ComputerNameForLocalAuditTrail;
            // The context's computer name is passed along as the server host for the read.
            return AdminAuditTrail.ReadRecords(Slots, filter, serverHost, progressNotifier);
        }

		public void RefreshAuditTrail()
		{
			CallLoadRecordsInMilliseconds(RELOAD_DELAY_INITIAL);
		}

		/// <summary>
		/// Drops the time of day and adds one day, so 14:30 on a day becomes 00:00 of the following
		/// day.
		/// </summary>
		private static DateTime BeginOfNextDay(DateTime date) => new DateTime(date.Year, date.Month, date.Day, 0, 0, 0) + new TimeSpan(1, 0, 0, 0);


	    /// <summary>
	    /// Builds the extra report header fields: always the picker time range, a logon events row
	    /// for the logon history and audit trail report types, and an org unit row when org units
	    /// are enabled.
	    /// </summary>
	    private IEnumerable<ReportHeaderField> CreateAdditionalHeaderFields()
		{
		    var additionalHeaderFields = new List<ReportHeaderField>();

		    // add time range always
            additionalHeaderFields.Add(ReportHeaderField.CreateTimeRangeHeaderField(toolStripDateTimePickerFrom.Value, toolStripDateTimePickerTo.Value));

		    if (Context != null) { 
		        // show include login events for features "logon history" and "audit trail" 
		        if(Context.ReportType == ReportType.LOGON_HISTORY || Context.ReportType == ReportType.AuditTrail) {
		            // Logon events count as included when any slot has the category "Logon".
		            bool emptySlotExists = Slots.Any(c => c.Category.Equals("Logon"));
		            string newDisplayValue = emptySlotExists ? Resources.AuditTrailReportHeader_LogonEvents_FieldValue_Included : Resources.AuditTrailReportHeader_LogonEvents_FieldValue_NotIncluded;
		            additionalHeaderFields.Add(new ReportHeaderField("logon_events", Resources.AuditTrailReportHeader_LogonEvents_FieldName, newDisplayValue));
		        }
		    }

            // add org unit only if org units are enabled
		    if (LogonData.AreOrgUnitsEnabled)
		        additionalHeaderFields.Add(ReportHelper.CreateOrgUnitHeaderField(Slots));

			return additionalHeaderFields;
		}

		/// <summary>
		/// Builds the details window title from the row's category, adding the affected object if
		/// present, otherwise the server host, otherwise the category alone; it returns an empty
		/// string when no category can be found.
		/// </summary>
		private string GetDetailsCaption(DataRowView row, AdminAuditTrailSlot slot)
		{
			string category;

			if (!m_RecordListControl.GridData.Columns.Contains("category"))     // might be missing due to an incompatibility issue (for newly added columns)
				{
				var record = row["audit_trail_record"] as AdminAuditTrailRecord;
				// When the table lacks a category column, the category is computed from the stored
				// record and slot.
				category = AuditTrailRecordListControl.ComputeValue("category", slot, record) as string;
				}
			else
				category = row["category"] as string;

			if (string.IsNullOrEmpty(category))
				return string.Empty;

			if (m_RecordListControl.GridData.Columns.Contains("affected_object"))
				{
				string affectedObject = row["affected_object"] as string;
				if (!string.IsNullOrEmpty(affectedObject))
					return string.Format(Resources.DetailsFormText_Category_ObjectName, category, affectedObject);
				}

			if (m_RecordListControl.GridData.Columns.Contains("server_host"))
				{
				string serverHost = row["server_host"] as string;
				if (!string.IsNullOrEmpty(serverHost))
					return string.Format(Resources.DetailsFormText_Category_HostName, category, serverHost);
				}

			return string.Format(Resources.DetailsFormText_Category, category);
		}
        /// <summary>
        /// Enables Show Changes for one selected record with details, or for two records that share
        /// category and org unit, both have details, and share affected object and server host; in
        /// every other case the tooltip shows a hint.
        /// </summary>
        private void UpdateShowChangesButtonState()
		{
			string failureHint = Resources.NoDetailsAvailableForSelectedRecord;
			bool isEnabled = false;
			// With zero selected the single-record hint stays in place; with more than two the
			// plural hint is used.
			if (Grid.Table.SelectedRecords.Count > 0 && Grid.Table.SelectedRecords.Count <= 2)
				{
				AdminAuditTrailRecord record1 = GetAuditTrailRecord(Grid.Table.SelectedRecords[0].Record);

				if (Grid.Table.SelectedRecords.Count == 1)	// show details of selected record vs its previous version
					{
					if (record1 != null && record1.GetDetails() != null)
						isEnabled = true;
					}
				else     // show details of difference between the two selected records
					{
					AdminAuditTrailRecord record2 = GetAuditTrailRecord(Grid.Table.SelectedRecords[1].Record);

					if (record1 != null && record2 != null)
						{
						AdminAuditTrailSlot slot1 = GetAuditTrailSlot(Grid.Table.SelectedRecords[0].Record);
						AdminAuditTrailSlot slot2 = GetAuditTrailSlot(Grid.Table.SelectedRecords[1].Record);
						if (slot1.Category.Equals(slot2.Category))
						{
							if (slot1.OrgUnitId.Equals(slot2.OrgUnitId) &&
								record1.GetDetails() != null && record2.GetDetails() != null &&
								    string.Equals(record1.AffectedObject, record2.AffectedObject) &&
								    string.Equals(record1.ServerHostName, record2.ServerHostName))
								isEnabled = true;
						}
					}

                    if (!isEnabled)
                        failureHint = Resources.NoDetailsAvailableForSelectedRecords;
					}
				}
            else if (Grid.Table.SelectedRecords.Count > 2)
            {
                failureHint = Resources.NoDetailsAvailableForSelectedRecords;
            }

			toolStripButtonShowChanges.Enabled = isEnabled;
			// The default tooltip comes back whenever the button is enabled.
			if(isEnabled || string.IsNullOrEmpty(failureHint))
				toolStripButtonShowChanges.ToolTipText = m_DefaultToolTipText_ShowChangesButton;
			else
				toolStripButtonShowChanges.ToolTipText = failureHint;
		}

		/// <summary>
		/// Decides whether to ask about comparison details: with two or more selected records only
		/// those are checked, otherwise all filtered records; the answer is true as soon as one
		/// record has details.
		/// </summary>
		private bool MustShowReportOptionsForm()
		{
			var records = new List<Record>();
			if (Grid.Table.SelectedRecords.Count >= 2)
				{
				foreach (SelectedRecord selectedRecord in Grid.Table.SelectedRecords)
					{
					records.Add(selectedRecord.Record);
					}
				}
			else     // include all records w/o 2nd switch case in order to prevent duplicated code 
				{
				foreach (Record record in Grid.Table.FilteredRecords)
					{
					records.Add(record);
					}
				}

			foreach (Record record in records)
				{
				var auditTrailRecord = GetAuditTrailRecord(record);
				if (auditTrailRecord != null && auditTrailRecord.GetDetails() != null)
					return true;
				}

			return false;
		}

		/// <summary>
		/// Reads the record object stored in the row's "audit_trail_record" column; it returns null
		/// for a null record or for data that is not a DataRowView.
		/// </summary>
		private AdminAuditTrailRecord GetAuditTrailRecord(Record record)
		{
			if (record == null)
				return null;

			var dataRowView = record.GetData() as DataRowView;
			if (dataRowView != null)
				return dataRowView["audit_trail_record"] as AdminAuditTrailRecord;

			return null;
		}

		/// <summary>
		/// Same pattern as GetAuditTrailRecord, for the "audit_trail_slot" column.
		/// </summary>
		private AdminAuditTrailSlot GetAuditTrailSlot(Record record)
		{
			if (record == null)
				return null;

			var dataRowView = record.GetData() as DataRowView;
			if (dataRowView != null)
				return dataRowView["audit_trail_slot"] as AdminAuditTrailSlot;

			return null;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Lets the host persist the grid layout when the view goes inactive.
		/// </summary>
		public void OnDeactivatingAuditTrailView()
		{
			SaveGridSettings();
		}

		#endregion

		#region Implementation

		// opens details form either for one item or for two items (if rowView2 is not null)
		private void OpenDetails(DataRowView rowView1, DataRowView rowView2, bool showMessageIfNoDetailsAvailable)
		{
			// With a missing first row, the message appears only when the caller asked for it.
			if (rowView1 == null)
				{
				if (showMessageIfNoDetailsAvailable)
					ShowInfoMessageBox(Resources.NoDetailsAvailableForSelectedRecord);

				return;
				}

			var detailsWriter = new DetailsWriter(Grid);
			IBaseNode orgNode = null;
			IBaseNode newNode = null;

			// Two rows: each row's own details are fetched and compared with each other; one row:
			// the details pair supplies the original and the changed version of that record.
			if (rowView2 != null)
				{
				orgNode = detailsWriter.GetDetails(rowView1, false);
				newNode = detailsWriter.GetDetails(rowView2, false);
				}
			else
				{
				DetailsPair detailsPair = detailsWriter.GetDetails(rowView1);
				if (detailsPair != null)
					{
					orgNode = detailsPair.OriginalVersion;
					newNode = detailsPair.ChangedVersion;
					}
				}

			if (orgNode == null || newNode == null)
				{
				if (showMessageIfNoDetailsAvailable)
					ShowInfoMessageBox(Resources.NoDetailsAvailableForSelectedRecord);

				return;
				}

			var slot = rowView1["audit_trail_slot"] as AdminAuditTrailSlot;

			// The last argument tells the form whether two separate records are compared; the form
			// is shown modally and disposed afterwards.
			using (DetailsForm detailsForm = new DetailsForm(DetailsWriter.CreateDiffDocument(orgNode, newNode), slot, Context, rowView2 != null))
				{
				detailsForm.Text = GetDetailsCaption(rowView1, slot);
				detailsForm.ShowDialog(this);
				}
		}

		// opens details form either for one item or for two items (if record2 is not null)
		private void OpenDetails(Record record1, Record record2, bool showMessageIfNoDetailsAvailable)
		{
			var rowView1 = record1 == null ? null : record1.GetData() as DataRowView;
			var rowView2 = record2 == null ? null : record2.GetData() as DataRowView;

			OpenDetails(rowView1, rowView2, showMessageIfNoDetailsAvailable);
		}

		// opens details form that shows changes for the selected audit trail record
		private void OpenDetailsOfRow(int rowIndex)
		{
			// Bounds check against the displayed elements, since header or filter-bar rows can
			// produce indexes outside them.
			if (rowIndex < 0 || rowIndex >= Grid.Table.DisplayElements.Count)
				return;

			// ParentRecord maps a clicked display row back to its record; double-click opens
			// details silently when none exist.
			Record record1 = Grid.Table.DisplayElements[rowIndex].ParentRecord;
			Record record2 = null;
			bool showMessageIfNoDetailsAvailable = false;
			OpenDetails(record1, record2, showMessageIfNoDetailsAvailable);
		}

		#endregion

		#region Overridden Methods

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
		    switch (keyData)
		    {
		        // F5 reloads right away by using the initial 1 ms delay rather than the debounce
		        // delay.
		        case Keys.F5:
		            RefreshAuditTrail();
		            return true;
		    }

		    return base.ProcessCmdKey(ref msg, keyData);
		}

		public void ShowHelp(Control control)
		{
			if (control == null)
				control = this;

			// Topic 0 is used when no context is set.
			HelpTopicId topicId = 0;
			if (Context != null)
				topicId = Context.HelpTopic;

			HelpManager.DisplayTopicId(control, topicId);
		}

		private void ShowHelp()
		{
			ShowHelp(this);
		}

		#endregion

		#region Event Callbacks

		private void toolStripButtonRefresh_Click(object sender, EventArgs e)
		{
			RefreshAuditTrail();
		}

		private void toolStripButtonReport_Click(object sender, EventArgs e)
		{
			DetailsWriter detailsWriter = null;
			// The options dialog appears only when some record has details; cancelling it aborts
			// the report, and a null writer means no comparison details are included.
			if (MustShowReportOptionsForm())
				{
				using (ReportOptionsForm reportOptionsForm = new ReportOptionsForm())
					{
					reportOptionsForm.Text = Resources.ReportOptionsForm_Title;
						// relying on the Windows Forms Designer to apply OfficeColorScheme correctly fails
					reportOptionsForm.SetColorScheme(Office2007Theme.Silver);     // always use same color scheme for all forms
					if (reportOptionsForm.ShowDialog(this) == DialogResult.OK)
						{
						if (reportOptionsForm.IncludeComparisonDetails)
							detailsWriter = new DetailsWriter(Grid);
						}
					else
						return;
					}
				}

			// The cursor and toolbar are restored in
			// ReportingProgressNotifierOnOperationCompleted.
			Cursor = Cursors.WaitCursor;

			int delay = 0;
			if (IsUsedInForm)
				{
				toolStripMain.Enabled = false;
				delay = PROGRESS_DELAY;
				}

			var additionalReportHeaderFields = CreateAdditionalHeaderFields();

			ProgressDialog.ResetProgress();

			// Progress for a report runs from 0 to the number of filtered records.
			int maximumProgress = Grid.Table.FilteredRecords.Count;
			ReportingProgressNotifier.RunOperationAsync(ProgressDialog, new ReportingArguments(detailsWriter, additionalReportHeaderFields), new ProgressNotifier.Range(0, maximumProgress), maximumProgress, delay);

			// ShowDialog blocks, so with no delay the modal dialog is opened only after the
			// operation has been started.
			if (delay == 0)
				ShowModalProgressDialog(Resources.ReportingProgressDialog_Line1);
		}

		private void ShowInfoMessageBox(string messageText)
		{
			string caption = String.Empty;

			Form parentForm = this.FindForm();
			if (parentForm != null)
				caption = parentForm.Text;

			MessageBox.Show(this, messageText, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void toolStripButtonShowChanges_Click(object sender, EventArgs e)
		{
			var selectedRecords = Grid.Table.SelectedRecords;
			if (selectedRecords.Count <= 0)
				return;

			// Takes the first one or two selected records; a second record switches OpenDetails to
			// comparing two records.
			Record record1 = (selectedRecords.Count < 1) ? null : selectedRecords[0].Record;
			Record record2 = (selectedRecords.Count < 2) ? null : selectedRecords[1].Record;
			bool showMessageIfNoDetailsAvailable = true;
			OpenDetails(record1, record2, showMessageIfNoDetailsAvailable);
		}

		private void toolStripButtonFiltering_Click(object sender, EventArgs e)
		{
			// The button checks itself on click, so a match here means no toggle happened.
			if (Grid.TopLevelGroupOptions.ShowFilterBar == toolStripButtonFiltering.Checked)
				return;

			bool showFilterBar = toolStripButtonFiltering.Checked;
			Grid.TopLevelGroupOptions.ShowFilterBar = showFilterBar;
			if (showFilterBar)
				{
				if (m_FiltersEntries != null)
					Grid.TableDescriptor.RecordFilters = m_FiltersEntries;
				}
			else
				{
				// Filters are cloned before clearing, so that hiding the bar also removes its
				// filtering from the grid while keeping a copy for later.
				m_FiltersEntries = Grid.TableDescriptor.RecordFilters.Clone();
				Grid.TableDescriptor.RecordFilters.Clear();
				}
		}

		private void toolStripButtonGrouping_Click(object sender, EventArgs e)
		{
			ShowGroupArea = toolStripButtonGrouping.Checked;
		}

		private void timerLoadData_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer one-shot; the next load needs a new CallLoadRecords*
			// call.
			timerLoadData.Stop();

			Cursor = Cursors.WaitCursor;

			int delay = 0;
			if (IsUsedInForm)
				{
				toolStripMain.Enabled = false;
				delay = PROGRESS_DELAY;
				}

			ProgressDialog.ResetProgress();
			ProgressDialog.Line2 = Resources.LoadingProgressDialog_Line2_Preparing;
			// No argument or range is passed; LoadingProgressNotifierOnDoWork sets its own ranges.
			LoadingProgressNotifier.RunOperationAsync(ProgressDialog, null, null, LOADING_PROGRESS_MAX, delay);

			if (delay == 0)
				ShowModalProgressDialog(Resources.LoadingProgressDialog_Line1);	// must be called after 'RunOperation...'
		}

		private void toolStripDateTimePickerFrom_Leave(object sender, EventArgs e)
		{
			DoTimeFromUpdate();
		}

		private void toolStripDateTimePickerFrom_TextChanged(object sender, EventArgs e)
		{
			DoTimeFromUpdate();
		}

		private void toolStripDateTimePickerTo_Leave(object sender, EventArgs e)
		{
			DoTimeToUpdate();
		}

		private void toolStripDateTimePickerTo_TextChanged(object sender, EventArgs e)
		{
			DoTimeToUpdate();
		}

		private void GridOnSelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs e)
		{
			UpdateShowChangesButtonState();
		}

		private void Grid_TableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
		{
			// Only left double-clicks open details.
			if (e.Inner.MouseEventArgs.Button == MouseButtons.Left)
				{
				int rowIndex = e.Inner.RowIndex;
				OpenDetailsOfRow(rowIndex);
				}
		}

		/// <summary>
		/// Occurs for the f1-key only, as long as buttons as no button has the focus.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Marked handled so the base help handling does not also run.
			hevent.Handled = true;
			ShowHelp();
		}

		private void toolStripButtonNfpIndicator_Click(object sender, EventArgs e)
		{
			// do not show if invisible
			if (toolStripButtonNfpIndicator.Visible == false)
				return;

			MessageBox.Show(toolStripButtonNfpIndicator.ToolTipText, Resources.MSGBOX_CAPTION_AUDIT_TRAIL_NFP_MODE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		#endregion

		#region Event Callbacks - Reporting

		/// <summary>
		/// Builds an HTML grid report with extra rows taken from the "additional_info" and
		/// "user_comment" columns and the combined header fields; errors go to
		/// ChromeleonExceptionHandler rather than propagating.
		/// </summary>
		private void ReportingProgressNotifierOnDoWork(object sender, DoWorkEventArgs e)
		{
			try
				{
				var reportArguments = e.Argument as ReportingArguments;

				var gridReport = new GridReporter();
				gridReport.ExtraRow1ColumnId = "additional_info";
				gridReport.ExtraRow2ColumnId = "user_comment";
				gridReport.CustomDetailsText = Resources.ReportDetailsCaption_OneItem;

				IList<ReportHeaderField> reportHeaderFields = gridReport.CreateDefaultHeaderFields();
				reportHeaderFields.AddMany(reportArguments.AdditionalReportHeaderFields);

			    ReportType reportType;
                // Without a context the report type falls back to UM_SLOT_LOG.
                if (Context != null)
                    reportType = Context.ReportType;
			    else
			        reportType = ReportType.UM_SLOT_LOG;

				gridReport.GenerateReport(Grid, new GridReportSettings(reportType, reportHeaderFields, ReportFormat.Html, true, DiffOption.UseDefaultOptions, ReportingProgressNotifier, reportArguments.DetailsWriter));
				}
			catch (Exception exception)
				{
				ChromeleonExceptionHandler.ReportError(exception);
				}
		}

		private void ReportingProgressNotifierOnOperationCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Runs after success, failure or cancellation and undoes what
			// toolStripButtonReport_Click changed.
			Cursor = DefaultCursor;
			toolStripMain.Enabled = true;
			HideProgressDialog();
		}

		private void ReportingProgressNotifierOnDelayExpired(object sender, EventArgs e)
		{
			// Opens the dialog only if the work has not already finished once the delay has run
			// out.
			if (ReportingProgressNotifier.IsOperationRunning)
				ShowModalProgressDialog(Resources.ReportingProgressDialog_Line1);
		}

		#endregion

		#region Event Callbacks - Loading data

		/// <summary>
		/// Reads records into the first progress range, then fills a clone of the grid table in the
		/// second range; it sets a result only if nothing was cancelled, and filling a clone leaves
		/// the bound table untouched until completion.
		/// </summary>
		private void LoadingProgressNotifierOnDoWork(object sender, DoWorkEventArgs e)
		{
			try
				{
				var progressNotifier = sender as ProgressNotifier;
				progressNotifier.AbsoluteMaximumProgressValue = LOADING_PROGRESS_MAX;
				progressNotifier.AbsoluteProgressRange = new ProgressNotifier.Range(0, LOADING_PROGRESS_READING_AUDITTRAIL_MAX);

				var loadDataResult = new LoadDataResult();
				loadDataResult.ReadResult = LoadRecords(progressNotifier);
				if (loadDataResult.ReadResult != null && !progressNotifier.IsCancelled)
					{
					progressNotifier.AbsoluteProgressRange = new ProgressNotifier.Range(LOADING_PROGRESS_READING_AUDITTRAIL_MAX + 1, LOADING_PROGRESS_UPDATING_UI_MAX);
					// Clone copies the column schema only, so the new table starts empty.
					loadDataResult.Table = m_RecordListControl.GridData.Clone();
					AuditTrailRecordListControl.FillDataTable(loadDataResult.Table, loadDataResult.ReadResult, progressNotifier);
					progressNotifier.UpdateProgress(LOADING_PROGRESS_UPDATING_UI_MAX, null);

					if (!progressNotifier.IsCancelled)
						e.Result = loadDataResult;
					}
				}
			catch (Exception exception)
				{
				ChromeleonExceptionHandler.ReportError(exception);
				}
		}

		private void LoadingProgressNotifierOnOperationCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The range is captured before any server adjustment so the info message can name the
			// range originally requested.
			bool startDateIsBeforeServerStartDate = false;
			var startDate = m_CurrentTimeFrom;
			var endDate = m_CurrentTimeTo;
			if (!e.Cancelled)
				{
				var loadDataResult = e.Result as AuditTrailControl.LoadDataResult;

				// A null result, from no slots, cancellation or an exception in the work, leaves
				// the previous table displayed.
				if (loadDataResult != null && loadDataResult.Table != null)
					{
					m_RecordListControl.SetDataTable(loadDataResult.Table);
					m_RecordListControl.Refresh();

					ShowNfpIndicator(loadDataResult.NetworkFailed);

					// possibly the actual time range might be lesser than requested
					var timeRangeLimitedByServer = loadDataResult.ReadResult.TimeRangeLimitedByServer;
					// The server returned records from a later start than requested, so From is
					// moved to that start and the user is told.
					if (timeRangeLimitedByServer.HasValue)
						{
						m_CurrentTimeFrom = loadDataResult.ReadResult.TimeRangeLimitedByServer.Value.DateTime;
						toolStripDateTimePickerFrom.Value = m_CurrentTimeFrom;

						startDateIsBeforeServerStartDate = true;
						}
					}
				}

			var progressNotifier = sender as ProgressNotifier;
			// Completes the progress display before it is hidden.
			progressNotifier.UpdateProgress(LOADING_PROGRESS_MAX, null);

			Cursor = DefaultCursor;
			toolStripMain.Enabled = true;

			// The new table invalidates any earlier selection state, so the button is
			// re-evaluated.
			UpdateShowChangesButtonState();

			HideProgressDialog();

			if (startDateIsBeforeServerStartDate)
				ShowInfoMessageBox(string.Format(Resources.Loading_TimeRangeWasRestricted, startDate.ToShortDateString(), endDate.ToShortDateString(), string.Format(@"{0:n0}", RELOAD_DELAY_MAX)));
		}

		private void LoadingProgressNotifierOnDelayExpired(object sender, EventArgs e)
		{
			if (LoadingProgressNotifier.IsOperationRunning)
				ShowModalProgressDialog(Resources.LoadingProgressDialog_Line1);
		}

		#endregion

		#region Event Callbacks - Common

		/// <summary>
		/// Uses the field instead of the property so that no dialog is created just to be hidden.
		/// </summary>
		private void HideProgressDialog()
		{
			// backround thread might be too fast
			if (m_ProgressDialog != null)
				m_ProgressDialog.Hide();
		}

		/// <summary>
		/// Blocks until the dialog is hidden from a completion handler.
		/// </summary>
		private void ShowModalProgressDialog(string line1)
		{
			ProgressDialog.Line1 = line1;
			ProgressDialog.ShowDialog(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				{
				components.Dispose();
				}

			// Detaches the handlers added by the lazy notifier properties and the constructor,
			// then disposes the shared progress dialog.
			if (disposing)
				{
				if (m_ReportingProgressNotifier != null)
					{
					m_ReportingProgressNotifier.DoWork -= ReportingProgressNotifierOnDoWork;
					m_ReportingProgressNotifier.OperationCompleted -= ReportingProgressNotifierOnOperationCompleted;
					m_ReportingProgressNotifier.DelayExpired -= ReportingProgressNotifierOnDelayExpired;
					m_ReportingProgressNotifier = null;
					}

				if (m_LoadingProgressNotifier != null)
					{
					m_LoadingProgressNotifier.DoWork -= LoadingProgressNotifierOnDoWork;
					m_LoadingProgressNotifier.OperationCompleted -= LoadingProgressNotifierOnOperationCompleted;
					m_LoadingProgressNotifier.DelayExpired -= LoadingProgressNotifierOnDelayExpired;
					m_LoadingProgressNotifier = null;
					}

                if (m_RecordListControl != null)
                {
                    m_RecordListControl.Grid.SelectedRecordsChanged -= GridOnSelectedRecordsChanged;
                }

				if (m_ProgressDialog != null)
					{
					m_ProgressDialog.Dispose();
					m_ProgressDialog = null;
					}
				}

			base.Dispose(disposing);
		}

		#endregion

		#region Designer code

		private System.ComponentModel.IContainer components = null;

		private ToolStrip toolStripMain;
		private SplitContainer splitContainerMainArea;
		private ToolStripButton toolStripButtonRefresh;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton toolStripButtonReport;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripLabel toolStripLabelFrom;
		private Mivotor.Common.Controls.ToolStripItems.ToolStripDateTimePicker toolStripDateTimePickerFrom;
		private ToolStripLabel toolStripLabelTo;
		private Mivotor.Common.Controls.ToolStripItems.ToolStripDateTimePicker toolStripDateTimePickerTo;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton toolStripButtonFiltering;
		private ToolStripButton toolStripButtonGrouping;
		/// <summary>
		/// The one-shot reload timer; its interval is reset by CallLoadRecordsInMilliseconds before
		/// every start.
		/// </summary>
		private Timer timerLoadData;
		private ToolStripButton toolStripButtonShowChanges;
        private ToolStripButton toolStripButtonNfpIndicator;

		/// <summary>
		/// Creates the toolbar items, split container and timer, and wires their events to the
		/// handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditTrailControl));
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonShowChanges = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelFrom = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDateTimePickerFrom = new Mivotor.Common.Controls.ToolStripItems.ToolStripDateTimePicker();
            this.toolStripLabelTo = new System.Windows.Forms.ToolStripLabel();
            this.toolStripDateTimePickerTo = new Mivotor.Common.Controls.ToolStripItems.ToolStripDateTimePicker();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonFiltering = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonGrouping = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNfpIndicator = new System.Windows.Forms.ToolStripButton();
            this.splitContainerMainArea = new System.Windows.Forms.SplitContainer();
            this.timerLoadData = new System.Windows.Forms.Timer(this.components);
            this.toolStripMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainArea)).BeginInit();
            this.splitContainerMainArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripMain
            // 
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonRefresh,
            this.toolStripSeparator1,
            this.toolStripButtonReport,
            this.toolStripButtonShowChanges,
            this.toolStripSeparator2,
            this.toolStripLabelFrom,
            this.toolStripDateTimePickerFrom,
            this.toolStripLabelTo,
            this.toolStripDateTimePickerTo,
            this.toolStripSeparator3,
            this.toolStripButtonFiltering,
            this.toolStripButtonGrouping,
            this.toolStripButtonNfpIndicator});
            resources.ApplyResources(this.toolStripMain, "toolStripMain");
            this.toolStripMain.Name = "toolStripMain";
            // 
            // toolStripButtonRefresh
            // 
            this.toolStripButtonRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRefresh.Image = Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.Update_16x16;
            resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonReport
            // 
            this.toolStripButtonReport.Image = Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.VersionComparisonReport_16x16;
            resources.ApplyResources(this.toolStripButtonReport, "toolStripButtonReport");
            this.toolStripButtonReport.Name = "toolStripButtonReport";
            this.toolStripButtonReport.Click += new System.EventHandler(this.toolStripButtonReport_Click);
            // 
            // toolStripButtonShowChanges
            // 
            this.toolStripButtonShowChanges.Image = global::Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.Compare16x16;
            resources.ApplyResources(this.toolStripButtonShowChanges, "toolStripButtonShowChanges");
            this.toolStripButtonShowChanges.Name = "toolStripButtonShowChanges";
            this.toolStripButtonShowChanges.Click += new System.EventHandler(this.toolStripButtonShowChanges_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripLabelFrom
            // 
            this.toolStripLabelFrom.Name = "toolStripLabelFrom";
            resources.ApplyResources(this.toolStripLabelFrom, "toolStripLabelFrom");
            // 
            // toolStripDateTimePickerFrom
            // 
            resources.ApplyResources(this.toolStripDateTimePickerFrom, "toolStripDateTimePickerFrom");
            this.toolStripDateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toolStripDateTimePickerFrom.MaxDate = new System.DateTime(9998, 12, 31, 0, 0, 0, 0);
            this.toolStripDateTimePickerFrom.MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this.toolStripDateTimePickerFrom.Name = "toolStripDateTimePickerFrom";
            this.toolStripDateTimePickerFrom.Value = new System.DateTime(2016, 5, 11, 18, 3, 46, 41);
            this.toolStripDateTimePickerFrom.Leave += new System.EventHandler(this.toolStripDateTimePickerFrom_Leave);
            this.toolStripDateTimePickerFrom.TextChanged += new System.EventHandler(this.toolStripDateTimePickerFrom_TextChanged);
            // 
            // toolStripLabelTo
            // 
            this.toolStripLabelTo.Name = "toolStripLabelTo";
            resources.ApplyResources(this.toolStripLabelTo, "toolStripLabelTo");
            // 
            // toolStripDateTimePickerTo
            // 
            resources.ApplyResources(this.toolStripDateTimePickerTo, "toolStripDateTimePickerTo");
            this.toolStripDateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toolStripDateTimePickerTo.MaxDate = new System.DateTime(9998, 12, 31, 0, 0, 0, 0);
            this.toolStripDateTimePickerTo.MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this.toolStripDateTimePickerTo.Name = "toolStripDateTimePickerTo";
            this.toolStripDateTimePickerTo.Value = new System.DateTime(2016, 5, 11, 18, 3, 58, 255);
            this.toolStripDateTimePickerTo.Leave += new System.EventHandler(this.toolStripDateTimePickerTo_Leave);
            this.toolStripDateTimePickerTo.TextChanged += new System.EventHandler(this.toolStripDateTimePickerTo_TextChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButtonFiltering
            // 
            this.toolStripButtonFiltering.CheckOnClick = true;
            this.toolStripButtonFiltering.Image = Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.Filter_16x16;
            resources.ApplyResources(this.toolStripButtonFiltering, "toolStripButtonFiltering");
            this.toolStripButtonFiltering.Name = "toolStripButtonFiltering";
            this.toolStripButtonFiltering.Click += new System.EventHandler(this.toolStripButtonFiltering_Click);
            // 
            // toolStripButtonGrouping
            // 
            this.toolStripButtonGrouping.CheckOnClick = true;
            this.toolStripButtonGrouping.Image = Mivotor.Chromeleon.UserManager.UserInterface.Properties.Resources.Group_16x16;
            resources.ApplyResources(this.toolStripButtonGrouping, "toolStripButtonGrouping");
            this.toolStripButtonGrouping.Name = "toolStripButtonGrouping";
            this.toolStripButtonGrouping.Click += new System.EventHandler(this.toolStripButtonGrouping_Click);
            // 
            // toolStripButtonNfpIndicator
            // 
            this.toolStripButtonNfpIndicator.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonNfpIndicator.BackColor = System.Drawing.Color.Red;
            this.toolStripButtonNfpIndicator.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButtonNfpIndicator, "toolStripButtonNfpIndicator");
            this.toolStripButtonNfpIndicator.ForeColor = System.Drawing.Color.White;
            this.toolStripButtonNfpIndicator.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.toolStripButtonNfpIndicator.Name = "toolStripButtonNfpIndicator";
            this.toolStripButtonNfpIndicator.Click += new System.EventHandler(this.toolStripButtonNfpIndicator_Click);
            // 
            // splitContainerMainArea
            // 
            resources.ApplyResources(this.splitContainerMainArea, "splitContainerMainArea");
            this.splitContainerMainArea.Name = "splitContainerMainArea";
            // 
            // timerLoadData
            // 
            this.timerLoadData.Interval = 1200;
            this.timerLoadData.Tick += new System.EventHandler(this.timerLoadData_Tick);
            // 
            // AuditTrailControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerMainArea);
            this.Controls.Add(this.toolStripMain);
            this.Name = "AuditTrailControl";
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMainArea)).EndInit();
            this.splitContainerMainArea.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
