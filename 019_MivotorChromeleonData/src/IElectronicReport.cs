using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An electronic report representing everything associated with a particular <see cref="ReportScheme"/> under
    /// review or for electronic signing
    /// The <see cref="IElectronicInjectionReport"/> collection is snapshot of the sequence injections.
    /// </summary>
    public interface IElectronicReport : IParentItem, ISignableItem
    {
        /// <summary>
        /// Gets and sets the injection report's XML report data.
        /// </summary>
        /// <value>The XML report data.</value>
        /// <remarks>
        /// This method is useful for serializing the data to other media or copying
        /// the data to the clipboard. For example, it can be serialized and transformed with XSLT.
        /// </remarks>
        string XmlData { get; set; }

        /// <summary>
        /// Gets the last transaction log entry for <see cref="ReportScheme"/> updates to the injection report
        /// </summary>
        ITransactionLogEntry LastReportUpdateLogEntry { get; }

        /// <summary>
        /// Gets the per injection electronic report's Injection Reports
        /// </summary>
        IElectronicInjectionReportList InjectionReports { get; }

        /// <summary>
        /// Gets a value indicating whether this instance's last status update time is after the underlying dataset's
        /// last status update time. 
        /// </summary>
        bool IsUpToDate { get; }
    }
}
