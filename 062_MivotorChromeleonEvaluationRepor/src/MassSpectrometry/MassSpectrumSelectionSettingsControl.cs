using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
  /// <summary>
  /// This user control can be used to edit
  /// mass spectrum selections in the Report Creator.
  /// </summary>
  //
  public class MassSpectrumSelectionSettingsControl : UserControl, IParameterControl, IBaseParameterEditorControlObservable
  {
    #region Private Data
    /// <summary>
    /// Set only while BindSelectionSettings pushes a settings object into the radio buttons, so the
    /// CheckChanged handlers do not write that state back or raise ValueChanged.
    /// </summary>
    private bool m_Binding;
    private MassSpectrumSelectionSettings m_SelectionSettings;
    private readonly EventManager m_ValueChangedManager = new EventManager();
    #endregion

    /// <summary>
    /// This constructor initializes the control.
    /// </summary>
    public MassSpectrumSelectionSettingsControl()
    {
      // The peak editor exists only after InitializeComponent, so the handler is attached after
      // it.
      InitializeComponent();

      // Handle selected peak changes.
      //
      m_SelectPeakParameterEditorControl.ParameterChanged += OnSelectPeakChanged;
    }

    #region UI-Handling-Events
    /// <summary>
    /// Handles the Load events of the control.
    /// </summary>
    /// <param name="e">Passes a EventArgs container with event information.</param>
    //
    protected override void OnLoad(EventArgs e)
    {
      // The designer has no settings object, so defaults and the height change are skipped there.
      if (!DesignMode)
      {
        // Create default selection settings with a select peak parameter set if none are assigned.
        //
        if (SelectionSettings == null)
          SelectionSettings = new MassSpectrumSelectionSettings
          {
            PeakParameters = new SelectPeakParameters()
          };

        // Without peak parameters, UpdateControls hides the interactive and peak rows and the peak
        // editor. The height is then shrunk to the retention-time and scan-number rows plus
        // margins and padding. This runs once on load, so later settings that add peak parameters
        // do not grow the control again.
        if (SelectionSettings.PeakParameters == null)
          Height = m_RadioButtonRetentionTime.Height + m_RadioButtonRetentionTime.Margin.Vertical +
            m_PanelRetentionTime.Height + m_PanelRetentionTime.Margin.Vertical + 
            m_RadioButtonScanNumber.Height + m_RadioButtonScanNumber.Margin.Vertical + m_TextBoxScanNumber.Height + 
            m_TextBoxScanNumber.Margin.Vertical + m_TableLayoutPanel.Margin.Vertical + m_TableLayoutPanel.Padding.Vertical + Margin.Vertical;
      }

      base.OnLoad(e);
    }

    /// <summary>
    /// Handles changes of the selected peak.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    //
    private void OnSelectPeakChanged(object sender, EventArgs e)
    {
      // Listeners are notified before the enabled states are refreshed.
      m_ValueChangedManager.RaiseEvent(this);

      UpdateControls();
    }

    /// <summary>
    /// Handles changes of selection types.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    //
    private void OnSelectionTypeChanged(object sender, EventArgs e)
    {
      // While binding, the settings already hold this type, so nothing is written or raised.
      // UpdateControls below still runs so the enabled states follow the newly checked button.
      if (!m_Binding && SelectionSettings != null)
      {
        // Adjust the selection type according to the checked radio button.
        //
        if (m_RadioButtonInteractive.Checked)
          SelectionSettings.SelectionType = MassSpectrumSelectionType.Interactive;
        else if (m_RadioButtonPeak.Checked)
          SelectionSettings.SelectionType = MassSpectrumSelectionType.Peak;
        else if(m_RadioButtonRetentionTime.Checked)
          SelectionSettings.SelectionType = MassSpectrumSelectionType.RetentionTime;
        else if (m_RadioButtonScanNumber.Checked)
          SelectionSettings.SelectionType = MassSpectrumSelectionType.ScanNumber;

        m_ValueChangedManager.RaiseEvent(this);
      }

      UpdateControls();
    }

    /// <summary>
    /// Handles losses of focus in input text fields.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    //
    private void OnRetentionTimeLeave(object sender, EventArgs e)
    {
      UpdateRetentionTime();
    }

    /// <summary>
    /// Handles losses of focus in input text fields.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    //
    private void OnScanNumberLeave(object sender, EventArgs e)
    {
      UpdateScanNumber();
    }

    /// <summary>
    /// Handles pressed keys in input text fields.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    //
    private void OnRetentionTimeKeyDown(object sender, KeyEventArgs e)
    {
      // Return commits the text. Leaving the box commits it again, so Return followed by Tab
      // raises ValueChanged twice.
      if (e.KeyCode == Keys.Return)
        UpdateRetentionTime();
    }

    /// <summary>
    /// Handles pressed keys in input text fields.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    //
    private void OnScanNumberKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
        UpdateScanNumber();
    }

    /// <summary>
    /// Updates the retention time selection from the textbox.
    /// </summary>
    //
    private void UpdateRetentionTime()
    {
      if (SelectionSettings != null)
      {
        // The range is already ordered, so the start never exceeds the end. Unparsable text
        // becomes 0.
        var range = TextToRange(m_TextBoxRetentionTime.Text, DoubleValueParser);

        SelectionSettings.RetentionTimeStart = range.Minimum;
        SelectionSettings.RetentionTimeEnd = range.Maximum;

        m_ValueChangedManager.RaiseEvent(this);
      }
    }

    /// <summary>
    /// Updates the controls from the given retention time selection.
    /// </summary>
    /// <param name="selectionSettings">The retention time selection.</param>
    //
    private void UpdateRetentionTimeControls(MassSpectrumSelectionSettings selectionSettings)
    {
      // A range is shown only when the end is greater than the start. Otherwise just the start
      // value is shown, for example 3.2 rather than "3.2...3.2".
      m_TextBoxRetentionTime.Text = selectionSettings.RetentionTimeEnd > selectionSettings.RetentionTimeStart ?
        RangeToText(new Range<double>(selectionSettings.RetentionTimeStart, selectionSettings.RetentionTimeEnd)) :
        selectionSettings.RetentionTimeStart.ToString();
    }

    /// <summary>
    /// Updates the scan number selection from the textbox.
    /// </summary>
    //
    private void UpdateScanNumber()
    {
      if (SelectionSettings != null)
      {
        var range = TextToRange(m_TextBoxScanNumber.Text, IntValueParser);

        SelectionSettings.ScanNumberStart = range.Minimum;
        SelectionSettings.ScanNumberEnd = range.Maximum;

        m_ValueChangedManager.RaiseEvent(this);
      }
    }

    /// <summary>
    /// Updates the controls from the given scan number selection.
    /// </summary>
    /// <param name="selectionSettings">The scan number selection.</param>
    //
    private void UpdateScanNumberControls(MassSpectrumSelectionSettings selectionSettings)
    {
      m_TextBoxScanNumber.Text = selectionSettings.ScanNumberEnd > selectionSettings.ScanNumberStart ?
        RangeToText(new Range<int>(selectionSettings.ScanNumberStart, selectionSettings.ScanNumberEnd)) :
        selectionSettings.ScanNumberStart.ToString();
    }

    /// <summary>
    /// Updates UI controls according to the properties of this control and the underlying
    /// selection settings.
    /// </summary>
    //
    private void UpdateControls()
    {
      // The peak-related rows are shown only when there are settings that carry peak parameters.
      bool showControls = SelectionSettings != null && SelectionSettings.PeakParameters != null;

      m_RadioButtonInteractive.Visible = showControls;
      m_RadioButtonPeak.Visible = showControls;
      m_SelectPeakParameterEditorControl.Visible = showControls;

      // The short-circuit keeps SelectionType from being read when SelectionSettings is null.
      m_SelectPeakParameterEditorControl.Enabled = showControls && SelectionSettings.SelectionType == MassSpectrumSelectionType.Peak;
      // These states follow the checked radio button rather than the settings. The two agree
      // because binding checks the button matching SelectionType.
      m_TextBoxRetentionTime.Enabled = m_RadioButtonRetentionTime.Checked;
      m_TextBoxScanNumber.Enabled = m_RadioButtonScanNumber.Checked;
    }

    /// <summary>
    /// Binds the given selection settings object to the UI controls of this control.
    /// </summary>
    /// <param name="selectionSettings">The selection settings.</param>
    //
    private void BindSelectionSettings(MassSpectrumSelectionSettings selectionSettings)
    {
      try
      {
        m_Binding = true;
        switch (selectionSettings.SelectionType)
        {
          case MassSpectrumSelectionType.Interactive:
            m_RadioButtonInteractive.Checked = true;
            break;
          case MassSpectrumSelectionType.Peak:
            m_RadioButtonPeak.Checked = true;
            break;
          case MassSpectrumSelectionType.RetentionTime:
            m_RadioButtonRetentionTime.Checked = true;
            break;
          case MassSpectrumSelectionType.ScanNumber:
            m_RadioButtonScanNumber.Checked = true;
            break;
          default:
            // An unknown selection type aborts binding. The finally block still clears m_Binding.
            throw new InvalidOperationException(selectionSettings.SelectionType.ToString());
        }

        // Bind the select peak parameters if present.
        //
        if (selectionSettings.PeakParameters != null)
          m_SelectPeakParameterEditorControl.Parameters = selectionSettings.PeakParameters;

        UpdateRetentionTimeControls(selectionSettings);
        UpdateScanNumberControls(selectionSettings);
      }
      finally
      {
        m_Binding = false;
      }
    }
    #endregion

    #region Text Conversion
    /// <summary>
    /// Helper function to convert text into a range. When the text doesn't contain a separator
    /// the same value for start and end of the range is returned.
    /// </summary>
    /// <typeparam name="T">The value type of the range.</typeparam>
    /// <param name="text">The range string.</param>
    /// <param name="valueParser">The value parser.</param>
    /// <returns>The range.</returns>
    //
    private static Range<T> TextToRange<T>(string text, Func<string, T> valueParser)
      where T : struct, IComparable<T>
    {
      string separator = String.Empty;
      // The separators are tried in array order and the first one found wins. "..." is therefore
      // checked before "-".
      foreach (string rangeSeparator in s_RangeSeparators)
        if (text.Contains(rangeSeparator))
        {
          separator = rangeSeparator;
          break;
        }
      // Splitting on the separator that was found: "2.5...4" gives ["2.5", "4"]. Empty pieces are
      // dropped and anything after the second piece is ignored. Text with no separator is parsed
      // whole, so empty text parses to 0.
      string[] values = (!String.IsNullOrEmpty(separator)) ? text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries) : new[] { text };

      T start = valueParser(values.Length > 0 ? values[0] : String.Empty);
      T end = values.Length > 1 ? valueParser(values[1]) : start;

      // The end is kept only if it is greater than the start. "5-3" gives the range 5 to 5, not 3
      // to 5.
      return new Range<T>(start, end.CompareTo(start) > 0 ? end : start);
    }

    /// <summary>
    /// Helper function to convert a range into string.
    /// </summary>
    /// <typeparam name="T">The value type of the range.</typeparam>
    /// <param name="range">The range.</param>
    /// <returns>The resulting string.</returns>
    //
    private static string RangeToText<T>(Range<T> range)
      where T : struct, IComparable<T>
    {
      // Always writes the first separator, so a range reads back as "2.5...4". CurrentCulture
      // matches what double.TryParse uses by default, so the shown text parses back to the same
      // values.
      return string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", range.Minimum, s_RangeSeparators.First(), range.Maximum);
    }

    /// <summary>
    /// Parse an integer value from text.
    /// </summary>
    /// <param name="text">The text to be parsed.</param>
    /// <returns>The parsed integer value (on error 0).</returns>
    //
    private static int IntValueParser(string text)
    {
      int value;
      // Unparsable scan numbers become 0 instead of failing.
      if (!int.TryParse(text, out value))
        value = 0;
      return value;
    }

    /// <summary>
    /// Parse a double value from text.
    /// </summary>
    /// <param name="text">The text to be parsed.</param>
    /// <returns>The parsed double value (on error 0.0).</returns>
    //
    private static double DoubleValueParser(string text)
    {
      double value;
      // Uses the current culture's decimal separator, the same culture RangeToText writes with.
      if (!double.TryParse(text, out value))
        value = 0.0;
      return value;
    }
    #endregion

    #region IParameterControl Members
    /// <summary>
    /// Gets or sets the value of the control. The value of this control is a
    /// mass spectrum selection settings object.
    /// </summary>
    //
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object Value
    {
      get
      {
        return SelectionSettings;
      }

      set
      {
        // The comparison is by reference. A MassSpectrumSelectionSettings is stored as a new
        // instance built from it, so later edits go to that instance and not the caller's object.
        // Null or any other type is ignored and keeps the current settings. The getter returns the
        // internal instance itself.
        if (value != SelectionSettings)
        {
          MassSpectrumSelectionSettings selectionSettings = value as MassSpectrumSelectionSettings;
          if (selectionSettings != null)
            SelectionSettings = new MassSpectrumSelectionSettings(selectionSettings);
        }
      }
    }

    /// <summary>
    /// Sets the context (e.g. report output) of the parameter editor control.
    /// A report context is needed for example to provide results to the select peak parameter which is used
    /// to identify a peak in a chromatogram.
    /// </summary>
    /// <param name="context">The report context.</param>
    /// <param name="triggerFormulaNode">The category node (e.g. report output) which triggered the editor.</param>
    //
    public void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
    {
      m_SelectPeakParameterEditorControl.SetContext(context, triggerFormulaNode);
    }

    /// <summary>
    /// This event is raised if the value of the control has changed.
    /// </summary>
    //
    public event EventHandler ValueChanged
    {
      add
      {
        m_ValueChangedManager.Add(value);
      }
      remove
      {
        m_ValueChangedManager.Remove(value);
      }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the mass spectrum selection to be edited.
    /// </summary>
    //
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MassSpectrumSelectionSettings SelectionSettings
    {
      get { return m_SelectionSettings; }
      set
      {
        // Assigning the same instance again neither rebinds nor refreshes the controls. Assigning
        // null leaves the text boxes and radio buttons as they were, but UpdateControls hides the
        // peak rows.
        if (!ReferenceEquals(value, m_SelectionSettings))
        {
          m_SelectionSettings = value;
          if (m_SelectionSettings != null)
            BindSelectionSettings(m_SelectionSettings);
          UpdateControls();
        }
      }
    }
    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    //
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Designer generated code
    /// <summary>
    /// Required designer variable.
    /// </summary>
    //
    private System.ComponentModel.IContainer components;

    private RadioButtonAdv m_RadioButtonScanNumber;
    private AutoLabel m_LabelRetentionTime;
    private TextBox m_TextBoxRetentionTime;
    /// <summary>
    /// The order matters. TextToRange tries these in order, and RangeToText writes only the first.
    /// </summary>
    private readonly static string[] s_RangeSeparators = new[] { "...", "-" };
    private RadioButtonAdv m_RadioButtonRetentionTime;
    private TableLayoutPanel m_TableLayoutPanel;
    private Panel m_PanelRetentionTime;
    private RadioButtonAdv m_RadioButtonPeak;
    private RadioButtonAdv m_RadioButtonInteractive;
    private TextBox m_TextBoxScanNumber;
    private SelectPeakParameterEditorControl m_SelectPeakParameterEditorControl;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MassSpectrumSelectionSettingsControl));
      this.m_RadioButtonScanNumber = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_LabelRetentionTime = new Syncfusion.Windows.Forms.Tools.AutoLabel();
      this.m_TextBoxRetentionTime = new System.Windows.Forms.TextBox();
      this.m_RadioButtonRetentionTime = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.m_RadioButtonInteractive = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonPeak = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_SelectPeakParameterEditorControl = new SelectPeakParameterEditorControl();
      this.m_PanelRetentionTime = new System.Windows.Forms.Panel();
      this.m_TextBoxScanNumber = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonScanNumber)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonRetentionTime)).BeginInit();
      this.m_TableLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonInteractive)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonPeak)).BeginInit();
      this.m_PanelRetentionTime.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_RadioButtonScanNumber
      // 
      this.m_RadioButtonScanNumber.AutoHeight = true;
      resources.ApplyResources(this.m_RadioButtonScanNumber, "m_RadioButtonScanNumber");
      this.m_RadioButtonScanNumber.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonScanNumber.Name = "m_RadioButtonScanNumber";
      this.m_RadioButtonScanNumber.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonScanNumber.ThemesEnabled = false;
      this.m_RadioButtonScanNumber.CheckChanged += new System.EventHandler(this.OnSelectionTypeChanged);
      // 
      // m_LabelRetentionTime
      // 
      this.m_LabelRetentionTime.DX = 156;
      this.m_LabelRetentionTime.DY = 4;
      resources.ApplyResources(this.m_LabelRetentionTime, "m_LabelRetentionTime");
      this.m_LabelRetentionTime.LabeledControl = this.m_TextBoxRetentionTime;
      this.m_LabelRetentionTime.Name = "m_LabelRetentionTime";
      this.m_LabelRetentionTime.Position = Syncfusion.Windows.Forms.Tools.AutoLabelPosition.Left;
      // 
      // m_TextBoxRetentionTime
      // 
      resources.ApplyResources(this.m_TextBoxRetentionTime, "m_TextBoxRetentionTime");
      this.m_TextBoxRetentionTime.Name = "m_TextBoxRetentionTime";
      this.m_TextBoxRetentionTime.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnRetentionTimeKeyDown);
      this.m_TextBoxRetentionTime.Leave += new System.EventHandler(this.OnRetentionTimeLeave);
      // 
      // m_RadioButtonRetentionTime
      // 
      this.m_RadioButtonRetentionTime.AutoHeight = true;
      resources.ApplyResources(this.m_RadioButtonRetentionTime, "m_RadioButtonRetentionTime");
      this.m_RadioButtonRetentionTime.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonRetentionTime.Name = "m_RadioButtonRetentionTime";
      this.m_RadioButtonRetentionTime.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonRetentionTime.ThemesEnabled = false;
      this.m_RadioButtonRetentionTime.CheckChanged += new System.EventHandler(this.OnSelectionTypeChanged);
      // 
      // m_TableLayoutPanel
      // 
      resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
      this.m_TableLayoutPanel.Controls.Add(this.m_RadioButtonInteractive, 0, 0);
      this.m_TableLayoutPanel.Controls.Add(this.m_RadioButtonPeak, 0, 1);
      this.m_TableLayoutPanel.Controls.Add(this.m_SelectPeakParameterEditorControl, 0, 2);
      this.m_TableLayoutPanel.Controls.Add(this.m_RadioButtonRetentionTime, 0, 3);
      this.m_TableLayoutPanel.Controls.Add(this.m_PanelRetentionTime, 0, 4);
      this.m_TableLayoutPanel.Controls.Add(this.m_RadioButtonScanNumber, 0, 5);
      this.m_TableLayoutPanel.Controls.Add(this.m_TextBoxScanNumber, 0, 6);
      this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
      // 
      // m_RadioButtonInteractive
      // 
      this.m_RadioButtonInteractive.AutoHeight = true;
      resources.ApplyResources(this.m_RadioButtonInteractive, "m_RadioButtonInteractive");
      this.m_RadioButtonInteractive.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonInteractive.Name = "m_RadioButtonInteractive";
      this.m_RadioButtonInteractive.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonInteractive.ThemesEnabled = false;
      this.m_RadioButtonInteractive.CheckChanged += new System.EventHandler(this.OnSelectionTypeChanged);
      // 
      // m_RadioButtonPeak
      // 
      this.m_RadioButtonPeak.AutoHeight = true;
      resources.ApplyResources(this.m_RadioButtonPeak, "m_RadioButtonPeak");
      this.m_RadioButtonPeak.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonPeak.Name = "m_RadioButtonPeak";
      this.m_RadioButtonPeak.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonPeak.ThemesEnabled = false;
      this.m_RadioButtonPeak.CheckChanged += new System.EventHandler(this.OnSelectionTypeChanged);
      // 
      // m_SelectPeakParameterEditorControl
      // 
      this.m_SelectPeakParameterEditorControl.AllowFormulaCustomization = false;
      resources.ApplyResources(this.m_SelectPeakParameterEditorControl, "m_SelectPeakParameterEditorControl");
      this.m_SelectPeakParameterEditorControl.CanCommit = true;
      this.m_SelectPeakParameterEditorControl.Name = "m_SelectPeakParameterEditorControl";
      // 
      // m_PanelRetentionTime
      // 
      resources.ApplyResources(this.m_PanelRetentionTime, "m_PanelRetentionTime");
      this.m_PanelRetentionTime.Controls.Add(this.m_TextBoxRetentionTime);
      this.m_PanelRetentionTime.Controls.Add(this.m_LabelRetentionTime);
      this.m_PanelRetentionTime.Name = "m_PanelRetentionTime";
      // 
      // m_TextBoxScanNumber
      // 
      resources.ApplyResources(this.m_TextBoxScanNumber, "m_TextBoxScanNumber");
      this.m_TextBoxScanNumber.Name = "m_TextBoxScanNumber";
      this.m_TextBoxScanNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnScanNumberKeyDown);
      this.m_TextBoxScanNumber.Leave += new System.EventHandler(this.OnScanNumberLeave);
      // 
      // MassSpectrumSelectionSettingsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_TableLayoutPanel);
      this.Name = "MassSpectrumSelectionSettingsControl";
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonScanNumber)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonRetentionTime)).EndInit();
      this.m_TableLayoutPanel.ResumeLayout(false);
      this.m_TableLayoutPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonInteractive)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonPeak)).EndInit();
      this.m_PanelRetentionTime.ResumeLayout(false);
      this.m_PanelRetentionTime.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
