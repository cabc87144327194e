#region using
using System;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using System.Text;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Settings for exporting channel raw data in raw file format, with an option to include sequence
  /// data.
  /// </summary>
  [CmDataContract]
  class RawFormatExportParameters : ExportParameters, IRawFormatExportParameters
  {
    #region Constants
    public const string
      PropertyExportSequenceData = "ExportSequenceData";
    #endregion

    #region Member variables
    [CmDataMember(MemberName = PropertyExportSequenceData)]
    private bool m_ExportSequenceData;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructs a new instance based on a given comma <see cref = "IExportSettings" />
    /// </summary>
    /// <param name = "exportSettings">The export settings (FileName, Folder)</param>
    public RawFormatExportParameters(IExportSettings exportSettings) : base(exportSettings)
    {
      // Create default file name formula.
      StringBuilder builder = new StringBuilder();
      builder.AppendFormat("{{{0}.{1}}}", "injection", "name");
      // The default formula is "{injection.name}_{injection.number;"00"}"; the "00" format pads
      // the number to two digits, so injection 7 gives a name ending in "_07".
      builder.AppendFormat("_{{{0}.{1};\"00\"}}", "injection", "number");
      FileNameFormula = builder.ToString();
      m_ExportSequenceData = true;
      Modified = false;
    }
    #endregion
    
    #region Public methods
    /// <summary>
    /// Make sure that only raw data is exported if it is for the correct channel.
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public bool MayExport(string channel)
    {
      // Only the channel of the current report context may be exported; any other channel name
      // returns false.
      return (ExportSettings.ReportDefinition.Environment.Context.ChannelContextData.ChannelName == channel);
    }

    /// <summary>
    /// Check if a given injection has MS data.
    /// </summary>
    /// <param name="injection"></param>
    /// <returns></returns>
    public bool MayExportMSData(IInjection injection)
    {
      // True as soon as any raw item has an MS detector; no items means false.
      foreach (IMSRawItem msRawItem in injection.MSRawItems)
      {
        if (msRawItem.HasMSDetector)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Update this report data set from another one.
    /// </summary>
    /// <param name="exportParameters"></param>
    public override void Update(IExportParameters exportParameters)
    {
      base.Update(exportParameters);

      var parameters = exportParameters as IRawFormatExportParameters;
      if (parameters == null)
      {
        throw new ArgumentException("Wrong parameter");
      }

      ExportSequenceData = parameters.ExportSequenceData;
    }
    #endregion

    #region Public properties
    /// <summary>
    /// Indicates if 3D data from a chromatography data source (sequence) should be
    /// exported or not.
    /// </summary>
    public bool ExportSequenceData
    {
      get { return m_ExportSequenceData; }
      set
      {
        if (!Equals(m_ExportSequenceData, value))
        {
          m_ExportSequenceData = value;
          Modified = true;
          NotifyPropertyChanged(PropertyExportSequenceData);
        }
      }
    }

    /// <summary>
    /// Has this data set been modified?
    /// </summary>
    public bool Modified
    {
      get { return IsModified; }
      set { IsModified = value; }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Get the file extension for the exported file.
    /// </summary>
    public override string FileExtension
    {
      get { return "raw"; }
    }

    /// <summary>
    /// Implementation of the IClonable interface
    /// </summary>
    /// <returns>A clone of this instance of class <see cref = "RawFormatExportParameters" /></returns>
    public override object Clone()
    {
      // Cloning is a serialize-and-read round trip into a freshly built instance, the same as for
      // the cmbx parameters.
      CmDataWriter writer = new CmDataWriter();
      writer.Target.WriteObject(typeof(RawFormatExportParameters).Name, this);
      CmDataReader reader = new CmDataReader(writer.XmlDocument, new Type[] { typeof(RawFormatExportParameters) });

      IRawFormatExportParameters cloneClone = new RawFormatExportParameters(ExportSettings);
      reader.Source.ReadObject(typeof(RawFormatExportParameters).Name, cloneClone);
      return cloneClone;
    }

    /// <summary>
    /// This method is implemented in order to satisfy the inherited abstract
    /// method from ExportParameters. It should actually never be called 
    /// since the serializer here uses ReadFrom and WriteTo, as the
    /// rest of the Chromeleon 6.8 export parameter implementations.
    /// </summary>
    /// <param name="node"></param>
    public override void ReadXml(XmlNode node)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Write to a Cm6FormattedSerializationTarget.
    /// </summary>
    /// <param name="target">The target to write to.</param>
    public override void WriteTo(ICmFormattedSerializationTarget target)
    {
      target.WriteProperty(Resources.ExportParameters_FileNameFormula_DisplayName, FileNameFormula);
      target.WriteProperty(Resources.RAWFormatExportParameters_ExportSequenceData_DisplayName, ExportSequenceData.ToString());
    }
    #endregion
  }
}
