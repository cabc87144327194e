/*
 * Provides a numeric spin box editor for a retention time. SetContext sets the box's minimum and
 * maximum from the chromatogram time range of the report context. Value reads and writes through
 * the shared utility helpers, and each value change raises OnValueChanged.
 */
#region using

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;


#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
  [SuppressMessage(
    "Microsoft.Maintainability",
    "CA1506:AvoidExcessiveClassCoupling",
    Justification = "Grandfathered.")]
  internal class RetentionTimeControl : ParameterControl
  {
    #region construction and destruction

    /// <summary>
    /// Creates a new instances of <c>RetentionTimeControl</c>
    /// </summary>
    public RetentionTimeControl()
    {
      InitializeComponent();

      m_NumericUpDown.ValueChanged += (s, e) => OnValueChanged();
    }

    #endregion

    #region ParameterControl

    public override object Value
    {
      get
      {
        return ParameterEditorControlUtilities.GetDisplayedValue(m_NumericUpDown);
      }

      set
      {
        ParameterEditorControlUtilities.SafeSetValue(m_NumericUpDown, Convert.ToDouble(value));
      }
    }

    public override void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
    {
      ParameterEditorControlUtilities.SetMinMaxToTimeRangeOfChromatogram(context, m_NumericUpDown);
    }

    #endregion

    #region Disposable Support

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Designer generated code

    /// <summary>
    /// The designer settings give three decimal places, a step of 0.05 (decimal 5 with scale 2) and
    /// an upper bound of 999.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(RetentionTimeControl));
      this.m_NumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
      this.m_UnitLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // m_NumericUpDown
      // 
      resources.ApplyResources(this.m_NumericUpDown, "m_NumericUpDown");      
      this.m_NumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_NumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
      this.m_NumericUpDown.ColorScheme = ((((Syncfusion.Windows.Forms.Office2007Theme.Silver | Syncfusion.Windows.Forms.Office2007Theme.Blue)
            | Syncfusion.Windows.Forms.Office2007Theme.Black)));
      this.m_NumericUpDown.DecimalPlaces = 3;
      this.m_NumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
      this.m_NumericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
      this.m_NumericUpDown.Name = "m_NumericUpDown";
      this.m_NumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Windows7;
      // 
      // m_UnitLabel
      // 
      resources.ApplyResources(this.m_UnitLabel, "m_UnitLabel");
      this.m_UnitLabel.Name = "m_UnitLabel";
      // 
      // RetentionTimeControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_NumericUpDown);
      this.Controls.Add(this.m_UnitLabel);
      this.Name = "RetentionTimeControl";
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDown)).EndInit();
      this.ResumeLayout(false);
    }
    private IContainer components;
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumericUpDown;
    private Label m_UnitLabel;

    #endregion
  }
}
