/*
 * Edits a NoiseReductionSettings object: either the noise reduction is taken from the processing
 * method, or a local mode (none, relative threshold in percent, fixed threshold) with its numeric
 * values is chosen. The Value setter stores a copy of incoming settings and BindControls pushes
 * them into the check box, radio buttons and up/down controls under m_Binding, so the change
 * handlers do not write back during binding. User changes flow through the handlers into the
 * settings object and raise ValueChanged. Ticking the processing-method box replaces the noise
 * reduction with a copy of the one from the processing method supplied by SetContext, keeping a
 * copy of the local one to restore when unticked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    public class NoiseReductionControl : UserControl, IParameterControl, IBaseParameterEditorControlObservable
    {
        /// <summary>
        /// Fallbacks used by BindControls when a threshold has no value: fixed 5, relative 3.
        /// </summary>
        private static readonly int s_DefaultFixedThreshold = 5;
        private static readonly int s_DefaultRelativeThreshold = 3;

        private NoiseReductionSettings m_NoiseReductionSettings = null;
        /// <summary>
        /// Copy of the local noise reduction saved when switching to processing-method mode and
        /// restored when switching back; cleared whenever new settings are assigned so a copy from
        /// earlier settings is never restored.
        /// </summary>
        private IMsNoiseReduction m_OriginalNoiseReduction = null;

        ///<summary>
        /// This flag stops the real binding to the actual entity - it is an entirely
        /// Gui thing - even though the Radio Buttons etc can manage everything themselves
        /// </summary>
        private bool m_Binding;

        private IContainer components;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ButtonNone;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ButtonRelative;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ButtonFixed;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownRelativePercent;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_UpDownFixedMassNumber;
        private Panel m_PanelRelativeThreshold;
        private Panel m_PanelFixedThreshold;
        private TableLayoutPanel m_TableLayoutPanel;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxUseProcessingMethod;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public NoiseReductionSettings NoiseReductionSettings
        {
            get
            {
                return m_NoiseReductionSettings;
            }
            set
            {
                // Reference comparison, so assigning the same object does not rebind; assigning
                // null clears the field but leaves the controls showing the old values.
                if (value != m_NoiseReductionSettings)
                {
                    m_NoiseReductionSettings = value;
                    m_OriginalNoiseReduction = null;
                    if (m_NoiseReductionSettings != null)
                    {
                        BindControls(m_NoiseReductionSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Set by SetContext; source of the noise reduction copied in when the processing-method
        /// box is ticked.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IProcessingMethod ProcessingMethod { get; set; }

        private readonly EventManager m_ValueChangedManager = new EventManager();

        public NoiseReductionControl()
        {
            InitializeComponent();

            // Temporary bound; BindControls replaces it with the maximum of the threshold type's
            // range.
            m_UpDownFixedMassNumber.Maximum = Int32.MaxValue; // Have no idea what is max MS value
        }

        /// <summary>
        /// Shared CheckChanged handler of the three radio buttons and the path for mode changes by
        /// the user.
        /// </summary>
        private void OnNoiseReductionChanged(object sender, EventArgs e)
        {
            if (!m_Binding && NoiseReductionSettings != null)
            {
                NoiseReductionSettings.UseProcessingMethod = m_CheckBoxUseProcessingMethod.Checked;
                // With the processing method in use the mode copied from it is kept; otherwise the
                // mode comes from the checked button, with None when neither Fixed nor Relative is
                // checked.
                if (!NoiseReductionSettings.UseProcessingMethod)
                {
                    if (m_ButtonFixed.Checked)
                    {
                        NoiseReductionSettings.NoiseReduction.Mode = MsNoiseReductionMode.FixedThreshold;
                    }
                    else if (m_ButtonRelative.Checked)
                    {
                        NoiseReductionSettings.NoiseReduction.Mode = MsNoiseReductionMode.RelativeThreshold;
                    }
                    else
                    {
                        NoiseReductionSettings.NoiseReduction.Mode = MsNoiseReductionMode.None;
                    }
                }

                // Only the up/down matching the mode is enabled, e.g. RelativeThreshold enables
                // the percent box and disables the fixed one.
                m_UpDownRelativePercent.Enabled = (NoiseReductionSettings.NoiseReduction.Mode == MsNoiseReductionMode.RelativeThreshold);
                m_UpDownFixedMassNumber.Enabled = (NoiseReductionSettings.NoiseReduction.Mode == MsNoiseReductionMode.FixedThreshold);
                m_ValueChangedManager.RaiseEvent(this);
            }
        }

        private void OnRelativePercentChanged(object sender, EventArgs e)
        {
            if (!m_Binding && NoiseReductionSettings != null)
            {
                // The decimal is stored as double into the relative threshold whatever the current
                // mode.
                NoiseReductionSettings.NoiseReduction.RelativeThreshold.Value = (double)m_UpDownRelativePercent.Value;
                m_ValueChangedManager.RaiseEvent(this);
            }
        }

        private void OnFixedMassNumberChanged(object sender, EventArgs e)
        {
            if (!m_Binding && NoiseReductionSettings != null)
            {
                // Same for the fixed threshold.
                NoiseReductionSettings.NoiseReduction.FixedThreshold.Value = (double)m_UpDownFixedMassNumber.Value;
                m_ValueChangedManager.RaiseEvent(this);
            }
        }

        /// <summary>
        /// Order matters: the local noise reduction is copied before being replaced, so unticking
        /// can restore it.
        /// </summary>
        private void OnUseProcessingMethod(object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e)
        {
            if (!m_Binding && NoiseReductionSettings != null)
            {
                NoiseReductionSettings.UseProcessingMethod = m_CheckBoxUseProcessingMethod.Checked;

                if (NoiseReductionSettings.UseProcessingMethod)
                {
                    m_OriginalNoiseReduction = NoiseReductionSettings.CopyNoiseReduction(NoiseReductionSettings.NoiseReduction);

                    // If the processing method or its MS noise reduction is missing, the local
                    // settings stay in place although the flag is set.
                    if ((ProcessingMethod != null) && (ProcessingMethod.MsSettings != null) && (ProcessingMethod.MsSettings.NoiseReduction != null))
                    {
                        NoiseReductionSettings.NoiseReduction = NoiseReductionSettings.CopyNoiseReduction(ProcessingMethod.MsSettings.NoiseReduction);
                    }
                }
                else if (m_OriginalNoiseReduction != null)
                {
                    // Without a saved copy, for example when the settings arrived already in
                    // processing-method mode, the current noise reduction is kept and becomes
                    // editable.
                    NoiseReductionSettings.NoiseReduction = NoiseReductionSettings.CopyNoiseReduction(m_OriginalNoiseReduction);
                }

                // Refreshes every control and enable state from the swapped object.
                BindControls(NoiseReductionSettings);

                m_ValueChangedManager.RaiseEvent(this);
            }
        }

        /// <summary>
        /// Copies settings into the controls under m_Binding so the ValueChanged and CheckChanged
        /// handlers fired by these assignments return early; the finally resets the flag even if a
        /// step throws.
        /// </summary>
        private void BindControls(NoiseReductionSettings noiseReductionSettings)
        {
            try
            {
                m_Binding = true;

                m_CheckBoxUseProcessingMethod.Checked = noiseReductionSettings.UseProcessingMethod;

                var noiseReduction = noiseReductionSettings.NoiseReduction;
                // UnknownEnumValue is shown as None.
                m_ButtonNone.Checked = ((noiseReduction.Mode == MsNoiseReductionMode.None) || (noiseReduction.Mode == MsNoiseReductionMode.UnknownEnumValue));
                m_ButtonFixed.Checked = (noiseReduction.Mode == MsNoiseReductionMode.FixedThreshold);
                m_ButtonRelative.Checked = (noiseReduction.Mode == MsNoiseReductionMode.RelativeThreshold);

                // Each threshold's ChromeleonType is used as ITypeNumeric, and its Range bounds
                // the up/down before the value is assigned.
                var typeRelPercent = noiseReduction.RelativeThreshold.ChromeleonType as ITypeNumeric;
                m_UpDownRelativePercent.Minimum = (decimal)typeRelPercent.Range.Minimum;
                m_UpDownRelativePercent.Maximum = (decimal)typeRelPercent.Range.Maximum;
                // A threshold without a value shows the default, e.g. an empty relative threshold
                // shows 3.
                m_UpDownRelativePercent.Value = (noiseReduction.RelativeThreshold.Value.HasValue) ? (decimal)noiseReduction.RelativeThreshold.Value.Value : s_DefaultRelativeThreshold;

                var typeFixMass = noiseReduction.FixedThreshold.ChromeleonType as ITypeNumeric;
                m_UpDownFixedMassNumber.Minimum = (decimal)typeFixMass.Range.Minimum;
                m_UpDownFixedMassNumber.Maximum = (decimal)typeFixMass.Range.Maximum;
                m_UpDownFixedMassNumber.Value = (noiseReduction.FixedThreshold.Value.HasValue) ? (decimal)noiseReduction.FixedThreshold.Value.Value : s_DefaultFixedThreshold;

                // In processing-method mode all mode and value controls are disabled; otherwise
                // all are enabled here.
                m_ButtonNone.Enabled = !noiseReductionSettings.UseProcessingMethod;
                m_ButtonFixed.Enabled = !noiseReductionSettings.UseProcessingMethod;
                m_ButtonRelative.Enabled = !noiseReductionSettings.UseProcessingMethod;
                m_UpDownRelativePercent.Enabled = !noiseReductionSettings.UseProcessingMethod;
                m_UpDownFixedMassNumber.Enabled = !noiseReductionSettings.UseProcessingMethod;
            }
            finally
            {
                m_Binding = false;
            }
        }

        #region IParameterControl Members

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get
            {
                // Returns the control's own settings object, which the handlers edit in place.
                return this.NoiseReductionSettings; //return IMsNoiseReduction class container (MsNoiseReductionMode / Fixed or Relative Threshold)
            }
            set
            {
                // Values that are not NoiseReductionSettings, including null, are ignored.
                if (value != this.NoiseReductionSettings)
                {
                    var noiseReductionSettings = value as NoiseReductionSettings;

                    if (noiseReductionSettings != null)
                    {
                        // A copy is stored, so edits reach the caller only through the object read
                        // back from Value.
                        this.NoiseReductionSettings = new NoiseReductionSettings(noiseReductionSettings);
                    }
                }
            }
        }

        public void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
            // A null context clears ProcessingMethod, so ticking the box then keeps the local
            // settings.
            ProcessingMethod = (context != null) ? ParameterEditorControlUtilities.TryGetProcessingMethod(context) : null;
        }

        /// <summary>
        /// Raised after any user change has been written into NoiseReductionSettings.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { m_ValueChangedManager.Add(value); }
            remove { m_ValueChangedManager.Remove(value); }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only if it was created; disposing is false when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the radio buttons, up/down controls and check box to the handlers above; their
        /// starting values hold only until BindControls runs.
        /// </summary>
        private void InitializeComponent()
        {
            Label label1;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NoiseReductionControl));
            m_ButtonNone = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            m_ButtonRelative = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            m_ButtonFixed = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            m_UpDownRelativePercent = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            m_UpDownFixedMassNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            m_PanelRelativeThreshold = new Panel();
            m_PanelFixedThreshold = new Panel();
            m_TableLayoutPanel = new TableLayoutPanel();
            m_CheckBoxUseProcessingMethod = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            label1 = new Label();
            Label label2 = new Label();
            ((ISupportInitialize)m_ButtonNone).BeginInit();
            ((ISupportInitialize)m_ButtonRelative).BeginInit();
            ((ISupportInitialize)m_ButtonFixed).BeginInit();
            ((ISupportInitialize)m_UpDownRelativePercent).BeginInit();
            ((ISupportInitialize)m_UpDownFixedMassNumber).BeginInit();
            m_PanelRelativeThreshold.SuspendLayout();
            m_PanelFixedThreshold.SuspendLayout();
            m_TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)m_CheckBoxUseProcessingMethod).BeginInit();
            SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // m_ButtonNone
            //
            resources.ApplyResources(m_ButtonNone, "m_ButtonNone");
            m_TableLayoutPanel.SetColumnSpan(m_ButtonNone, 2);
            m_ButtonNone.MetroColor = Color.Empty;
            m_ButtonNone.Name = "m_ButtonNone";
            m_ButtonNone.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            m_ButtonNone.ThemesEnabled = false;
            m_ButtonNone.CheckChanged += new EventHandler(OnNoiseReductionChanged);
            //
            // m_ButtonRelative
            //
            resources.ApplyResources(m_ButtonRelative, "m_ButtonRelative");
            m_ButtonRelative.MetroColor = Color.Empty;
            m_ButtonRelative.Name = "m_ButtonRelative";
            m_ButtonRelative.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            m_ButtonRelative.ThemesEnabled = false;
            m_ButtonRelative.CheckChanged += new EventHandler(OnNoiseReductionChanged);
            //
            // m_ButtonFixed
            //
            resources.ApplyResources(m_ButtonFixed, "m_ButtonFixed");
            m_ButtonFixed.MetroColor = Color.Empty;
            m_ButtonFixed.Name = "m_ButtonFixed";
            m_ButtonFixed.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            m_ButtonFixed.ThemesEnabled = false;
            m_ButtonFixed.CheckChanged += new EventHandler(OnNoiseReductionChanged);
            //
            // m_UpDownRelativePercent
            //
            m_UpDownRelativePercent.BackColor = Color.FromArgb(234, 242, 251);
            m_UpDownRelativePercent.BorderColor = Color.FromArgb(177, 197, 218);
            m_UpDownRelativePercent.DecimalPlaces = 2;
            resources.ApplyResources(m_UpDownRelativePercent, "m_UpDownRelativePercent");
            m_UpDownRelativePercent.MetroColor = Color.FromArgb(17, 158, 218);
            m_UpDownRelativePercent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            m_UpDownRelativePercent.Name = "m_UpDownRelativePercent";
            m_UpDownRelativePercent.Value = new decimal(new int[] { 5, 0, 0, 0 });
            m_UpDownRelativePercent.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            m_UpDownRelativePercent.ValueChanged += new EventHandler(OnRelativePercentChanged);
            //
            // m_UpDownFixedMassNumber
            //
            m_UpDownFixedMassNumber.BackColor = Color.FromArgb(234, 242, 251);
            m_UpDownFixedMassNumber.BorderColor = Color.FromArgb(177, 197, 218);
            resources.ApplyResources(m_UpDownFixedMassNumber, "m_UpDownFixedMassNumber");
            m_UpDownFixedMassNumber.MetroColor = Color.FromArgb(17, 158, 218);
            m_UpDownFixedMassNumber.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            m_UpDownFixedMassNumber.Name = "m_UpDownFixedMassNumber";
            m_UpDownFixedMassNumber.Value = new decimal(new int[] { 3, 0, 0, 0 });
            m_UpDownFixedMassNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            m_UpDownFixedMassNumber.ValueChanged += new EventHandler(OnFixedMassNumberChanged);
            //
            // m_PanelRelativeThreshold
            //
            resources.ApplyResources(m_PanelRelativeThreshold, "m_PanelRelativeThreshold");
            m_PanelRelativeThreshold.Controls.Add(m_UpDownRelativePercent);
            m_PanelRelativeThreshold.Controls.Add(label1);
            m_PanelRelativeThreshold.Name = "m_PanelRelativeThreshold";
            //
            // m_PanelFixedThreshold
            //
            resources.ApplyResources(m_PanelFixedThreshold, "m_PanelFixedThreshold");
            m_PanelFixedThreshold.Controls.Add(m_UpDownFixedMassNumber);
            m_PanelFixedThreshold.Controls.Add(label2);
            m_PanelFixedThreshold.Name = "m_PanelFixedThreshold";
            //
            // m_TableLayoutPanel
            //
            resources.ApplyResources(m_TableLayoutPanel, "m_TableLayoutPanel");
            m_TableLayoutPanel.Controls.Add(m_ButtonNone, 0, 0);
            m_TableLayoutPanel.Controls.Add(m_PanelFixedThreshold, 1, 3);
            m_TableLayoutPanel.Controls.Add(m_ButtonRelative, 0, 2);
            m_TableLayoutPanel.Controls.Add(m_PanelRelativeThreshold, 1, 2);
            m_TableLayoutPanel.Controls.Add(m_ButtonFixed, 0, 3);
            m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            //
            // m_CheckBoxUseProcessingMethod
            //
            resources.ApplyResources(m_CheckBoxUseProcessingMethod, "m_CheckBoxUseProcessingMethod");
            m_CheckBoxUseProcessingMethod.MetroColor = Color.Empty;
            m_CheckBoxUseProcessingMethod.Name = "m_CheckBoxUseProcessingMethod";
            m_CheckBoxUseProcessingMethod.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
            m_CheckBoxUseProcessingMethod.ThemesEnabled = false;
            m_CheckBoxUseProcessingMethod.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(OnUseProcessingMethod);
            //
            // NoiseReductionControl
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_TableLayoutPanel);
            Controls.Add(m_CheckBoxUseProcessingMethod);
            Name = "NoiseReductionControl";
            ((ISupportInitialize)m_ButtonNone).EndInit();
            ((ISupportInitialize)m_ButtonRelative).EndInit();
            ((ISupportInitialize)m_ButtonFixed).EndInit();
            ((ISupportInitialize)m_UpDownRelativePercent).EndInit();
            ((ISupportInitialize)m_UpDownFixedMassNumber).EndInit();
            m_PanelRelativeThreshold.ResumeLayout(false);
            m_PanelRelativeThreshold.PerformLayout();
            m_PanelFixedThreshold.ResumeLayout(false);
            m_PanelFixedThreshold.PerformLayout();
            m_TableLayoutPanel.ResumeLayout(false);
            m_TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)m_CheckBoxUseProcessingMethod).EndInit();
            ResumeLayout(false);
        }
    }
}
