/*
 * Edits the properties of an MS status log report table. The user picks how a log entry is chosen:
 * by status log number, by retention time or by component. The user then edits the value for that
 * choice, and each change is written back through MsStatusLogReportTableCommands against the
 * current change command target. Assigning ChangeCommandTarget rebinds the environment's sample
 * and channel events, and it and those events and the target link's status changes all refresh the
 * panel. UpdateControls fills the range labels and the component list from the sample and
 * chromatogram. UpdateUserInput then copies the stored properties into the inputs and shows only
 * the inputs for the stored selection type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Component = Mivotor.Chromeleon.Data.Component;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsStatusLog
{
    /// <summary>
    /// Exposes the ChangeCommandTarget property of IObjectWithChangeCommandTarget; every read and
    /// write of table properties goes through that target.
    /// </summary>
    public class MsStatusLogPropCtrl : UserControl, IObjectWithChangeCommandTarget
    {
        #region Public ChangeCommandTarget Wrapper

        /// <summary>
        /// Created once in the constructor; its Environment is reassigned on each target change so
        /// the sample and channel handlers follow the current environment.
        /// </summary>
        private readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;

        /// <summary>
        /// Created lazily by the first assignment and never reset to null, so the StatusChanged
        /// handler is attached only once.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget;

        /// <summary>
        /// The command. Used for property editing.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                // Before the first assignment there is no link, and the getter yields null;
                // GetProperties and the Environment property are then called with a null target.
                if (m_CommandTarget == null)
                {
                    return null;

                }

                return m_CommandTarget.CommandTarget;
            }
            set
            {
                if (m_CommandTarget == null)
                {
                    // The first assignment builds the link and subscribes to it; later assignments
                    // only swap the target inside it, which avoids stacking duplicate handlers.
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTargetStatusChanged;
                }
                else
                {
                    m_CommandTarget.CommandTarget = value;
                }

                // Runs after both branches, including when null is assigned, so the panel always
                // reflects the new target.
                OnCommandTargetChanged();
            }
        }

        /// <summary>
        /// Recomputed on every read from the current target rather than cached, and null whenever
        /// there is no target.
        /// </summary>
        private IDataPresentationEnvironment Environment
        {
            get
            {
                if (ChangeCommandTarget == null)
                {
                    return null;
                }

                return MsStatusLogReportTableCommands.GetEnvironment(ChangeCommandTarget);
            }
        }

        #endregion Public ChangeCommandTarget Wrapper

        public MsStatusLogPropCtrl()
        {
            InitializeComponent();

            // List order fixes the order in the selection combo: number, retention time,
            // component.
            var items = new List<SelectionType>
                            {
                                new SelectionType(
                                    MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber,
                                    Resources.MsStatusLog_SelectionType_StatusLogNumber),
                                new SelectionType(
                                    MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime,
                                    Resources.MsStatusLog_SelectionType_RetentionTime),
                                new SelectionType(
                                    MsStatusLogReportTableProperties.StatusLogSelectionType.Component,
                                    Resources.MsStatusLog_SelectionType_Component),
                            };

            // Binding the list can raise SelectedIndexChanged, but its handler does nothing while
            // ChangeCommandTarget is still null.
            m_ComboBoxSelection.DataSource = items;
            // Shows SelectionType.Value, the localized text, while the handlers read
            // SelectionType.Type.
            m_ComboBoxSelection.DisplayMember = "Value";

            m_EnvironmentEventRegistration = new EnvironmentEventRegistration();

            // The registration has no environment yet; OnCommandTargetChanged supplies it.
            m_EnvironmentEventRegistration.OnSampleChanged += Context_OnSampleChanged;
            m_EnvironmentEventRegistration.OnChannelChanged += Context_OnChannelChanged;
        }

        #region Event handling

        private void OnNumericUpDownStatusLogNumberValueChanged(object sender, EventArgs e)
        {
            // ValueChanged also fires when UpdateUserInput loads the stored value; comparing with
            // StatusLogNumber first keeps that refresh from issuing a command.
            MsStatusLogReportTableProperties properties = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
            if ((properties != null) && (properties.StatusLogNumber != (int)m_NumericUpDownStatusLogNumber.Value))
            {
                // The decimal fits in int because the designer limits the control to 1 through
                // int.MaxValue, and the KeyDown handler blocks fractional or negative input.
                MsStatusLogReportTableCommands.SetScanNumer(
                    ChangeCommandTarget,
                    (int)m_NumericUpDownStatusLogNumber.Value);
            }
        }


        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            UpdateUserInput();
        }

        private void OnNumericUpDownStatusLogNumberKeyDown(object sender, KeyEventArgs e)
        {
            // Suppresses the keypad decimal key, comma, period and both minus keys so only whole
            // positive numbers can be typed.
            if (e.KeyCode == Keys.Decimal ||
                e.KeyCode == Keys.Oemcomma ||
                e.KeyCode == Keys.OemPeriod ||
                e.KeyCode == Keys.Subtract ||
                e.KeyCode == Keys.OemMinus)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void OnTextBoxRetTimeValidated(object sender, EventArgs e)
        {
            double test;
            // Parses with the current culture, matching how UpdateUserInput formats RetentionTime,
            // so a loaded value parses back unchanged.
            if (double.TryParse(m_TextBoxRetTime.Text, out test))
            {
                // Clears the error icon on the range label, the same place the error below is
                // shown.
                errorProvider.SetError(m_LabelRetentionTimeRange, string.Empty);

                MsStatusLogReportTableProperties properties = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
                // EpsilonEquals skips a command when the parsed value differs from the stored one
                // only by rounding noise.
                if ((properties != null) && !Accuracy.EpsilonEquals(properties.RetentionTime, test))
                {
                    MsStatusLogReportTableCommands.SetRetentionTime(ChangeCommandTarget, test);
                }
            }
            else
            {
                // Invalid text leaves the stored retention time untouched and only shows the error
                // beside the range label.
                errorProvider.SetError(
                    m_LabelRetentionTimeRange,
                    Resources.MsStatusLogReportTable_PropertiesInvalidRetentionTime);
            }
        }

        private void OnComboBoxComponentValidated(object sender, System.EventArgs e)
        {
            if (ChangeCommandTarget != null)
            {
                MsStatusLogReportTableProperties properties = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);

                // The localized "current component" entry is stored as the token
                // "currentComponent", matched without regard to case; UpdateUserInput maps it
                // back.
                if (string.Equals(m_ComboBoxComponent.Text, Resources.MsStatusLog_SelectionType_CurrentComponent,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    MsStatusLogReportTableCommands.SetComponent(
                        ChangeCommandTarget,
                        "currentComponent");
                }
                else
                {
                    // Any other name is written only if it differs from the stored component, so a
                    // refresh that restores the text issues no command.
                    if ((properties != null) && (properties.Component != m_ComboBoxComponent.Text))
                    {
                        MsStatusLogReportTableCommands.SetComponent(
                            ChangeCommandTarget,
                            m_ComboBoxComponent.Text);
                    }
                }
            }
        }

        /// <summary>
        /// let UI update when the change command target is changed
        /// </summary>
        protected void OnCommandTargetChanged()
        {
            // The environment is rebound before refreshing so later sample and channel events come
            // from the new environment.
            m_EnvironmentEventRegistration.Environment = Environment;

            // UpdateControls must run first: UpdateUserInput shows the status log number label
            // only if UpdateControls gave it text, and it sets the component text after the list
            // is rebuilt.
            UpdateControls();
            UpdateUserInput();
        }

        //
        // Event handling when the environment is changed
        //
        private void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            // A channel change can alter the chromatogram, its delay times and its components, so
            // both refresh steps run again.
            UpdateControls();
            UpdateUserInput();
        }

        private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // A sample change can alter the raw MS items and the status log, so both refresh steps
            // run again.
            UpdateControls();
            UpdateUserInput();
        }

        private void OnComboBoxSelectionSelectedIndexChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget != null )
            {
                // UpdateUserInput also sets SelectedItem, which raises this event; each branch
                // writes only when the type differs from the stored one, so that echo issues no
                // command.
                SelectionType selection = m_ComboBoxSelection.SelectedItem as SelectionType;
                {
                    if (selection == null)
                    {
                        return;
                    }
                    MsStatusLogReportTableProperties properties =
                        MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);
                    if (properties == null)
                    {
                        return;
                    }

                    if (selection.Type == MsStatusLogReportTableProperties.StatusLogSelectionType.Component)
                    {
                        if (properties.SelectionType != selection.Type)
                        {
                            MsStatusLogReportTableCommands.SetSelectionType(ChangeCommandTarget,
                                                                    MsStatusLogReportTableProperties.StatusLogSelectionType.Component);
                        }
                    }
                    else if (selection.Type == MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime)
                    {
                        if (properties.SelectionType != selection.Type)
                        {
                            MsStatusLogReportTableCommands.SetSelectionType(ChangeCommandTarget,
                                                                    MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime);
                        }
                    }
                    else if (selection.Type == MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber)
                    {
                        if (properties.SelectionType != selection.Type)
                        {
                            MsStatusLogReportTableCommands.SetSelectionType(ChangeCommandTarget,
                                                                    MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber);
                        }
                    }
                }
                

            }
        }

        #endregion Event handling

        #region UI Update handling

        /// <summary>
        /// Update UI for changes of chromatograms
        /// </summary>
        private void UpdateControls()
        {
            // If any link in this chain is missing, the labels and component list are left as they
            // were.
            if (Environment != null
                && Environment.Context != null
                && Environment.Context.SampleContextData != null
                && Environment.Context.SampleContextData.Sample != null)
            {
                var context = new DataPresentationContextHelper(Environment.Context);

                // Only the first MS raw item's status log is read; if that item is not an
                // MSRawItem the method returns before rebuilding the component list too.
                if (Environment.Context.SampleContextData.Sample.MSRawItems.Count > 0)
                {
                    var item = Environment.Context.SampleContextData.Sample.MSRawItems[0] as MSRawItem;

                    if (item == null)
                    {
                        return;
                    }

                    IStatusLog log = item.GetStatusLog();

                    // The label shows the number of log entries, the largest useful status log
                    // number.
                    m_LabelStatusLogNumber.Text = string.Format(
                        Resources.MsStatusLog_PropertiesControl_ScanNoLabel,
                        log.Entries.Length);

                    // Calculate retention time range
                    double deadTime = 0.0;

                    // deadTime sums the dead time and second and third detector delays, skipping
                    // any that are unset; e.g. 0.5 and 0.2 with the third unset give 0.7.
                    if (context.CurrentChromatogram != null &&
                        context.CurrentChromatogram.ProcessingMethod != null)
                    {
                        IDelayTimeSettings delays = context.CurrentChromatogram.ProcessingMethod.DelayTimeSettings;
                        double? localValue = delays.DeadTime.Value;
                        if (localValue != null)
                        {
                            deadTime += delays.DeadTime.Value.Value;
                        }
                        localValue = delays.SecondDetectorDelayTime.Value;
                        if (localValue != null)
                        {
                            deadTime += delays.SecondDetectorDelayTime.Value.Value;
                        }
                        localValue = delays.ThirdDetectorDelayTime.Value;
                        if (localValue != null)
                        {
                            deadTime += delays.ThirdDetectorDelayTime.Value.Value;
                        }
                    }

                    if (log.Entries.Length > 0)
                    {
                        // The range runs from the first to the last entry's retention time,
                        // shifted by deadTime and rounded to three places; e.g. 1.0 and 12.5 with
                        // deadTime 0.7 give 0.3 to 11.8.
                        double low = Math.Round(log.Entries[0].RetentionTime - deadTime, 3);
                        double high = Math.Round(log.Entries[log.Entries.Length - 1].RetentionTime - deadTime, 3); ;
                        m_LabelRetentionTimeRange.Text = string.Format(
                            Resources.MsStatusLog_PropertiesControl_RetentionTimeRange,
                            low,
                            high);
                    }
                    else
                    {
                        m_LabelRetentionTimeRange.Text = string.Empty;
                    }

                }
                else
                {
                    // Empty text here also keeps the status log number label hidden in
                    // UpdateUserInput.
                    m_LabelStatusLogNumber.Text = string.Empty;
                    m_LabelRetentionTimeRange.Text = string.Empty;
                }

                // Replacing DataSource resets the combo text, so the current text is saved and
                // restored afterwards.
                var text = m_ComboBoxComponent.Text;
                // The localized "current component" entry always comes first, followed by the
                // processing method's component names.
                var components = new List<string> {Resources.MsStatusLog_SelectionType_CurrentComponent};
                if (context.CurrentChromatogram != null &&
                    context.CurrentChromatogram.ProcessingMethod != null &&
                    context.CurrentChromatogram.ProcessingMethod.Components != null)
                {
                    foreach (IComponent baseItem in
                        context.CurrentChromatogram.ProcessingMethod.Components)
                    {
                        var component = (Component) baseItem;
                        components.Add(component.Name);
                    }
                }

                m_ComboBoxComponent.DataSource = components;
                m_ComboBoxComponent.Text = text;

            }
        }

        /// <summary>
        /// Update the children UI
        /// </summary>
        private void UpdateUserInput()
        {
            // With no target or no properties nothing is changed, so the inputs keep their last
            // values.
            MsStatusLogReportTableProperties properties = MsStatusLogReportTableCommands.GetProperties(ChangeCommandTarget);

            // Make sure that we have properties that we can edit.
            if (properties != null)
            {
                #region Update Members
                // Setting these values raises ValueChanged, and Validated follows when focus
                // leaves a control; the handlers' equality checks stop both from issuing commands.
                m_NumericUpDownStatusLogNumber.Value = properties.StatusLogNumber;
                m_TextBoxRetTime.Text = properties.RetentionTime.ToString(CultureInfo.CurrentCulture);

                // Reverses the mapping in OnComboBoxComponentValidated, showing the stored token
                // as its localized display text.
                if (string.Equals(properties.Component, "currentComponent",
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxComponent.Text = Resources.MsStatusLog_SelectionType_CurrentComponent;
                }
                else
                {
                    m_ComboBoxComponent.Text = properties.Component;
                }
                #endregion Update Members

                // Every value control is hidden first, so exactly the set for the stored type
                // becomes visible.
                HideSelectionValueControls();

                switch (properties.SelectionType)
                {
                    case MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber:
                        m_NumericUpDownStatusLogNumber.Visible = true;
                        // Shown only when UpdateControls found raw MS data and filled the label.
                        if (!string.IsNullOrEmpty(m_LabelStatusLogNumber.Text))
                        {
                            m_LabelStatusLogNumber.Visible = true;
                        }
                        // Selecting the matching item raises SelectedIndexChanged, which finds the
                        // type unchanged and writes nothing.
                        m_ComboBoxSelection.SelectedItem = FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType.StatusLogNumber);
                        break;
                    case MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime:

                        m_TextBoxRetTime.Visible = true;
                        m_LabelRetentionTimeRange.Visible = true;
                        m_ComboBoxSelection.SelectedItem = FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType.RetentionTime);
                        break;
                    case MsStatusLogReportTableProperties.StatusLogSelectionType.Component:
                        m_ComboBoxComponent.Visible = true;
                        m_ComboBoxSelection.SelectedItem = FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType.Component);
                        break;
                    // An unknown type falls back to the number input and its label without
                    // changing the combo selection.
                    default:
                        m_NumericUpDownStatusLogNumber.Visible = true;
                        m_LabelStatusLogNumber.Visible = true;
                        break;
                }
            }
            
        }

        /// <summary>
        /// Linear search over the combo's bound items; null when no item has the type.
        /// </summary>
        private SelectionType FindItem(MsStatusLogReportTableProperties.StatusLogSelectionType type)
        {

            foreach (SelectionType selection in m_ComboBoxSelection.Items)
            {
                if (selection.Type == type)
                {
                    return selection;
                }
            }

            return null;
        }

        /// <summary>
        /// Leaves the title and the selection combo visible; only the value inputs and their labels
        /// are hidden.
        /// </summary>
        private void HideSelectionValueControls()
        {
            m_ComboBoxComponent.Visible = false;
            m_TextBoxRetTime.Visible = false;
            m_NumericUpDownStatusLogNumber.Visible = false;
            m_LabelRetentionTimeRange.Visible = false;

            m_LabelStatusLogNumber.Visible = false;
        }

        #endregion

        /// <summary>
        /// Pairs a selection type with the localized text shown for it in the selection combo.
        /// </summary>
        internal class SelectionType
        {
            private readonly string m_Value;

            private readonly MsStatusLogReportTableProperties.StatusLogSelectionType m_Type;

            public SelectionType(MsStatusLogReportTableProperties.StatusLogSelectionType type, string value)
            {
                m_Type = type;
                m_Value = value;
            }

            public string Value
            {
                get { return m_Value; }
            }

            public MsStatusLogReportTableProperties.StatusLogSelectionType Type
            {
                get { return m_Type; }
            }
        }

        #region Dispose and Standard Init

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container owns the error provider and the background panel, which were created
            // with it, so disposing it also releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: both combos are drop-down lists that accept no new text, the number
        /// input ranges from 1 to int.MaxValue, and the event handlers used above are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsStatusLogPropCtrl));
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_LabelRetentionTimeRange = new System.Windows.Forms.Label();
            this.m_ComboBoxSelection = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_LabelTitle = new System.Windows.Forms.Label();
            this.m_NumericUpDownStatusLogNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_LabelStatusLogNumber = new System.Windows.Forms.Label();
            this.m_ComboBoxComponent = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_TextBoxRetTime = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxSelection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownStatusLogNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxComponent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TextBoxRetTime)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))))); 
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_LabelRetentionTimeRange);
            this.formBackgroundPanel1.Controls.Add(this.m_ComboBoxSelection);
            this.formBackgroundPanel1.Controls.Add(this.m_LabelTitle);
            this.formBackgroundPanel1.Controls.Add(this.m_NumericUpDownStatusLogNumber);
            this.formBackgroundPanel1.Controls.Add(this.m_LabelStatusLogNumber);
            this.formBackgroundPanel1.Controls.Add(this.m_ComboBoxComponent);
            this.formBackgroundPanel1.Controls.Add(this.m_TextBoxRetTime);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Office2007_White | Syncfusion.Windows.Forms.Office2007Theme.Office2007_VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007_SilverGreen)));
            // 
            // m_LabelRetentionTimeRange
            // 
            resources.ApplyResources(this.m_LabelRetentionTimeRange, "m_LabelRetentionTimeRange");
            this.m_LabelRetentionTimeRange.Name = "m_LabelRetentionTimeRange";
            // 
            // m_ComboBoxSelection
            // 
            this.m_ComboBoxSelection.AllowNewText = false;
            resources.ApplyResources(this.m_ComboBoxSelection, "m_ComboBoxSelection");
            this.m_ComboBoxSelection.AutoComplete = false;
            this.m_ComboBoxSelection.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBoxSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxSelection.Name = "m_ComboBoxSelection";
            this.m_ComboBoxSelection.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Office2007_White | Syncfusion.Windows.Forms.Office2007Theme.Office2007_VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007_SilverGreen)));
            this.m_ComboBoxSelection.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_ComboBoxSelection.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxSelectionSelectedIndexChanged);
            // 
            // m_LabelTitle
            // 
            resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
            this.m_LabelTitle.Name = "m_LabelTitle";
            // 
            // m_NumericUpDownStatusLogNumber
            // 
            resources.ApplyResources(this.m_NumericUpDownStatusLogNumber, "m_NumericUpDownStatusLogNumber");
            this.m_NumericUpDownStatusLogNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_NumericUpDownStatusLogNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_NumericUpDownStatusLogNumber.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Office2007_White | Syncfusion.Windows.Forms.Office2007Theme.Office2007_VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007_SilverGreen)));
            this.m_NumericUpDownStatusLogNumber.Maximum = new decimal(int.MaxValue);
            this.m_NumericUpDownStatusLogNumber.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_NumericUpDownStatusLogNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDownStatusLogNumber.Name = "m_NumericUpDownStatusLogNumber";
            this.m_NumericUpDownStatusLogNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumericUpDownStatusLogNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_NumericUpDownStatusLogNumber.ValueChanged += new System.EventHandler(this.OnNumericUpDownStatusLogNumberValueChanged);
            this.m_NumericUpDownStatusLogNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnNumericUpDownStatusLogNumberKeyDown);
            // 
            // m_LabelStatusLogNumber
            // 
            resources.ApplyResources(this.m_LabelStatusLogNumber, "m_LabelStatusLogNumber");
            this.m_LabelStatusLogNumber.Name = "m_LabelStatusLogNumber";
            // 
            // m_ComboBoxComponent
            // 
            this.m_ComboBoxComponent.AllowNewText = false;
            resources.ApplyResources(this.m_ComboBoxComponent, "m_ComboBoxComponent");
            this.m_ComboBoxComponent.AutoComplete = false;
            this.m_ComboBoxComponent.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComboBoxComponent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxComponent.Name = "m_ComboBoxComponent";
            this.m_ComboBoxComponent.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((Syncfusion.Windows.Forms.Office2007Theme.Office2007_White | Syncfusion.Windows.Forms.Office2007Theme.Office2007_VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.Office2007_SilverGreen)));
            this.m_ComboBoxComponent.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_ComboBoxComponent.Validated += new System.EventHandler(this.OnComboBoxComponentValidated);
            // 
            // m_TextBoxRetTime
            // 
            resources.ApplyResources(this.m_TextBoxRetTime, "m_TextBoxRetTime");
            this.m_TextBoxRetTime.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.m_TextBoxRetTime.Metrocolor = System.Drawing.Color.Empty;
            this.m_TextBoxRetTime.Name = "m_TextBoxRetTime";
            this.m_TextBoxRetTime.Style = Syncfusion.Windows.Forms.Tools.TextBoxExt.theme.office2007;
            this.m_TextBoxRetTime.Validated += new System.EventHandler(this.OnTextBoxRetTimeValidated);
            // 
            // MsStatusLogPropCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "MsStatusLogPropCtrl";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxSelection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownStatusLogNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxComponent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TextBoxRetTime)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Dispose and Standard Init

        #region Component Designer generated code
        /// <summary>
        /// Container passed to the error provider and background panel so Dispose can release them
        /// together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private TextBoxExt m_TextBoxRetTime;
        private ComboBoxAdv m_ComboBoxComponent;
        private System.Windows.Forms.Label m_LabelStatusLogNumber;
        private ErrorProvider errorProvider;
        private NumericUpDownExt m_NumericUpDownStatusLogNumber;
        private System.Windows.Forms.Label m_LabelTitle;
        private ComboBoxAdv m_ComboBoxSelection;
        private System.Windows.Forms.Label m_LabelRetentionTimeRange;
        #endregion Component Designer generated code
    }
}
