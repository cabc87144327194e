// Written from the callers in 005 (the shell's worklist wizard and unattended import) and 023 (the data
// navigator's restore of a dropped file). The worklist is a plain XML file:
//   <Worklist Folder="chrom://host/vault/folder" Name="sequence name">
//     <Injection Name="injection name" />
//   </Worklist>
using System;
using System.Collections.Generic;
using System.IO;
using System.Transactions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;

namespace Mivotor.Chromeleon.Functionality.Exporting.WorklistImport
{
    /// <summary>Imports an XML worklist as a new sequence with its injections, in the folder the worklist names.</summary>
    public class XmlWorklistImport
    {
        private const string RootElement = "Worklist";
        private readonly List<string> m_Results = new List<string>();
        private bool m_Failed;

        /// <summary>The filter of a file dialog that picks worklists.</summary>
        public static string XmlWorklistAllFilesFilter
        {
            get { return Resources.WorklistFilesFilter; }
        }

        /// <summary>Whether the file is an XML file whose root element is a worklist.</summary>
        public static bool IsXmlWorklist(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return false;

            try
            {
                using (var reader = XmlReader.Create(filePath))
                {
                    return reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == RootElement;
                }
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the worklist's sequence and injections in its folder (in one transaction); false, with the
        /// reason among the results, where the file or the folder does not allow it.
        /// </summary>
        public bool TryImport(string filePath, out Uri sequenceUri)
        {
            sequenceUri = null;
            try
            {
                var root = XDocument.Load(filePath).Root;
                if (root == null || root.Name.LocalName != RootElement)
                    throw new InvalidDataException(RootElement);

                var folder = ItemCache.GetItem(new Uri((string)root.Attribute("Folder"))) as IParentItem;
                if (folder == null)
                    throw new InvalidDataException((string)root.Attribute("Folder"));

                string name = (string)root.Attribute("Name") ?? Path.GetFileNameWithoutExtension(filePath);
                using (var scope = new CacheTransactionScope(TransactionScopeOption.Required))
                {
                    var sequence = new Sequence(name, folder);
                    foreach (var injection in root.Elements("Injection"))
                        new Injection((string)injection.Attribute("Name"), sequence);

                    scope.Complete();
                    sequenceUri = sequence.Url;
                }

                m_Results.Add(string.Format(Resources.WorklistImported, filePath, sequenceUri));
                return true;
            }
            catch (Exception exception)
            {
                m_Failed = true;
                m_Results.Add(string.Format(Resources.WorklistImportFailed, filePath, exception.Message));
                return false;
            }
        }

        /// <summary>Shows what the imports gave: always a failure, a success only where asked.</summary>
        public void ReportResults(IWin32Window owner, bool showSuccess)
        {
            if (m_Results.Count == 0 || !m_Failed && !showSuccess)
                return;

            MessageBox.Show(owner, string.Join(Environment.NewLine, m_Results), Application.ProductName, MessageBoxButtons.OK,
                m_Failed ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }
    }
}
