/*
 * Provides a Windows Forms panel for configuring an injection series: sample name pattern, number
 * of vials, injections per vial, start position and injection volume. A host passed to Initialize
 * supplies a wizard context. The panel subscribes to that context's device and template events,
 * takes value types and tray positions from the inject device, fills the controls with defaults
 * and then overlays values from the configuration template. Each input is checked in its
 * Validating handler against its ITypeNumeric type or the rack position list, and only values that
 * pass are written back to the context in the Validated handlers. ValueChanged fires on every
 * edit, and ValidationError fires when a numeric or position check fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.Globalization;

using Mivotor.Chromeleon.Data.Common;

using Mivotor.Chromeleon.Common;
using DataItemArgumentTester = Mivotor.Chromeleon.Data.Common.DataItemArgumentTester;

using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.Utilities;
using ITypeNumeric = Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

using Mivotor.Chromeleon.VisualComponents.Properties;

namespace Mivotor.Chromeleon.VisualComponents
{
  public class InjectionConfiguration : UserControl
                                      , IInjectionConfiguration
  {
    /// <summary>
    /// Extra pixels added to both dimensions of the content layout's size when computing
    /// AutoScrollMinSize, so the scrollable area is slightly larger than the layout.
    /// </summary>
    internal const int AutoScrollMinSizeOffset = 10;

    public delegate void ValueChangedHandler();
    public delegate void ValidationErrorHandler();

    #region UI-Elements

    private IContainer components;

    private Mivotor.Common.Controls.WildcardTextBox m_SampleNameCtrl;
    private Label label9;
    private Label m_InjectionVolumeRangeCtrl;
    private Label label5;
    private Label m_StartPositionRangeCtrl;
    private NumericUpDown m_NumberOfVialsCtrl;
    private Label m_InjectionsRangeCtrl;
    private Label label6;
    private Label m_VialNumberRangeCtrl;
    private NumericUpDown m_InjectionsPerVialCtrl;
    private Label label7;
    private TextBox m_InjectVolumeCtrl;
    private Label label8;

    private NumericUpDown m_StartPositionCtrlNumeric;
    private PositionUpDown m_StartPositionCtrl;

    private CustomTableLayoutPanel m_ContentTableLayout;
    private DoubleBufferedPanel m_StartPositionPanel;
    private CustomTableLayoutPanel customTableLayoutPanel2;

    #endregion

    private ErrorProvider m_ErrorProvider;

    /// <summary>
    /// Context whose events drive re-initialisation; it is set only through the WizardContext
    /// property so that event subscriptions stay balanced.
    /// </summary>
    private ISequenceWizardContext m_WizardContext;

    public event ValueChangedHandler ValueChanged;
    public event ValidationErrorHandler ValidationError;

    /// <summary>
    /// Value types that define the allowed ranges, default values and formatting for each numeric
    /// input; they are replaced whenever the inject device changes.
    /// </summary>
    private ITypeNumeric m_InjectionVolumeType;
    private ITypeNumeric m_InjectPositionType;
    private ITypeNumeric m_NumberOfVialsType;
    private ITypeNumeric m_InjectionsPerVialType;

    /// <summary>
    /// Ordered tray positions offered for the start position; it stays null when there is no inject
    /// device, and is otherwise always filled, falling back to a built-in list.
    /// </summary>
    private IEnumerable<RackPosition> m_RackEnumerable;

    private IInjectionConfigurationHost m_Host;

    public InjectionConfiguration()
    {
      InitializeComponent();

      // The types must exist before the next lines, because the injections range label below reads
      // m_InjectionsPerVialType.
      SetDefaultTypes();

      // Searches recursively for the inner text box of the wildcard control so that typing a
      // sample name also raises ValueChanged; if nothing is found, sample name edits raise no
      // ValueChanged.
      Control[] wildcardController = m_SampleNameCtrl.Controls.Find("m_TextBox", true);
      if (wildcardController.Length > 0)
        wildcardController[0].TextChanged += OnValueChanged; 

      // Set only once here, because the injections-per-vial type is only ever the default type
      // built by SetDefaultTypes.
      m_InjectionsRangeCtrl.Text = m_InjectionsPerVialType.FormatRange(NumericFormatInfo.DefaultFormat);

      m_ContentTableLayout.SizeChanged += OnContentTableLayoutSizeChanged;
      }

    #region Board Interface (not IInjectionConfiguration)

    private ISequenceWizardContext WizardContext
    {
      get { return m_WizardContext; }
      set
      {
        // Guards against re-subscribing the same context, which would attach each handler twice.
        if (value != m_WizardContext)
        {
          if (m_WizardContext != null)
          {
            m_WizardContext.ConfigurationTemplateChanged -= OnContextConfigurationTemplateChanged;
            m_WizardContext.InjectDeviceChanged -= OnContextInjectDeviceChanged;
          }
          m_WizardContext = value;
          if (m_WizardContext != null)
          {
            m_WizardContext.ConfigurationTemplateChanged += OnContextConfigurationTemplateChanged;
            m_WizardContext.InjectDeviceChanged += OnContextInjectDeviceChanged;
          }
        }
      }
    }

    private IInjectionConfigurationHost Host
    {
      get { return m_Host; }
      set
      {
        if (value != m_Host)
        {
          // Clearing the context first detaches the handlers from the old host's context before
          // the host is swapped.
          WizardContext = null;
          m_Host = value;
          if (m_Host != null)
          {
            WizardContext = m_Host.WizardContext;
          }
        }
      }
    }
    #endregion

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detaching the host also unsubscribes from the context events, so the context no longer
        // holds references to this control's handlers.
        Host = null;
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(InjectionConfiguration));
      m_ErrorProvider = new ErrorProvider(components);
      m_InjectVolumeCtrl = new TextBox();
      m_StartPositionPanel = new DoubleBufferedPanel();
      m_StartPositionCtrlNumeric = new NumericUpDown();
      m_StartPositionCtrl = new PositionUpDown();
      m_NumberOfVialsCtrl = new NumericUpDown();
      m_InjectionsPerVialCtrl = new NumericUpDown();
      customTableLayoutPanel2 = new CustomTableLayoutPanel();
      m_ContentTableLayout = new CustomTableLayoutPanel();
      m_InjectionVolumeRangeCtrl = new Label();
      m_SampleNameCtrl = new Mivotor.Common.Controls.WildcardTextBox();
      m_StartPositionRangeCtrl = new Label();
      label8 = new Label();
      label5 = new Label();
      label7 = new Label();
      m_InjectionsRangeCtrl = new Label();
      label6 = new Label();
      label9 = new Label();
      m_VialNumberRangeCtrl = new Label();
      ((ISupportInitialize)m_ErrorProvider).BeginInit();
      m_StartPositionPanel.SuspendLayout();
      ((ISupportInitialize)m_StartPositionCtrlNumeric).BeginInit();
      ((ISupportInitialize)m_NumberOfVialsCtrl).BeginInit();
      ((ISupportInitialize)m_InjectionsPerVialCtrl).BeginInit();
      customTableLayoutPanel2.SuspendLayout();
      m_ContentTableLayout.SuspendLayout();
      SuspendLayout();
      // 
      // m_ErrorProvider
      // 
      m_ErrorProvider.ContainerControl = this;
      // 
      // m_InjectVolumeCtrl
      // 
      resources.ApplyResources(m_InjectVolumeCtrl, "m_InjectVolumeCtrl");
      m_ErrorProvider.SetIconAlignment(m_InjectVolumeCtrl, (ErrorIconAlignment)resources.GetObject("m_InjectVolumeCtrl.IconAlignment"));
      m_InjectVolumeCtrl.Name = "m_InjectVolumeCtrl";
      m_InjectVolumeCtrl.TextChanged += OnValueChanged;
      m_InjectVolumeCtrl.Validating += OnInjectionVolumeCtrlValidating;
      m_InjectVolumeCtrl.Validated += OnInjectVolumeCtrlValidated;
      // 
      // m_StartPositionPanel
      // 
      resources.ApplyResources(m_StartPositionPanel, "m_StartPositionPanel");
      m_StartPositionPanel.Controls.Add(m_StartPositionCtrlNumeric);
      m_StartPositionPanel.Controls.Add(m_StartPositionCtrl);
      m_ErrorProvider.SetIconAlignment(m_StartPositionPanel, (ErrorIconAlignment)resources.GetObject("m_StartPositionPanel.IconAlignment"));
      m_StartPositionPanel.Name = "m_StartPositionPanel";
      // 
      // m_StartPositionCtrlNumeric
      // 
      resources.ApplyResources(m_StartPositionCtrlNumeric, "m_StartPositionCtrlNumeric");
      m_StartPositionCtrlNumeric.Name = "m_StartPositionCtrlNumeric";
      m_StartPositionCtrlNumeric.ValueChanged += OnValueChanged;
      m_StartPositionCtrlNumeric.Validated += OnStartPositionCtrlNumericValidated;
      // 
      // m_StartPositionCtrl
      // 
      m_ErrorProvider.SetIconAlignment(m_StartPositionCtrl, (ErrorIconAlignment)resources.GetObject("m_StartPositionCtrl.IconAlignment"));
      resources.ApplyResources(m_StartPositionCtrl, "m_StartPositionCtrl");
      m_StartPositionCtrl.Name = "m_StartPositionCtrl";
      m_StartPositionCtrl.TextChanged += OnStartPositionCtrlTextChanged;
      m_StartPositionCtrl.Validating += OnStartPositionCtrlValidating;
      m_StartPositionCtrl.Validated += OnStartPositionCtrlValidated;
      // 
      // m_NumberOfVialsCtrl
      // 
      resources.ApplyResources(m_NumberOfVialsCtrl, "m_NumberOfVialsCtrl");
      m_ErrorProvider.SetIconAlignment(m_NumberOfVialsCtrl, (ErrorIconAlignment)resources.GetObject("m_NumberOfVialsCtrl.IconAlignment"));
      m_NumberOfVialsCtrl.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
      m_NumberOfVialsCtrl.Minimum = new decimal(new int[] { 99999, 0, 0, int.MinValue });
      m_NumberOfVialsCtrl.Name = "m_NumberOfVialsCtrl";
      m_NumberOfVialsCtrl.TextChanged += OnValueChanged;
      m_NumberOfVialsCtrl.Validating += OnNumberOfVialsCtrlValidating;
      m_NumberOfVialsCtrl.Validated += OnNumberOfVialsCtrlValidated;
      // 
      // m_InjectionsPerVialCtrl
      // 
      resources.ApplyResources(m_InjectionsPerVialCtrl, "m_InjectionsPerVialCtrl");
      m_ErrorProvider.SetIconAlignment(m_InjectionsPerVialCtrl, (ErrorIconAlignment)resources.GetObject("m_InjectionsPerVialCtrl.IconAlignment"));
      m_InjectionsPerVialCtrl.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
      m_InjectionsPerVialCtrl.Minimum = new decimal(new int[] { 99999, 0, 0, int.MinValue });
      m_InjectionsPerVialCtrl.Name = "m_InjectionsPerVialCtrl";
      m_InjectionsPerVialCtrl.TextChanged += OnValueChanged;
      m_InjectionsPerVialCtrl.Validating += OnInjectionsPerVialCtrlValidating;
      m_InjectionsPerVialCtrl.Validated += OnInjectionsPerVialCtrlValidated;
      // 
      // customTableLayoutPanel2
      // 
      resources.ApplyResources(customTableLayoutPanel2, "customTableLayoutPanel2");
      customTableLayoutPanel2.Controls.Add(m_ContentTableLayout, 0, 0);
      customTableLayoutPanel2.Name = "customTableLayoutPanel2";
      // 
      // m_ContentTableLayout
      // 
      resources.ApplyResources(m_ContentTableLayout, "m_ContentTableLayout");
      m_ContentTableLayout.Controls.Add(m_InjectionVolumeRangeCtrl, 2, 5);
      m_ContentTableLayout.Controls.Add(m_SampleNameCtrl, 0, 1);
      m_ContentTableLayout.Controls.Add(m_InjectVolumeCtrl, 1, 5);
      m_ContentTableLayout.Controls.Add(m_StartPositionRangeCtrl, 2, 4);
      m_ContentTableLayout.Controls.Add(label8, 0, 5);
      m_ContentTableLayout.Controls.Add(m_StartPositionPanel, 1, 4);
      m_ContentTableLayout.Controls.Add(label5, 0, 2);
      m_ContentTableLayout.Controls.Add(label7, 0, 4);
      m_ContentTableLayout.Controls.Add(m_InjectionsRangeCtrl, 2, 3);
      m_ContentTableLayout.Controls.Add(m_NumberOfVialsCtrl, 1, 2);
      m_ContentTableLayout.Controls.Add(m_InjectionsPerVialCtrl, 1, 3);
      m_ContentTableLayout.Controls.Add(label6, 0, 3);
      m_ContentTableLayout.Controls.Add(label9, 0, 0);
      m_ContentTableLayout.Controls.Add(m_VialNumberRangeCtrl, 2, 2);
      m_ContentTableLayout.Name = "m_ContentTableLayout";
      // 
      // m_InjectionVolumeRangeCtrl
      // 
      resources.ApplyResources(m_InjectionVolumeRangeCtrl, "m_InjectionVolumeRangeCtrl");
      m_InjectionVolumeRangeCtrl.Name = "m_InjectionVolumeRangeCtrl";
      // 
      // m_SampleNameCtrl
      // 
      m_SampleNameCtrl.BackColor = Color.Transparent;
      m_ContentTableLayout.SetColumnSpan(m_SampleNameCtrl, 2);
      resources.ApplyResources(m_SampleNameCtrl, "m_SampleNameCtrl");
      m_SampleNameCtrl.MinimumSize = new Size(20, 20);
      m_SampleNameCtrl.Name = "m_SampleNameCtrl";
      m_SampleNameCtrl.Validating += OnSampleNameCtrlValidating;
      m_SampleNameCtrl.Validated += OnSampleNameCtrlValidated;
      // 
      // m_StartPositionRangeCtrl
      // 
      resources.ApplyResources(m_StartPositionRangeCtrl, "m_StartPositionRangeCtrl");
      m_StartPositionRangeCtrl.Name = "m_StartPositionRangeCtrl";
      // 
      // label8
      // 
      resources.ApplyResources(label8, "label8");
      label8.Name = "label8";
      // 
      // label5
      // 
      resources.ApplyResources(label5, "label5");
      label5.Name = "label5";
      // 
      // label7
      // 
      resources.ApplyResources(label7, "label7");
      label7.Name = "label7";
      // 
      // m_InjectionsRangeCtrl
      // 
      resources.ApplyResources(m_InjectionsRangeCtrl, "m_InjectionsRangeCtrl");
      m_InjectionsRangeCtrl.Name = "m_InjectionsRangeCtrl";
      // 
      // label6
      // 
      resources.ApplyResources(label6, "label6");
      label6.Name = "label6";
      // 
      // label9
      // 
      resources.ApplyResources(label9, "label9");
      m_ContentTableLayout.SetColumnSpan(label9, 3);
      label9.Name = "label9";
      // 
      // m_VialNumberRangeCtrl
      // 
      resources.ApplyResources(m_VialNumberRangeCtrl, "m_VialNumberRangeCtrl");
      m_VialNumberRangeCtrl.Name = "m_VialNumberRangeCtrl";
      // 
      // InjectionConfiguration
      // 
      AutoScaleMode = AutoScaleMode.Inherit;
      resources.ApplyResources(this, "$this");
      Controls.Add(customTableLayoutPanel2);
      DoubleBuffered = true;
      Name = "InjectionConfiguration";
      ((ISupportInitialize)m_ErrorProvider).EndInit();
      m_StartPositionPanel.ResumeLayout(false);
      ((ISupportInitialize)m_StartPositionCtrlNumeric).EndInit();
      ((ISupportInitialize)m_NumberOfVialsCtrl).EndInit();
      ((ISupportInitialize)m_InjectionsPerVialCtrl).EndInit();
      customTableLayoutPanel2.ResumeLayout(false);
      customTableLayoutPanel2.PerformLayout();
      m_ContentTableLayout.ResumeLayout(false);
      m_ContentTableLayout.PerformLayout();
      ResumeLayout(false);
    }

    #endregion

    #region Internal
    public void SetStartPosition(string pos)
    {
      m_StartPositionCtrl.Text = pos;
    }

    /// <summary>
    /// Resets every input to its type's default, clears error icons and chooses which start
    /// position editor is shown; the previous values are overwritten, so template values must be
    /// applied after this call.
    /// </summary>
    private void RefreshControls()
    {
      Host.NextEnabled = true;

      m_StartPositionCtrl.Enabled = true;
      m_StartPositionCtrlNumeric.Enabled = true;

      m_ErrorProvider.SetError(m_InjectVolumeCtrl, String.Empty);
      m_InjectionVolumeRangeCtrl.Text = m_InjectionVolumeType.FormatRange(NumericFormatInfo.DefaultFormat);
      m_InjectVolumeCtrl.Text = m_InjectionVolumeType.Format(m_InjectionVolumeType.Default, FormatInfo.DefaultFormat);

      m_ErrorProvider.SetError(m_StartPositionCtrl, String.Empty);
      m_ErrorProvider.SetError(m_StartPositionCtrlNumeric, String.Empty);

      if (WizardContext.InjectDevice != null)
      {
        if (m_RackEnumerable != null)
        {
          m_StartPositionCtrl.Items.Clear();
          // The visible editor takes over the hidden one's tab index so the tab order stays the
          // same whichever editor is shown.
          m_StartPositionCtrl.TabIndex = m_StartPositionCtrlNumeric.TabIndex;

          m_StartPositionCtrl.Visible = true;
          m_StartPositionCtrlNumeric.Visible = false;

          // Positions are added in reverse, so the last list index holds the first rack position;
          // for positions A1, A2, A3 the items are A3, A2, A1 and index 2 selects A1.
          foreach (RackPosition rackPosition in m_RackEnumerable.Reverse())
            m_StartPositionCtrl.Items.Add(rackPosition.ToString());

          // Enumerates the sequence again for First and Last; with a lazily built default rack,
          // each call rebuilds the choice list.
          m_StartPositionRangeCtrl.Text = String.Format("[{0}...{1}]", m_RackEnumerable.First(), m_RackEnumerable.Last());
          m_StartPositionCtrl.SelectedIndex = m_StartPositionCtrl.Items.Count - 1;
        }
        else
        {
          m_StartPositionCtrl.Visible = false;
          m_StartPositionCtrlNumeric.Visible = true;
          m_StartPositionCtrlNumeric.TabIndex = m_StartPositionCtrl.TabIndex;

          m_StartPositionRangeCtrl.Text = m_InjectPositionType.FormatRange(NumericFormatInfo.DefaultFormat);
          // The type's range bounds are cast to int, so a fractional bound is truncated before it
          // limits the numeric editor.
          m_StartPositionCtrlNumeric.Minimum = (int)m_InjectPositionType.Range.Minimum;
          m_StartPositionCtrlNumeric.Maximum = (int)m_InjectPositionType.Range.Maximum;
        }
      }
      else
      {
        m_StartPositionCtrl.Visible = false;
        m_StartPositionCtrlNumeric.Visible = true;
        m_StartPositionCtrlNumeric.TabIndex = m_StartPositionCtrl.TabIndex;

        m_StartPositionCtrlNumeric.Minimum = (int)m_InjectPositionType.Range.Minimum;
        m_StartPositionCtrlNumeric.Maximum = (int)m_InjectPositionType.Range.Maximum;

        m_StartPositionRangeCtrl.Text = m_InjectPositionType.FormatRange(NumericFormatInfo.DefaultFormat);
      }

      m_ErrorProvider.SetError(m_NumberOfVialsCtrl, String.Empty);
      m_NumberOfVialsCtrl.Enabled = true;
      m_VialNumberRangeCtrl.Text = m_NumberOfVialsType.FormatRange(NumericFormatInfo.DefaultFormat);
      // NumericUpDown text is set from the type's formatted default; the designer limits of plus
      // or minus 99999 leave range checking to the Validating handlers.
      m_NumberOfVialsCtrl.Text = m_NumberOfVialsType.Format(m_NumberOfVialsType.Default, FormatInfo.DefaultFormat);

      
      m_InjectionsPerVialCtrl.Enabled = true;
      m_InjectionsPerVialCtrl.Text = m_InjectionsPerVialType.Format(m_InjectionsPerVialType.Default, FormatInfo.DefaultFormat);
    }

    /// <summary>
    /// Rebuilds all device-dependent types and the position list and then refreshes the controls;
    /// it runs on Initialize and whenever the context reports a new inject device.
    /// </summary>
    private void InitializeForInjectDevice()
    {
      m_RackEnumerable = null;

      if (WizardContext.InjectDevice != null)
      {
        IProperty injectVolumeProperty = GenericSampler.GetInjectVolumeProperty(WizardContext.InjectDevice);
        if(injectVolumeProperty != null)
        {
          // If the property's value type is not an ITypeNumeric, the cast yields null and the
          // field becomes null.
          m_InjectionVolumeType = injectVolumeProperty.ValueType as ITypeNumeric;
        }
        else
        {
          m_InjectionVolumeType = CreateDefaultInjectVolumeType();
        }

        IProperty injectPositionProperty = GenericSampler.GetInjectPositionProperty(WizardContext.InjectDevice);
        if (injectPositionProperty != null)
        {
          m_InjectPositionType = injectPositionProperty.ValueType as ITypeNumeric;
        }
        else
        {
          m_InjectPositionType = CreateDefaultInjectPositionType();
        }

        //none-smart enumeration of tray positons
        string traydefinition;
        // Sources are tried in order: an explicit tray definition string, then the positions
        // reported by the device, then a built-in list; a tray definition that parses to no
        // positions counts as absent.
        if (DeviceHelper.TryGetTrayDefinition(WizardContext.InjectDevice, out traydefinition))
        {
          RackDescription rackDescription = new RackDescription(traydefinition);
          if (rackDescription.Any())
            m_RackEnumerable = rackDescription;
        }

        if (m_RackEnumerable == null)
        {
          //smart enumeration of tray positons
          PositionHelper positionHelper = new PositionHelper(WizardContext.InjectDevice);
          if (positionHelper.PositionsAvailables)
            m_RackEnumerable = positionHelper.SamplerPositions();
        }
        
        //corner case
        if (m_RackEnumerable == null)
        {
          m_NumberOfVialsType = CreateDefaultNumberOfVialsType();
          m_RackEnumerable = CreateDefaultRackEnumerable(m_NumberOfVialsType);
        }
        else
        {
          // The number of vials is limited to the tray size; a tray with 40 positions gives a
          // range of 1 to 40 with default 1.
          int maximum = m_RackEnumerable.Count();

          m_NumberOfVialsType = new TypeNumeric(new Range<double>(1, maximum),
                                              1, 0, string.Empty);
        }
      }
      else
      {
        SetDefaultTypes();
      }

      RefreshControls();
    }

    /// <summary>
    /// Lazily yields one rack position per entry of the default vials type's choice list, taking
    /// its maximum as the list length; with the default type that is up to 9999 entries, built
    /// again on every enumeration.
    /// </summary>
    private static IEnumerable<RackPosition> CreateDefaultRackEnumerable(ITypeNumeric defaultNumberOfVialsType)
    {
      //build-in tray definition
      TypeNumericUserInterfaceHelper userInterfaceHelper = defaultNumberOfVialsType.UserInterfaceHelper as TypeNumericUserInterfaceHelper;
      IChoiceCollection choiceCollection = userInterfaceHelper.GetChoiceList( NumericFormatInfo.DefaultFormat,
                                                           (int)defaultNumberOfVialsType.Range.Maximum, true);

      for (int idx = 0; idx < choiceCollection.Count; ++idx)
      {
        yield return new RackPosition(choiceCollection[idx]);
      }
    }

    /// <summary>
    /// Overlays the template's stored values onto the defaults set by RefreshControls; each numeric
    /// value is applied only if its current type accepts it, so a value outside a new device's
    /// range keeps the default instead.
    /// </summary>
    private void RestoreConfigurationFromTemplate()
    {
      if (WizardContext.ConfigurationTemplate != null)
      {
        m_SampleNameCtrl.Text = WizardContext.ConfigurationTemplate.SampleName;

        // The template number is converted to text in the current culture so it can go through the
        // same Validate call used for user input.
        if(m_NumberOfVialsType.Validate(WizardContext.ConfigurationTemplate.NumberOfVials.ToString(CultureInfo.CurrentCulture), FormatInfo.DefaultFormat).Success)
          m_NumberOfVialsCtrl.Text = m_NumberOfVialsType.Format(WizardContext.ConfigurationTemplate.NumberOfVials, FormatInfo.DefaultFormat);

        if (m_InjectionsPerVialType.Validate(WizardContext.ConfigurationTemplate.InjectionsPerVial.ToString(CultureInfo.CurrentCulture), FormatInfo.DefaultFormat).Success)
          m_InjectionsPerVialCtrl.Text = m_InjectionsPerVialType.Format(WizardContext.ConfigurationTemplate.InjectionsPerVial, FormatInfo.DefaultFormat);

        

        //selection tray list
        if (m_RackEnumerable != null)
        {
          // The start position is selected only if it names a rack position, compared
          // case-insensitively; "a1" therefore selects "A1", and an unknown name leaves the first
          // position selected.
          if (m_RackEnumerable.FirstOrDefault(rackPosition => string.Equals(rackPosition.ToString(), WizardContext.ConfigurationTemplate.StartPosition, StringComparison.InvariantCultureIgnoreCase)) != null)
          {
            int idx = -1;
            string startPositionItem = m_StartPositionCtrl.Items.Cast<string>().FirstOrDefault(item => string.Equals(item, WizardContext.ConfigurationTemplate.StartPosition, StringComparison.InvariantCultureIgnoreCase));
            if (!string.IsNullOrEmpty(startPositionItem))
              idx = m_StartPositionCtrl.Items.IndexOf(startPositionItem);
            if (idx >= 0)
              m_StartPositionCtrl.SelectedIndex = idx;
          }
        }
        else
        {
          //selection numeric
          decimal value;
          // Without a rack list, the stored position is parsed as a decimal in the current
          // culture, and text that does not parse is ignored.
          if(decimal.TryParse(WizardContext.ConfigurationTemplate.StartPosition, out value))
            m_StartPositionCtrlNumeric.Value = value;
        }

        if (m_InjectionVolumeType.Validate(WizardContext.ConfigurationTemplate.InjectionVolume.ToString(CultureInfo.CurrentCulture), FormatInfo.DefaultFormat).Success)
          m_InjectVolumeCtrl.Text = m_InjectionVolumeType.Format(WizardContext.ConfigurationTemplate.InjectionVolume, FormatInfo.DefaultFormat);
      }
    }

    #endregion

    #region Private

    /// <summary>
    /// Resets all four types to built-in defaults; used at construction and when there is no inject
    /// device.
    /// </summary>
    private void SetDefaultTypes()
    {
      m_NumberOfVialsType = CreateDefaultNumberOfVialsType();
      m_InjectionsPerVialType = CreateDefaultInjectionsPerVialType();
      m_InjectPositionType = CreateDefaultInjectPositionType();
      m_InjectionVolumeType = CreateDefaultInjectVolumeType();
    }

    private static ITypeNumeric CreateDefaultInjectPositionType()
    {
      return new TypeNumeric(new Range<double>(1, 9999), 1, 0, string.Empty);
    }

    private static ITypeNumeric CreateDefaultInjectVolumeType()
    {
      // Volume default type: range 0 to 1000 µl, default 1, with one decimal place going by the
      // arguments' pattern.
      return new TypeNumeric(new Range<double>(0, 1000), 1, 1, "µl");
    }

    private static ITypeNumeric CreateDefaultInjectionsPerVialType()
    {
      return new TypeNumeric(new Range<double>(1, 999), 1, 0, string.Empty);
    }

    private static ITypeNumeric CreateDefaultNumberOfVialsType()
    {
      return new TypeNumeric(new Range<double>(1, 9999), 1, 0, string.Empty);
    }

    private bool ValidateTypedProperty(Control propControl, ITypeNumeric type)
    {
      return this.ValidateTypedProperty(propControl, propControl, type);
    }

    /// <summary>
    /// Validates one control's text against a numeric type and shows the result on a possibly
    /// different control; an empty text always fails with the EmptyProperty message, and a passing
    /// value clears the icon.
    /// </summary>
    private bool ValidateTypedProperty(Control propControl, Control errorProviderControl, ITypeNumeric type)
    {
      bool ret = false;
      ParseResult parseResult = null;

      // Validate control text.
      if (propControl.Text.Length > 0)
      {
        // Text is validated with NumericFormatInfo.DefaultFormat and the type's own message is
        // shown on failure.
        parseResult = type.Validate(propControl.Text, NumericFormatInfo.DefaultFormat);
        if (parseResult.Success == false)
        {
          m_ErrorProvider.SetError(errorProviderControl, parseResult.Message);
        }
        else
        {
          ret = true;
          m_ErrorProvider.SetError(errorProviderControl, String.Empty);
        }
      }
      else
      {
        m_ErrorProvider.SetError(errorProviderControl, Resources.EmptyProperty);
      }
      return ret;
    }

    /// <summary>
    /// Copies nothing and checks for subscribers first, so raising the event with no listeners does
    /// nothing.
    /// </summary>
    private void RaiseValidationErrorEvent()
    {
      if (ValidationError != null)
      {
        ValidationError();
      }
    }

    #endregion

    #region (UI)-Eventhandler

    private void OnContentTableLayoutSizeChanged(object sender, EventArgs e)
    {
      // For a content layout of 300 × 200 pixels, the scroll minimum becomes 310 × 210.
      AutoScrollMinSize = new Size(m_ContentTableLayout.Width + AutoScrollMinSizeOffset,
                               m_ContentTableLayout.Height + AutoScrollMinSizeOffset);
    }

    private void OnContextInjectDeviceChanged(object sender, EventArgs e)
    {
      InitializeForInjectDevice();
    }

    private void OnContextConfigurationTemplateChanged(object sender, EventArgs e)
    {
      RestoreConfigurationFromTemplate();
    }

    #region StartPositionCtrl

    /// <summary>
    /// With a rack list, the text must match a rack position case-insensitively; otherwise the
    /// numeric position type decides. In both cases the error icon is shown on the panel that holds
    /// both editors.
    /// </summary>
    private void OnStartPositionCtrlValidating(object sender, CancelEventArgs e)
    {
      if (m_RackEnumerable != null)
      {
        if (m_RackEnumerable.FirstOrDefault(rackPosition => string.Equals(rackPosition.ToString(), m_StartPositionCtrl.Text, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          m_ErrorProvider.SetError(m_StartPositionPanel, Resources.InvalidVialPosition);
          // Cancelling keeps focus in the editor and suppresses Validated, so an invalid position
          // is never written to the context.
          e.Cancel = true;
          RaiseValidationErrorEvent();
        }
        else
        {
          m_ErrorProvider.SetError(m_StartPositionPanel, String.Empty);
        }
      }
      else
      {
        if (ValidateTypedProperty(m_StartPositionPanel, m_InjectPositionType) == false)
        {
          e.Cancel = true;
          RaiseValidationErrorEvent();
        }
      }
    }

    /// <summary>
    /// Rejects an empty numeric start position and places the error icon on the shared panel.
    /// </summary>
    private void OnStartPositionCtrlNumericValidating(object sender, CancelEventArgs e)
    {
      if (String.IsNullOrEmpty(m_StartPositionCtrlNumeric.Text))
      {
        m_ErrorProvider.SetError(m_StartPositionPanel, Resources.InvalidVialPosition);
        e.Cancel = true;
        RaiseValidationErrorEvent();
      }
      else
      {
        m_ErrorProvider.SetError(m_StartPositionPanel, String.Empty);
      }
    }

    #endregion

    #region NumberOfVialsCtrl

    private void OnNumberOfVialsCtrlValidating(object sender, CancelEventArgs e)
    {
      // A failed check cancels validation, so Validated's Int32.Parse only runs on text the type
      // has accepted.
      if (this.ValidateTypedProperty(m_NumberOfVialsCtrl, m_NumberOfVialsType) == false)
      {
        e.Cancel = true;
        RaiseValidationErrorEvent();
      }
    }

    #endregion

    #region InjectionsPerVialCtrl

    private void OnInjectionsPerVialCtrlValidating(object sender, CancelEventArgs e)
    {
      if (this.ValidateTypedProperty(m_InjectionsPerVialCtrl, m_InjectionsPerVialType) == false)
      {
        e.Cancel = true;
        RaiseValidationErrorEvent();
      }
    }

    #endregion

    #region InjectionVolumeCtrl

    private void OnInjectionVolumeCtrlValidating(object sender, CancelEventArgs e)
    {
      if (this.ValidateTypedProperty(m_InjectVolumeCtrl, m_InjectionVolumeType) == false)
      {
        e.Cancel = true;
        RaiseValidationErrorEvent();
      }
    }

    /// <summary>
    /// Runs only after OnInjectionVolumeCtrlValidating passed; the text is parsed in the current
    /// culture and stored as the context's volume.
    /// </summary>
    private void OnInjectVolumeCtrlValidated(object sender, EventArgs e)
    {
      WizardContext.InjectVolume = double.Parse(m_InjectVolumeCtrl.Text, System.Globalization.CultureInfo.CurrentCulture); 
    }

    #endregion

    #endregion

    #region (UI)-Eventhandler

    private void OnStartPositionCtrlValidated(object sender, EventArgs e)
    {
        WizardContext.StartPosition = m_StartPositionCtrl.Text;
    }

    private void OnStartPositionCtrlNumericValidated(object sender, EventArgs e)
    {
      // The decimal is converted to text because the context stores the start position as a string
      // in both rack and numeric modes.
      WizardContext.StartPosition = m_StartPositionCtrlNumeric.Value.ToString();
    }
    
    private void OnInjectionsPerVialCtrlValidated(object sender, EventArgs e)
    {
      WizardContext.InjectionsPerVial = System.Int32.Parse(m_InjectionsPerVialCtrl.Text);
    }

    private void OnNumberOfVialsCtrlValidated(object sender, EventArgs e)
    {
      WizardContext.NumberOfVials = System.Int32.Parse(m_NumberOfVialsCtrl.Text);
    }

    private void OnSampleNameCtrlValidated(object sender, EventArgs e)
    {
      m_ErrorProvider.SetError(m_SampleNameCtrl, String.Empty);
      WizardContext.InjectionNameTemplate = m_SampleNameCtrl.Text;
    }

    /// <summary>
    /// Clears any error icon on the editor that raised the event and forwards the edit as
    /// ValueChanged.
    /// </summary>
    private void OnStartPositionCtrlTextChanged(object sender, EventArgs e)
    {
      Control control = sender as Control;
      if (control != null)
      {
        m_ErrorProvider.SetError(control, String.Empty);
        if (ValueChanged != null)
        {
          ValueChanged();
        }
      }
    }

    private void OnSampleNameCtrlValidating(object sender, CancelEventArgs e)
    {
      // Sample names are checked as injection item names; a failure cancels focus change but,
      // unlike the numeric inputs, does not raise ValidationError.
      ValidationResult ret = DataItemArgumentTester.ValidateItemName(m_SampleNameCtrl.Text,
                                                                      ItemTypeId.Injection);
      if (ret.Successful == false)
      {
        m_ErrorProvider.SetError(m_SampleNameCtrl, ret.Message);
        e.Cancel = true;
      }
    }

    private void OnValueChanged(object sender, EventArgs e)
    {
      if (ValueChanged != null)
      {
        ValueChanged();
      }
    }

    #endregion

    #region IInjectionConfiguration Members

    /// <summary>
    /// Exposes the same sequence the panel uses, so a default rack is enumerated lazily by callers
    /// too.
    /// </summary>
    IEnumerable<RackPosition> IInjectionConfiguration.RackEnumerable
    {
      get { return m_RackEnumerable; }
    }

    /// <summary>
    /// Order matters: the host must be set first to obtain the context, the device initialisation
    /// resets controls to defaults, and the template restore then overwrites those defaults.
    /// </summary>
    void IInjectionConfiguration.Initialize(IInjectionConfigurationHost host)
    {
      Host = host;

      //... bind pattern-list to box
      m_SampleNameCtrl.WildcardList.Clear();
      // The wildcard list is cleared before binding so repeated Initialize calls do not duplicate
      // patterns.
      foreach (IWildcard wildcard in WizardContext.InjectionNamePatternList)
        m_SampleNameCtrl.WildcardList.Add(wildcard);

      //... bind device to box
      InitializeForInjectDevice();

      //... restore state
      RestoreConfigurationFromTemplate();
    }

    string IInjectionConfiguration.Title
    {
      get { return Resources.InjectionConfigurationTitle; }
    }

    string IInjectionConfiguration.Description
    {
      get { return Resources.InjectionConfigurationDescription; }
    }

    #endregion
  }
}
