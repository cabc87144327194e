/*
 * Provides a combo box editor for a parameter that names a peak. SetContext fills the list with
 * component names from the report context and preselects the first entry. Value reads and writes
 * the combo box text. Every text change raises OnValueChanged, including changes made by
 * SetContext or the Value setter.
 */
#region using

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
  internal class PeakNameControl : ParameterControl
  {
    #region construction and destruction

    public PeakNameControl()
    {
      InitializeComponent();

      m_ComboBox.TextChanged +=
        (o, e) => OnValueChanged();
    }

    #endregion

    #region ParameterControl

    public override object Value
    {
      get
      {
        return m_ComboBox.Text;
      }

      set
      {
        var s = value as string;
        // A null or empty value is ignored while the control is disabled, so its text stays
        // unchanged. When the control is enabled, null clears the box to an empty string.
        if (Enabled || !string.IsNullOrEmpty(s))
        {
          m_ComboBox.Text = s ?? string.Empty;
        }
      }
    }

    public override void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
    {
      ParameterEditorControlUtilities.FillWithComponentNames(context, m_ComboBox);

      // try default value
      string item = null;
      // With an empty list the text is cleared, replacing any text entered before this call.
      if (m_ComboBox.Items.Count > 0)
      {
        item = m_ComboBox.Items[0] as string;
      }

      m_ComboBox.Text = item ?? string.Empty;
    }

    #endregion

    #region Disposable Support

    /// <summary>
    /// Designer-created components are disposed only on the explicit Dispose path, not during
    /// finalization.
    /// </summary>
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

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(PeakNameControl));
      this.m_ComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox)).BeginInit();
      this.SuspendLayout();
      // 
      // m_ComboBox
      // 
      resources.ApplyResources(this.m_ComboBox, "m_ComboBox");      
      this.m_ComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_ComboBox.IgnoreThemeBackground = true;
      this.m_ComboBox.Name = "m_ComboBox";
      this.m_ComboBox.Office2007ColorTheme = ((((Syncfusion.Windows.Forms.Office2007Theme.Silver | Syncfusion.Windows.Forms.Office2007Theme.Blue)
            | Syncfusion.Windows.Forms.Office2007Theme.Black)));
      this.m_ComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Windows7;
      // 
      // PeakNameControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_ComboBox);
      this.Name = "PeakNameControl";
      ((System.ComponentModel.ISupportInitialize)(this.m_ComboBox)).EndInit();
      this.ResumeLayout(false);
    }
    private IContainer components;
    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBox;
    #endregion
  }
}
