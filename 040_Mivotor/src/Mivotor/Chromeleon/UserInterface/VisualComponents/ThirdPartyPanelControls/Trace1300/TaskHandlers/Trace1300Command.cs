using System;
using System.Windows.Forms;
using System.Xml;

using Brimerel.GCMS.Hermes.XmlRequest;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    /// <summary>
    /// A task of the Trace 1300 button: it opens the vendor's dialog and answers its requests by sending them to
    /// the driver of the device symbol, wrapped like the other third-party panels' driver requests.
    /// </summary>
    public abstract class Trace1300Command
    {
        /// <summary>The command (the status dialog) this one was opened from, if any.</summary>
        protected Trace1300Command m_parentCommand;

        protected IInstrument m_instrument;

        /// <summary>The Trace 1300 device symbol.</summary>
        protected ISymbol m_deviceSymbol;

        protected Trace1300Command(IInstrument instrument, ISymbol symbol)
        {
            m_instrument = instrument;
            m_deviceSymbol = symbol;
        }

        public abstract void Execute();

        /// <summary>
        /// Takes control of the instrument when this client does not hold it yet; throws MissingPrivilegeException
        /// when the user may not.
        /// </summary>
        protected void TakeControl()
        {
            if (!m_instrument.Controlled)
            {
                m_instrument.CheckControl();
                m_instrument.TakeControl();
            }
        }

        protected void ShowHelp(Control control, HelpTopicId topic)
        {
            new HelpManager().DisplayTopicId(control, topic);
        }

        protected void ShowHelp(Control control, int topicId)
        {
            ShowHelp(control, (HelpTopicId)topicId);
        }

        /// <summary>
        /// Sends the request to the device's driver and returns the text of its Success element, or null when
        /// the driver gave no answer, no Success, or the request failed (the failure is reported).
        /// </summary>
        protected string ExecuteRequest(RequestType requestType, object data)
        {
            try
            {
                var requestDoc = new XmlDocument();
                var rootElt = requestDoc.AppendChild(requestDoc.CreateElement("Root"));
                rootElt.AppendChild(requestDoc.CreateElement("CustomXML")).InnerText = HermesRequest.Create(requestType, data);
                string response = m_instrument.RequestExternalDriverData(m_deviceSymbol.Name, requestDoc.OuterXml);
                if (!string.IsNullOrEmpty(response))
                {
                    var responseDoc = new XmlDocument();
                    responseDoc.LoadXml(response);
                    XmlNode successNode = responseDoc.SelectSingleNode("//Success");
                    return successNode != null ? successNode.InnerText : null;
                }
            }
            catch (EmptyResponseException)
            {
            }
            catch (MissingPrivilegeException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.WarningReport);
            }
            catch (InstrumentException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.WarningReport);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, Trace1300Resources.Error_SendCommand);
            }
            return null;
        }
    }
}
