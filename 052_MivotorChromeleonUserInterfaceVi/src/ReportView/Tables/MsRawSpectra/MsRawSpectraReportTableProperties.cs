/*
 * Holds the settings of the MS raw spectra report table: an exact filter string, a flag for taking
 * noise reduction from the processing method, individual noise reduction settings, a spectrum
 * selection and a baseline correction flag. Each property setter stores a differing value and then
 * raises Changed, so listeners hear of every edit made through the properties. The serializer
 * works on the attributed private fields, with GetKnownTypes naming the concrete types behind the
 * interface-typed noise reduction member. WriteTo renders the values as nested formatted
 * categories. The legacy ReadXml maps numeric codes from an older XML layout onto the current
 * enums, writing straight into the fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
  /// <summary>Properties of the MsSpectrum report table</summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  internal class MsRawSpectraReportTableProperties : ICmFormattedSerializable, ICmExtensibleDataObject, ICM6Deserializable
  {
    #region Private definitions
    /// <summary>Detailled selection of the filtered spectra</summary>
    [CmDataMember(MemberName = "ExactFilterValue")]
    private string m_ExactFilterValue;
    /// <summary>Flag indicating whether the noise reduction of the processing method is used</summary>
    [CmDataMember(MemberName = "NoiseReductionFromProcessingMethod")]
    private bool m_NoiseReductionFromProcessingMethod;
    /// <summary>Noise reduction settings the table should use</summary>
    [CmDataMember(MemberName = "NoiseReduction", KnownType = typeof(MsNoiseReduction), SerializationType = typeof(MsNoiseReduction))]
    private IMsNoiseReduction m_NoiseReduction;
    /// <summary>Basic MsRawSpectrum selection of the filtered spectra</summary>
    [CmDataMember(MemberName = "SpctrumSelectionSettings", KnownType = typeof(MassSpectrumSelectionSettings), SerializationType = typeof(MassSpectrumSelectionSettings))]
    private MassSpectrumSelectionSettings m_SpectrumSelectionSettings;

    /// <summary>Flag indicating whether baseline correction is applied</summary>
    [CmDataMember(MemberName = "BaselineCorrection")]
    private bool m_BaselineCorrection;

    #endregion

    #region Public methods
    /// <summary>Constructor</summary>
    public MsRawSpectraReportTableProperties()
    {
      m_ExactFilterValue = string.Empty;
      // Noise reduction from the processing method and baseline correction both start switched on.
      m_NoiseReductionFromProcessingMethod = true;

      // The individual noise reduction object is created even though the processing method flag is
      // on, because WriteTo and ReadXml dereference it without a null check.
      m_NoiseReduction = new MsNoiseReduction();

      // Default selection is scan 1 to scan 1. PeakParameters must be set here too, since WriteTo
      // and ReadXml use its members directly.
      m_SpectrumSelectionSettings = new MassSpectrumSelectionSettings();
      m_SpectrumSelectionSettings.SelectionType = MassSpectrumSelectionType.ScanNumber;
      m_SpectrumSelectionSettings.ScanNumberStart = 1;
      m_SpectrumSelectionSettings.ScanNumberEnd = 1;
      m_SpectrumSelectionSettings.PeakParameters = new SelectPeakParameters();

      m_BaselineCorrection = true;
    }

    /// <summary>The exact filter value to use for spectrum selection</summary>
    public string ExactFilterValue
    {
      get { return m_ExactFilterValue; }
      set
      {
        // String != compares text, so assigning equal text raises no Changed event.
        if (value != m_ExactFilterValue)
        {
          m_ExactFilterValue = value;
          OnChanged();
        }
      }
    }

    /// <summary>Flag indicating whether noise reduction from processing method should be applied</summary>
    public bool NoiseReductionFromProcessingMethod
    {
      get { return m_NoiseReductionFromProcessingMethod; }
      set
      {
        if (value != m_NoiseReductionFromProcessingMethod)
        {
          m_NoiseReductionFromProcessingMethod = value;
          OnChanged();
        }

      }
    }

    /// <summary> Flag indicating whether baseline correction is applied</summary>
    public bool BaselineCorrection
    {
      get { return m_BaselineCorrection; }
      set
      {
        if (value != m_BaselineCorrection)
        {
          m_BaselineCorrection = value;
          OnChanged();
        }
      }
    }

    /// <summary>The noise reduction settings for the table</summary>
    public IMsNoiseReduction NoiseReduction
    {
      get { return m_NoiseReduction; }
      set
      {
        // This is a reference comparison on the interface, so a new object with identical settings
        // still counts as a change, while edits made inside the current object raise nothing.
        if (value != m_NoiseReduction)
        {
          m_NoiseReduction = value;
          this.OnChanged();
        }
      }
    }

    /// <summary>The spectrum selection for the table</summary>
    public MassSpectrumSelectionSettings SpectrumSelectionSettings
    {
      get { return m_SpectrumSelectionSettings; }
      set
      {
        // The casts to object force a reference comparison even if the type defines its own
        // equality operator. Replacing the instance always notifies, but mutating the held
        // instance in place does not.
        if ((object)value != (object)m_SpectrumSelectionSettings)
        {
          m_SpectrumSelectionSettings = value;
          this.OnChanged();
        }
      }
    }

    /// <summary>Called whenever one of the properties changes</summary>
    protected void OnChanged()
    {
      // Changed is a public delegate field rather than an event, so the null check is what keeps a
      // table without listeners from throwing.
      if (Changed != null)
      {
        Changed(this, EventArgs.Empty);
      }
    }

    /// <summary>Notification when one of the properties changes</summary>
    public EventHandler Changed;
    #endregion

    #region ICmFormattedSerializable interface

    /// <summary>Extension data object</summary>
    public CmExtensionDataObject ExtensionData { get; set; }


    /// <summary>Writes the settings to the formatted output</summary>
    /// <param name="target">Formatted output object</param>
    public void WriteTo(ICmFormattedSerializationTarget target)
    {
      // Peak Selection is nested inside the Spectra category, while MS Filter, Baseline Correction
      // and Noise Reduction are added directly under target. Numeric values use the invariant
      // culture so the text does not depend on the user's locale.
      ICmFormattedSerializationTarget category = target.AddSubObject("Spectra", this.GetType().Name);
      category.WriteProperty(Resources.FORMATTED_SELECT_SPECTRUM_BY, m_SpectrumSelectionSettings.SelectionType.ToString());
      category.WriteProperty(Resources.FORMATTED_RETENTION_TIME_START, m_SpectrumSelectionSettings.RetentionTimeStart.ToString(CultureInfo.InvariantCulture));
      category.WriteProperty(Resources.FORMATTED_RETENTION_TIME_END, m_SpectrumSelectionSettings.RetentionTimeEnd.ToString(CultureInfo.InvariantCulture));
      category.WriteProperty(Resources.FORMATTED_SCAN_NO_START, m_SpectrumSelectionSettings.ScanNumberStart.ToString(CultureInfo.InvariantCulture));
      category.WriteProperty(Resources.FORMATTED_SCAN_NO_END, m_SpectrumSelectionSettings.ScanNumberEnd.ToString(CultureInfo.InvariantCulture));

      ICmFormattedSerializationTarget category2 = category.AddSubObject("Peak Selection", this.GetType().Name);
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_MODE, m_SpectrumSelectionSettings.PeakParameters.Mode.ToString());
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_STRING_VALUE, m_SpectrumSelectionSettings.PeakParameters.Name);
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_NUMERIC_VALUE, m_SpectrumSelectionSettings.PeakParameters.Number.ToString(CultureInfo.InvariantCulture));
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_CONDITION, m_SpectrumSelectionSettings.PeakParameters.Condition);
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_RETENTION_TIME, m_SpectrumSelectionSettings.PeakParameters.RetentionTime.ToString(CultureInfo.InvariantCulture));
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_RETENTION_TIME_WINDOW, m_SpectrumSelectionSettings.PeakParameters.Window.ToString(CultureInfo.InvariantCulture));
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_RETENTION_TIME_WINDOW_INTERPRETATION,
        m_SpectrumSelectionSettings.PeakParameters.WindowInterpretation.ToString());
      category2.WriteProperty(Resources.FORMATTED_PEAK_SELECTION_COMPONENT_MATCH, m_SpectrumSelectionSettings.PeakParameters.ComponentMatch.ToString());

      // The filter string is written as stored, with no formatting.
      ICmFormattedSerializationTarget category3 = target.AddSubObject("MS Filter", this.GetType().Name);
      category3.WriteProperty(Resources.FORMATTED_EXACT_FILTER, m_ExactFilterValue);

      // The baseline correction category is added before the noise reduction one.
      ICmFormattedSerializationTarget category5 = target.AddSubObject("Baseline Correction", this.GetType().Name);
      category5.WriteYesNo(Resources.FORMATTED_USE_BASELINE_CORRECTION, m_BaselineCorrection);

      ICmFormattedSerializationTarget category4 = target.AddSubObject("Noise Reduction", this.GetType().Name);
      category4.WriteYesNo(Resources.FORMATTED_NOISE_REDUCTION_FROM_PROCESSING_METHOD, m_NoiseReductionFromProcessingMethod);
      // The individual noise settings are written whether or not the processing method flag is
      // set. Their threshold values use ToString without a culture.
      ICmFormattedSerializationTarget category4FromFlag = category4.AddSubObject("Individual Settings", this.GetType().Name);
      category4FromFlag.WriteProperty(Resources.FORMATTED_NOISE_REDUCTION, m_NoiseReduction.Mode.ToLocalizedString());
      category4FromFlag.WriteProperty(Resources.FORMATTED_FIXED_THRESHOLD, m_NoiseReduction.FixedThreshold.ToString());
      category4FromFlag.WriteProperty(Resources.FORMATTED_RELATIVE_THRESHOLD, m_NoiseReduction.RelativeThreshold.ToString());
}

    #endregion

    #region ICM6Deserializable interface
    /// <summary>ICM6 deserialization</summary>
    /// <param name="node">Xml node of this category</param>
    void ICM6Deserializable.ReadXml(XmlNode node)
    {
      // Only the first TableProps child is read; the break after its loop ends the scan. Values go
      // into the fields directly, bypassing the setters, so no Changed event fires while loading.
      foreach (XmlNode top in node.ChildNodes)
      {
        if (top.Name == "TableProps")
        {
          foreach (XmlNode child in top.ChildNodes)
          {
            if (child.Name == "SelSpec")
            {
              // Legacy codes 2 and 3 both map to Peak. Any other code leaves the current selection
              // type, the ScanNumber default for a freshly constructed object.
              int type = ReadXmlUtilities.GetInt(child, "SpectraSelectionType");
              switch (type)
              {
                case 0:
                  this.m_SpectrumSelectionSettings.SelectionType = MassSpectrumSelectionType.ScanNumber;
                  break;
                case 1:
                  this.m_SpectrumSelectionSettings.SelectionType = MassSpectrumSelectionType.RetentionTime;
                  break;
                case 2:
                  this.m_SpectrumSelectionSettings.SelectionType = MassSpectrumSelectionType.Peak;
                  break;
                case 3:
                  this.m_SpectrumSelectionSettings.SelectionType = MassSpectrumSelectionType.Peak;
                  break;
              }

              // Codes 1 and 2 both select ByNumber, and 4 selects the peak table number. An
              // unlisted code keeps the current mode.
              int type2 = ReadXmlUtilities.GetInt(child, "PeakSelectionType");
              switch (type2)
              {
                case 0:
                  this.m_SpectrumSelectionSettings.PeakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByRetentionTime;
                  break;
                case 1:
                  this.m_SpectrumSelectionSettings.PeakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByNumber;
                  break;
                case 2:
                  this.m_SpectrumSelectionSettings.PeakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByNumber;
                  break;
                case 3:
                  this.m_SpectrumSelectionSettings.PeakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByName;
                  break;
                case 4:
                  this.m_SpectrumSelectionSettings.PeakParameters.Mode = SelectPeakParameters.SelectPeakMode.ByPeakTableNumber;
                  break;
              }

              this.m_SpectrumSelectionSettings.PeakParameters.Name = ReadXmlUtilities.GetString(child, "PeakName");
              this.m_SpectrumSelectionSettings.PeakParameters.Number = ReadXmlUtilities.GetInt(child, "PeakIndex");
              // Peak numbers below 1 are raised to 1, so a stored 0 or -3 loads as peak 1.
              if (this.m_SpectrumSelectionSettings.PeakParameters.Number < 1)
                this.m_SpectrumSelectionSettings.PeakParameters.Number = 1;

              // Retention time and scan ranges are copied as read, with no check that start is not
              // after end.
              this.m_SpectrumSelectionSettings.RetentionTimeStart = ReadXmlUtilities.GetDouble(child, "RetentionStart");
              this.m_SpectrumSelectionSettings.RetentionTimeEnd = ReadXmlUtilities.GetDouble(child, "RetentionEnd");
              this.m_SpectrumSelectionSettings.ScanNumberStart = ReadXmlUtilities.GetInt(child, "ScanStart");
              this.m_SpectrumSelectionSettings.ScanNumberEnd = ReadXmlUtilities.GetInt(child, "ScanEnd");
            }
            else if (child.Name == "Filter")
            {
              // The exact filter text is taken from the Filter attribute of the Filter element.
              this.m_ExactFilterValue = ReadXmlUtilities.GetString(child, "Filter");
            }
            else if (child.Name == "Threshold")
            {
              // Type 0, 1 and 2 map to None, FixedThreshold and RelativeThreshold. Other values
              // keep the existing mode.
              int modeId = ReadXmlUtilities.GetInt(child, "Type");
              switch (modeId)
              {
                case 0:
                  this.m_NoiseReduction.Mode = MsNoiseReductionMode.None;
                  break;
                case 1:
                  this.m_NoiseReduction.Mode = MsNoiseReductionMode.FixedThreshold;
                  break;
                case 2:
                  this.m_NoiseReduction.Mode = MsNoiseReductionMode.RelativeThreshold;
                  break;
              }
              // Both thresholds are loaded whatever mode was selected. The fixed threshold comes
              // from the NumNeedles integer.
              this.m_NoiseReduction.RelativeThreshold.Value = ReadXmlUtilities.GetDouble(child, "RelIntensity");
              this.m_NoiseReduction.FixedThreshold.Value = ReadXmlUtilities.GetInt(child, "NumNeedles");
            }

          }
          // Stops after the first TableProps element, so later ones are ignored.
          break;
        }
      }
    }
    #endregion

    /// <summary>
    /// Cache for GetKnownTypes. It stays null until the first call.
    /// </summary>
    private static List<Type> s_KnownTypeList;

    /// <summary>
    /// Named in the CmDataContract attribute by string, so renaming this method breaks that link.
    /// The list is built on the first call and the same instance is returned afterwards.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>
        {
          typeof(MsNoiseReduction),
          typeof(MassSpectrumSelectionSettings)
        };
      }

      return s_KnownTypeList;
    }
  }
}
