/*
 * Edits SignalToNoiseRatioParameters through a form. FillControls copies a parameter object into
 * the controls: the injection choice, the noise method, and the interval mode, whose panel is the
 * only one left visible. GetValues writes the selections back, storing only the fields that belong
 * to the chosen interval mode. The input controls wired in the constructor report edits through
 * base.OnParameterChanged, and two extra handlers keep the fixed start time no later than the end
 * time. The injection combo holds the tokens "current", "qnt" and "recent" plus at most one fixed
 * injection URI, which the browse button can replace.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using IInjection = Mivotor.Chromeleon.Data.IInjection;
using PeakVariableResourcesWrapper
  = Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
  /// <summary>
  /// Implements the parameter editor of the Signal/Noise category.
  /// </summary>
  internal partial class SignalToNoiseRatioParameterEditorControl
    : BaseParameterEditorControl
  {
    /// <summary>
    /// InitializeComponent must run first because the two Initialize methods fill controls it
    /// creates; they set SelectedIndex before subscribing SelectedIndexChanged, so the initial
    /// selection raises no parameter change.
    /// </summary>
    public SignalToNoiseRatioParameterEditorControl()
    {
      InitializeComponent();
      InitializeTimeIntervalComboBox();
      InitializeNoiseMethodComboBox();
      
      // Iteratively build up the parameter from the controls.
      m_InjectionSelectionComboBox.ValueChangeCommitted += base.OnParameterChanged;      
      // Handlers run in subscription order, so the start/end clamping handlers run before the
      // base.OnParameterChanged subscriptions added just below.
      m_StartTimeNumericUpDown.ValueChanged += OnStartTimeChanged;
      m_EndTimeNumericUpDown.ValueChanged += OnEndTimeChanged;
      m_StartTimeNumericUpDown.ValueChanged += base.OnParameterChanged;
      m_EndTimeNumericUpDown.ValueChanged += base.OnParameterChanged;
      m_FactorNumericUpDown.ValueChanged += base.OnParameterChanged;
      // The time-span combo reports its change on Validated rather than on each keystroke, so a
      // typed width is passed on once focus leaves the box and validation succeeds.
      m_TimeSpanComboBox.Validated += base.OnParameterChanged;
      m_MinimumOfNumPointsNumericUpDown.ValueChanged += base.OnParameterChanged;
      m_TimeNumericUpDown.ValueChanged += base.OnParameterChanged;
      m_TimeOffsetNumberOfPointsNumericUpDown.ValueChanged += base.OnParameterChanged;
    }

    /// <summary>
    /// Item order fixes the indexes that SelectComboBoxItem searches; index 0, XTimes, is the
    /// default and also the fallback when no item matches.
    /// </summary>
    private void InitializeTimeIntervalComboBox()
    {
      m_TimeIntervalComboBox.Items.Clear();
      m_TimeIntervalComboBox.Items.Add( new Item( SignalToNoiseRatioParameters.IntervalModeEnum.XTimes ) );
      m_TimeIntervalComboBox.Items.Add( new Item( SignalToNoiseRatioParameters.IntervalModeEnum.Fixed ) );
      m_TimeIntervalComboBox.Items.Add( new Item( SignalToNoiseRatioParameters.IntervalModeEnum.NumPointsAt ) );
      m_TimeIntervalComboBox.Items.Add( new Item( SignalToNoiseRatioParameters.IntervalModeEnum.MinPoints ) );
      m_TimeIntervalComboBox.SelectedIndex = 0;
      m_TimeIntervalComboBox.SelectedIndexChanged += base.OnParameterChanged;
    }

    /// <summary>
    /// Same pattern as the interval combo: PeakToPeak at index 0 is the default, and
    /// SelectedIndexChanged is subscribed only after that selection.
    /// </summary>
    private void InitializeNoiseMethodComboBox()
    {
      m_NoiseMethodComboBox.Items.Clear();
      m_NoiseMethodComboBox.Items.Add( new Item( SignalToNoiseRatioParameters.NoiseMethodEnum.PeakToPeak ) );
      m_NoiseMethodComboBox.Items.Add( new Item( SignalToNoiseRatioParameters.NoiseMethodEnum.Rms ) );
      m_NoiseMethodComboBox.SelectedIndex = 0;
      m_NoiseMethodComboBox.SelectedIndexChanged += base.OnParameterChanged;
    }

    /// <inheritdoc />
    protected override void OnContextChanged()
    {
      // Set range of the numeric controls according to the chromatogram time range.
      ParameterEditorControlUtilities.SetMinMaxToTimeRangeOfChromatogram(
        Context, m_TimeNumericUpDown );
      // Start and end are bounded together to the chromatogram time range of the current Context,
      // like the single time box above.
      ParameterEditorControlUtilities.SetMinMaxToTimeRangeOfChromatogram(
        Context, m_StartTimeNumericUpDown, m_EndTimeNumericUpDown );
    }

    /// <inheritdoc />
    protected override void FillControls( IParameterContainer parameters )
    {
      // The cast throws InvalidCastException if the container is not a
      // SignalToNoiseRatioParameters.
      SignalToNoiseRatioParameters p = (SignalToNoiseRatioParameters) parameters;

      UpdateInjectionSelectionComboBox( p );
      UpdateNoiseMethodComboBox( p );
      UpdateTimeIntervalSelectionControls( p );
      
      // The height is the tallest child panel, hidden ones included, so the control keeps one
      // height whichever interval mode is shown.
      int timeRangePanelHeight = GetMaxTimeRangePanelHeight();
      m_TimeIntervalControlsFlowLayoutPanel.Height = timeRangePanelHeight;
      Height = m_TimeIntervalControlsFlowLayoutPanel.Top + timeRangePanelHeight;
    }

    /// <summary>
    /// Returns 0 when the flow panel has no children.
    /// </summary>
    private int GetMaxTimeRangePanelHeight()
    {
      int maxHeight = 0;
      foreach ( Control childPanel in m_TimeIntervalControlsFlowLayoutPanel.Controls )
      {
        maxHeight = Math.Max( maxHeight, childPanel.Height );
      }
      return maxHeight;
    }

    private void UpdateInjectionSelectionComboBox( SignalToNoiseRatioParameters parameters )
    {
      // If the injection selection mode indicates a certain injection,
      // parameters.SequenceOrCompleteUri will be the corresponding CM6 argument.
      // So parameters.SequenceOrCompleteUri cannot be copied 1:1 to the
      // editor control.

      SignalToNoiseRatioParameters.InjectionSelectionModeEnum mode = parameters.InjectionSelectionMode;

      // Stays empty unless a fixed injection resolves to a URI; PopulateInjectionSelectionComboBox
      // then adds no fixed entry.
      string fixedChoice = string.Empty;
      if ( mode == SignalToNoiseRatioParameters
                    .InjectionSelectionModeEnum.Fixed )
      {
        // TryGetCm7Uri returns null when resolution throws and returns an empty argument
        // unchanged; both cases fall back to Current so the combo shows a selectable entry.
        string cm7Uri = TryGetCm7Uri( parameters );
        if ( string.IsNullOrEmpty( cm7Uri ) )
        {
          mode = SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Current;
        }
        else
        {
          fixedChoice = cm7Uri;   
        }
      }

      // Add the fixed parameter injection to the combo box choices so
      // that it is selected.
      PopulateInjectionSelectionComboBox( fixedChoice );

      // These tokens must match the values given in PopulateInjectionSelectionComboBox and the
      // ones parsed in GetInjectionSelectionValues.
      switch ( mode )
      {
        case SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Fixed :
          m_InjectionSelectionComboBox.TextValue = fixedChoice;
          break;
        case SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Qnt :
          m_InjectionSelectionComboBox.TextValue = "qnt";
          break;
        case SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Recent :
          m_InjectionSelectionComboBox.TextValue = "recent";
          break;
        case SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Current :
          m_InjectionSelectionComboBox.TextValue = "current";
          break;
        default :
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Offers the three special cases and adds the fixed URI only when it is non-empty, so there is
    /// at most one fixed entry.
    /// </summary>
    private void PopulateInjectionSelectionComboBox( string fixedChoice )
    {
      string[] fixedChoices = !string.IsNullOrEmpty( fixedChoice )
                                ? new[] { fixedChoice }
                                : new string[0];

      m_InjectionSelectionComboBox.Populate( new[]
      {
        new SpecialCaseComboBox.SpecialCase(
          PeakVariableResourcesWrapper.SN_COMBOBOX_OPTION_CURRENT_INJECTION,
          "current" ),
        new SpecialCaseComboBox.SpecialCase(
          PeakVariableResourcesWrapper.SN_COMBOBOX_OPTION_PROCESSING_METHOD_BLANKRUN,
          "qnt" ),
        new SpecialCaseComboBox.SpecialCase(
          PeakVariableResourcesWrapper.SN_COMBOBOX_OPTION_RECENT_BLANKRUN,
          "recent" )
      }, fixedChoices );
    }

    /// <summary>
    /// Returns the argument as it is when it is empty or starts with "chrom:", case-insensitively;
    /// for example "CHROM:..." comes back unchanged. Otherwise it treats the argument plus
    /// InjectionNumber as CM6 arguments and returns the resolved injection's URL, or null if any
    /// exception occurs.
    /// </summary>
    private static string TryGetCm7Uri( SignalToNoiseRatioParameters parameters )
    {
      string sequenceArg = parameters.SequenceOrCompleteUri;
      // If this is a complete URI, just return it.
      if ( sequenceArg.Length == 0 || sequenceArg.StartsWith( "chrom:",
                                                              StringComparison.InvariantCultureIgnoreCase ) )
      {
        return sequenceArg;
      }

      // If this is a CM6 injection, try to retrieve the corresponding injection.
      try
      {
        IInjection cm7Injection = SignalToNoiseRatioEvaluator.GetInjectionFromCm6Arguments(
          sequenceArg, parameters.InjectionNumber );
        return cm7Injection.Url.ToString();
      }
      catch ( Exception )
      {
        return null;
      }
    }

    private void UpdateNoiseMethodComboBox( SignalToNoiseRatioParameters parameters )
    {
      SelectComboBoxItem( m_NoiseMethodComboBox, parameters.NoiseMethod );
    }

    private void UpdateTimeIntervalSelectionControls(
      SignalToNoiseRatioParameters parameters )
    {
      // Only the panel whose mode equals IntervalMode is visible, so exactly one panel shows for
      // each of the four modes.
      SelectComboBoxItem( m_TimeIntervalComboBox, parameters.IntervalMode );
      // Show only the the relevant controls according to the mode selected.
      m_FixedTimeRangePanel.Visible         = parameters.IntervalMode == SignalToNoiseRatioParameters.IntervalModeEnum.Fixed;
      m_TimeNumPointsPanel.Visible          = parameters.IntervalMode == SignalToNoiseRatioParameters.IntervalModeEnum.NumPointsAt;
      m_FactorTimeSpanPanel.Visible         = parameters.IntervalMode == SignalToNoiseRatioParameters.IntervalModeEnum.XTimes;
      m_MinimumOfNumPointsPanel.Visible     = parameters.IntervalMode == SignalToNoiseRatioParameters.IntervalModeEnum.MinPoints;

      // Copy all available values from the parameters to the controls.
      // They will be disabled, but will still display the appropriate default values.
      ParameterEditorControlUtilities.SafeSetValue( m_StartTimeNumericUpDown, parameters.Start );
      ParameterEditorControlUtilities.SafeSetValue( m_EndTimeNumericUpDown, parameters.End );
      ParameterEditorControlUtilities.SafeSetValue( m_MinimumOfNumPointsNumericUpDown, parameters.NumPoints );
      ParameterEditorControlUtilities.SafeSetValue( m_TimeNumericUpDown, parameters.Time );
      // NumPoints feeds both the NumPointsAt and MinPoints boxes because both modes share that one
      // parameter.
      ParameterEditorControlUtilities.SafeSetValue( m_TimeOffsetNumberOfPointsNumericUpDown, parameters.NumPoints );
      ParameterEditorControlUtilities.SafeSetValue( m_FactorNumericUpDown, parameters.Factor );
      m_TimeSpanComboBox.Text = parameters.Width;
    }

    /// <summary>
    /// Linear search comparing each Item.Value with Equals, where a boxed enum matches only the
    /// same enum type and value. For example, NumPointsAt finds index 2. If nothing matches, index
    /// 0 is selected.
    /// </summary>
    private static void SelectComboBoxItem( Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBox, Enum selectedValue )
    {
      int selectedIndex = 0;
      for ( int index = 0; index < comboBox.Items.Count; index++ )
      {
        Item item = (Item) comboBox.Items[index];
        if ( item.Value.Equals( selectedValue ) )
        {
          selectedIndex = index;
          break;
        }
      }
      comboBox.SelectedIndex = selectedIndex;
    }

    /// <inheritdoc />
    protected override void GetValues( IParameterContainer parameters )
    {
      // Each helper casts SelectedItem to Item, which relies on the combos holding only Item
      // objects as filled by the Initialize methods.
      SignalToNoiseRatioParameters p = (SignalToNoiseRatioParameters) parameters;

      GetInjectionSelectionValues( p );
      GetNoiseMethodValue( p );      
      GetTimeIntervalSelectionValues( p );
    }

    private void GetNoiseMethodValue( SignalToNoiseRatioParameters p )
    {
      p.NoiseMethod = (SignalToNoiseRatioParameters.NoiseMethodEnum)
        ( (Item) m_NoiseMethodComboBox.SelectedItem ).Value;
    }

    private void GetTimeIntervalSelectionValues( SignalToNoiseRatioParameters parameters )
    {
      // Only the branch for the chosen mode writes fields; the parameters of the other modes keep
      // whatever values they already had.
      parameters.IntervalMode = (SignalToNoiseRatioParameters.IntervalModeEnum)
        ( (Item) m_TimeIntervalComboBox.SelectedItem ).Value;

      switch ( parameters.IntervalMode )
      {
        case SignalToNoiseRatioParameters.IntervalModeEnum.Fixed :
          parameters.Start = ParameterEditorControlUtilities.GetDisplayedValue( m_StartTimeNumericUpDown );
          parameters.End = ParameterEditorControlUtilities.GetDisplayedValue( m_EndTimeNumericUpDown );
          break;
        case SignalToNoiseRatioParameters.IntervalModeEnum.XTimes :
          // Set the factor first. It can affect the Width function argument.
          parameters.Factor = ParameterEditorControlUtilities.GetDisplayedValue( m_FactorNumericUpDown );
          parameters.Width = m_TimeSpanComboBox.Text;
          break;
        case SignalToNoiseRatioParameters.IntervalModeEnum.NumPointsAt :
          parameters.Time = ParameterEditorControlUtilities.GetDisplayedValue( m_TimeNumericUpDown );
          // The (int) cast drops any fraction toward zero; for example, a displayed 12 becomes 12
          // points.
          parameters.NumPoints = (int) ParameterEditorControlUtilities.GetDisplayedValue( m_TimeOffsetNumberOfPointsNumericUpDown );
          break;
        case SignalToNoiseRatioParameters.IntervalModeEnum.MinPoints :
          parameters.NumPoints = (int) ParameterEditorControlUtilities.GetDisplayedValue( m_MinimumOfNumPointsNumericUpDown );
          break;
        default :
          throw new NotSupportedException();
      }
    }

    private void GetInjectionSelectionValues( SignalToNoiseRatioParameters parameters )
    {
      // Equal TextValue and Text are treated as a fixed URI entry. A special case carries a token
      // such as "qnt" that differs from its displayed text.
      if ( m_InjectionSelectionComboBox.TextValue == m_InjectionSelectionComboBox.Text )
      {
        parameters.InjectionSelectionMode = SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Fixed;
        parameters.SequenceOrCompleteUri = m_InjectionSelectionComboBox.Text;
        return;
      }

      switch ( m_InjectionSelectionComboBox.TextValue )
      {
        case "qnt" :
          parameters.InjectionSelectionMode = SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Qnt;
          break;
        case "current" :
          parameters.InjectionSelectionMode = SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Current;
          break;
        case "recent" :
          parameters.InjectionSelectionMode = SignalToNoiseRatioParameters.InjectionSelectionModeEnum.Recent;
          break;
        default :
          // Any token other than the three special cases throws, so new special cases need a
          // branch here as well.
          throw new NotSupportedException();
      }
    }

    private void OnBrowseButtonClick( object sender, EventArgs e )
    {
      // The browser starts from the fixed URI when one is selected; otherwise this candidate is
      // empty and the current injection is tried next.
      string preferredArg = m_InjectionSelectionComboBox.TextValue
                            == m_InjectionSelectionComboBox.Text
                              ? m_InjectionSelectionComboBox.Text
                              : string.Empty;

      string currentInjectionURI = string.Empty;
      PeakReportObject report = GetCurrentPeakReportObject();
      IInjection currentInjection = report?.CurrentInjection;
      if ( currentInjection != null )
      {
        currentInjectionURI = currentInjection.Url.AbsoluteUri;
      }

      // The candidates are tried in order: the preferred fixed URI, then the current injection,
      // then an empty argument.
      string selectedInjection = SafeBrowse( preferredArg,
                                             currentInjectionURI,
                                             string.Empty );

      // A null result leaves the combo and the parameters unchanged. A chosen URI becomes the
      // single fixed entry, is selected, and a parameter change is raised.
      if ( selectedInjection != null )
      {
        PopulateInjectionSelectionComboBox( selectedInjection );
        m_InjectionSelectionComboBox.TextValue = selectedInjection;
        OnParameterChanged();
      }
    }

    /// <summary>
    /// Returns the first Browse result that does not throw; any exception moves on to the next URI,
    /// and null comes back only when every attempt threw or no URI was given.
    /// </summary>
    private static string SafeBrowse( params string[] uris )
    {
      // protect against crash due to invalid argument
      int i = 0;
      while ( i < uris.Length )
      {
        try
        {
          return ParameterEditorControlUtilities.Browse(
            PeakVariableResourcesWrapper.SIGNAL_TO_NOISE_BROWSE_TITLE,
            PeakVariableResourcesWrapper.SIGNAL_TO_NOISE_BROWSE_PICK_BUTTON_TEXT,
            uris[i] );
        }
        catch
        {
          i++;
        }
      }
      return null;
    }

    /// <summary>
    /// Yields null when there is no Context, when the "peak" value is not a report object, or when
    /// it is not a PeakReportObject.
    /// </summary>
    private PeakReportObject GetCurrentPeakReportObject()
    {
      PeakReportObject peakObject = null;
      if ( Context != null )
      {
        ReportValue peakValue = Context.GetValue( "peak", null );
        if ( peakValue.IsReportObject )
        {
          peakObject = peakValue.ReportObjectValue as PeakReportObject;
        }
      }
      return peakObject;
    }

    /// <summary>
    /// Raising the start time above the end pulls the end up with it: start 5.0 with end 3.0 makes
    /// the end 5.0. That set raises OnEndTimeChanged, which then finds the two equal and changes
    /// nothing.
    /// </summary>
    private void OnStartTimeChanged( object sender, EventArgs e )
    {
      if ( m_StartTimeNumericUpDown.Value > m_EndTimeNumericUpDown.Value )
      {
        m_EndTimeNumericUpDown.Value = m_StartTimeNumericUpDown.Value;
      }
      OnParameterChanged();
    }

    /// <summary>
    /// Mirror of OnStartTimeChanged: lowering the end below the start pulls the start down to the
    /// end value.
    /// </summary>
    private void OnEndTimeChanged( object sender, EventArgs e )
    {
      if ( m_StartTimeNumericUpDown.Value > m_EndTimeNumericUpDown.Value )
      {
        m_StartTimeNumericUpDown.Value = m_EndTimeNumericUpDown.Value;
      }
      OnParameterChanged();
    }

    /// <summary>
    /// Wraps an enum value so the combo shows its display name from ChoiceHelper via ToString,
    /// while Value is used for selection lookup and read-back.
    /// </summary>
    private class Item
    {
      public Enum Value { get; private set; }
      private string DisplayName { get; set; }

      public Item( Enum value )
      {
        DisplayName = ChoiceHelper.ToDisplayName( value );
        Value = value;
      }

      public override string ToString()
      {
        return DisplayName;
      }
    }
  }
}
