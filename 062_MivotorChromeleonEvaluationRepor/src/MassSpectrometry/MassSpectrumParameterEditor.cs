/*
 * Edits a MassSpectrumParameters object through a four-tab user control covering spectrum
 * selection, filtering, baseline correction and noise reduction. GetValues keeps a reference to
 * the parameters object, and FillControls copies its values into the child controls. When the user
 * edits a child control, its change handler writes the new value back into that stored object. The
 * m_Binding flag stops these handlers from writing back while FillControls is filling the
 * controls. The handlers use m_Parameters directly, so GetValues must have stored a
 * MassSpectrumParameters object before the user can edit anything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using UVSpectrumParameters = Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.UVSpectrumParameters;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    public class MassSpectrumParameterEditor : Mivotor.Common.ReportFormula.Editor.BaseParameterEditorControl
    {
        #region Constructor

        public MassSpectrumParameterEditor()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handling

        /// <summary>
        /// The child-control subscriptions are made only at run time, not in the designer. The two
        /// baseline radio buttons are wired up separately, in InitializeComponent.
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            if( !DesignMode )
            {
                m_MassSpectrumSelectionControl.ValueChanged +=
                    new EventHandler( OnMassSpectrumSelectionChanged );
                m_FilterSettingsControl.ValueChanged +=
                    new EventHandler( OnFilterSettingsChanged );
                m_NoiseReductionControl.ValueChanged +=
                    new EventHandler( OnNoiseReductionChanged );
            }

            base.OnLoad( e );
        }

        /// <summary>
        /// This keeps a reference rather than a copy, so the handlers change the caller's object in
        /// place. The `as` cast gives null if the container is some other type.
        /// </summary>
        protected override void GetValues( IParameterContainer parameters )
        {
            m_Parameters = parameters as MassSpectrumParameters;
        }

        /// <summary>
        /// m_Binding is set first because assigning values to the child controls can raise their
        /// ValueChanged events. The finally block clears the flag even if the baseline switch below
        /// throws.
        /// </summary>
        protected override void FillControls( IParameterContainer parameters )
        {
            MassSpectrumParameters mspectrumParameters = parameters as MassSpectrumParameters;

            try
            {
                m_Binding = true;

                MassSpectrumSelectionSettings selectionSettings =
                    new MassSpectrumSelectionSettings(
                    mspectrumParameters.SelectionSettings );

                // A missing PeakParameters is filled with a default object. This is done on the
                // newly built selection settings, not on the ones read from the parameters.
                if( selectionSettings.PeakParameters == null )
                {
                    selectionSettings.PeakParameters =
                        new SelectPeakParameters();
                }

                m_MassSpectrumSelectionControl.SelectionSettings =
                    selectionSettings;
                m_FilterSettingsControl.SpectrumFilter =
                    mspectrumParameters.SpectrumFilter;

                // Each of the two known modes checks its radio button. Any other enum value
                // throws, with the value's name as the exception message.
                switch( mspectrumParameters.BaselineCorrection )
                {
                    case UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection:
                        m_ButtonNoBaselineCorrection.Checked = true;
                        break;
                    case UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection:
                        m_ButtonProcessingMethodBaselineCorrection.Checked = true;
                        break;
                    default:
                        throw new InvalidOperationException(
                            mspectrumParameters.BaselineCorrection.ToString() );
                }

                m_NoiseReductionControl.NoiseReductionSettings =
                    new NoiseReductionSettings( mspectrumParameters.NoiseReductionSettings );
            }
            finally
            {
                m_Binding = false;
            }
        }

        /// <summary>
        /// Only the selection and filter controls receive the context and trigger node. The noise
        /// reduction control is not given a context.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            m_MassSpectrumSelectionControl.SetContext( Context, TriggerFormulaNode );
            m_FilterSettingsControl.SetContext( Context, TriggerFormulaNode );
        }

        #endregion

        #region Methods

        /// <summary>
        /// The control's current settings are wrapped in a new MassSpectrumSelectionSettings object
        /// before being stored.
        /// </summary>
        void OnMassSpectrumSelectionChanged( object sender, EventArgs e )
        {
            if( !m_Binding )
            {
                m_Parameters.SelectionSettings = new MassSpectrumSelectionSettings(
                    this.m_MassSpectrumSelectionControl.SelectionSettings );
            }
        }

        /// <summary>
        /// The noise reduction and filter handlers store the control's value directly, without
        /// building a new object.
        /// </summary>
        void OnNoiseReductionChanged( object sender, EventArgs e )
        {
            if( !m_Binding )
            {
                m_Parameters.NoiseReductionSettings =
                    m_NoiseReductionControl.NoiseReductionSettings;
            }
        }

        void OnFilterSettingsChanged( object sender, EventArgs e )
        {
            if( !m_Binding )
            {
                m_Parameters.SpectrumFilter =
                    m_FilterSettingsControl.SpectrumFilter;
            }
        }

        /// <summary>
        /// Both radio buttons raise this handler, and the result depends only on the "no
        /// correction" button. For example, clicking the processing-method button unchecks the
        /// other one, so the handler stores BaselineCorrection.
        /// </summary>
        void OnBaselineCorrectionChanged( object sender, EventArgs e )
        {
            if( !m_Binding )
            {
                m_Parameters.BaselineCorrection =
                    m_ButtonNoBaselineCorrection.Checked ?
                    UVSpectrumParameters.BaselineCorrectionMode.NoBaselineCorrection :
                    UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// This is the object supplied to GetValues, and all change handlers write into it.
        /// </summary>
        MassSpectrumParameters m_Parameters;
        /// <summary>
        /// This is true only while FillControls is running. While it is set, every change handler
        /// ignores events.
        /// </summary>
        bool m_Binding;

        #endregion Fields

        #region Dispose

        /// <summary>
        /// Release resources used by this object.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The components container is disposed only on an explicit dispose, and only if it
            // exists.
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Dispose

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private NoiseReductionControl m_NoiseReductionControl;
        private MassSpectrumSelectionSettingsControl m_MassSpectrumSelectionControl;
        private MassSpectrumFilterSettingsControl m_FilterSettingsControl;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv m_TabControl;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageSpectrum;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageFilter;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageNoiseReduction;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageBaselineCorrection;
        /// <summary>
        /// Both radio buttons sit in the baseline group box, so checking one unchecks the other.
        /// Their CheckChanged events are routed to OnBaselineCorrectionChanged.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ButtonProcessingMethodBaselineCorrection;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_ButtonNoBaselineCorrection;
        private GroupBox m_GroupBoxSelectSpectrum;
        private GroupBox m_GroupBoxFilter;
        private GroupBox m_GroupBoxBaselineCorrection;
        private GroupBox m_GroupBoxNoiseReduction;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Panel panel1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MassSpectrumParameterEditor ) );
            this.m_TabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_TabPageSpectrum = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_GroupBoxSelectSpectrum = new System.Windows.Forms.GroupBox();
            this.m_MassSpectrumSelectionControl = new MassSpectrumSelectionSettingsControl();
            this.m_TabPageFilter = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_GroupBoxFilter = new System.Windows.Forms.GroupBox();
            this.m_FilterSettingsControl = new MassSpectrumFilterSettingsControl();
            this.m_TabPageBaselineCorrection = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_GroupBoxBaselineCorrection = new System.Windows.Forms.GroupBox();
            this.m_ButtonProcessingMethodBaselineCorrection = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_ButtonNoBaselineCorrection = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_TabPageNoiseReduction = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_GroupBoxNoiseReduction = new System.Windows.Forms.GroupBox();
            this.m_NoiseReductionControl = new NoiseReductionControl();
            panel1 = new System.Windows.Forms.Panel();
            ( (System.ComponentModel.ISupportInitialize)( this.m_TabControl ) ).BeginInit();
            this.m_TabControl.SuspendLayout();
            this.m_TabPageSpectrum.SuspendLayout();
            this.m_GroupBoxSelectSpectrum.SuspendLayout();
            this.m_TabPageFilter.SuspendLayout();
            this.m_GroupBoxFilter.SuspendLayout();
            this.m_TabPageBaselineCorrection.SuspendLayout();
            this.m_GroupBoxBaselineCorrection.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.m_ButtonProcessingMethodBaselineCorrection ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.m_ButtonNoBaselineCorrection ) ).BeginInit();
            this.m_TabPageNoiseReduction.SuspendLayout();
            this.m_GroupBoxNoiseReduction.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources( panel1, "panel1" );
            panel1.Name = "panel1";
            // 
            // m_TabControl
            // 
            this.m_TabControl.Controls.Add( this.m_TabPageSpectrum );
            this.m_TabControl.Controls.Add( this.m_TabPageFilter );
            this.m_TabControl.Controls.Add( this.m_TabPageBaselineCorrection );
            this.m_TabControl.Controls.Add( this.m_TabPageNoiseReduction );
            resources.ApplyResources( this.m_TabControl, "m_TabControl" );
            this.m_TabControl.FocusOnTabClick = false;
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.ThemesEnabled = true;
            // 
            // m_TabPageSpectrum
            // 
            this.m_TabPageSpectrum.Controls.Add( this.m_GroupBoxSelectSpectrum );
            this.m_TabPageSpectrum.Image = null;
            this.m_TabPageSpectrum.ImageSize = new System.Drawing.Size( 16, 16 );
            resources.ApplyResources( this.m_TabPageSpectrum, "m_TabPageSpectrum" );
            this.m_TabPageSpectrum.Name = "m_TabPageSpectrum";
            this.m_TabPageSpectrum.ShowCloseButton = true;
            this.m_TabPageSpectrum.ThemesEnabled = true;
            // 
            // m_GroupBoxSelectSpectrum
            // 
            this.m_GroupBoxSelectSpectrum.BackColor = System.Drawing.Color.Transparent;
            this.m_GroupBoxSelectSpectrum.Controls.Add( this.m_MassSpectrumSelectionControl );
            resources.ApplyResources( this.m_GroupBoxSelectSpectrum, "m_GroupBoxSelectSpectrum" );
            this.m_GroupBoxSelectSpectrum.Name = "m_GroupBoxSelectSpectrum";
            this.m_GroupBoxSelectSpectrum.TabStop = false;
            // 
            // m_MassSpectrumSelectionControl
            // 
            this.m_MassSpectrumSelectionControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources( this.m_MassSpectrumSelectionControl, "m_MassSpectrumSelectionControl" );
            this.m_MassSpectrumSelectionControl.Name = "m_MassSpectrumSelectionControl";
            // 
            // m_TabPageFilter
            // 
            this.m_TabPageFilter.Controls.Add( this.m_GroupBoxFilter );
            this.m_TabPageFilter.Image = null;
            this.m_TabPageFilter.ImageSize = new System.Drawing.Size( 16, 16 );
            resources.ApplyResources( this.m_TabPageFilter, "m_TabPageFilter" );
            this.m_TabPageFilter.Name = "m_TabPageFilter";
            this.m_TabPageFilter.ShowCloseButton = true;
            this.m_TabPageFilter.ThemesEnabled = true;
            // 
            // m_GroupBoxFilter
            // 
            this.m_GroupBoxFilter.BackColor = System.Drawing.Color.Transparent;
            this.m_GroupBoxFilter.Controls.Add( this.m_FilterSettingsControl );
            resources.ApplyResources( this.m_GroupBoxFilter, "m_GroupBoxFilter" );
            this.m_GroupBoxFilter.Name = "m_GroupBoxFilter";
            this.m_GroupBoxFilter.TabStop = false;
            // 
            // m_FilterSettingsControl
            // 
            this.m_FilterSettingsControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources( this.m_FilterSettingsControl, "m_FilterSettingsControl" );
            this.m_FilterSettingsControl.Name = "m_FilterSettingsControl";
            // 
            // m_TabPageBaselineCorrection
            // 
            this.m_TabPageBaselineCorrection.Controls.Add( this.m_GroupBoxBaselineCorrection );
            this.m_TabPageBaselineCorrection.Image = null;
            this.m_TabPageBaselineCorrection.ImageSize = new System.Drawing.Size( 16, 16 );
            resources.ApplyResources( this.m_TabPageBaselineCorrection, "m_TabPageBaselineCorrection" );
            this.m_TabPageBaselineCorrection.Name = "m_TabPageBaselineCorrection";
            this.m_TabPageBaselineCorrection.ShowCloseButton = true;
            this.m_TabPageBaselineCorrection.ThemesEnabled = true;
            // 
            // m_GroupBoxBaselineCorrection
            // 
            this.m_GroupBoxBaselineCorrection.BackColor = System.Drawing.Color.Transparent;
            this.m_GroupBoxBaselineCorrection.Controls.Add( this.m_ButtonProcessingMethodBaselineCorrection );
            this.m_GroupBoxBaselineCorrection.Controls.Add( panel1 );
            this.m_GroupBoxBaselineCorrection.Controls.Add( this.m_ButtonNoBaselineCorrection );
            resources.ApplyResources( this.m_GroupBoxBaselineCorrection, "m_GroupBoxBaselineCorrection" );
            this.m_GroupBoxBaselineCorrection.Name = "m_GroupBoxBaselineCorrection";
            this.m_GroupBoxBaselineCorrection.TabStop = false;
            // 
            // m_ButtonProcessingMethodBaselineCorrection
            // 
            this.m_ButtonProcessingMethodBaselineCorrection.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources( this.m_ButtonProcessingMethodBaselineCorrection, "m_ButtonProcessingMethodBaselineCorrection" );
            this.m_ButtonProcessingMethodBaselineCorrection.MetroColor = System.Drawing.Color.Empty;
            this.m_ButtonProcessingMethodBaselineCorrection.Name = "m_ButtonProcessingMethodBaselineCorrection";
            this.m_ButtonProcessingMethodBaselineCorrection.Office2007ColorScheme = unchecked( (Syncfusion.Windows.Forms.Office2007Theme)( -1 ) );
            this.m_ButtonProcessingMethodBaselineCorrection.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_ButtonProcessingMethodBaselineCorrection.ThemesEnabled = false;
            this.m_ButtonProcessingMethodBaselineCorrection.CheckChanged += new System.EventHandler( this.OnBaselineCorrectionChanged );
            // 
            // m_ButtonNoBaselineCorrection
            // 
            this.m_ButtonNoBaselineCorrection.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources( this.m_ButtonNoBaselineCorrection, "m_ButtonNoBaselineCorrection" );
            this.m_ButtonNoBaselineCorrection.MetroColor = System.Drawing.Color.Empty;
            this.m_ButtonNoBaselineCorrection.Name = "m_ButtonNoBaselineCorrection";
            this.m_ButtonNoBaselineCorrection.Office2007ColorScheme = unchecked( (Syncfusion.Windows.Forms.Office2007Theme)( -1 ) );
            this.m_ButtonNoBaselineCorrection.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_ButtonNoBaselineCorrection.ThemesEnabled = false;
            this.m_ButtonNoBaselineCorrection.CheckChanged += new System.EventHandler( this.OnBaselineCorrectionChanged );
            // 
            // m_TabPageNoiseReduction
            // 
            this.m_TabPageNoiseReduction.BackColor = System.Drawing.Color.White;
            this.m_TabPageNoiseReduction.Controls.Add( this.m_GroupBoxNoiseReduction );
            this.m_TabPageNoiseReduction.Image = null;
            this.m_TabPageNoiseReduction.ImageSize = new System.Drawing.Size( 16, 16 );
            resources.ApplyResources( this.m_TabPageNoiseReduction, "m_TabPageNoiseReduction" );
            this.m_TabPageNoiseReduction.Name = "m_TabPageNoiseReduction";
            this.m_TabPageNoiseReduction.ShowCloseButton = true;
            this.m_TabPageNoiseReduction.ThemesEnabled = true;
            // 
            // m_GroupBoxNoiseReduction
            // 
            this.m_GroupBoxNoiseReduction.Controls.Add( this.m_NoiseReductionControl );
            resources.ApplyResources( this.m_GroupBoxNoiseReduction, "m_GroupBoxNoiseReduction" );
            this.m_GroupBoxNoiseReduction.Name = "m_GroupBoxNoiseReduction";
            this.m_GroupBoxNoiseReduction.TabStop = false;
            // 
            // m_NoiseReductionControl
            // 
            this.m_NoiseReductionControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources( this.m_NoiseReductionControl, "m_NoiseReductionControl" );
            this.m_NoiseReductionControl.Name = "m_NoiseReductionControl";
            // 
            // MassSpectrumParameterEditor
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.m_TabControl );
            this.DoubleBuffered = true;
            this.Name = "MassSpectrumParameterEditor";
            ( (System.ComponentModel.ISupportInitialize)( this.m_TabControl ) ).EndInit();
            this.m_TabControl.ResumeLayout( false );
            this.m_TabPageSpectrum.ResumeLayout( false );
            this.m_GroupBoxSelectSpectrum.ResumeLayout( false );
            this.m_TabPageFilter.ResumeLayout( false );
            this.m_GroupBoxFilter.ResumeLayout( false );
            this.m_TabPageBaselineCorrection.ResumeLayout( false );
            this.m_GroupBoxBaselineCorrection.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.m_ButtonProcessingMethodBaselineCorrection ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.m_ButtonNoBaselineCorrection ) ).EndInit();
            this.m_TabPageNoiseReduction.ResumeLayout( false );
            this.m_GroupBoxNoiseReduction.ResumeLayout( false );
            this.ResumeLayout( false );

        }
        #endregion
    }
}
