/*
 * Reports one formatted method data block. It writes the block's long display name as a section
 * header. It then parses the block's formatted XML string into a serialization source and hands it
 * to FormattedDataTextReport on the same target, so the block's top-level properties appear right
 * under the header, unindented.
 */
using System.IO;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.FormattedData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  class MethodDataBlockTextReport : ITextReport
  {
    public MethodDataBlockTextReport(IFormattableMethodDataBlock dataBlock)
    {
      DataBlock = dataBlock;
    }

    public IFormattableMethodDataBlock DataBlock { get; private set; }

    public void WriteReport(TextReportTarget target)
    {
      target.WriteSectionHeader(DataBlock.TypeLongDisplayName);
      StringReader reader = new StringReader(DataBlock.FormattedXmlData);
      var source = CmFormattedDataReader.CreateReaderFromStream(reader, false);
      var report = new FormattedDataTextReport(source.Source);
      report.WriteReport(target);
    }
  }
}
