/*
 * Shows a wizard page for an extraction sequence, with a name template, a start cell, a start vial
 * and an extraction count, and keeps them in step with an ISequenceWizardContext taken from the
 * host. Initialize sets the host, which attaches the context. It then narrows the input ranges
 * from the instrument's symbol table and fills the controls from the configuration template. After
 * that, each control writes its value back to the context in its Validated handler. Context events
 * for device and template changes redo those steps, and the context's position enumerator provider
 * calls back into this control to list the extraction positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.VisualComponents.Properties;

namespace Mivotor.Chromeleon.VisualComponents
{
  /// <summary>
  /// Wizard page hosted through IInjectionConfiguration; it holds no sequence data of its own
  /// beyond the control values and the rack positions.
  /// </summary>
  public class AseExtractionConfiguration : UserControl, IInjectionConfiguration
  {
    #region Nested Types

    /// <summary>
    /// Parameterless callback used by ValueChanged, so subscribers learn only that some input
    /// changed and must read the values themselves.
    /// </summary>
    public delegate void ValueChangedHandler();

    #endregion Nested Types

    #region Member Vars

    private ISequenceWizardContext m_WizardContext;
    /// <summary>
    /// Stays null until a symbol table snapshot is available, and is cleared at the start of every
    /// device change; the interface property exposes it as is.
    /// </summary>
    private IEnumerable<RackPosition> m_RackEnumerable;
    private IInjectionConfigurationHost m_Host;

    private System.ComponentModel.IContainer components;
    private Label label1;
    private NumericUpDown m_NumericStartVialPosition;
    private WildcardTextBox m_ExtractionNameControl;
    private Label label9;
    private Label m_LabelVialRange;
    private Label label6;
    private Label m_LabelCellRange;
    private Label label7;
    private NumericUpDown m_NumericStartCellPosition;
    private Label m_LabelExtractionRange;
    private NumericUpDown m_NumericExtractionCount;
    private ErrorProvider m_ErrorProvider;
    private CustomTableLayoutPanel m_ContentTableLayout;
    private CustomTableLayoutPanel customTableLayoutPanel2;

    #endregion Member Vars

    #region Events

    /// <summary>
    /// Raised by the name text box and all three numeric controls, including when code sets their
    /// values during refresh or restore, not only on user input.
    /// </summary>
    public event ValueChangedHandler ValueChanged;

    #endregion Events

    #region Properties

    /// <summary>
    /// The setter clears the provider on the old context and unsubscribes before attaching the new
    /// one, so only the current context holds this control's enumerator and handlers. Assigning the
    /// same context again does nothing, which avoids subscribing twice.
    /// </summary>
    private ISequenceWizardContext WizardContext
    {
      get
      {
        return m_WizardContext;
      }
      set
      {
        if (value != m_WizardContext)
        {
          if (m_WizardContext != null)
          {
            m_WizardContext.PositionEnumeratorProvider = null;
            m_WizardContext.ConfigurationTemplateChanged -= OnContextConfigurationTemplateChanged;
            m_WizardContext.InjectDeviceChanged -= OnContextInjectDeviceChanged;
          }

          m_WizardContext = value;

          if (m_WizardContext != null)
          {
            m_WizardContext.PositionEnumeratorProvider = PositionEnumerator;
            m_WizardContext.ConfigurationTemplateChanged += OnContextConfigurationTemplateChanged;
            m_WizardContext.InjectDeviceChanged += OnContextInjectDeviceChanged;
          }
        }
      }
    }

    /// <summary>
    /// The old context is detached first, even when the new host is null; this is how Dispose
    /// releases the context.
    /// </summary>
    private IInjectionConfigurationHost Host
    {
      get
      {
        return m_Host;
      }
      set
      {
        if (value != m_Host)
        {
          WizardContext = null;

          m_Host = value;

          if (m_Host != null)
          {
            WizardContext = m_Host.WizardContext;
          }
        }
      }
    }

    #endregion Properties

    #region Constructors

    public AseExtractionConfiguration()
    {
      InitializeComponent();

      // Defaults from the helper; InitializeForInjectDevice narrows these when the snapshot
      // reports a range.
      m_NumericStartCellPosition.Minimum = AseInstrumentHelper.MinimumCellPosition;
      m_NumericStartCellPosition.Maximum = AseInstrumentHelper.MaximumCellPosition;
      m_NumericStartVialPosition.Minimum = AseInstrumentHelper.MinimumVialPosition;
      m_NumericStartVialPosition.Maximum = AseInstrumentHelper.MaximumVialPosition;

      // Searches the WildcardTextBox's children recursively for the inner box by name; if none is
      // found, typing in the name raises no ValueChanged.
      var text = m_ExtractionNameControl.Controls.Find("m_TextBox", true);

      if (text.Length > 0)
      {
        text[0].TextChanged += OnValueChanged;
      }

      m_ContentTableLayout.SizeChanged += OnContentTableLayoutSizeChanged;
    }

    #endregion Constructors

    #region Event Handling

    private void OnContentTableLayoutSizeChanged(object sender, EventArgs e)
    {
      // Adds a 10 pixel margin so the page scrolls before the table touches its edge.
      AutoScrollMinSize = new System.Drawing.Size(m_ContentTableLayout.Width + 10, m_ContentTableLayout.Height + 10);
    }

    private void OnValueChanged(object sender, EventArgs e)
    {
      if (ValueChanged != null)
      {
        ValueChanged();
      }
    }

    #endregion Event Handling

    #region Context Event Handling

    void OnContextInjectDeviceChanged(object sender, EventArgs e)
    {
      InitializeForInjectDevice();
    }

    private void OnContextConfigurationTemplateChanged(object sender, EventArgs e)
    {
      RestoreConfigurationFromTemplate();
    }

    #endregion Context Event Handling

    #region Private Methods

    private void OnInjectionNameValidated(object sender, EventArgs e)
    {
      // Validated runs only when OnInjectionNameControlValidating did not cancel, so any earlier
      // error can be cleared here.
      m_ErrorProvider.SetError(m_ExtractionNameControl, string.Empty);
      WizardContext.InjectionNameTemplate = m_ExtractionNameControl.Text;
      UpdateNextEnabled();
    }

    /// <summary>
    /// Keeps the vial part of the stored start position and replaces only the cell. For example, a
    /// stored position parsed as cell 2 and vial 5, with the cell control set to 3, becomes
    /// CreatePositionName(3, 5). An empty or unparsable stored position takes both numeric values.
    /// </summary>
    private void OnStartCellPositionValidated(object sender, EventArgs e)
    {
      int cellPosition, vialPosition;

      if (!string.IsNullOrEmpty(WizardContext.StartPosition)
        && AseInstrumentHelper.TryGetPosition(WizardContext.StartPosition, out cellPosition, out vialPosition))
      {
        WizardContext.StartPosition = AseInstrumentHelper.CreatePositionName((int) m_NumericStartCellPosition.Value, vialPosition);
      }
      else
      {
        WizardContext.StartPosition = AseInstrumentHelper.CreatePositionName((int) m_NumericStartCellPosition.Value, (int) m_NumericStartVialPosition.Value);
      }
    }

    /// <summary>
    /// Mirror of the cell handler: keeps the stored cell and replaces only the vial.
    /// </summary>
    private void OnStartVialPositionValidated(object sender, EventArgs e)
    {
      int cellPosition, vialPosition;

      if (!string.IsNullOrEmpty(WizardContext.StartPosition)
        && AseInstrumentHelper.TryGetPosition(WizardContext.StartPosition, out cellPosition, out vialPosition))
      {
        WizardContext.StartPosition = AseInstrumentHelper.CreatePositionName(cellPosition, (int) m_NumericStartVialPosition.Value);
      }
      else
      {
        WizardContext.StartPosition = AseInstrumentHelper.CreatePositionName((int) m_NumericStartCellPosition.Value, (int) m_NumericStartVialPosition.Value);
      }
    }

    private void OnExtractionCountValidated(object sender, EventArgs e)
    {
      WizardContext.NumberOfVials = (int) m_NumericExtractionCount.Value;
    }

    /// <summary>
    /// Without a snapshot, the rack enumerable stays null and the ranges keep their previous
    /// values. Each range is changed only when the helper reports it. The count maximum is the
    /// number of positions the helper returns, counted by enumerating them once.
    /// </summary>
    private void InitializeForInjectDevice()
    {
      // reset the rack enumerable
      m_RackEnumerable = null;

      if (WizardContext.SymbolTableSnapshot != null)
      {
        int minCellPosition, maxCellPosition;

        if (AseInstrumentHelper.TryGetCellRange(WizardContext.SymbolTableSnapshot, out minCellPosition, out maxCellPosition))
        {
          m_NumericStartCellPosition.Minimum = minCellPosition;
          m_NumericStartCellPosition.Maximum = maxCellPosition;
        }

        int minVialPosition, maxVialPosition;

        if (AseInstrumentHelper.TryGetVialRange(WizardContext.SymbolTableSnapshot, out minVialPosition, out maxVialPosition))
        {
          m_NumericStartVialPosition.Minimum = minVialPosition;
          m_NumericStartVialPosition.Maximum = maxVialPosition;
        }

        if (m_RackEnumerable == null)
        {
          m_RackEnumerable = AseInstrumentHelper.GetPositions(WizardContext.SymbolTableSnapshot);

          m_NumericExtractionCount.Minimum = 1;
          m_NumericExtractionCount.Maximum = m_RackEnumerable.Count();
        }
      }

      // Runs with or without a snapshot, so the controls always show the context's current values.
      RefreshControls();
    }

    /// <summary>
    /// Copies the context into the controls. It must run after the ranges are set, because each
    /// value is checked against the current Minimum and Maximum.
    /// </summary>
    private void RefreshControls()
    {
      // Setting Text can raise ValueChanged through the inner text box.
      m_ExtractionNameControl.Text = WizardContext.InjectionNameTemplate;

      UpdateNextEnabled();

      int cellPosition, vialPosition;

      if (!string.IsNullOrEmpty(WizardContext.StartPosition)
        && AseInstrumentHelper.TryGetPosition(WizardContext.StartPosition, out cellPosition, out vialPosition))
      {
        // Setting Value outside Minimum..Maximum throws, so a stored position outside the ranges
        // set above falls back to the minimum.
        m_NumericStartCellPosition.Value = cellPosition >= m_NumericStartCellPosition.Minimum && cellPosition <= m_NumericStartCellPosition.Maximum
          ? cellPosition
          : m_NumericStartCellPosition.Minimum;
        m_NumericStartVialPosition.Value = vialPosition >= m_NumericStartVialPosition.Minimum && vialPosition <= m_NumericStartVialPosition.Maximum
          ? vialPosition
          : m_NumericStartVialPosition.Minimum;
      }
      else
      {
        m_NumericStartCellPosition.Value = m_NumericStartCellPosition.Minimum;
        m_NumericStartVialPosition.Value = m_NumericStartVialPosition.Minimum;
      }

      // A count outside the range falls back to the minimum. For example, NumberOfVials 0 with a
      // range of 1 to 12 shows 1.
      m_NumericExtractionCount.Value = WizardContext.NumberOfVials >= m_NumericExtractionCount.Minimum && WizardContext.NumberOfVials <= m_NumericExtractionCount.Maximum
        ? WizardContext.NumberOfVials
        : m_NumericExtractionCount.Minimum;

      // With a minimum of 1 and a maximum of 12, the label reads "[1...12]" in the current
      // culture.
      m_LabelCellRange.Text = string.Format(CultureInfo.CurrentCulture, "[{0}...{1}]", (int) m_NumericStartCellPosition.Minimum,
        (int) m_NumericStartCellPosition.Maximum);
      m_LabelVialRange.Text = string.Format(CultureInfo.CurrentCulture, "[{0}...{1}]", (int) m_NumericStartVialPosition.Minimum,
        (int) m_NumericStartVialPosition.Maximum);
      m_LabelExtractionRange.Text = string.Format(CultureInfo.CurrentCulture, "[{0}...{1}]", (int) m_NumericExtractionCount.Minimum,
        (int) m_NumericExtractionCount.Maximum);
    }

    /// <summary>
    /// Builds a new list on each call. Its length comes from the context's NumberOfVials, not from
    /// the count control, and a missing context gives an empty enumerator.
    /// </summary>
    private IEnumerator<RackPosition> PositionEnumerator()
    {
      List<RackPosition> result = new List<RackPosition>();

      if (WizardContext != null)
      {
        for (int extractionIndex = 0; extractionIndex < WizardContext.NumberOfVials; extractionIndex++)
        {
          result.Add(new RackPosition(GetPosition(extractionIndex)));
        }
      }

      return result.GetEnumerator();
    }

    /// <summary>
    /// Cell and vial both advance by the index, and each is capped at its control's maximum. For
    /// example, start cell 3, vial 5, cell max 4, vial max 10 and index 2 give cell 5 capped to 4
    /// and vial 7, which yields CreatePositionName(4, 7).
    /// </summary>
    private string GetPosition(int extractionIndex)
    {
      int cellPosition = (int) m_NumericStartCellPosition.Value + extractionIndex;
      int vialPosition = (int) m_NumericStartVialPosition.Value + extractionIndex;

      if (cellPosition > (int) m_NumericStartCellPosition.Maximum)
      {
        cellPosition = (int) m_NumericStartCellPosition.Maximum;
      }

      if (vialPosition > (int) m_NumericStartVialPosition.Maximum)
      {
        vialPosition = (int) m_NumericStartVialPosition.Maximum;
      }

      return AseInstrumentHelper.CreatePositionName(cellPosition, vialPosition);
    }

    /// <summary>
    /// Does nothing without a template. It writes only to the controls, with the same range checks
    /// as RefreshControls; the context fields change later, through the Validated handlers.
    /// </summary>
    private void RestoreConfigurationFromTemplate()
    {
      if (WizardContext.ConfigurationTemplate != null)
      {
        m_ExtractionNameControl.Text = WizardContext.ConfigurationTemplate.SampleName;

        UpdateNextEnabled();

        int cellPosition, vialPosition;

        if (!string.IsNullOrEmpty(WizardContext.ConfigurationTemplate.StartPosition)
          && AseInstrumentHelper.TryGetPosition(WizardContext.ConfigurationTemplate.StartPosition, out cellPosition, out vialPosition))

        {
          m_NumericStartCellPosition.Value = cellPosition >= m_NumericStartCellPosition.Minimum && cellPosition <= m_NumericStartCellPosition.Maximum
            ? cellPosition
            : m_NumericStartCellPosition.Minimum;
          m_NumericStartVialPosition.Value = vialPosition >= m_NumericStartVialPosition.Minimum && vialPosition <= m_NumericStartVialPosition.Maximum
            ? vialPosition
            : m_NumericStartVialPosition.Minimum;
        }
        else
        {
          m_NumericStartCellPosition.Value = m_NumericStartCellPosition.Minimum;
          m_NumericStartVialPosition.Value = m_NumericStartVialPosition.Minimum;
        }

        m_NumericExtractionCount.Value = WizardContext.ConfigurationTemplate.NumberOfVials >= m_NumericExtractionCount.Minimum && WizardContext.ConfigurationTemplate.NumberOfVials <= m_NumericExtractionCount.Maximum
          ? WizardContext.ConfigurationTemplate.NumberOfVials
          : m_NumericExtractionCount.Minimum;
      }
    }

    /// <summary>
    /// Needs Host to be set, so it works only after Initialize. Next is allowed whenever the name
    /// is non-empty, whether or not it passed validation.
    /// </summary>
    private void UpdateNextEnabled()
    {
      Host.NextEnabled = !string.IsNullOrEmpty(m_ExtractionNameControl.Text);
    }

    #endregion Private Methods

    #region IInjectionConfiguration Implementation

    IEnumerable<RackPosition> IInjectionConfiguration.RackEnumerable
    {
      get
      {
        return m_RackEnumerable;
      }
    }

    /// <summary>
    /// Host must be set first so that WizardContext is available. The count check keeps the two
    /// wildcards from being added again on repeated Initialize calls. Device setup sets the ranges
    /// before the template values are checked against them.
    /// </summary>
    void IInjectionConfiguration.Initialize(IInjectionConfigurationHost host)
    {
      Host = host;

      if (m_ExtractionNameControl.WildcardList.Count == 0)
      {
        m_ExtractionNameControl.WildcardList.Add(new Wildcard("#n", Resources.ExtractionNumberPatternDescription));
        m_ExtractionNameControl.WildcardList.Add(new Wildcard("#p", Resources.ExtractionPositionPatternDescription));
      }

      // Extraction uses one injection per vial with volume 1.
      WizardContext.InjectionsPerVial = 1;
      WizardContext.InjectVolume = 1;

      InitializeForInjectDevice();

      RestoreConfigurationFromTemplate();
    }

    string IInjectionConfiguration.Title
    {
      get
      {
        return Resources.AseExtractConfigurationTitle;
      }
    }

    string IInjectionConfiguration.Description
    {
      get
      {
        return Resources.AseExtractConfigurationDescription;
      }
    }

    #endregion IInjectionConfiguration Implementation

    #region Control Event Handling

    /// <summary>
    /// Cancelling keeps the focus in the name box and skips OnInjectionNameValidated, so the
    /// context keeps its previous name template.
    /// </summary>
    private void OnInjectionNameControlValidating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      ValidationResult valResult = DataItemArgumentTester.ValidateItemName(m_ExtractionNameControl.Text, ItemTypeId.Injection);

      if (!valResult.Successful)
      {
        m_ErrorProvider.SetError(m_ExtractionNameControl, valResult.Message);
        e.Cancel = true;
      }
    }

    /// <summary>
    /// These three handlers forward to the same event as OnValueChanged.
    /// </summary>
    private void OnNumericStartCellPosition_ValueChanged(object sender, EventArgs e)
    {
      if (ValueChanged != null)
      {
        ValueChanged();
      }
    }

    private void OnNumericStartVialPosition_ValueChanged(object sender, EventArgs e)
    {
      if (ValueChanged != null)
      {
        ValueChanged();
      }
    }

    private void OnNumericExtractionCount_ValueChanged(object sender, EventArgs e)
    {
      if (ValueChanged != null)
      {
        ValueChanged();
      }
    }

    #endregion Control Event Handling

    #region Component Designer generated code

    /// <summary>
    /// Setting Host to null detaches the context, clearing its provider and removing the
    /// subscriptions, so the context no longer calls into the disposed control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Host = null;

        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: each numeric control starts at minimum 1 and value 1, and the constructor
    /// overrides the cell and vial ranges after this runs.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AseExtractionConfiguration));
      this.m_NumericExtractionCount = new System.Windows.Forms.NumericUpDown();
      this.m_LabelExtractionRange = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.m_NumericStartVialPosition = new System.Windows.Forms.NumericUpDown();
      this.m_ExtractionNameControl = new Mivotor.Common.Controls.WildcardTextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.m_LabelVialRange = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.m_LabelCellRange = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.m_NumericStartCellPosition = new System.Windows.Forms.NumericUpDown();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_ContentTableLayout = new Mivotor.Common.Controls.CustomTableLayoutPanel();
      this.customTableLayoutPanel2 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericExtractionCount)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericStartVialPosition)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericStartCellPosition)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
      this.m_ContentTableLayout.SuspendLayout();
      this.customTableLayoutPanel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_NumericExtractionCount
      // 
      resources.ApplyResources(this.m_NumericExtractionCount, "m_NumericExtractionCount");
      this.m_NumericExtractionCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericExtractionCount.Name = "m_NumericExtractionCount";
      this.m_NumericExtractionCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericExtractionCount.ValueChanged += new System.EventHandler(this.OnNumericExtractionCount_ValueChanged);
      this.m_NumericExtractionCount.Validated += new System.EventHandler(this.OnExtractionCountValidated);
      // 
      // m_LabelExtractionRange
      // 
      resources.ApplyResources(this.m_LabelExtractionRange, "m_LabelExtractionRange");
      this.m_LabelExtractionRange.Name = "m_LabelExtractionRange";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_NumericStartVialPosition
      // 
      resources.ApplyResources(this.m_NumericStartVialPosition, "m_NumericStartVialPosition");
      this.m_NumericStartVialPosition.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericStartVialPosition.Name = "m_NumericStartVialPosition";
      this.m_NumericStartVialPosition.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericStartVialPosition.ValueChanged += new System.EventHandler(this.OnNumericStartVialPosition_ValueChanged);
      this.m_NumericStartVialPosition.Validated += new System.EventHandler(this.OnStartVialPositionValidated);
      // 
      // m_ExtractionNameControl
      // 
      this.m_ExtractionNameControl.BackColor = System.Drawing.Color.Transparent;
      this.m_ContentTableLayout.SetColumnSpan(this.m_ExtractionNameControl, 2);
      resources.ApplyResources(this.m_ExtractionNameControl, "m_ExtractionNameControl");
      this.m_ExtractionNameControl.MinimumSize = new System.Drawing.Size(20, 20);
      this.m_ExtractionNameControl.Name = "m_ExtractionNameControl";
      this.m_ExtractionNameControl.Validating += new System.ComponentModel.CancelEventHandler(this.OnInjectionNameControlValidating);
      this.m_ExtractionNameControl.Validated += new System.EventHandler(this.OnInjectionNameValidated);
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.m_ContentTableLayout.SetColumnSpan(this.label9, 3);
      this.label9.Name = "label9";
      // 
      // m_LabelVialRange
      // 
      resources.ApplyResources(this.m_LabelVialRange, "m_LabelVialRange");
      this.m_LabelVialRange.Name = "m_LabelVialRange";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // m_LabelCellRange
      // 
      resources.ApplyResources(this.m_LabelCellRange, "m_LabelCellRange");
      this.m_LabelCellRange.Name = "m_LabelCellRange";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // m_NumericStartCellPosition
      // 
      resources.ApplyResources(this.m_NumericStartCellPosition, "m_NumericStartCellPosition");
      this.m_NumericStartCellPosition.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericStartCellPosition.Name = "m_NumericStartCellPosition";
      this.m_NumericStartCellPosition.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericStartCellPosition.ValueChanged += new System.EventHandler(this.OnNumericStartCellPosition_ValueChanged);
      this.m_NumericStartCellPosition.Validated += new System.EventHandler(this.OnStartCellPositionValidated);
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // m_ContentTableLayout
      // 
      resources.ApplyResources(this.m_ContentTableLayout, "m_ContentTableLayout");
      this.m_ContentTableLayout.Controls.Add(this.m_LabelExtractionRange, 2, 4);
      this.m_ContentTableLayout.Controls.Add(this.m_NumericExtractionCount, 1, 4);
      this.m_ContentTableLayout.Controls.Add(this.label9, 0, 0);
      this.m_ContentTableLayout.Controls.Add(this.m_ExtractionNameControl, 0, 1);
      this.m_ContentTableLayout.Controls.Add(this.m_NumericStartVialPosition, 1, 3);
      this.m_ContentTableLayout.Controls.Add(this.m_LabelVialRange, 2, 3);
      this.m_ContentTableLayout.Controls.Add(this.label1, 0, 3);
      this.m_ContentTableLayout.Controls.Add(this.label7, 0, 2);
      this.m_ContentTableLayout.Controls.Add(this.label6, 0, 4);
      this.m_ContentTableLayout.Controls.Add(this.m_LabelCellRange, 2, 2);
      this.m_ContentTableLayout.Controls.Add(this.m_NumericStartCellPosition, 1, 2);
      this.m_ContentTableLayout.Name = "m_ContentTableLayout";
      // 
      // customTableLayoutPanel2
      // 
      resources.ApplyResources(this.customTableLayoutPanel2, "customTableLayoutPanel2");
      this.customTableLayoutPanel2.Controls.Add(this.m_ContentTableLayout, 0, 0);
      this.customTableLayoutPanel2.Name = "customTableLayoutPanel2";
      // 
      // AseExtractionConfiguration
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.customTableLayoutPanel2);
      this.DoubleBuffered = true;
      this.Name = "AseExtractionConfiguration";
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericExtractionCount)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericStartVialPosition)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericStartCellPosition)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
      this.m_ContentTableLayout.ResumeLayout(false);
      this.m_ContentTableLayout.PerformLayout();
      this.customTableLayoutPanel2.ResumeLayout(false);
      this.customTableLayoutPanel2.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion Component Designer generated code
  }
}
