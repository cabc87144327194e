/*
 * Holds one printer's alias, name, status and print server, and writes a dictionary entry of it to
 * XML with CmDataWriter. ToXml reads only the pair's Value. It writes four values in a fixed
 * order, saves the document to a string, and parses that string back into an XElement. It returns
 * null when XML handling fails.
 */
namespace Mivotor.Chromeleon.Common.PrintServer
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    using Mivotor.Common.Serialization;

    /// <summary>
    /// This class contains all required data memebers to specify a printer
    /// </summary>
    [CmDataContract()]
    public class PrinterInfo
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PrinterInfo
        /// </summary>
        public PrinterInfo()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the printer alias
        /// </summary>
        [CmDataMember()]
        public string Alias
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the printer name
        /// </summary>
        [CmDataMember()]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the printer status
        /// </summary>
        [CmDataMember()]
        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PrintServer UID
        /// </summary>
        [CmDataMember()]
        public string PrintServer
        {
            get;
            set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Serializes the printer info including the key value to the xml
        /// </summary>
        /// <param name="printerInfo">The printer info.</param>
        /// <returns> XElement representing the printerinfo </returns>
        public static XElement ToXml(KeyValuePair<string, PrinterInfo> printerInfo)
        {
            XElement xResult = null;
            try
            {
                CmDataWriter xmlWriter = new CmDataWriter();
                // The printer Name goes under the class name, so the output holds a "PrinterInfo"
                // value with the name, not a "Name" value. The pair's Key is not written. A null
                // Value throws NullReferenceException, which the XmlException catch does not
                // handle.
                xmlWriter.Target.WriteObject(typeof(PrinterInfo).Name, printerInfo.Value.Name);                
                // The write order fixes the order in the output: name, then Status, Alias and
                // PrintServer.
                xmlWriter.Target.WriteObject("Status", printerInfo.Value.Status);
                xmlWriter.Target.WriteObject("Alias", printerInfo.Value.Alias);
                xmlWriter.Target.WriteObject("PrintServer", printerInfo.Value.PrintServer);

                using (StringWriter textWriter = new StringWriter())
                {
                    // Saving to a string and parsing it again gives an XElement that is separate
                    // from the writer's XmlDocument.
                    xmlWriter.XmlDocument.Save(textWriter);
                    xResult = XElement.Parse(textWriter.ToString());
                }

            }
            catch (XmlException)
            {
                // Ignore if wrong XML or bad values
            }
            
            // The result stays null when an XmlException was caught; callers must handle null.
            return xResult;
        }

        #endregion
    }
}
