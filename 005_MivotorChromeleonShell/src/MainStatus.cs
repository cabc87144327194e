#region Using directives
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.ConsoleFramework;
using UserManagement = Mivotor.Chromeleon.Common.UserManagement;
#endregion

namespace Mivotor.Chromeleon.Shell
{
	/// <summary>
	/// MainStatus - status bar for Chromeleon console
	/// </summary>
	public class MainStatus : System.Windows.Forms.UserControl
	{
        #region Controls
        private Syncfusion.Windows.Forms.Tools.StatusStripEx m_StatusStrip;
        private ToolStripStatusLabel m_UserName;
        private Syncfusion.Windows.Forms.Tools.StatusStripLabel m_StatusLabel;
		#endregion

		#region Member variables
		private IConsoleEnvironment m_ConsoleEnvironment = null;
		private IDataItem m_SelectedItem = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

        #region Properties
        /// <summary>
        /// IConsoleEnvironment object for this status bar.
        /// This property is assigned by the console program itself.
        /// 
        /// If assigning a new value to this property,
        /// remove this status bar from PropertyChanged handler of the existing console environment
        /// and add to the PropertyChanged handler of the new one.
        /// </summary>
        private IConsoleEnvironment ConsoleEnvironment
        {
            get
            {
                return m_ConsoleEnvironment;
            }

            set
            {
                // The equality check keeps a repeated assignment of the same environment from
                // adding a second PropertyChanged subscription.
                if (value != m_ConsoleEnvironment)
                {
                    if (m_ConsoleEnvironment != null)
                        m_ConsoleEnvironment.PropertyChanged -= OnConsoleEnvironmentPropertyChanged;

                    m_ConsoleEnvironment = value;

                    if (m_ConsoleEnvironment != null)
                        m_ConsoleEnvironment.PropertyChanged += OnConsoleEnvironmentPropertyChanged;
                }
            }
        }
        /// <summary>
        /// Gets or sets the status text of this status bar control
        /// </summary>
        public string StatusText
        {
            get
            { 
                return m_StatusLabel.Text; 
            }

            set 
            { 
                m_StatusLabel.Text = value; 
            }
        }

        /// <summary>
        /// Gets or sets the selected data item. Attaches and detaches the Committed event to OnCommittedDataSelected
        /// </summary>
        public IDataItem SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }

            set
            {
                // Skipping an unchanged item keeps the Committed handler attached exactly once.
                if (m_SelectedItem != value)
                {
                    if (m_SelectedItem != null)
                        m_SelectedItem.Committed -= OnSelectedDataItemCommitted;

                    m_SelectedItem = value;

                    if (m_SelectedItem != null)
                        m_SelectedItem.Committed += OnSelectedDataItemCommitted;
                }
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Creates a status bar without a console environment.
        /// </summary>
        public MainStatus() : this(null)
        {
        }

        /// <summary>
        /// Dedicated constructor for status bar for the console.
        /// </summary>
        /// <param name="consoleEnvironment">IConsoleEnvironment object that managed the console.</param>
        public MainStatus(IConsoleEnvironment consoleEnvironment)
		{
            // Assigning through the property rather than the field subscribes to PropertyChanged.
            // With a null environment the bar stays unsubscribed, and the handlers below return
            // early.
            ConsoleEnvironment = consoleEnvironment;
            
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// No context menu is offered on the status strip.
			m_StatusStrip.ContextMenuStrip = null;
            // Starts blank, whatever the designer resources set, until the environment reports a
            // selection.
            m_StatusLabel.Text = String.Empty;
		}
        #endregion

        #region Inherited Methods

        /// <summary>
        /// Shows the logged-on user, together with the role when user mode is enabled.
        /// </summary>
        ///
        /// <param name="e">
        /// An EventArgs that contains the event data.
        /// </param> 
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Logon data is only read at run time, so the designer can host the control without a
            // signed-in user.
            if (!DesignMode)
            {
                // The role is appended only when user mode is on and a logon role exists. For
                // example, a user Admin with role Reviewer shows "Admin: Reviewer"; otherwise only
                // "Admin" is shown.
                m_UserName.Text = UserManagement.Logon.LogonData.IsUserModeEnabled && UserManagement.Logon.LogonData.LogonUserData != null && UserManagement.Logon.LogonData.LogonUserData.LogonRole != null ? String.Format("{0}: {1}", UserManagement.Logon.LogonData.LoggedOnUser.Name, UserManagement.Logon.LogonData.LogonUserData.LogonRole.Name) : UserManagement.Logon.LogonData.LoggedOnUser.Name;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
		/// Set the content of the Append Field for the Data page
		/// </summary>
		private void SetDataStatusText()
		{
            // Stays empty when nothing is selected or the item is none of the four kinds below,
            // which clears the status text.
            string statusText = string.Empty;
            if (ConsoleEnvironment.SelectedDataItem != null)
            {
                // The first matching type wins, so for an item implementing several of these
                // interfaces the order of the checks decides the text.
                if (ConsoleEnvironment.SelectedDataItem is IDataSource)
                {
                    statusText = Properties.Resources.DataVaultSelected;
                }
                // Folder selected
                else if (ConsoleEnvironment.SelectedDataItem is IFolder)
                {
                    statusText = Properties.Resources.FolderSelected;
                }
                // Sequence Selected
                else if (ConsoleEnvironment.SelectedDataItem is ISequence)
                {
                    statusText = Properties.Resources.SequenceSelected;
                }
                else if (ConsoleEnvironment.SelectedDataItem is IInjectionQueryDataItem)
                {
                    statusText = Properties.Resources.QuerySelected;
                }
            }

            // Each resource is a format pattern whose placeholder receives the item name. The
            // recycle bin shows its display name instead. Formatting happens only when a text was
            // chosen, so the selected item is non-null here.
            StatusText = !String.IsNullOrEmpty(statusText) ?
                String.Format(
                  CultureInfo.CurrentCulture,
                  statusText,
                  Data.RecycleBin.IsRecycleBin(ConsoleEnvironment.SelectedDataItem) ? Data.RecycleBin.DisplayName : ConsoleEnvironment.SelectedDataItem.Name
                  )
                  : string.Empty;
		}

        /// <summary>
        /// Sets the eworkflow status text.
        /// </summary>
        private void SetEworkflowStatusText()
        {
            StatusText = (ConsoleEnvironment.SelectedEworkflow != null ? String.Format(CultureInfo.CurrentCulture, Properties.Resources.eWorkflowSelected, ConsoleEnvironment.SelectedEworkflow.Name) : string.Empty);
        }

        /// <summary>
		/// Set the content of the Append Field for the Instruments page
		/// </summary>
		private void SetInstrumentStatusText()
		{
            StatusText = (ConsoleEnvironment.SelectedInstrument != null ? String.Format(CultureInfo.CurrentCulture, Properties.Resources.InstrumentSelected, ConsoleEnvironment.SelectedInstrument.Name) : string.Empty);
		}

        private void SetConsoleStatusText()
        {
            // Handlers may still run after disposal or after the environment was detached; both
            // cases return without touching the labels.
            if (IsDisposed || ConsoleEnvironment == null) return;

            // Categories other than these three clear the text.
            switch (ConsoleEnvironment.SelectedCategory)
            {
                case ConsoleCategory.Instrument:
                    SetInstrumentStatusText();
                    break;
                case ConsoleCategory.Data:
                    SetDataStatusText();
                    break;
                case ConsoleCategory.eWorkflow:
                    SetEworkflowStatusText();
                    break;
                default:
                    StatusText = string.Empty;
                    break;
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Listens for property changes in the console environment
        /// </summary>
        private void OnConsoleEnvironmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsDisposed || ConsoleEnvironment == null) return;

            switch (e.PropertyName)
            {
                // Takes the environment's text verbatim. The next other property change replaces
                // it with the selection-based text.
                case "StatusText":
                    StatusText = ConsoleEnvironment.StatusText;
                    break;
                case "SelectedDataItem":
                    // The selected item is switched first, so the new item's Committed event is
                    // hooked before its text is computed.
                    SelectedItem = ConsoleEnvironment.SelectedDataItem;
                    SetConsoleStatusText();
                    break;
                default:
                    SetConsoleStatusText();
                    break;
            }
        }

        /// <summary>
        /// Listens for Committed event from the selected data item
        /// </summary>
        private void OnSelectedDataItemCommitted(object sender, DataItemCommittedEventArgs e)
        {
            // Redraws the text, since a commit may change the name being shown.
            SetConsoleStatusText();
        }

		#endregion

		#region More Implementations
		/// <summary>
		/// Dispose this build specific status bar object
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // Clearing both through their properties unhooks Committed and PropertyChanged.
                // This way the item and the environment no longer hold the disposed control in
                // their event lists.
                SelectedItem = null;
                ConsoleEnvironment = null;
                if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainStatus));
            this.m_StatusStrip = new Syncfusion.Windows.Forms.Tools.StatusStripEx();
            this.m_UserName = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_StatusLabel = new Syncfusion.Windows.Forms.Tools.StatusStripLabel();
            this.m_StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_StatusStrip
            // 
            this.m_StatusStrip.Dock = Syncfusion.Windows.Forms.Tools.DockStyleEx.Bottom;
            this.m_StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_UserName,
            this.m_StatusLabel});
            resources.ApplyResources(this.m_StatusStrip, "m_StatusStrip");
            this.m_StatusStrip.MetroColor = System.Drawing.Color.Empty;
            this.m_StatusStrip.Name = "m_StatusStrip";
            // 
            // m_UserName
            // 
            this.m_UserName.Name = "m_UserName";
            resources.ApplyResources(this.m_UserName, "m_UserName");
            // 
            // m_StatusLabel
            // 
            this.m_StatusLabel.Margin = new System.Windows.Forms.Padding(0, 4, 0, 2);
            this.m_StatusLabel.Name = "m_StatusLabel";
            resources.ApplyResources(this.m_StatusLabel, "m_StatusLabel");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_StatusStrip);
            this.Name = "MainStatus";
            this.m_StatusStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
