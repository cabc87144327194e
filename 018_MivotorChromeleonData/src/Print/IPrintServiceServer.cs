using System.Collections.Generic;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.PrintServer;

namespace Mivotor.Chromeleon.Data.Print
{
    /// <summary>
    /// The print service of a computer: the printers installed there and the ones it offers to the
    /// domain under an alias.
    /// </summary>
    [ServiceContract]
    public interface IPrintServiceServer
    {
        /// <summary>The printers installed on the print service's computer.</summary>
        [OperationContract]
        IEnumerable<PrinterInfo> GetInstalledPrinters();

        /// <summary>The printers offered under an alias, by their key.</summary>
        [OperationContract]
        Dictionary<string, PrinterInfo> GetSharedPrinters();

        /// <summary>Offers the printer <paramref name="name"/> under <paramref name="alias"/>, or moves the alias to it; false where that fails.</summary>
        [OperationContract]
        bool AddEditPrinterAlias(string alias, string name);

        /// <summary>Stops offering the printer of the alias; false where there is none.</summary>
        [OperationContract]
        bool RemovePrinterAlias(string alias);
    }
}
