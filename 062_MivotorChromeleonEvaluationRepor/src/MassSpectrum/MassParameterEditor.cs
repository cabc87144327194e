/*
 * Edits a MassParameters object by way of a single ComputeValuePropertiesControl. GetValues keeps
 * a reference to the object. FillControls copies its mass compute type and ordinal into the
 * control while m_Binding is set. OnValueChanged, attached at load outside design mode, writes the
 * control's values back into that same stored object.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    /// <summary>
    /// Default editor control for mass parameters.
    /// </summary>
    public class MassParameterEditor : BaseParameterEditorControl
    {
        #region private fields
        private MassParameters m_Parameters;
        /// <summary>
        /// Set only during FillControls, so the change events caused by filling the control are not
        /// copied back into the parameters.
        /// </summary>
        private bool m_Binding;
        #endregion

        #region constructors
        /// <summary>
        /// Instantiates a new instance of the <see cref="MassParameterEditor"/> class.
        /// </summary>
        public MassParameterEditor()
        {
            this.InitializeComponent();
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Raises the <see cref="Control.Load"/> event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!this.DesignMode)
            {
                // Subscribed at run time only, so design-time hosting never triggers writes into
                // parameters.
                m_ComputeValuePropertiesControl.ValueChanged += this.OnValueChanged;
            }
            base.OnLoad(e);
        }
        #endregion

        #region BaseParameterEditorControl implementation
        /// <summary>
        /// Gets the values from the parameter container and stores it in the member variables.
        /// </summary>
        protected override void GetValues(IParameterContainer parameters)
        {
            // Any other container type leaves m_Parameters null, and OnValueChanged then writes
            // nothing.
            m_Parameters = parameters as MassParameters;
        }

        /// <summary>
        /// Fill the controls with the values of the parameter container.
        /// </summary>
        protected override void FillControls(IParameterContainer parameters)
        {
            var intensityParameters = parameters as MassParameters;
            try
            {
                // The finally block resets the flag even if a setter throws, keeping later edits
                // effective.
                m_Binding = true;
                m_ComputeValuePropertiesControl.MassComputeValueType = intensityParameters.MassComputeValueType;
                m_ComputeValuePropertiesControl.ValueOrdinal = intensityParameters.ValueOrdinal;
            }
            finally
            {
                m_Binding = false;
            }
        }

        /// <summary>
        /// Updates the member variables with the parameters from the controls.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            // Writes happen only for user changes after filling and only when a MassParameters
            // object is bound.
            if (!m_Binding && m_Parameters != null)
            {
                // Uses MassComputeValueType rather than ValueType, the property this editor fills
                // in FillControls, so the value round-trips unchanged.
                m_Parameters.MassComputeValueType = m_ComputeValuePropertiesControl.MassComputeValueType;
                m_Parameters.ValueOrdinal = m_ComputeValuePropertiesControl.ValueOrdinal;
            }
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLine;
        private ComputeValuePropertiesControl m_ComputeValuePropertiesControl;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(MassParameterEditor));
            this.m_SeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComputeValuePropertiesControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.ComputeValuePropertiesControl();
            this.SuspendLayout();
            // 
            // m_SeparatorLine
            // 
            resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
            this.m_SeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLine.Image = null;
            this.m_SeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLine.Name = "m_SeparatorLine";
            this.m_SeparatorLine.TabStop = false;
            // 
            // m_ComputeValuePropertiesControl
            // 
            resources.ApplyResources(this.m_ComputeValuePropertiesControl, "m_ComputeValuePropertiesControl");
            this.m_ComputeValuePropertiesControl.Name = "m_ComputeValuePropertiesControl";
            // 
            // MassParameterEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ComputeValuePropertiesControl);
            this.Controls.Add(this.m_SeparatorLine);
            this.Name = "MassParameterEditor";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
