using System.ComponentModel;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An electronic injection report within the Electronic Report of <see cref="IElectronicReport" />
    /// As a snapshot of the underlying <see cref="IInjection" /> the <see cref="IElectronicInjectionReportList" />
    /// is readonly
    /// </summary>
    public interface IElectronicInjectionReport : IDataItem, INotifyPropertyChanged, ISerializableBinaryData
    {
        /// <summary>
        /// Gets the injection report's XML report data.
        /// </summary>
        /// <value>The XML report data.</value>
        /// <remarks>
        /// This method is useful for serializing the data to other media or copying
        /// the data to the clipboard. For example, it can be serialized and transformed with XSLT.
        /// </remarks>
        string XmlData { get; }

        /// <summary>
        /// Gets the injection report data as a compressed Excel report.
        /// </summary>
        byte[] CompressedSpreadsheet { get; }

        /// <summary>
        /// Gets the per sequence incrementing item Id - starting at 1 for the first injection report
        /// </summary>
        int RelativeInjectionId { get; }
    }
}
