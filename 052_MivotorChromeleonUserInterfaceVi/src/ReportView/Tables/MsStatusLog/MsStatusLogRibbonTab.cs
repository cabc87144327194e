/*
 * Provides a ribbon tab for an MS status log report table, where the user picks how the status log
 * is chosen (by status log number, retention time or component) and edits the value for that
 * choice. Changes to the command target's status, sample and channel all end in UpdateControls,
 * which refills the component list from the current chromatogram's processing method, and then
 * UpdateUserInput, which copies the table properties into the controls. UpdateUserInput also shows
 * only the value control for the active selection type. Edits go back through
 * MsStatusLogReportTableCommands, and apart from choosing the current-component entry, each is
 * sent only when it differs from the stored property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsStatusLog
{
    public class MsStatusLogRibbonTab : ReportTableRibbon
    {
        #region Data members
        /// <summary>
        /// Null until ChangeCommandTarget is first set, so before that the getter returns null and
        /// handlers that call ChangeCommandTarget directly have no target to use.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget;
        /// <summary>
        /// Created in the constructor and pointed at the current Environment each time the command
        /// target is set; its sample and channel events trigger the same refresh as the context
        /// events.
        /// </summary>
        private readonly EnvironmentEventRegistration m_EnvironmentEventRegistration   = null;
        #endregion

        #region Constructors
        public MsStatusLogRibbonTab()
        {
            InitializeComponent();
            // The maximum lies above int.MaxValue; OnNumericUpDownValueChanged caps the value. The
            // minimum of 1, together with the blocked minus and decimal keys, keeps the input to
            // positive whole numbers.
            m_NumericUpDownStatusLogNumber.NumericUpDown.Maximum = 9999999999L;
            m_NumericUpDownStatusLogNumber.NumericUpDown.Minimum = 1;
            m_NumericUpDownStatusLogNumber.NumericUpDown.ValueChanged += OnNumericUpDownValueChanged;
            // The list order is the order shown in the combo box; FindItem later finds these
            // entries by their Type, so every selection type that UpdateUserInput selects must be
            // in this list.
            var items = new List<MsStatusLogPropCtrl.SelectionType>
            {
                new MsStatusLogPropCtrl.SelectionType(MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber,
                Properties.Resources.MsStatusLog_SelectionType_StatusLogNumber),
                new MsStatusLogPropCtrl.SelectionType(MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime,
                Properties.Resources.MsStatusLog_SelectionType_RetentionTime),
                new MsStatusLogPropCtrl.SelectionType(MsStatusLogReportTableProperties.StatusLogSelectionType.Component,
                Properties.Resources.MsStatusLog_SelectionType_Component)
            };
            m_ComboBoxSelection.ComboBox.DataSource = items;
            m_ComboBoxSelection.ComboBox.DisplayMember = "Value";
            // DropDownList stops free text, so SelectedItem is one of the three SelectionType
            // entries or null.
            m_ComboBoxSelection.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_ComboBoxSelection.ComboBox.SelectedIndexChanged += OnComboBoxSelectionSelectedIndexChanged;
            m_ComboBoxComponent.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            printerLayoutReportTablePropertiesMenuItem.Image = Properties.Resources.TableProperties_32x32;
            // Registered after InitializeComponent so the handlers can refer to controls that
            // already exist.
            m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
            m_EnvironmentEventRegistration.OnSampleChanged += Context_OnSampleChanged;
            m_EnvironmentEventRegistration.OnChannelChanged += Context_OnChannelChanged;
        }
        #endregion

        public override RibbonPanelMergeContainer TableRibbonPanel => ribbonPanelMergeContainer;

        protected override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(TabItem, "TS");
            accelerator.SetAccelerator(m_ComboBoxSelection, "ST");
            accelerator.SetAccelerator(m_ComboBoxComponent, "CV");
            accelerator.SetAccelerator(m_NumericUpDownStatusLogNumber, "SN");
            accelerator.SetAccelerator(m_TextBoxRetTime, "RT");
        }

        #region IChangeCommandTarget
        /// <summary>
        /// The first set creates the link and subscribes to its StatusChanged; later sets replace
        /// the wrapped target. Either way the tab then rebinds its environment and refreshes its
        /// controls and accelerators.
        /// </summary>
        public override IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_CommandTarget?.CommandTarget; }
            set
            {
                if(m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTargetStatusChanged;
                }
                else
                {
                    // When the value passed in is the link object itself, nothing changes and
                    // nothing is refreshed.
                    if(ReferenceEquals(value, m_CommandTarget))
                        return;
                    m_CommandTarget.CommandTarget = value;
                }
                m_EnvironmentEventRegistration.Environment = Environment;
                // UpdateControls runs before UpdateUserInput, so the component names are bound
                // before the stored component text is written into the combo box.
                UpdateControls();
                UpdateUserInput();
                InitAcceleratorKeys();
            }
        }
        #endregion


        #region Printer Layout Context Menu

        public override BarItems PrinterLayoutContextMenuItems => popupMenuPrinterLayout.ParentBarItem.Items;
        #endregion
        #region Private Mehtods
        /// <summary>
        /// Does nothing unless Environment, its context, the sample context data and the sample are
        /// all present. The list always starts with the localized current-component entry, followed
        /// by each component name of the processing method. The current text is saved and restored
        /// because assigning a new DataSource resets the selection.
        /// </summary>
        private void UpdateControls()
        {
            if(Environment != null && Environment.Context != null && Environment.Context.SampleContextData != null && Environment.Context.SampleContextData.Sample != null)
            {
                DataPresentationContextHelper ctxHelper = new DataPresentationContextHelper(Environment.Context);
                string component = m_ComboBoxComponent.ComboBox.Text;
                List<string>       names              = new List<string>();
                names.Add(Properties.Resources.MsStatusLog_SelectionType_CurrentComponent);
                // If the chromatogram, processing method or component collection is missing, the
                // combo box keeps its earlier list.
                if (ctxHelper.CurrentChromatogram?.ProcessingMethod?.Components != null)
                {
                    foreach(Mivotor.Chromeleon.Data.IComponent item in ctxHelper.CurrentChromatogram.ProcessingMethod.Components)
                    {
                       Mivotor.Chromeleon.Data.Component comp = (Mivotor.Chromeleon.Data.Component)item;
                       names.Add(comp.Name);
                    }

                    m_ComboBoxComponent.ComboBox.DataSource = names;
                    m_ComboBoxComponent.ComboBox.Text     = component;
                }
            }
        }

        /// <summary>
        /// Makes no changes when the target has no MS status log properties. The stored key
        /// "currentComponent" (compared case-insensitively) is shown as the localized label, and
        /// OnComboBoxComponentValidated maps it back.
        /// </summary>
        private void UpdateUserInput()
        {
            MsStatusLogReportTableProperties property = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
            if (property != null)
            {
                m_NumericUpDownStatusLogNumber.Text     = property.StatusLogNumber.ToString(CultureInfo.CurrentCulture);
                m_TextBoxRetTime.Text                   = property.RetentionTime.ToString(CultureInfo.CurrentCulture);
                if (String.Equals(property.Component, "currentComponent", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxComponent.Text = Properties.Resources.MsStatusLog_SelectionType_CurrentComponent;
                }
                else
                {
                    m_ComboBoxComponent.Text = property.Component;
                }
                // Hides every value control first so that exactly one remains visible for the
                // active type.
                HideSelectionValueControls();
                switch (property.SelectionType)
                {
                    case MsStatusLogReportTableProperties.StatusLogSelectionType.Component:
                        m_ComboBoxComponent.Visible = true;
                        // Setting SelectedItem raises SelectedIndexChanged, but that handler sends
                        // nothing here because the stored selection type already matches.
                        m_ComboBoxSelection.ComboBox.SelectedItem = FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType.Component);
                        break;
                    case MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime:
                        m_TextBoxRetTime.Visible    = true;
                        m_LabelRetTime.Visible      = true;
                        m_ComboBoxSelection.ComboBox.SelectedItem = FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime);
                        break;
                    case MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber:
                        m_NumericUpDownStatusLogNumber.Visible  = true;
                        m_ComboBoxSelection.ComboBox.SelectedItem = FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber);
                        break;
                    // An unknown selection type shows the number box but leaves the selection
                    // combo box unchanged.
                    default:
                        m_NumericUpDownStatusLogNumber.Visible  = true;
                        break;
                }
            }
        }

        private void HideSelectionValueControls()
        {
            m_ComboBoxComponent.Visible             = false;
            m_TextBoxRetTime.Visible                = false;
            m_NumericUpDownStatusLogNumber.Visible  = false;
            m_LabelRetTime.Visible                  = false;
        }

        /// <summary>
        /// Searches the combo box items one by one and returns null when no entry has the requested
        /// type.
        /// </summary>
        private MsStatusLogPropCtrl.SelectionType FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType type)
        {
            foreach (MsStatusLogPropCtrl.SelectionType item in m_ComboBoxSelection.ComboBox.Items)
            {
                if (item.Type == type)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
        #region Event Handling

        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Subscribes to the context events on every status change, removing any earlier
            // subscription first so that repeated status changes add no further handlers.
            if (Environment != null && Environment.Context != null)
            {
                Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                Environment.Context.OnChannelChanged -= Context_OnChannelChanged;
                Environment.Context.OnSampleChanged += Context_OnSampleChanged;
                Environment.Context.OnChannelChanged += Context_OnChannelChanged;
            }
            // This refresh also runs when the context is null, so the displayed values still
            // follow a change of command target.
            UpdateControls();
            UpdateUserInput();
        }

        private void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            UpdateControls();
            UpdateUserInput();
        }

        private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            UpdateControls();
            UpdateUserInput();
        }

        /// <summary>
        /// Opens the table properties dialog at page index 0, the same action as the printer layout
        /// menu item.
        /// </summary>
        private void OnTableOptionsToolStripLauncherClick(object sender, EventArgs e)
        {
            ChangeCommandTarget.ShowTableProperties(0);
        }

        /// <summary>
        /// Blocks decimal separators and minus keys so only unsigned whole numbers can be typed,
        /// which matches the minimum of 1.
        /// </summary>
        private void OnNumericUpDownStatusLogNumberKeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Decimal || e.KeyCode == Keys.Oemcomma || e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)
            {
                e.SuppressKeyPress = true;
            }
        }
        private void OnNumericUpDownValueChanged(object sender, EventArgs e)
        {
            // The up-down maximum is 9999999999, above int.MaxValue, so a value past 2147483647
            // is limited to int.MaxValue; values from 1 to 2147483647 convert exactly.
            int value = (int)Math.Min(m_NumericUpDownStatusLogNumber.NumericUpDown.Value, int.MaxValue);
            MsStatusLogReportTableProperties property = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
            // Compares the value with the stored one so that writing the stored number back into
            // the box sends no command. For example, with 42 stored and 42 shown, nothing is sent.
            if (property != null &&  property.StatusLogNumber != value)
            {
                MsStatusLogReportTableCommands.SetScanNumer(ChangeCommandTarget, value);
            }
        }

        private void OnTextBoxRetTimeValidated(object sender, EventArgs e)
        {
            double value;
            // Parses with the current culture, the same culture UpdateUserInput uses to format the
            // value. For example, "1,5" under a comma-decimal culture gives 1.5. Text that cannot
            // be parsed is ignored and stays in the box.
            if (double.TryParse(m_TextBoxRetTime.Text, out value))
            {
                MsStatusLogReportTableProperties property = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
                // EpsilonEquals treats values within its tolerance as equal, so a parse and format
                // round trip sends no command.
                if (property != null && !Accuracy.EpsilonEquals(property.RetentionTime, value))
                {
                    MsStatusLogReportTableCommands.SetRetentionTime(ChangeCommandTarget, value);
                }
            }
        }

        private void OnComboBoxComponentValidated(object sender, EventArgs e)
        {
            MsStatusLogReportTableProperties property = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
            // The localized current-component label is stored as the key "currentComponent". It is
            // sent without comparing it to the stored value, and even when the properties are
            // null.
            if (String.Equals(m_ComboBoxComponent.Text, Properties.Resources.MsStatusLog_SelectionType_CurrentComponent, StringComparison.InvariantCultureIgnoreCase))
            {
                MsStatusLogReportTableCommands.SetComponent(ChangeCommandTarget, "currentComponent");
                return;
            }
            // The string != operator compares ordinally and is case-sensitive, so a name that
            // differs only in case is sent as a change.
            if (property != null && property.Component != m_ComboBoxComponent.Text)
            {
                MsStatusLogReportTableCommands.SetComponent(ChangeCommandTarget, m_ComboBoxComponent.Text);
            }
        }

        private void OnComboBoxSelectionSelectedIndexChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget != null)
            {
                // Nothing is sent while the target has no MS status log properties.
                MsStatusLogPropCtrl.SelectionType comboBoxItem = m_ComboBoxSelection.ComboBox.SelectedItem as MsStatusLogPropCtrl.SelectionType;
                if (comboBoxItem == null)
                {
                    return;
                }
                MsStatusLogReportTableProperties property = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
                if (property == null)
                {
                    return;
                }

                // Each branch sends SetSelectionType only when the chosen type differs from the
                // stored one; an item whose type is none of the three sends nothing.
                if (comboBoxItem.Type == MsStatusLogReportTableProperties.StatusLogSelectionType.Component)
                {
                    if (property.SelectionType!=comboBoxItem.Type)
                    {
                        MsStatusLogReportTableCommands.SetSelectionType(ChangeCommandTarget, MsStatusLogReportTableProperties.StatusLogSelectionType.Component);
                    }
                }
                else if (comboBoxItem.Type == MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime)
                {   
                    if (property.SelectionType!=comboBoxItem.Type)
                    {
                        MsStatusLogReportTableCommands.SetSelectionType(ChangeCommandTarget, MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime);
                    }
                }
                else if (comboBoxItem.Type == MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber)
                {   
                    if (property.SelectionType!=comboBoxItem.Type)
                    {
                        MsStatusLogReportTableCommands.SetSelectionType(ChangeCommandTarget, MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber);
                    }
                }
            }
        }

        private void OnTablePropertiesItemClick(object sender, EventArgs e)
        {
            ChangeCommandTarget.ShowTableProperties(0);
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Removes the context handlers that OnCommandTargetStatusChanged added, so the context no
        /// longer calls into this tab once it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            if(disposing && Environment != null && Environment.Context != null)
            {
                Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                Environment.Context.OnChannelChanged -= Context_OnChannelChanged;
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Component Designer generated code
        private IContainer components;
        private RibbonPanelMergeContainer ribbonPanelMergeContainer;
        private PopupMenu popupMenuPrinterLayout;
        private ParentBarItem parentBarItem1;
        private BarItem printerLayoutReportTablePropertiesMenuItem;
        private ToolStripEx toolStripEx1;
        /// <summary>
        /// The inner NumericUpDown holds the range and raises the ValueChanged event that the
        /// constructor subscribes to.
        /// </summary>
        private Mivotor.Common.Controls.ToolStripNumericUpDownExt m_NumericUpDownStatusLogNumber;
        private ToolStripComboBoxEx m_ComboBoxComponent;
        private Mivotor.Common.Controls.ToolStripTextBoxExt m_TextBoxRetTime;
        private ToolStripComboBoxEx m_ComboBoxSelection;
        /// <summary>
        /// Shown only together with the retention time box; HideSelectionValueControls hides it
        /// with the other value controls.
        /// </summary>
        private ToolStripLabel m_LabelRetTime;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsStatusLogRibbonTab));
            this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripEx1 = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ComboBoxSelection = new Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx();
            this.m_NumericUpDownStatusLogNumber = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
            this.m_TextBoxRetTime = new Mivotor.Common.Controls.ToolStripTextBoxExt();
            this.m_LabelRetTime = new System.Windows.Forms.ToolStripLabel();
            this.m_ComboBoxComponent = new Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx();
            this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.printerLayoutReportTablePropertiesMenuItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.ribbonPanelMergeContainer.SuspendLayout();
            this.toolStripEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer
            // 
            this.ribbonPanelMergeContainer.Controls.Add(this.toolStripEx1);
            resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
            this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
            this.ribbonPanelMergeContainer.ScrollPosition = 0;
            // 
            // toolStripEx1
            // 
            resources.ApplyResources(this.toolStripEx1, "toolStripEx1");
            this.toolStripEx1.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            this.toolStripEx1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripEx1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripEx1.Image = null;
            this.toolStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ComboBoxSelection,
            this.m_NumericUpDownStatusLogNumber,
            this.m_TextBoxRetTime,
            this.m_LabelRetTime,
            this.m_ComboBoxComponent});
            this.toolStripEx1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStripEx1.Name = "toolStripEx1";
            this.toolStripEx1.LauncherClick += OnTableOptionsToolStripLauncherClick;
            // 
            // m_ComboBoxSelection
            // 
            resources.ApplyResources(this.m_ComboBoxSelection, "m_ComboBoxSelection");
            this.m_ComboBoxSelection.Name = "m_ComboBoxSelection";
            // 
            // m_NumericUpDownStatusLogNumber
            // 
            resources.ApplyResources(this.m_NumericUpDownStatusLogNumber, "m_NumericUpDownStatusLogNumber");
            this.m_NumericUpDownStatusLogNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_NumericUpDownStatusLogNumber.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.m_NumericUpDownStatusLogNumber.Name = "m_NumericUpDownStatusLogNumber";
            this.m_NumericUpDownStatusLogNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnNumericUpDownStatusLogNumberKeyDown);
            // 
            // m_TextBoxRetTime
            // 
            resources.ApplyResources(this.m_TextBoxRetTime, "m_TextBoxRetTime");
            this.m_TextBoxRetTime.BorderColor = System.Drawing.Color.Black;
            this.m_TextBoxRetTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_TextBoxRetTime.FarImage = null;
            this.m_TextBoxRetTime.Name = "m_TextBoxRetTime";
            this.m_TextBoxRetTime.NearImage = null;
            this.m_TextBoxRetTime.Validated += new System.EventHandler(this.OnTextBoxRetTimeValidated);
            // 
            // m_LabelRetTime
            // 
            this.m_LabelRetTime.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.m_LabelRetTime.Name = "m_LabelRetTime";
            resources.ApplyResources(this.m_LabelRetTime, "m_LabelRetTime");
            // 
            // m_ComboBoxComponent
            // 
            resources.ApplyResources(this.m_ComboBoxComponent, "m_ComboBoxComponent");
            this.m_ComboBoxComponent.Name = "m_ComboBoxComponent";
            this.m_ComboBoxComponent.Validated += new System.EventHandler(this.OnComboBoxComponentValidated);
            // 
            // popupMenuPrinterLayout
            // 
            this.popupMenuPrinterLayout.ParentBarItem = this.parentBarItem1;
            // 
            // parentBarItem1
            // 
            this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.printerLayoutReportTablePropertiesMenuItem});
            this.parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItem1.ShowToolTipInPopUp = false;
            // 
            // printerLayoutReportTablePropertiesMenuItem
            // 
            this.printerLayoutReportTablePropertiesMenuItem.ID = "Table Properties";
            this.printerLayoutReportTablePropertiesMenuItem.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.printerLayoutReportTablePropertiesMenuItem, "printerLayoutReportTablePropertiesMenuItem");
            this.printerLayoutReportTablePropertiesMenuItem.Click += OnTablePropertiesItemClick;
            // 
            // MsStatusLogRibbonTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer);
            this.Name = "MsStatusLogRibbonTab";
            this.ribbonPanelMergeContainer.ResumeLayout(false);
            this.toolStripEx1.ResumeLayout(false);
            this.toolStripEx1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
