/*
 * Holds the PDF-specific result export options, compression and font embedding, on top of the
 * shared result export settings. It moves these options between several forms. Clone makes a deep
 * copy by a serializer round trip, ReadXml loads a legacy XML node, and Update copies from another
 * parameter object. WriteTo emits display-name and value pairs. The property setters mark the
 * object modified and raise change notification only when a value really changes.
 */
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System;
using System.Globalization;
using System.Xml;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    [CmDataContract]
    internal class PDFResultExportParameters : ResultExportParameters, IPDFResultExportParameters
    {
        /// <summary>
        /// These names serve both as the serialized member names and as the names passed to
        /// NotifyPropertyChanged.
        /// </summary>
        public const string PropertyUseCompression = "UseCompression";
        public const string PropertyFontEmbedding = "FontEmbedding";

        [CmDataMember(MemberName = PropertyUseCompression)]
        private bool m_UseCompression;
        [CmDataMember(MemberName = PropertyFontEmbedding)]
        private bool m_FontEmbedding;

 
        public PDFResultExportParameters(IExportSettings exportSettings) :base(exportSettings)
        {
            // IsModified is reset after the default formula is assigned, so a new instance is not
            // reported as changed.
            FileNameFormula = "{seq.name}";
            IsModified = false;
        }

        public override string FileExtension
        {
            get { return "pdf"; }
        }

        public override object Clone()
        {
            // The object is copied by writing it to XML and reading it back into a new instance
            // that shares the same ExportSettings. Writer and reader both define CloneCondition so
            // that the same members take part on both sides.
            var writer = new CmDataWriter();
            writer.Conditions.AddDefine("CloneCondition", "CloneCondition");
            writer.Target.WriteObject(typeof(PDFResultExportParameters).Name, this);
            var reader =  new CmDataReader(writer.XmlDocument, new []{typeof(PDFResultExportParameters)});
            reader.Conditions.AddDefine("CloneCondition", "CloneCondition");
            IPDFResultExportParameters result = new PDFResultExportParameters(ExportSettings);
            reader.Source.ReadObject(typeof(PDFResultExportParameters).Name, result, true);
            return result;
        }

        public override void ReadXml(XmlNode node)
        {
            lock (this)
            {
                // The legacy attribute is named "Compression" and holds an integer, so "0" gives
                // false and any other number gives true. The fields are set directly here, so
                // neither IsModified nor change notifications are raised.
                this.m_UseCompression = Convert.ToBoolean(Convert.ToInt32(node.Attributes["Compression"].Value, CultureInfo.InvariantCulture));
                this.m_FontEmbedding = Convert.ToBoolean(Convert.ToInt32(node.Attributes[PropertyFontEmbedding].Value, CultureInfo.InvariantCulture));
                XmlNodeList xmlNodeList = node.SelectNodes("PrintSheetSetups/Setup");
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    string name = xmlNode.Attributes["SheetName"].Value;
                    ISheetSetup item = this.SheetSetupCollection[name];
                    item.ReadXml(xmlNode);
                }
            }
        }

        /// <summary>
        /// Copies the settings of the given export parameters.
        /// </summary>
        public override void Update(IExportParameters exportParameters)
        {
            // The base update runs first, so a wrong argument type throws only after the shared
            // settings have already been copied.
            base.Update(exportParameters);
            var updateExclusive = exportParameters as IPDFResultExportParameters;
            if (updateExclusive == null)
                throw new ArgumentException("Wrong type");
            // Assigning through the properties marks the object modified and notifies listeners
            // for each value that differs.
            FontEmbedding = updateExclusive.FontEmbedding;
            UseCompression = updateExclusive.UseCompression;
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            // Resource display names and current-culture formatting make this output
            // human-readable rather than reloadable.
            target.WriteProperty(Properties.Resources.PDFResultExportParameters_UseCompression_DisplayName, UseCompression.ToString(CultureInfo.CurrentCulture));
            target.WriteProperty(Properties.Resources.PDFResultExportParameters_FontEmbedding_DisplayName, FontEmbedding.ToString(CultureInfo.CurrentCulture));
        }


        public bool UseCompression
        {
            get { return m_UseCompression; }
            set
            {
                if (m_UseCompression != value)
                {
                    m_UseCompression = value;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyUseCompression);
                }
            }
        }

        public bool FontEmbedding
        {
            get { return m_FontEmbedding; }
            set
            {
                if (m_FontEmbedding != value)
                {
                    m_FontEmbedding = value;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyFontEmbedding);
                }
            }
        }

       
    }
}
