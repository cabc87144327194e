/*
 * Edits the ITEX syringe settings of a method through combo boxes, integer text boxes and one
 * check box. The constructor builds the designer layout and then runs Init, which fills each combo
 * box with whole-number strings and sets limits on the integer boxes. SetData stores the method
 * object in m_dataInfo, runs SetupUI and copies the first injector's values into the controls.
 * GetData parses the control text back into that same first-injector object, and IsModified
 * compares the parsed text with it field by field. The public overrides log exceptions through
 * LogUtility instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
  /// <summary>
  /// Implements the Method Base User Control. 
  /// This allows the user to edit the ITEX syringe method settings.
  /// </summary>
  public partial class ITEXSyringeCtrl : MethodBaseCtrl
  {
    /// <summary>
    /// Initializes a new instance of the ITEXSyringeCtrl class.
    /// </summary>
    public ITEXSyringeCtrl()
    {
      try
      {
        this.InitializeComponent();
        this.tableLayoutPanel1.AutoScroll = true;
        // The size captured right after InitializeComponent becomes the minimum scroll area, so
        // the panel shows scroll bars instead of squeezing its group boxes when the control is
        // made smaller than its designed size.
        this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;
        // Init has to follow InitializeComponent because it fills the combo boxes and integer
        // boxes that InitializeComponent creates.
        this.Init();
      }
      catch (Exception exception)
      {
        // A failure here is only logged, so the control is still created, possibly with some lists
        // left empty.
        LogUtility.LogError(exception);
      }
    }

    /// <summary>
    /// Stores the values of the components in the data Info object.
    /// </summary>
    /// <param name="dataInfo">The data Info object where the values will be updated.</param>
    public override void GetData(ref TriPlusIIMethodData dataInfo)
    {
      try
      {
        // Every value below is written into the object returned by FirstInjectorData, and no other
        // injector is touched.
        TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;

        // Double.Parse throws on empty or non-numeric text, and the catch below stops the copy.
        // For example, if cboTrapExtractionTemp holds "abc", the syringe temperature and the trap
        // pre-cleaning temperature and time are already updated, and every later field keeps its
        // old value.
        genericData.ItexSyringeTemperature = Double.Parse(this.cboSyringeTemperature.Text);
        genericData.ItexTrapPreCleaningTemp = Double.Parse(this.cboTrapPreCleaningTemp.Text);
        genericData.ItexTrapPreCleaningTime = Double.Parse(this.intTextboxTrapPreCleaningTime.Text);
        genericData.ItexTrapExtractionTemp = Double.Parse(this.cboTrapExtractionTemp.Text);
        genericData.ItexTrapPurgeTime = Double.Parse(this.intTextboxTrapPurgeTime.Text);
        genericData.ItexTrapPostCleaningTemp = Double.Parse(this.cboTrapPostCleaningTemp.Text);
        genericData.ItexTrapPostCleaningTime = Double.Parse(this.intTextboxTrapPostCleaningTime.Text);
        genericData.ItexInjectionSpeed = Double.Parse(this.cboInjectionSpeed.Text);
        genericData.ItexInjectionDepth = Double.Parse(this.cboInjectionDepth.Text);
        genericData.ItexInjectionTemperature = Double.Parse(this.cboInjectionTemperature.Text);
        genericData.ItexInjectorSpeed = Double.Parse(this.cboInjectorSpeed.Text);
        genericData.ItexWaterRemovalTrapTemp = Double.Parse(this.cboWaterRemovalTrapTemp.Text);
        genericData.ItexWaterRemovalPurgeTime = Double.Parse(this.intTextboxWaterPurgeTime.Text);
        genericData.ItexEnableWaterRemoval = this.chkEnableWaterRemoval.Checked;

      }
      catch (Exception exception)
      {
        // The caller gets no sign that the copy stopped part way.
        LogUtility.LogError(exception);
      }
    }

    /// <summary>
    /// Sets and configures the data in the object to the dialog
    /// </summary>
    /// <param name="dataInfo">The data info.</param>
    public override void SetData(TriPlusIIMethodData dataInfo)
    {
      try
      {
        #region validate parameter

        // The finally block still runs on this early return, so m_Init ends up false.
        if (dataInfo == null)
        {
          return;
        }

        #endregion

        // The flag stays true while the controls are filled, and the finally block clears it
        // whatever happens.
        this.m_Init = true;
        // The field has to be set before SetupUI, because SetupUIOnSyringVolume and
        // SetupUIOnDataChanged read m_dataInfo rather than the argument.
        this.m_dataInfo = dataInfo;
        this.SetupUI(dataInfo);


        TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;

        // Each value is cut to an int before it becomes text, which matches the whole-number
        // strings that Init loads. A stored 85.7 is passed to SetSelectedIndex as "85".
        this.SetSelectedIndex(ref this.cboSyringeTemperature, ((int)genericData.ItexSyringeTemperature).ToString());
        this.SetSelectedIndex(ref this.cboTrapPreCleaningTemp, ((int)genericData.ItexTrapPreCleaningTemp).ToString());
        // The int cast truncates here too, so a stored 4.9 shows as 4.
        this.intTextboxTrapPreCleaningTime.Value = (int)genericData.ItexTrapPreCleaningTime;
        this.SetSelectedIndex(ref this.cboTrapExtractionTemp, ((int)genericData.ItexTrapExtractionTemp).ToString());
        this.intTextboxTrapPurgeTime.Value = (int)genericData.ItexTrapPurgeTime;
        this.SetSelectedIndex(ref this.cboTrapPostCleaningTemp, ((int)genericData.ItexTrapPostCleaningTemp).ToString());
        this.intTextboxTrapPostCleaningTime.Value = (int)genericData.ItexTrapPostCleaningTime;
        this.SetSelectedIndex(ref this.cboInjectionSpeed, ((int)genericData.ItexInjectionSpeed).ToString());
        this.SetSelectedIndex(ref this.cboInjectorSpeed, ((int)genericData.ItexInjectorSpeed).ToString());
        this.SetSelectedIndex(ref this.cboInjectionDepth, ((int)genericData.ItexInjectionDepth).ToString());
        this.SetSelectedIndex(ref this.cboInjectionTemperature, ((int)genericData.ItexInjectionTemperature).ToString());
        this.chkEnableWaterRemoval.Checked = genericData.ItexEnableWaterRemoval;
        this.SetSelectedIndex(ref this.cboWaterRemovalTrapTemp, ((int)genericData.ItexWaterRemovalTrapTemp).ToString());
        this.intTextboxWaterPurgeTime.Value = (int)genericData.ItexWaterRemovalPurgeTime;
      }
      catch (Exception exception)
      {
        LogUtility.LogError(exception);
      }
      finally
      {
        this.m_Init = false;
      }
    }

    /// <summary>
    /// Determines whether the data has changed.
    /// </summary>
    /// <param name="dataInfo">The data Info object to compare the controls to.</param>
    /// <returns>
    /// <c>True</c> if the method has changed; otherwise, <c>False</c>.
    /// </returns>
    public override bool IsModified(TriPlusIIMethodData dataInfo)
    {
      #region validate parameter

      // A null object counts as unchanged.
      if (dataInfo == null)
      {
        return false;
      }
      #endregion

      try
      {
        TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;

        // The comparisons are exact. A stored 85.7, which SetData shows as "85", parses to 85 and
        // differs, so this returns true. Checking stops at the first difference, and later fields
        // are never parsed.
        if (Double.Parse(this.cboSyringeTemperature.Text) != genericData.ItexSyringeTemperature) return true;
        if (Double.Parse(this.cboTrapPreCleaningTemp.Text) != genericData.ItexTrapPreCleaningTemp) return true;
        if (Double.Parse(this.intTextboxTrapPreCleaningTime.Text) != genericData.ItexTrapPreCleaningTime) return true;
        if (Double.Parse(this.cboTrapExtractionTemp.Text) != genericData.ItexTrapExtractionTemp) return true;
        if (Double.Parse(this.intTextboxTrapPurgeTime.Text) != genericData.ItexTrapPurgeTime) return true;
        if (Double.Parse(this.cboTrapPostCleaningTemp.Text) != genericData.ItexTrapPostCleaningTemp) return true;
        if (Double.Parse(this.intTextboxTrapPostCleaningTime.Text) != genericData.ItexTrapPostCleaningTime) return true;
        if (Double.Parse(this.cboInjectionSpeed.Text) != genericData.ItexInjectionSpeed) return true;
        if (Double.Parse(this.cboInjectorSpeed.Text) != genericData.ItexInjectorSpeed) return true;
        if (Double.Parse(this.cboInjectionDepth.Text) != genericData.ItexInjectionDepth) return true;
        if (Double.Parse(this.cboInjectionTemperature.Text) != genericData.ItexInjectionTemperature) return true;
        // The check box is compared directly, with no parsing.
        if (this.chkEnableWaterRemoval.Checked != genericData.ItexEnableWaterRemoval) return true;
        if (Double.Parse(this.cboWaterRemovalTrapTemp.Text) != genericData.ItexWaterRemovalTrapTemp) return true;
        if (Double.Parse(this.intTextboxWaterPurgeTime.Text) != genericData.ItexWaterRemovalPurgeTime) return true;
      }
      catch (Exception exception)
      {
        // A field that cannot be parsed ends the check, and the panel then reports a change.
        LogUtility.LogError(exception);
        return true;
      }
      // Reached only when all fourteen checks above find equal values.
      return false;
    }

    /// <summary>
    /// Setups the user interface controls.
    /// </summary>
    /// <param name="dataInfo">The data information.</param>
    public override void SetupUI(TriPlusIIMethodData dataInfo)
    {
      try
      {
        #region validate parameter
        // A null object leaves the controls unchanged.
        if (dataInfo == null)
        {
          return;
        }
        #endregion

        TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;
 
        // Both setup steps read this.m_dataInfo, not the argument. SetData assigns that field
        // first, and if it is null here, the resulting exception is caught and logged below.
        this.SetupUIOnSyringVolume();

        //Last since it can override previous selections
        this.SetupUIOnDataChanged();
      }
      catch (Exception exception)
      {
        LogUtility.LogError(exception);
      }
    }

    /// <summary>
    /// Setups the UI based on the data information.
    /// </summary>
    protected override void SetupUIOnDataChanged()
    {
      // Reads the object stored by the most recent SetData call.
      TriPlusIIMethodData dataInfo = this.m_dataInfo;
    }

    #region private methods

    /// <summary>
    /// Inits the combobox lists
    /// </summary>
    private void Init()
    {
      // Each list comes from NumberGeneratorUtility.IntNumbers with a lower bound, an upper bound
      // and a step of 1. Clearing first keeps a repeated Init from adding the items twice.
      List<string> itexSyringeTemperatureList = NumberGeneratorUtility.IntNumbers(40, 150, 1);
      this.cboSyringeTemperature.Items.Clear();
      AddItemsToComboBox(ref cboSyringeTemperature, itexSyringeTemperatureList);

      List<string> itexTrapCleawningProList = NumberGeneratorUtility.IntNumbers(30, 150, 1);
      this.cboTrapExtractionTemp.Items.Clear();
      AddItemsToComboBox(ref cboTrapExtractionTemp, itexTrapCleawningProList);

      // One list feeds both the pre-cleaning and the post-cleaning temperature boxes.
      List<string> itexTrapTempList = NumberGeneratorUtility.IntNumbers(100, 350, 1);
      this.cboTrapPreCleaningTemp.Items.Clear();
      AddItemsToComboBox(ref cboTrapPreCleaningTemp, itexTrapTempList);
      this.cboTrapPostCleaningTemp.Items.Clear();
      AddItemsToComboBox(ref cboTrapPostCleaningTemp, itexTrapTempList);

      // These limits replace the zero minimum, maximum and default set in InitializeComponent. The
      // two cleaning times allow 0 to 86400 with defaults of 0 and 120, and the purge time allows
      // 0 to 600 with a default of 5.
      this.intTextboxTrapPreCleaningTime.MinValue = 0;
      this.intTextboxTrapPreCleaningTime.MaxValue = 86400;
      this.intTextboxTrapPreCleaningTime.DefaultValue = 0;
      this.intTextboxTrapPurgeTime.MinValue = 0;
      this.intTextboxTrapPurgeTime.MaxValue = 600;
      this.intTextboxTrapPurgeTime.DefaultValue = 5;
      this.intTextboxTrapPostCleaningTime.MinValue = 0;
      this.intTextboxTrapPostCleaningTime.MaxValue = 86400;
      this.intTextboxTrapPostCleaningTime.DefaultValue = 120;


      // The bounds 5 and 1000 make this the longest list in the control.
      List<string> itexInjectionSpeedList = NumberGeneratorUtility.IntNumbers(5, 1000, 1);
      this.cboInjectionSpeed.Items.Clear();
      AddItemsToComboBox(ref cboInjectionSpeed, itexInjectionSpeedList);

      List<string> itexInjectionTemperatureList = NumberGeneratorUtility.IntNumbers(50, 350, 1);
      this.cboInjectionTemperature.Items.Clear();
      AddItemsToComboBox(ref cboInjectionTemperature, itexInjectionTemperatureList);

      List<string> itexInjectionDepthList = NumberGeneratorUtility.IntNumbers(15, 35, 1);
      this.cboInjectionDepth.Items.Clear();
      AddItemsToComboBox(ref cboInjectionDepth, itexInjectionDepthList);

      List<string> itexInjectorSpeedList = NumberGeneratorUtility.IntNumbers(1, 100, 1);
      this.cboInjectorSpeed.Items.Clear();
      AddItemsToComboBox(ref cboInjectorSpeed, itexInjectorSpeedList);



      // Uses the same bounds as the syringe temperature but builds a separate list.
      List<string> itexWaterRemovalTrapTempList = NumberGeneratorUtility.IntNumbers(40, 150, 1);
      this.cboWaterRemovalTrapTemp.Items.Clear();
      AddItemsToComboBox(ref cboWaterRemovalTrapTemp, itexWaterRemovalTrapTempList);

      // Like the trap purge time, the water purge time allows 0 to 600, but its default is 60.
      this.intTextboxWaterPurgeTime.MinValue = 0;
      this.intTextboxWaterPurgeTime.MaxValue = 600;
      this.intTextboxWaterPurgeTime.DefaultValue = 60;

    }


    /// <summary>
    /// Setups the UI based on the syringe volume
    /// </summary>
    private void SetupUIOnSyringVolume()
    {
      // If m_dataInfo is null, this line throws, and SetupUI's handler logs the exception.
      TriPlusIIGenericData genericData = this.m_dataInfo.FirstInjectorData;
    }

    #endregion
  }
}
