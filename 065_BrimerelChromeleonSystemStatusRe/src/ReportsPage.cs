using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface.Logon;
using Brimerel.Chromeleon.SystemStatusReport.Properties;

namespace Brimerel.Chromeleon.SystemStatusReport
{
	/// <summary>
	///  This class represents the wizard page to choose system information report needed
	/// </summary>
	public class ReportsPage : WizardControlBase, ISsrWizardControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportsPage"/> class.
		/// </summary>
		public ReportsPage()
		{
			InitializeComponent();
            
			SetCheckBoxLabels();           
			// Runs after InitializeComponent, but the designer sets Checked before attaching the
			// handlers, so no handler reads the not yet created dictionary. These defaults must
			// match the designer's: every box checked except instrument audit trails.
			SelectRequiredReports();
            
		}

		/// <summary>
		/// Gets the page header title
		/// </summary>
		public override string Title
		{
			get { return Resources.PageTitle_Reports; }
		}

		/// <summary>
		/// Gets the page header description
		/// </summary>
		public override string Description
		{
			get { return Resources.PageDescription_Reports; }
		}
       
		/// <summary>
		/// Set the appropriate wizard context when wizard control is initialized
		/// </summary>
		/// <param name="context">wizard context</param>       
		void ISsrWizardControl.Initialize(ISsrWizardContext context)
		{
			// set wizard context
			m_Context = context;           
			if (m_Context != null)
			{
				// The context gets this same dictionary instance, so later checkbox changes are
				// visible through it before the page is left.
				m_Context.RequiredReports = m_RequiredReports;
			}          
		}

		/// <summary>
		/// Number of instrument audit trail days, if empty default value will be 7 days      
		/// </summary>
		/// <returns>No. of days of instrument audit trail details to be included in the report</returns>
		public static int InstrumentAuditTrailDaysSelected()
		{
			return s_InstrumentAuditTrailDays;
		}

		/// <summary>
		/// Set checkbox labels - Report item names
		/// </summary>
		private void SetCheckBoxLabels()
		{
			checkBoxData.Text = Resources.ReportsPage_RootFilesTitle;
			checkBoxCache.Text = Resources.ReportsPage_CacheFilesTitle;
			checkBoxInstrument.Text = Resources.ReportsPage_InstrumentFilesTitle;
			checkBoxLog.Text = Resources.ReportsPage_LogFilesTitle;
			checkBoxIQ.Text = Resources.ReportsPage_IQFilesTitle;
			checkBoxAddins.Text = Resources.ReportsPage_AddInFilesTitle;
			checkBoxScheduler.Text = Resources.ReportsPage_SchedulerFilesTitle;
			checkBoxDataVaults.Text = Resources.ReportsPage_DataVaultConfigFileTitle;
			checkBoxEvents.Text = Resources.ReportsPage_EventLogFilesTitle;
			checkBoxFirewall.Text = Resources.ReportsPage_FirewallFilesTitle;
			checkBoxServices.Text = Resources.ReportsPageServicesSnaphotFileTitle;
			checkBoxSQL.Text = Resources.ReportsPage_SQLErrorFilesTitle;
			checkBoxAgilentICF.Text = Resources.ReportsPage_AgilentICFTitle;
			checkBoxSetupLogs.Text = Resources.ReportsPage_SetupLogsTitle;
			checkBoxInstrumentAuditTrails.Text = Resources.ReportsPage_AuditTrailsTitle;
		}       

		/// <summary>
		/// Create the required reports list based on which all checkboxes are checked
		/// </summary>
		private void SelectRequiredReports()
		{         
			// populate required reports dictionary            
			m_RequiredReports = PopulateRequiredReportsList();
		}

		/// <summary>
		/// Populate selected reports items in a dictionary 
		/// </summary>
		/// <returns>Dictionary of check box selected report items</returns>
		public static Dictionary<string, bool> PopulateRequiredReportsList()
		{         
			// Keys are localized titles from resources, so each checkbox handler must use the same
			// resource string as its key.
			var requiredReports = new Dictionary<string, bool>()
			{
				{Resources.ReportsPage_RootFilesTitle, true},
				{Resources.ReportsPage_CacheFilesTitle, true},
				{Resources.ReportsPage_InstrumentFilesTitle, true},
				{Resources.ReportsPage_LogFilesTitle, true},
				{Resources.ReportsPage_IQFilesTitle, true},
				{Resources.ReportsPage_AddInFilesTitle, true},
				{Resources.ReportsPage_SchedulerFilesTitle, true},
				{Resources.ReportsPage_DataVaultConfigFileTitle, true},
				{Resources.ReportsPage_EventLogFilesTitle, true},
				{Resources.ReportsPage_FirewallFilesTitle, true},
				{Resources.ReportsPageServicesSnaphotFileTitle, true},
				{Resources.ReportsPage_SQLErrorFilesTitle, true},
				{Resources.ReportsPage_AgilentICFTitle, true},
				{Resources.ReportsPage_SetupLogsTitle, true},
				{Resources.ReportsPage_AuditTrailsTitle, false}         //Instrument audit trails is unselected by default 				
			};

			return requiredReports;
		}
       
		/// <summary>
		/// A method that loops through each checkbox and sets the required value.
		/// </summary>
		/// <param name="select">true or false, Boolean value that checks the checkboxes in the Reports Page</param>
		private void SelectCheckBoxes(bool select)
		{
			foreach (var item in Controls)
			{
				if (item is CheckBox)
				{
					var checkBox = (CheckBox)item;
					// Setting Checked raises each box's CheckedChanged, which updates the
					// dictionary. Selecting all can therefore start the audit trail logon and
					// services check. Only direct children of the page are visited.
					checkBox.Checked = select;
				}
			}
		}
        
		/// <summary>
		/// Called when Reports page is left, set required reports in the wizard context
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void ReportsPageLeave(object sender, EventArgs e)
		{
			// set required reports in wizard context
			if (m_Context != null)
			{
				m_Context.RequiredReports = m_RequiredReports;
			}

			// The designer limits the value to 1 through 30, with 7 as the initial value.
			s_InstrumentAuditTrailDays = (int)numericUpDownDays.Value;
		}

		/// <summary>
		/// Handles the Click event of the ButtonSelect control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ButtonSelectClick(object sender, EventArgs e)
		{
			SelectCheckBoxes(true);
		}

		/// <summary>
		/// Handles the Click event of the ButtonClear control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ButtonClearClick(object sender, EventArgs e)
		{
			SelectCheckBoxes(false);
		}

		/// <summary>
		/// Handles the KeyDown event of the numericUpDownDays control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void NumericUpDownKeyDown(object sender, KeyEventArgs e)
		{
			// Validate commits typed digits to Value, so a value typed but not confirmed with the
			// arrows is still read when the page is left.
			numericUpDownDays.Validate();
		}

		/// <summary>
		/// Handles the CheckedChanged event of the checkBox_InstrumentAuditTrails
		/// If we select the instrument audit trails, we should ensure user is logged in else user cannot make successful CMS call.
		/// So log in and then allow the check box to be checked
		/// If the login fails, deselect the check box.
		/// Also check the services status and prompt if any chronelon services is not running.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void CheckInstrumentAuditTrailsCheckedChanged(object sender, EventArgs e)
		{
			// Two cases only record the box's state: unchecking or an existing logon.
			// CheckServicesStatus runs only when checking while logged off. If it fails, it has
			// already shown its warning, no logon is tried and the box is unchecked.
			if (!checkBoxInstrumentAuditTrails.Checked || LogonData.IsLoggedOn)
			{
				m_RequiredReports[Resources.ReportsPage_AuditTrailsTitle] = checkBoxInstrumentAuditTrails.Checked;
				return;
			}

			if (!CheckServicesStatus())
			{
				// The nested CheckedChanged call records false.
				checkBoxInstrumentAuditTrails.Checked = false;
				return;
			}

			if (LogonData.IsUserModeEnabled)
			{
				if (!LogonData.TrySilentLDAPLogon())
				{
					new LogonDialog { StartPosition = FormStartPosition.CenterParent }.ShowDialog();
				}
			}
			else
			{
				//   Logon as operating system user if User Mode is disabled
				LogonData.DoOperatingSystemLogon();
			}

			if (!LogonData.IsLoggedOn)
			{
				// Unchecking raises CheckedChanged again. The nested call takes the first branch
				// and records false before this method continues.
				checkBoxInstrumentAuditTrails.Checked = false;
			}

			// The entry is written after the logon attempt, so it reflects the final check state.
			m_RequiredReports[Resources.ReportsPage_AuditTrailsTitle] = checkBoxInstrumentAuditTrails.Checked;
		}

		/// <summary>
		/// Checks the chromelon services status.
		/// </summary>
		/// <returns>True if all required services are running; otherwise false</returns>
		private bool CheckServicesStatus()
		{
			var message = new StringBuilder();
			// Reads every resource of the current UI culture, creating the set if needed and
			// falling back to parent cultures.
			var resourcesSet = Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
			foreach (System.Collections.DictionaryEntry item in resourcesSet)
			{
				if (item.Key.ToString().Contains("RequiredService_"))
				{
					// The key suffix after "RequiredService_" is the Windows service name, and the
					// resource value is the text shown to the user. For example, a key of
					// "RequiredService_X" checks service "X".
					var serviceKeyString = item.Key.ToString().Replace("RequiredService_", "");
					try
					{
						var serviceController =
							new ServiceController(serviceKeyString);
						if (serviceController.Status != ServiceControllerStatus.Running)
						{
							message.AppendLine(item.Value.ToString());
						}
					}
					catch (Exception)
					{
						// A service that cannot be queried, such as one that is not installed, is
						// reported the same as a stopped one.
						message.AppendLine(item.Value.ToString());
					}
				}
				
			}
			// Any service that is not running blocks the logon attempt. The warning lists one line
			// per such service.
			if (message.Length > 0)
			{
				var errorString = string.Format("{0}{1}", Resources.RequiredServices_ErrorText, message);
				MessageBox.Show(errorString, Resources.RequiredServices_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void CheckBoxLogCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_LogFilesTitle] = checkBoxLog.Checked;
		}

		private void CheckBoxDataCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_RootFilesTitle] = checkBoxData.Checked;
		}

		private void CheckBoxCacheCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_CacheFilesTitle] = checkBoxCache.Checked;
		}

		private void CheckBoxInstrumentCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_InstrumentFilesTitle] = checkBoxInstrument.Checked;
		}

		private void CheckBoxIqCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_IQFilesTitle] = checkBoxIQ.Checked;
		}

		private void CheckBoxAddinsCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_AddInFilesTitle] = checkBoxAddins.Checked;
		}

		private void CheckBoxSchedulerCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_SchedulerFilesTitle] = checkBoxScheduler.Checked;
		}

		private void CheckBoxDataVaultsCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_DataVaultConfigFileTitle] = checkBoxDataVaults.Checked;
		}

		private void CheckBoxEventsCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_EventLogFilesTitle] = checkBoxEvents.Checked;
		}

		private void CheckBoxFirewallCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_FirewallFilesTitle] = checkBoxFirewall.Checked;
		}

		private void CheckBoxServicesCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPageServicesSnaphotFileTitle] = checkBoxServices.Checked;
		}

		private void CheckBoxSqlCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_SQLErrorFilesTitle] = checkBoxSQL.Checked;
		}

		private void CheckBoxAgilentIcfCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_AgilentICFTitle] = checkBoxAgilentICF.Checked;
		}

		private void CheckBoxSetupLogsCheckedChanged(object sender, EventArgs e)
		{
			m_RequiredReports[Resources.ReportsPage_SetupLogsTitle] = checkBoxSetupLogs.Checked;
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false</param>
		protected override void Dispose(bool disposing)
		{
			// The components container may be null because the designer code never creates it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsPage));
            this.labelDays = new System.Windows.Forms.Label();
            this.numericUpDownDays = new System.Windows.Forms.NumericUpDown();
            this.labelNumberOfAuditTrailDays = new System.Windows.Forms.Label();
            this.checkBoxInstrumentAuditTrails = new System.Windows.Forms.CheckBox();
            this.checkBoxSetupLogs = new System.Windows.Forms.CheckBox();
            this.checkBoxAgilentICF = new System.Windows.Forms.CheckBox();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.checkBoxSQL = new System.Windows.Forms.CheckBox();
            this.checkBoxServices = new System.Windows.Forms.CheckBox();
            this.checkBoxFirewall = new System.Windows.Forms.CheckBox();
            this.checkBoxEvents = new System.Windows.Forms.CheckBox();
            this.checkBoxDataVaults = new System.Windows.Forms.CheckBox();
            this.checkBoxScheduler = new System.Windows.Forms.CheckBox();
            this.checkBoxAddins = new System.Windows.Forms.CheckBox();
            this.checkBoxData = new System.Windows.Forms.CheckBox();
            this.checkBoxIQ = new System.Windows.Forms.CheckBox();
            this.checkBoxInstrument = new System.Windows.Forms.CheckBox();
            this.checkBoxCache = new System.Windows.Forms.CheckBox();
            this.checkBoxLog = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDays
            // 
            resources.ApplyResources(this.labelDays, "labelDays");
            this.labelDays.Name = "labelDays";
            // 
            // numericUpDownDays
            // 
            resources.ApplyResources(this.numericUpDownDays, "numericUpDownDays");
            this.numericUpDownDays.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericUpDownDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownDays.Name = "numericUpDownDays";
            this.numericUpDownDays.Value = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.numericUpDownDays.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericUpDownKeyDown);
            // 
            // labelNumberOfAuditTrailDays
            // 
            resources.ApplyResources(this.labelNumberOfAuditTrailDays, "labelNumberOfAuditTrailDays");
            this.labelNumberOfAuditTrailDays.Name = "labelNumberOfAuditTrailDays";
            // 
            // checkBoxInstrumentAuditTrails
            // 
            resources.ApplyResources(this.checkBoxInstrumentAuditTrails, "checkBoxInstrumentAuditTrails");
            this.checkBoxInstrumentAuditTrails.Name = "checkBoxInstrumentAuditTrails";
            this.checkBoxInstrumentAuditTrails.UseVisualStyleBackColor = true;
            this.checkBoxInstrumentAuditTrails.CheckedChanged += new System.EventHandler(this.CheckInstrumentAuditTrailsCheckedChanged);
            // 
            // checkBoxSetupLogs
            // 
            resources.ApplyResources(this.checkBoxSetupLogs, "checkBoxSetupLogs");
            this.checkBoxSetupLogs.Checked = true;
            this.checkBoxSetupLogs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSetupLogs.Name = "checkBoxSetupLogs";
            this.checkBoxSetupLogs.UseVisualStyleBackColor = true;
            this.checkBoxSetupLogs.CheckedChanged += new System.EventHandler(this.CheckBoxSetupLogsCheckedChanged);
            // 
            // checkBoxAgilentICF
            // 
            resources.ApplyResources(this.checkBoxAgilentICF, "checkBoxAgilentICF");
            this.checkBoxAgilentICF.Checked = true;
            this.checkBoxAgilentICF.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAgilentICF.Name = "checkBoxAgilentICF";
            this.checkBoxAgilentICF.UseVisualStyleBackColor = true;
            this.checkBoxAgilentICF.CheckedChanged += new System.EventHandler(this.CheckBoxAgilentIcfCheckedChanged);
            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.ButtonClearClick);
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.ButtonSelectClick);
            // 
            // checkBoxSQL
            // 
            resources.ApplyResources(this.checkBoxSQL, "checkBoxSQL");
            this.checkBoxSQL.Checked = true;
            this.checkBoxSQL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSQL.Name = "checkBoxSQL";
            this.checkBoxSQL.UseVisualStyleBackColor = true;
            this.checkBoxSQL.CheckedChanged += new System.EventHandler(this.CheckBoxSqlCheckedChanged);
            // 
            // checkBoxServices
            // 
            resources.ApplyResources(this.checkBoxServices, "checkBoxServices");
            this.checkBoxServices.Checked = true;
            this.checkBoxServices.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxServices.Name = "checkBoxServices";
            this.checkBoxServices.UseVisualStyleBackColor = true;
            this.checkBoxServices.CheckedChanged += new System.EventHandler(this.CheckBoxServicesCheckedChanged);
            // 
            // checkBoxFirewall
            // 
            resources.ApplyResources(this.checkBoxFirewall, "checkBoxFirewall");
            this.checkBoxFirewall.Checked = true;
            this.checkBoxFirewall.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFirewall.Name = "checkBoxFirewall";
            this.checkBoxFirewall.UseVisualStyleBackColor = true;
            this.checkBoxFirewall.CheckedChanged += new System.EventHandler(this.CheckBoxFirewallCheckedChanged);
            // 
            // checkBoxEvents
            // 
            resources.ApplyResources(this.checkBoxEvents, "checkBoxEvents");
            this.checkBoxEvents.Checked = true;
            this.checkBoxEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxEvents.Name = "checkBoxEvents";
            this.checkBoxEvents.UseVisualStyleBackColor = true;
            this.checkBoxEvents.CheckedChanged += new System.EventHandler(this.CheckBoxEventsCheckedChanged);
            // 
            // checkBoxDataVaults
            // 
            resources.ApplyResources(this.checkBoxDataVaults, "checkBoxDataVaults");
            this.checkBoxDataVaults.Checked = true;
            this.checkBoxDataVaults.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDataVaults.Name = "checkBoxDataVaults";
            this.checkBoxDataVaults.UseVisualStyleBackColor = true;
            this.checkBoxDataVaults.CheckedChanged += new System.EventHandler(this.CheckBoxDataVaultsCheckedChanged);
            // 
            // checkBoxScheduler
            // 
            resources.ApplyResources(this.checkBoxScheduler, "checkBoxScheduler");
            this.checkBoxScheduler.Checked = true;
            this.checkBoxScheduler.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxScheduler.Name = "checkBoxScheduler";
            this.checkBoxScheduler.UseVisualStyleBackColor = true;
            this.checkBoxScheduler.CheckedChanged += new System.EventHandler(this.CheckBoxSchedulerCheckedChanged);
            // 
            // checkBoxAddins
            // 
            resources.ApplyResources(this.checkBoxAddins, "checkBoxAddins");
            this.checkBoxAddins.Checked = true;
            this.checkBoxAddins.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAddins.Name = "checkBoxAddins";
            this.checkBoxAddins.UseVisualStyleBackColor = true;
            this.checkBoxAddins.CheckedChanged += new System.EventHandler(this.CheckBoxAddinsCheckedChanged);
            // 
            // checkBoxData
            // 
            resources.ApplyResources(this.checkBoxData, "checkBoxData");
            this.checkBoxData.Checked = true;
            this.checkBoxData.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxData.Name = "checkBoxData";
            this.checkBoxData.UseVisualStyleBackColor = true;
            this.checkBoxData.CheckedChanged += new System.EventHandler(this.CheckBoxDataCheckedChanged);
            // 
            // checkBoxIQ
            // 
            resources.ApplyResources(this.checkBoxIQ, "checkBoxIQ");
            this.checkBoxIQ.Checked = true;
            this.checkBoxIQ.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIQ.Name = "checkBoxIQ";
            this.checkBoxIQ.UseVisualStyleBackColor = true;
            this.checkBoxIQ.CheckedChanged += new System.EventHandler(this.CheckBoxIqCheckedChanged);
            // 
            // checkBoxInstrument
            // 
            resources.ApplyResources(this.checkBoxInstrument, "checkBoxInstrument");
            this.checkBoxInstrument.Checked = true;
            this.checkBoxInstrument.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxInstrument.Name = "checkBoxInstrument";
            this.checkBoxInstrument.UseVisualStyleBackColor = true;
            this.checkBoxInstrument.CheckedChanged += new System.EventHandler(this.CheckBoxInstrumentCheckedChanged);
            // 
            // checkBoxCache
            // 
            resources.ApplyResources(this.checkBoxCache, "checkBoxCache");
            this.checkBoxCache.Checked = true;
            this.checkBoxCache.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxCache.Name = "checkBoxCache";
            this.checkBoxCache.UseVisualStyleBackColor = true;
            this.checkBoxCache.CheckedChanged += new System.EventHandler(this.CheckBoxCacheCheckedChanged);
            // 
            // checkBoxLog
            // 
            resources.ApplyResources(this.checkBoxLog, "checkBoxLog");
            this.checkBoxLog.Checked = true;
            this.checkBoxLog.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxLog.Name = "checkBoxLog";
            this.checkBoxLog.UseVisualStyleBackColor = true;
            this.checkBoxLog.CheckedChanged += new System.EventHandler(this.CheckBoxLogCheckedChanged);
            // 
            // ReportsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelDays);
            this.Controls.Add(this.numericUpDownDays);
            this.Controls.Add(this.labelNumberOfAuditTrailDays);
            this.Controls.Add(this.checkBoxInstrumentAuditTrails);
            this.Controls.Add(this.checkBoxSetupLogs);
            this.Controls.Add(this.checkBoxAgilentICF);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.checkBoxSQL);
            this.Controls.Add(this.checkBoxServices);
            this.Controls.Add(this.checkBoxFirewall);
            this.Controls.Add(this.checkBoxEvents);
            this.Controls.Add(this.checkBoxDataVaults);
            this.Controls.Add(this.checkBoxScheduler);
            this.Controls.Add(this.checkBoxAddins);
            this.Controls.Add(this.checkBoxData);
            this.Controls.Add(this.checkBoxIQ);
            this.Controls.Add(this.checkBoxInstrument);
            this.Controls.Add(this.checkBoxCache);
            this.Controls.Add(this.checkBoxLog);
            this.Name = "ReportsPage";
            this.Leave += new System.EventHandler(this.ReportsPageLeave);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#region IContainer member variables
		private System.ComponentModel.IContainer components;
		private CheckBox checkBoxCache;
		private CheckBox checkBoxInstrument;
		private CheckBox checkBoxIQ;
		private CheckBox checkBoxData;
		private CheckBox checkBoxAddins;
		private CheckBox checkBoxScheduler;
		private CheckBox checkBoxDataVaults;
		private CheckBox checkBoxEvents;
		private CheckBox checkBoxFirewall;
		private CheckBox checkBoxServices;
		private CheckBox checkBoxSQL;
		private CheckBox checkBoxLog;
		private Button buttonSelect;
		private Button buttonClear;
		private CheckBox checkBoxAgilentICF;
		private CheckBox checkBoxSetupLogs;
		private CheckBox checkBoxInstrumentAuditTrails;
		private Label labelNumberOfAuditTrailDays;
		private NumericUpDown numericUpDownDays;
		private Label labelDays;
		#endregion

        #region Private

        /// <summary>
		/// No. of days of instrument audit trails to be collected
		/// </summary>
		private static int s_InstrumentAuditTrailDays;

		/// <summary>
		/// Dictionary containing the names of required reports and whether they are required or not
		/// </summary>
		private System.Collections.Generic.Dictionary<string, bool> m_RequiredReports;

		/// <summary>
		/// wizard context used by this wizard control
		/// </summary>
		private ISsrWizardContext m_Context;         
		#endregion
	}
}
