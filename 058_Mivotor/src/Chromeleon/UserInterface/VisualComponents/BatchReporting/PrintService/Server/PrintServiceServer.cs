using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Timers;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.PrintServer;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Print;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Controls.SpreadsheetControl;
using log4net;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.PrintService.Server
{
    /// <summary>
    /// A single instance with concurrent calls shares m_Printers across all WCF requests and the
    /// publish timer, so it is only used under a lock on it.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
    public class PrintServiceServer : IPrintServiceServer
    {
        #region --Constant Members--

        const string FILE_NAME = "PrintServiceData.xml";

        #endregion

        #region -- Private Members --

        static readonly ILog s_Log = LogManager.GetLogger(typeof(PrintServiceServer));
        readonly IDiscoveryAccess m_DiscoveryAccess;
        readonly string m_DataFileName;
        readonly Dictionary<string, PrinterInfo> m_Printers = new Dictionary<string, PrinterInfo>();
        readonly Timer m_PrintStatusTimer = new Timer();

        #endregion
        #region -- Public Methods --

        /// <summary>
        /// Initializes a new instance of the PrintServerServer class.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="unitTest"></param>
        public PrintServiceServer(IDiscoveryAccess access, bool unitTest = false)
        {
            m_DiscoveryAccess = access;
            // Discovery has to be initialized before PublishToDiscovery reads
            // m_DiscoveryAccess.Source.
            m_DiscoveryAccess.Initialize(true);
            m_DataFileName = Path.Combine(ApplicationFolders.GetProductDataFolder(), FILE_NAME);

            if (!unitTest)
            {
                LogonData.DoSchedulerLogon();
            }
            else
            {
                LogonData.DoUnitTestLogon();
            }

            // Aliases are loaded before the first publish so that every saved alias is announced
            // at startup.
            LoadPrinterData();

            PublishToDiscovery(true);

            //Timer to publish discovery after 24 hrs
            m_PrintStatusTimer.Interval = 24 * 60 * 60 * 1000; //24 hours in ms
            m_PrintStatusTimer.Elapsed += OnTimerTick;
            m_PrintStatusTimer.Start();
        }

        #endregion
        #region -- IDisposable Implementation --

        /// <summary>
        /// Called when the service is stopping
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                PublishToDiscovery(false);
            }
        }

        #endregion

        /// <summary>
        /// Retrieves the current list of printers that are installed underneath this print server.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1024")]
        public IEnumerable<PrinterInfo> GetInstalledPrinters()
        {
            var ret = new List<PrinterInfo>();

            try
            {
                foreach (string printerName in PrinterSettings.InstalledPrinters)
                {
                    if (PrintEngineUtilities.IsPrinterSupported(printerName))
                    {
                        var newVal = new PrinterInfo { Name = printerName, PrintServer = Dns.GetHostName(), Status = string.Empty };
                        ret.Add(newVal);
                    }
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("Error retrieving installed printer list.", ex);
            }

            return ret;
        }

        /// <summary>
        /// Retrieves the list of printers that this print server has been configured to support.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1024")]
        public Dictionary<string, PrinterInfo> GetSharedPrinters()
        {
            // A copy, as the caller reads it after the lock is released.
            lock (m_Printers)
            {
                return new Dictionary<string, PrinterInfo>(m_Printers);
            }
        }

        /// <summary>
        /// Adds or updates a printer alias.
        /// </summary>
        /// <param name="alias">The printer alias.</param>
        /// <param name="name">The physical printer name.</param>
        /// <returns></returns>
        public bool AddEditPrinterAlias(string alias, string name)
        {
            try
            {
                lock (m_Printers)
                {
                    // An existing alias keeps its Status and PrintServer; only the physical printer
                    // name changes.
                    if (m_Printers.ContainsKey(alias))
                    {
                        m_Printers[alias].Name = name;
                    }
                    else
                    {
                        m_Printers.Add(alias, new PrinterInfo { Alias = alias, Name = name, Status = string.Empty, PrintServer = Dns.GetHostName() });
                    }

                    // Write to XML
                    WritePrintersToFile();
                    // The file is written before publishing. A write failure skips the publish and
                    // returns false, but the change stays in memory.
                    PublishToDiscovery(true);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the specified printer.
        /// </summary>
        /// <param name="alias">remove this printeralias</param>
        /// <returns></returns>
        public bool RemovePrinterAlias(string alias)
        {
            try
            {
                lock (m_Printers)
                {
                    if (m_Printers.ContainsKey(alias))
                    {
                        m_Printers.Remove(alias);
                        WritePrintersToFile();
                        PublishToDiscovery(true);
                        return true;
                    }
                    // An unknown alias still triggers a publish, and the method returns false.
                    PublishToDiscovery(true);
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Launch report manager when print all individual reports 
        /// </summary>
        /// <param name="sequenceUri"></param>
        /// <returns></returns>
        public bool LaunchReporting(Uri sequenceUri)
        {
            try
            {
                // Thrown inside the try, so a null URI is logged and gives false instead of a
                // fault.
                if (sequenceUri == null) throw new ArgumentNullException("sequenceUri");

                //create the report manager model during the server
                //because there might be no clients and they need the
                //model to resolve the report destinations
                PrintServiceHelper.CreateReportManager(sequenceUri, false);

                return true;
            }
            catch (Exception ex)
            {
                s_Log.Error("Error creating ReportManager", ex);
                return false;
            }
        }

        /// <summary>
        /// Launches Printing via the PrintServiceTaskManager.
        /// </summary>
        /// <param name="eReportUri">Uri of the Electronic Report to Print</param>
        /// <param name="printerAlias"></param>
        /// <returns></returns>
        public bool LaunchPrinting(Uri eReportUri, string printerAlias)
        {
            return PrintServiceTaskHelper.LaunchPrinting(eReportUri, printerAlias);
        }

        #region -- Private Methods --

        /// <summary>
        /// Publishes the service info to the discovery server.
        /// </summary>
        private void PublishToDiscovery(bool registered)
        {
            // publish printserviceserver
            try
            {
                // The registered flag goes into each data node; false announces that the service
                // or alias is going away.
                XElement dataNode = ServiceInfo.CreateServiceDataNode(registered, string.Empty, null, m_DiscoveryAccess.Source.DefaultOrgUnit, false);

                var printServerInfo = new ServiceInfo(Dns.GetHostName(), PrintServiceHelper.CreateAddress(null, null).ToString(), dataNode)
                {
                    CertificateVersions = Discovery.Interfaces.Addressing.CertificateVersions.V2,
                };

                var connection = new ServiceConnectionInfo(Discovery.Interfaces.ServiceType.PrintServer, new[] { printServerInfo });

                m_DiscoveryAccess.PublishAsync(connection, null);
            }
            catch (Exception ex)
            {
                s_Log.Error("Exception writing PrintServerInfo", ex);
            }

            // publish printerinfo
            try
            {
                // One discovery entry per alias, each addressed by its key; a failure partway
                // through stops the remaining aliases but is only logged.
                lock (m_Printers)
                {
                    foreach (var printerInfo in m_Printers)
                    {
                        var dataNode = ServiceInfo.CreateServiceDataNode(registered, string.Empty, null, m_DiscoveryAccess.Source.DefaultOrgUnit, false);

                        dataNode.Add(PrinterInfo.ToXml(printerInfo));

                        var serverInfo = new ServiceInfo(printerInfo.Value.Alias, PrintServiceHelper.CreateAddress(null, printerInfo.Key).ToString(), dataNode)
                        {
                            CertificateVersions = Discovery.Interfaces.Addressing.CertificateVersions.V2,
                        };

                        var connection = new ServiceConnectionInfo(Discovery.Interfaces.ServiceType.Printer, new[] { serverInfo });

                        m_DiscoveryAccess.PublishAsync(connection, null);
                    }
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("Exception writing PrinterInfo", ex);
            }

            s_Log.DebugFormat($"PrintServiceServer - Published to discovery");
        }

        /// <summary>
        /// Loads the printer data from the local xml file.
        /// </summary>
        private void LoadPrinterData()
        {
            if (File.Exists(m_DataFileName))
            {
                //load the xml document containing the aliases instead of connecting to DB juste like we do for other stuff
                var doc = new XmlDocument();
                // External entities and DTDs in the data file are not resolved.
                doc.XmlResolver = null;

                try
                {
                    doc.Load(m_DataFileName);
                    //check to see if the doc has a root element
                    if (doc.DocumentElement != null)
                    {
                        foreach (XmlNode printer in doc.DocumentElement.ChildNodes)
                        {
                            try
                            {
                                var alias = new PrinterInfo();
                                //check to see if this node exists
                                if (printer != null)
                                {
                                    alias.Name = GetNodeValue(printer, "Name");
                                    alias.Alias = GetNodeValue(printer, "Alias");
                                    alias.Status = GetNodeValue(printer, "Status");
                                    alias.PrintServer = GetNodeValue(printer, "PrintServer");
                                }
                                // A duplicate alias makes Add throw; that node is logged and
                                // skipped, and the first one wins. A node without an Alias
                                // attribute is stored under the empty-string key.
                                m_Printers.Add(alias.Alias, alias);
                            }
                            catch (Exception ex)
                            {
                                s_Log.ErrorFormat("Exception processing printer information: {0}", ex);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    s_Log.ErrorFormat("Exception loading data file {0}: {1}", m_DataFileName, ex);
                }
            }
        }


        /// <summary>
        /// Gets the value of the specified attribute of an xml node.
        /// </summary>
        /// <param name="node">The printer node.</param>
        /// <param name="name">The name of the value to read.</param>
        private static string GetNodeValue(XmlNode node, string name)
        {
            if (node.Attributes != null)
            {
                try
                {
                    var attribute = node.Attributes[name];
                    // Missing and empty attributes both come back as an empty string, never null.
                    return attribute != null && !String.IsNullOrEmpty(attribute.Value)
                        ? attribute.Value
                        : string.Empty;
                }
                catch (Exception ex)
                {
                    s_Log.ErrorFormat("Exception loading attribute {0}: {1}", name, ex);
                    throw;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the printers to the data file in the product data folder.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2122")]
        private void WritePrintersToFile()
        {
            //check if data file exist
            if (File.Exists(m_DataFileName))
            {
                // Deleted first and then rewritten, so if writing fails the saved aliases are lost
                // until the next successful write.
                File.Delete(m_DataFileName);
            }

            using (XmlWriter writer = XmlWriter.Create(m_DataFileName))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Printers");
                foreach (var printer in m_Printers)
                {
                    writer.WriteStartElement("Printer");
                    writer.WriteAttributeString("Alias", printer.Value.Alias);
                    writer.WriteAttributeString("Name", printer.Value.Name);
                    writer.WriteAttributeString("Status", printer.Value.Status);
                    writer.WriteAttributeString("PrintServer", printer.Value.PrintServer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
        #endregion -- Private Methods --

        /// <summary>
        /// Method that needs to get triggered after 24 hrs of service starting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped while publishing so a slow publish cannot overlap with another tick.
            m_PrintStatusTimer.Stop();
            s_Log.DebugFormat($"PrintServiceServer - Last publish was greater than 24hours ago, triggering publish.");
            PublishToDiscovery(true);
            m_PrintStatusTimer.Start();
        }
    }
}
