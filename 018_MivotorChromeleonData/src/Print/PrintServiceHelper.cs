using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml;
using Mivotor.Chromeleon.Common.PrintServer;
using Mivotor.Common.Serialization;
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
            var factory = new ChannelFactory<IPrintServiceServer>(CreateBinding(address), new EndpointAddress(address));
            return factory.CreateChannel();
        }

        /// <summary>
        /// The binding of the print service's address. Mono's transaction flow element leaves a completed transaction
        /// scope on the thread that opens a host or calls through the channel (the data layer then refuses that thread's
        /// next vault operation); the contract flows no transactions, so on Mono the binding goes without it.
        /// </summary>
        private static System.ServiceModel.Channels.Binding CreateBinding(Uri address)
        {
            System.ServiceModel.Channels.Binding binding = BindingFactory.CreateBinding(address.ToString());
            if (Type.GetType("Mono.Runtime") == null)
                return binding;
            var elements = binding.CreateBindingElements();
            elements.Remove<System.ServiceModel.Channels.TransactionFlowBindingElement>();
            return new System.ServiceModel.Channels.CustomBinding(elements);
        }

        /// <summary>The host of the print service on this computer, open at its address.</summary>
        public static ServiceHost CreatePrintServiceHost(IPrintServiceServer server)
        {
            Uri address = CreateAddress(null);
            var host = new ServiceHost(server);
            host.AddServiceEndpoint(typeof(IPrintServiceServer), CreateBinding(address), address);
            host.Open();
            return host;
        }

        /// <summary>
        /// The printer the print service of this computer offers under <paramref name="alias"/> (the alias itself
        /// where the service offers none of that name).
        /// </summary>
        public static string GetRealPrinterNameFromAlias(this string alias)
        {
            IPrintServiceServer service = CreatePrintServiceChannel(CreateAddress(null));
            try
            {
                Dictionary<string, PrinterInfo> printers = service.GetSharedPrinters();
                PrinterInfo printer;
                return printers != null && printers.TryGetValue(alias, out printer) ? printer.Name : alias;
            }
            finally
            {
                ((IClientChannel)service).Abort();
            }
        }

        /// <summary>
        /// The printer alias the sequence's report prints to: the printer that the print settings stored with the
        /// report definition name, where the print service of this computer offers a printer under that name (an
        /// alias it resolves through <see cref="GetRealPrinterNameFromAlias"/>); null where the print settings name
        /// no printer, the service offers none of that name or no print service runs on this computer.
        /// </summary>
        public static string GetPriorityPrinterAlias(this ISequence sequence, IReportDefinition reportDefinition)
        {
            if (sequence == null)
                throw new ArgumentNullException("sequence");
            if (reportDefinition == null)
                throw new ArgumentNullException("reportDefinition");
            string printerName = null;
            XmlDocument xml = reportDefinition.XmlData;
            if (xml != null && xml.DocumentElement != null)
            {
                // Written as the report definition writes itself (ReportDefinition/PrintSettings); a version 6
                // definition has no such element and names no printer.
                ICmSerializationSource printSettings = new CmDataReader(xml).Source.GetSubSource("ReportDefinition", false);
                printSettings = printSettings == null ? null : printSettings.GetSubSource("PrintSettings", false);
                if (printSettings != null)
                    printSettings.ReadString("PrinterName", out printerName, false);
            }
            if (string.IsNullOrEmpty(printerName))
                return null;
            IPrintServiceServer service = null;
            try
            {
                service = CreatePrintServiceChannel(CreateAddress(null));
                Dictionary<string, PrinterInfo> printers = service.GetSharedPrinters();
                return printers != null && printers.ContainsKey(printerName) ? printerName : null;
            }
            catch (Exception e) when (e is EndpointNotFoundException || e is SocketException)
            {
                // No print service listens on this computer (Mono's transport refuses the connection as it is made).
                return null;
            }
            finally
            {
                if (service != null)
                    ((IClientChannel)service).Abort();
            }
        }

        /// <summary>
        /// Starts the report manager (the program beside this one that reports the injections of a sequence as
        /// they end) for the sequence; where asked, waits until it ends.
        /// </summary>
        public static void CreateReportManager(Uri sequenceUri, bool waitForExit)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Brimerel.Chromeleon.ReportManager.exe");
            using (Process process = Process.Start(new ProcessStartInfo(program, "\"" + sequenceUri + "\"") { UseShellExecute = false }))
            {
                if (waitForExit)
                    process.WaitForExit();
            }
        }
    }
}
