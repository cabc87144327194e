/*
 * Turns the differences between two XML versions of an ICF configuration, method or pretreatment
 * into audit messages on an IAuditTrailProcessor. Each Show method creates the matching ICF
 * framework object, gives it the configuration XML where needed, and asks it through IICAuditTrail
 * for a diff. An empty diff yields one debug message; otherwise ConvertForCmAuditTrail parses the
 * formatted XML into a title, summary lines and per-module blocks. Only InstrumentControlException
 * is caught and reported, and the using block disposes the framework object in every case.
 */
using System.Xml;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    internal class AuditTrailHelper
    {
        /// <summary>
        /// Receives every message this helper writes, including failure reports.
        /// </summary>
        private IAuditTrailProcessor m_systemDevice;

        internal AuditTrailHelper(IAuditTrailProcessor systemDevice)
        {
            m_systemDevice = systemDevice;
        }

        /// <summary>
        /// Unlike the method and pretreatment variants, no Configuration is assigned before the
        /// comparison.
        /// </summary>
        internal void ShowConfigAuditTrail(string oldConfigXml, string newConfigXml)
        {
            using (IICConfig icfConfig = new Agilent.InstrumentControl.Framework.Config())
            {
                try
                {
                    IICAuditTrailResult result = (icfConfig as IICAuditTrail).GetAuditTrail(oldConfigXml, newConfigXml);

                    if (result.IsEmpty())
                    {
                        m_systemDevice.AuditMessage(AuditLevel.InternalDebug, Properties.Resources.MSG_NoConfigChange);
                    }
                    else
                    {
                        ConvertForCmAuditTrail(result.Format(), Properties.Resources.MSG_ConfigAuditTrail);
                    }
                }
                catch (InstrumentControlException ex)
                {
                    // A failure is written twice: a readable ApplicationError with the exception
                    // message, then the stack trace at InternalError level.
                    string message = string.Format(Properties.Resources.F_FailureConfigAuditTrail, ex.Message);
                    m_systemDevice.AuditMessage(AuditLevel.ApplicationError, message);
                    m_systemDevice.AuditMessage(AuditLevel.InternalError, ex.StackTrace);
                }
            }
        }

        internal void ShowMethodAuditTrail(string configXml, string oldMethodXml, string newMethodXml)
        {
            using (IICMethod icfMethod = new Agilent.InstrumentControl.Framework.Method())
            {
                try
                {
                    // Assigned before GetAuditTrail on the same object, so the comparison runs
                    // with this configuration in place.
                    icfMethod.Configuration = configXml;

                    IICAuditTrailResult result = (icfMethod as IICAuditTrail).GetAuditTrail(oldMethodXml, newMethodXml);

                    if (result.IsEmpty())
                    {
                        m_systemDevice.AuditMessage(AuditLevel.InternalDebug, Properties.Resources.MSG_NoMethodChange);
                    }
                    else
                    {
                        ConvertForCmAuditTrail(result.Format(), Properties.Resources.MSG_MethodAuditTrail);
                    }
                }
                catch (InstrumentControlException ex)
                {
                    string message = string.Format(Properties.Resources.F_FailureMethodAuditTrail, ex.Message);
                    m_systemDevice.AuditMessage(AuditLevel.ApplicationError, message);
                    m_systemDevice.AuditMessage(AuditLevel.InternalError, ex.StackTrace);
                }
            }
        }

        internal void ShowPretreatmentAuditTrail(string configXml, string oldPretreatmentXml, string newPretreatmentXml)
        {
            using (IICPretreatment icfPretreatment = new Agilent.InstrumentControl.Framework.Pretreatment())
            {
                try
                {
                    // Set before the comparison, as in ShowMethodAuditTrail.
                    icfPretreatment.Configuration = configXml;

                    IICAuditTrailResult result = (icfPretreatment as IICAuditTrail).GetAuditTrail(oldPretreatmentXml, newPretreatmentXml);

                    if (result.IsEmpty())
                    {
                        m_systemDevice.AuditMessage(AuditLevel.InternalDebug, Properties.Resources.MSG_NoPretreatmentChange);
                    }
                    else
                    {
                        ConvertForCmAuditTrail(result.Format(), Properties.Resources.MSG_PretreatmentAuditTrail);
                    }
                }
                catch (InstrumentControlException ex)
                {
                    string message = string.Format(Properties.Resources.F_FailurePretreatmentAuditTrail, ex.Message);
                    m_systemDevice.AuditMessage(AuditLevel.ApplicationError, message);
                    m_systemDevice.AuditMessage(AuditLevel.InternalError, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns the trimmed inner text of the first child element whose name matches, ignoring
        /// letter case. Returns null when nothing matches, which string.Format in the caller
        /// renders as an empty string.
        /// </summary>
        private string GetValue(XmlElement owner, string name)
        {
            foreach (XmlElement xe in owner)
            {
                if (xe.Name.ToUpper() == name.ToUpper())
                {
                    return xe.InnerText.Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the title, then handles each child of the root. An INSTRUMENTAUDITTRAIL child
        /// gives a summary line, and a MODULEAUDITTRAIL child gives a module heading followed by
        /// its entries. Children with other names are ignored.
        /// </summary>
        private void ConvertForCmAuditTrail(string xmlTrail, string title)
        {
            // add title
            m_systemDevice.AuditMessage(AuditLevel.InternalDebug, title);

            // Ensures the Summary heading is written once per run of instrument entries. A module
            // block resets it, so instrument entries after a module get a new heading.
            bool bSummaryPrinted = false;

            XmlDocument xDoc = new XmlDocument();
            // LoadXml throws XmlException on malformed text, and the Show methods do not catch it.
            xDoc.LoadXml(xmlTrail);

            foreach (XmlElement entryRoot in xDoc.DocumentElement.ChildNodes)
            {
                if (entryRoot.Name.ToUpper() == "INSTRUMENTAUDITTRAIL")
                {
                    if (!bSummaryPrinted)
                    {
                        // add summary title only once
                        bSummaryPrinted = true;
                        m_systemDevice.AuditMessage(AuditLevel.InternalDebug, Properties.Resources.MSG_Summary);
                    }

                    // A summary line is a tab, the Operation, a space and the AuditTrailText; for
                    // example, Op and Text give "\tOp Text".
                    string summaryText = string.Format("\t{0} {1}", GetValue(entryRoot, "Operation"), GetValue(entryRoot, "AuditTrailText"));
                    m_systemDevice.AuditMessage(AuditLevel.InternalDebug, summaryText);
                    continue;
                }

                if (entryRoot.Name.ToUpper() == "MODULEAUDITTRAIL")
                {
                    bSummaryPrinted = false;

                    string strIndex = GetValue(entryRoot, "IndexWithinRole");
                    // IndexWithinRole is shown one-based: RoleName R with index 0 yields the
                    // heading "R 1". A missing or non-numeric index makes int.Parse throw.
                    int intIndex = int.Parse(strIndex) + 1;

                    string moduleTitle = string.Format("{0} {1}", GetValue(entryRoot, "RoleName"), intIndex.ToString());
                    m_systemDevice.AuditMessage(AuditLevel.InternalDebug, moduleTitle);

                    // now iterate into the moduleaudittrail parent to find the indivual release 
                    // names entries, ignoring other content like attributeauditentrytype which 
                    // CM will not show anyway.
                    foreach (XmlElement entry in entryRoot)
                    {
                        string name = entry.Name.ToUpper();
                        if (name == "AUDITTRAILENTRYTYPE")
                        {
                            // Only argument {1} appears in the format, so each line is a tab
                            // followed by the entry's AuditTrailText.
                            string propertyText = string.Format("\t{1}", GetValue(entry, "Operation"), GetValue(entry, "AuditTrailText"));
                            m_systemDevice.AuditMessage(AuditLevel.InternalDebug, propertyText);
                        }
                    }
                }
            }
        }
    }
}
