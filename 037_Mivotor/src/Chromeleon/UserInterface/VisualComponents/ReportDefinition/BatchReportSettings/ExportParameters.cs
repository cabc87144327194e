using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Serialization;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    #region GAML Export Parameters
    [CmDataContract]
    internal class GAMLExportParameters : ResultExportParameters, IGAMLExportParameters
    {
        #region Constants
        public const string PropertyInjectionList = "InjectionList";
        public const string PropertyDataDefinitionFileName = "DataDefinitionFileName";
        public const string PropertyUseFixedChannel = "UseFixedChannel";
        public const string PropertyFixedChannelList = "FixedChannelList";
        #endregion
        #region Private Members
        [CmDataMemberAttribute(MemberName = PropertyInjectionList)]
        private List<IInjection> m_InjectionList;
        [CmDataMemberAttribute(MemberName = PropertyDataDefinitionFileName)]
        private string m_DataDefinitionFileName;
        // GAML and AnDI export can only export a single channel at a time
        // because this format is singlechannel and the export is implemented like this
        // for performance reasons - we do not want single injection information to be loaded
        // multiple times.
        [CmDataMemberAttribute(MemberName = PropertyUseFixedChannel)]
        private bool m_UseFixedChannel;
        [CmDataMemberAttribute(MemberName = PropertyFixedChannelList)]
        private List<string> m_FixedChannelList; //This can only be at the moment a single channel but could be extended to multileachannel in future, so keep in mind to transform this to a string
        #endregion
        #region Constructor
        /// <summary>
        /// Creates a new instance of a GAmlExportParameters class.
        /// </summary>
        public GAMLExportParameters(IExportSettings exportSettings)
            : base(exportSettings)
        {
            // Add standard file name formula
            // Exporting normally maximal to save time for the user and not effect testing time 
            // really for GAML and AnDI export we recommend selecting only the 1. Sheet if possible!
            this.FileNameFormula = "{seq.name}";

            // Adds the single "GAML Export" sheet setup only if the collection lacks one; WriteTo
            // reads conditions from this sheet name alone.
            if (!this.SheetSetupCollection.Contains("GAML Export"))
            {
                var sheet = new SheetDescription(null) { Name = "GAML Export" };

                var collection = new SetupCollection<ISheetSetup>();
                var setup = new SheetSetup(sheet, exportSettings.ExportMode);
                collection.Insert(collection.Count, setup);
                this.SheetSetupCollection = collection;
            }
            // Reset after the defaults are set, so a fresh instance does not count as modified.
            this.Modified = false;
        }
        #endregion
        #region IGAMLExportParameters Member
        public string DataDefinitionFileName
        {
            get
            {
                return m_DataDefinitionFileName;
            }
            set
            {
                if (m_DataDefinitionFileName != value)
                {
                    m_DataDefinitionFileName = value;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyDataDefinitionFileName);
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of injections.
        /// </summary>
        public IList<IInjection> InjectionList
        {
            get
            {
                return m_InjectionList;
            }
            set
            {
                if (!Equals(m_InjectionList, value))
                {
                    // A list that is not a List<IInjection> is stored as null, while the change is
                    // still reported.
                    m_InjectionList = value as List<IInjection>;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyInjectionList);
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag, indicating whether exports are limited to a fixed character set, or any characters
        /// are exported if apparent in the text.
        /// </summary>
        public bool UseFixedChannel
        {
            get { return m_UseFixedChannel; }
            set
            {
                if (m_UseFixedChannel != value)
                {
                    m_UseFixedChannel = value;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyUseFixedChannel);
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of channels which exports are limited to.
        /// </summary>
        public IList<string> FixedChannelList
        {
            get { return m_FixedChannelList; }
            set
            {
                if (!Equals(m_FixedChannelList, value))
                {
                    // The same cast applies: any IList that is not a List<string> ends up stored
                    // as null.
                    m_FixedChannelList = value as List<string>;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyFixedChannelList);
                }
            }
        }
        #endregion

        #region public members

        public override void Update(IExportParameters exportParameters)
        {
            base.Update(exportParameters);

            IGAMLExportParameters parameters = exportParameters as IGAMLExportParameters;
            if (parameters == null)
            {
                throw new ArgumentException("Wrong parameter");
            }
            this.UseFixedChannel = parameters.UseFixedChannel;
            this.FixedChannelList = parameters.FixedChannelList;
            this.DataDefinitionFileName = parameters.DataDefinitionFileName;
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.ExportParameters_FileNameFormula_DisplayName, this.FileNameFormula);
            target.WriteProperty(Resources.GAMLResultExportParameters_DataDefinitionFile_DisplayName, this.DataDefinitionFileName);
            target.WriteProperty(Resources.TextRawDataExportParameters_UseFixedChannel_DisplayName, UseFixedChannel.ToString(CultureInfo.CurrentCulture));
            // Write channels if the list is valid - ToString does do something different so this solution was needed.
            string fixedChannelListString = string.Empty;
            if (FixedChannelList != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string channel in FixedChannelList)
                {
                    sb.Append(channel);
                    // IndexOf finds the first occurrence, so with a duplicate name the separator
                    // is decided by its first position; for ["A","B","A"] the result is "A, BA".
                    if (FixedChannelList.IndexOf(channel) < FixedChannelList.Count - 1)
                    {
                        sb.Append(", ");
                    }
                }
                fixedChannelListString = sb.ToString();
            }
            target.WriteProperty(Resources.TextRawDataExportParameters_FixedChannels_DisplayName, fixedChannelListString);
            // === Setups ===
            foreach (ISheetSetup sheetSetup in this.SheetSetupCollection)
            {
                if (string.CompareOrdinal(sheetSetup.Name, "GAML Export") == 0)
                {
                    // The current sheet of this loop is the only sheet that is used for GAML/AnDI export
                    // We need to write the condition for repeated peaks or single peaks or each peaks
                    // because they are used at export time !!!!
                    WriteConditionsTo(target, sheetSetup.Condition);
                }
            }
        }

        /// <summary>
        /// Only the first matching condition kind is written, in the order each injection,
        /// injection type, extended type, query; if none applies, nothing is written.
        /// </summary>
        static void WriteConditionsTo(ICmFormattedSerializationTarget target, SetupCondition condition)
        {
            if (condition.EachInjection)
            {
                target.WriteProperty(
                    Resources.ExportParameters_InjectionCondition_DisplayName,
                    Resources.SheetSetupCondition_EachInjection_DisplayName);
            }
            else if (condition.InjectionTypeCondition.InjectionTypes != InjectionTypes.None)
            {
                target.WriteProperty(
                    Resources.ExportParameters_InjectionCondition_DisplayName,
                    condition.InjectionTypeCondition.WriteInjectionTypes());
            }
            else if (condition.ExtendedInjectionTypeCondition.ExtendedCondition != ExtendedCondition.None)
            {
                target.WriteProperty(
                    Resources.ExportParameters_InjectionCondition_DisplayName,
                    condition.ExtendedInjectionTypeCondition.WriteExtendedInjectionTypes());
            }
            else if (condition.InjectionQueryCondition.Enabled)
            {
                string queryText = string.Empty;
                if (condition.InjectionQueryCondition.InjectionQuery != null)
                {
                    queryText = condition.InjectionQueryCondition.InjectionQuery.ToString();
                }

                target.WriteProperty(
                    Resources.ExportParameters_InjectionCondition_DisplayName,
                    queryText);
            }
        }
        #endregion

        #region IExportParameters Member
        public bool Modified
        {
            get
            {
                return this.IsModified;
            }
            set
            {
                this.IsModified = value;
            }
        }
        #endregion

        #region ResultExportParameters
        public override string FileExtension
        {
            get { return "gaml"; }
        }

        public override object Clone()
        {
            // Clone by serialize to DataResources in memory and read it back into a new instance.
            var dataWriter = new CmDataWriter();
            dataWriter.Target.WriteObject(typeof(GAMLExportParameters).Name, this);

            var dataReader = new CmDataReader(dataWriter.XmlDocument, new[] { typeof(GAMLExportParameters) });
            // Both GAML and AnDI use this Clone, so the destination type is picked from
            // FileExtension: "gaml" gives GAML, anything else (AnDI's "cdf") gives AnDI.
            IResultExportParameters destination = string.CompareOrdinal(FileExtension, "gaml") == 0 ? (IResultExportParameters)new GAMLExportParameters(ExportSettings) : new AnDIExportParameters(ExportSettings);
            dataReader.Source.ReadObject<IResultExportParameters>(typeof(GAMLExportParameters).Name, destination, true);
            return destination;
        }
        #endregion

        /// <summary>
        /// Exports only the channel currently set in the report context, matched by exact name.
        /// </summary>
        public bool MayExport(string channel)
        {
            return this.ExportSettings.ReportDefinition.Environment.Context.ChannelContextData.ChannelName == channel;
        }
    }
    #endregion
    
    #region AnDI Export Parameters

    [CmDataContract]
    internal class AnDIExportParameters : GAMLExportParameters
    {
        #region Constructor
        /// <summary>
        /// Creates a new instance of a AnDIExportParameters class.
        /// </summary>
        public AnDIExportParameters(IExportSettings exportSettings)
            : base(exportSettings)
        {
            // Add default value for filename formula with extended injection, chm name
            // and channel info
            StringBuilder fileNameFormula = new StringBuilder();
            // Doubled braces emit literal braces, giving
            // {injection.name}_{injection.number;"00"}_{chm.channel}.
            fileNameFormula.AppendFormat("{{{0}.{1}}}", "injection", "name");
            fileNameFormula.AppendFormat("_{{{0}.{1};\"00\"}}", "injection", "number");
            fileNameFormula.AppendFormat("_{{{0}.{1}}}", "chm", "channel");
            this.FileNameFormula = fileNameFormula.ToString();
            this.Modified = false;
        }
        #endregion

        #region ResultExportParameters
        public override string FileExtension
        {
            get { return "cdf"; }
        }
        #endregion
    }
    #endregion

    #region Excel Export Parameters

    [CmDataContract]
    internal class ExcelResultExportParameters : ResultExportParameters
    {
        #region Constructor
        /// <summary>
        /// Creates a new instance of an ExcelResultExportParameters class.
        /// </summary>
        public ExcelResultExportParameters(IExportSettings exportSettings)
            : base(exportSettings)
        {
            // Add default value for filename formula with extended injection name and number
            this.FileNameFormula = "{seq.name\\injection.name}";
            // But now this is not modified - because we read only whats written and here we have default values
            this.IsModified = false;
        }
        #endregion

        #region ResultExportParameters
        public override string FileExtension
        {
            get { return "xls"; }
        }
        #endregion

        internal override void SetExportMode(ExecutionMode mode)
        {
            base.SetExportMode(mode);
            // In summary mode every sheet setup is switched on.
            if(mode == ExecutionMode.Summary)
            {
                foreach(ISheetSetup sheetSetup in this.SheetSetupCollection)
                {
                    ((ISetup)sheetSetup).IsActive = true;
                }
            }
        }

        /// <summary>
        /// Reads the contents of this object from the XmlNode
        /// This function is needed to read a chm file from Chromeleon 6.8
        /// </summary>
        public override void ReadXml(System.Xml.XmlNode node)
        {
            // Flags and sheet names are matched by position: the flag for a sheet sits at the
            // index of its first occurrence in SheetList. A flag list shorter than the sheet list
            // throws.
            lock (this)
            {
                // Read flags
                IList<bool> flagList = new List<bool>();
                XmlNodeList flagChildren = node.SelectNodes("ExportFlags/Flag");
                foreach (System.Xml.XmlNode child in flagChildren)
                {
                    bool flag = Convert.ToBoolean(Convert.ToInt32(child.InnerText, CultureInfo.InvariantCulture));
                    flagList.Add(flag);
                }

                IList<string> sheetNameList = new List<string>();
                XmlNodeList sheetNameChildren = node.SelectNodes("SheetList/Sheet"); 
                foreach (System.Xml.XmlNode child in sheetNameChildren)
                {
                    sheetNameList.Add(child.InnerText);
                }

                // Apply old sheet activation flags to new sheet setup model.
                foreach (string name in sheetNameList)
                {
                    // Sheet names without a setup in the collection are skipped.
                    if (this.SheetSetupCollection.Contains(name))
                    {
                        ISheetSetup setup = this.SheetSetupCollection[name];
                        bool isActive = flagList[sheetNameList.IndexOf(name)];
                        ((ISetup)setup).IsActive = isActive;

                        // 6.8 is not able to handle multiple conditions, so we reset the condition here.
                        ((ISetup)setup).Condition = new SetupCondition();
                        ((ISetup)setup).IsModified = false;
                    }
                }
            }
        }

        public override object Clone()
        {
            // Clone by serialize to DataResources in memory and read it back into a new instance.
            var dataWriter = new CmDataWriter();
            // The same define is added on writer and reader so members guarded by CloneCondition
            // are written and read back in the copy.
            dataWriter.Conditions.AddDefine("CloneCondition", "CloneCondition");
            dataWriter.Target.WriteObject(typeof(ExcelResultExportParameters).Name, this);

            var dataReader = new CmDataReader(dataWriter.XmlDocument, new[] { typeof(ResultExportParameters) });
            dataReader.Conditions.AddDefine("CloneCondition", "CloneCondition");
            IResultExportParameters destination = new ExcelResultExportParameters(ExportSettings);
            dataReader.Source.ReadObject<IResultExportParameters>(typeof(ExcelResultExportParameters).Name, destination, true);
            return destination;
        }
    }

    #endregion
}
