using System;
using System.ServiceModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Print
{
    /// <summary>
    /// Addresses of print services and printers, and the client channel to a print service.
    /// </summary>
    public static class PrintServiceHelper
    {
        /// <summary>The port the print service listens on.</summary>
        public const int PrintServicePort = 5350;

        private const string PrintServicePath = "PrintService";

        /// <summary>The address of the print service on <paramref name="host"/> (this computer where null).</summary>
        public static Uri CreateAddress(string host)
        {
            return CreateAddress(host, null);
        }

        /// <summary>The address of a printer of the print service on <paramref name="host"/> (the service itself where the printer is null).</summary>
        public static Uri CreateAddress(string host, string printer)
        {
            string path = string.IsNullOrEmpty(printer) ? PrintServicePath : PrintServicePath + "/" + Uri.EscapeDataString(printer);
            return new UriBuilder(Uri.UriSchemeNetTcp, string.IsNullOrEmpty(host) ? UriHelper.NetworkAppropriateLocalHostName : host, PrintServicePort, path).Uri;
        }

        /// <summary>A client of the print service at <paramref name="address"/>.</summary>
        public static IPrintServiceServer CreatePrintServiceChannel(Uri address)
        {
            var factory = new ChannelFactory<IPrintServiceServer>(BindingFactory.CreateBinding(address.ToString()), new EndpointAddress(address));
            return factory.CreateChannel();
        }
    }
}
