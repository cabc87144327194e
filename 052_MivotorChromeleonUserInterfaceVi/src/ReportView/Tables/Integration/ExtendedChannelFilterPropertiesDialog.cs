namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
    using Mivotor.Common.LogicUtil.Commands;

    using Syncfusion.Windows.Forms.Tools;

    /// <summary>
    /// An adaptation of <see cref="ChannelFilterPropertiesDialog"/> that allows channel filtering
    /// for peak groups.
    /// </summary>
    internal class ExtendedChannelFilterPropertiesDialog : IntegrationReportTablePropertiesDialog
    {
        /// <summary>
        /// The "UpdatingControls" flag. It is <see langword="static"/> in order to avoid nested changes in the
        /// grid settings or the legacy report due to the controls being updated in a "bad" order.
        /// </summary>
        private static bool m_UpdatingControls;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedChannelFilterPropertiesDialog"/> class.
        /// </summary>
        public ExtendedChannelFilterPropertiesDialog()
        {
            // The designer builds the child controls before the separate binding context is
            // assigned, so the controls pick up this context only once they bind.
            this.InitializeComponent();
            this.BindingContext = new BindingContext();
        }

        #endregion

        /// <summary>
        /// Raises the <see cref="Dialog.CommandTargetChanged"/> event.
        /// </summary>
        protected override void OnCommandTargetChanged()
        {
            // Each new command target reloads the channel list and the checkbox label, because
            // both depend on that target's table properties.
            this.UpdateControls();
        }

        /// <summary>
        /// Called when the command target status changes.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">The <see cref="StatusChangedEventArgs"/> instance containing the event data.</param>
        protected override void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.CommandTarget_StatusChanged(sender, e);

            // Only these two status IDs reload the list; other status changes leave the channel
            // controls as they are.
            if (e.StatusId == "TableProperties" || e.StatusId == "CommandTargetListChanged")
            {
                // Like UpdateControls, this runs with the updating flag, so a selection
                // change raised during the reload is suppressed.
                try
                {
                    m_UpdatingControls = true;
                    this.LoadChannelList();
                    this.SelectCurrentChannel();
                }
                finally
                {
                    m_UpdatingControls = false;
                }
            }
        }

        /// <summary>
        /// Updates the controls.
        /// </summary>
        private void UpdateControls()
        {
            // A null TableProperties means there is no table to show, and the controls keep their
            // previous content.
            var tableProperties = this.TableProperties;

            if (tableProperties != null)
            {
                try
                {
                    // The label is set before the flag is raised, because only the reload below
                    // can raise a change event that must be ignored.
                    this.m_EnableFilterCheckBox.Text = GetCheckBoxLabel(tableProperties);
                    // The flag is static, so while one instance is reloading, handlers in every
                    // instance of this dialog ignore their events.
                    m_UpdatingControls = true;
                    this.LoadChannelList();
                }
                finally
                {
                    // Clearing the flag in finally keeps an exception during the reload from
                    // leaving every instance's handlers blocked for good.
                    m_UpdatingControls = false;
                }
            }
        }

        /// <summary>
        /// Gets the check box label.
        /// </summary>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The label corresponding to the selected component table type.
        /// </returns>
        private static string GetCheckBoxLabel(IntegrationReportTableProperties properties)
        {
            // The label follows the table type: unidentified peak group tables get their own text,
            // and all other tables get the component text.
            return properties.IncludeUnidentifiedPeakGroupTable
                ? Resources.CONTROL_LABEL_UNIDENTIFIED_PEAK_GROUP_WITH_CHANNEL
                : Resources.CONTROL_LABEL_COMPONENT_WITH_CHANNEL;
        }

        /// <summary>
        /// Loads the channel list.
        /// </summary>
        private void LoadChannelList()
        {
            // The list passes through as returned; the Select call below throws if the query
            // yields null.
            var channels = this.ChangeCommandTarget.QueryStatusObject<System.Collections.Generic.IList<string>>(
                "AvailableFixedChannels");

            // The first argument is the entry for the selected channel, and the second holds the
            // fixed channels shown under localized names.
            this.m_FixedChannelComboBox.Populate(
                Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL, 
                channels.Select(s => ToLocalizedChannelName(s)));

            // After a repopulate, the stored channel is selected again so that the dropdown still
            // matches the table properties.
            this.SelectCurrentChannel();
        }

        /// <summary>
        /// Selects the current channel.
        /// </summary>
        private void SelectCurrentChannel()
        {
            var channelSelection = this.TableProperties.ChannelSelection;
            // The combo box is enabled only while the fixed channel filter is on, which keeps a
            // channel from being picked while the filter is unused.
            this.m_EnableFilterCheckBox.Checked = channelSelection.UseFixedChannelFilter;
            this.m_FixedChannelComboBox.Enabled = channelSelection.UseFixedChannelFilter;

            // Select in Dropdown
            this.m_FixedChannelComboBox.TextValue = ToLocalizedChannelName(channelSelection.FixedChannel);
        }

        /// <summary>
        /// Called when the fixed channel combo box value change is committed.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Ignored.</param>
        private void m_FixedChannelComboBox_ValueChangeCommitted(object sender, EventArgs e)
        {
            // While the controls are being filled, a programmatic value change must not run a
            // command that writes it back to the table.
            if (m_UpdatingControls)
            {
                return;
            }

            var tableProperties = this.TableProperties;

            if (tableProperties != null)
            {
                // The invariant name is stored, so "All_Channels" is saved the same way under
                // every UI language.
                var invariant = ToInvariantChannelName(this.m_FixedChannelComboBox.TextValue);
                // A new selection is built from the channel name alone, so any other settings the
                // old selection held are not carried over.
                this.TryExecuteCommand(
                    IntegrationReportTableCommands.BuildChangeTableChannelSelectionCommand(
                        new TableChannelSelection(invariant), 
                        tableProperties));
            }
        }

        /// <summary>
        /// Called when the check state of the check box changed.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Ignored.</param>
        private void m_EnableFilterCheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The checkbox state set while the controls are loading is not sent back as a change
            // command.
            if (m_UpdatingControls)
            {
                return;
            }

            var tableProperties = this.TableProperties;

            if (tableProperties != null)
            {
                // This copies the current selection with only the filter flag changed, so the
                // chosen fixed channel is kept.
                var newChannelSelection = tableProperties.ChannelSelection
                    .WithUseFixedChannelFilter(this.m_EnableFilterCheckBox.Checked);

                this.TryExecuteCommand(
                    IntegrationReportTableCommands.BuildChangeTableChannelSelectionCommand(
                        newChannelSelection,
                        tableProperties));
            }
        }

        /// <summary>
        /// Converts the channel name from the internal format to the localized version.
        /// </summary>
        /// <param name="invariant">The channel name in its invariant form.</param>
        /// <returns>The localized channel name.</returns>
        private static string ToLocalizedChannelName(string invariant)
        {
            // This is case-insensitive, so "all_channels" also maps to the localized name, and any
            // other name is shown unchanged.
            if (string.Equals(invariant, "All_Channels", StringComparison.OrdinalIgnoreCase))
            {
                return Resources.NAME_ALL_CHANNELS;
            }

            return invariant;
        }

        /// <summary>
        /// Converts the channel name from the localized form to the internal version.
        /// </summary>
        /// <param name="localized">The localized channel name.</param>
        /// <returns>The channel name in its invariant form.</returns>
        private static string ToInvariantChannelName(string localized)
        {
            // This matches against the current culture's resource text, and it inverts
            // ToLocalizedChannelName only for that one entry.
            if (string.Equals(localized, Resources.NAME_ALL_CHANNELS, StringComparison.CurrentCultureIgnoreCase))
            {
                return "All_Channels";
            }

            return localized;
        }

        /// <summary>
        /// Called when the size of the dialog changed.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Ignored.</param>
        private void ExtendedChannelFilterPropertiesDialog_SizeChanged(object sender, EventArgs e)
        {
            // The table layout is forced to re-run so the checkbox and combo box follow the new
            // dialog width.
            this.tableLayoutPanel1.PerformLayout();
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///     true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(ExtendedChannelFilterPropertiesDialog));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_EnableFilterCheckBox = new CheckBoxAdv();
            this.m_FixedChannelComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_ChannelSelectionLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableFilterCheckBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FixedChannelComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.tableLayoutPanel1);
            this.formBackgroundPanel1.Controls.Add(this.m_ChannelSelectionLabel);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Managed | Syncfusion.Windows.Forms.Office2007Theme.DesktopAlternative) 
            | Syncfusion.Windows.Forms.Office2007Theme.PowerPoint2007)));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.Controls.Add(this.m_EnableFilterCheckBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_FixedChannelComboBox, 0, 1);
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // m_EnableFilterCheckBox
            // 
            resources.ApplyResources(this.m_EnableFilterCheckBox, "m_EnableFilterCheckBox");
            this.m_EnableFilterCheckBox.AutoHeight = true;
            this.m_EnableFilterCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.m_EnableFilterCheckBox.MetroColor = System.Drawing.Color.Empty;
            this.m_EnableFilterCheckBox.Name = "m_EnableFilterCheckBox";
            this.m_EnableFilterCheckBox.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Managed | Syncfusion.Windows.Forms.Office2007Theme.DesktopAlternative) 
            | Syncfusion.Windows.Forms.Office2007Theme.PowerPoint2007)));
            this.m_EnableFilterCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_EnableFilterCheckBox.ThemesEnabled = false;
            this.m_EnableFilterCheckBox.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.m_EnableFilterCheckBox_CheckedChanged);
            // 
            // m_FixedChannelComboBox
            // 
            this.m_FixedChannelComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            resources.ApplyResources(this.m_FixedChannelComboBox, "m_FixedChannelComboBox");
            this.m_FixedChannelComboBox.Name = "m_FixedChannelComboBox";
            this.m_FixedChannelComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.PowerPoint2007;
            this.m_FixedChannelComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_FixedChannelComboBox.TextValue = null;
            this.m_FixedChannelComboBox.TrimLeadingWhitespace = true;
            this.m_FixedChannelComboBox.TrimTrailingWhitespace = true;
            this.m_FixedChannelComboBox.ValueChangeCommitted += new System.EventHandler(this.m_FixedChannelComboBox_ValueChangeCommitted);
            // 
            // m_ChannelSelectionLabel
            // 
            resources.ApplyResources(this.m_ChannelSelectionLabel, "m_ChannelSelectionLabel");
            this.m_ChannelSelectionLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_ChannelSelectionLabel.Name = "m_ChannelSelectionLabel";
            // 
            // ExtendedChannelFilterPropertiesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "ExtendedChannelFilterPropertiesDialog";
            this.SizeChanged += new System.EventHandler(this.ExtendedChannelFilterPropertiesDialog_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableFilterCheckBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FixedChannelComboBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>Required designer variable.</summary>
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;

        /// <summary>Required designer variable.</summary>
        private Label m_ChannelSelectionLabel;

        /// <summary>Required designer variable.</summary>
        private CheckBoxAdv m_EnableFilterCheckBox;

        /// <summary>Required designer variable.</summary>
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>Required designer variable.</summary>
        private Mivotor.Common.Controls.SpecialCaseComboBox m_FixedChannelComboBox;
    }
}
