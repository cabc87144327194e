/*
 * Describes a print server as a dictionary of PrinterInfo entries and converts it into an XElement
 * with the CmDataWriter serializer. ToXml writes the whole object under the element name
 * "PrintServerInfo", saves the writer's XmlDocument to a string, and parses that string back into
 * an XElement. The CmDataContract attribute names GetKnownTypes, which gives the serializer
 * PrinterInfo as the extra type it needs for the dictionary values.
 */
namespace Mivotor.Chromeleon.Common.PrintServer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using System.Xml.Linq;

    using Mivotor.Common.Serialization;

    /// <summary>
    /// This class hold the information about the print server (printer server)
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class PrintServerInfo
    {
        #region Private Variables
        /// <summary>
        /// Holds the result of GetKnownTypes once it has been built; it is static, so all instances
        /// share it.
        /// </summary>
        private static List<Type> s_KnownTypeList;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the PrintServerInfo
        /// </summary>
        public PrintServerInfo()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the dictionary of printers installed on the instrument host
        /// </summary>
        [CmDataMember(MemberName = "Printers")]
        public Dictionary<string, PrinterInfo> Printers
        {
            get;
            set;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the xml representation of the printserverinfo
        /// </summary>
        /// <param name="printServerInfo">The printserverinfo.</param>
        /// <returns>
        /// XElement representing the printserverinfo
        /// </returns>
        public static XElement ToXml(PrintServerInfo printServerInfo)
        {
            // Null input is rejected before any writer is created.
            if (printServerInfo == null)
            {
                throw new ArgumentNullException("printServerInfo");
            }

            XElement xResult = null;
            try
            {
                CmDataWriter xmlWriter = new CmDataWriter();
                // The root element takes the class name, so the output element is
                // "PrintServerInfo".
                xmlWriter.Target.WriteObject(typeof(PrintServerInfo).Name, printServerInfo);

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

            // The result stays null when an XmlException was caught, so callers must handle null.
            // Exceptions of any other type still propagate.
            return xResult;
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Returns the known types of this serilizable type.
        /// </summary>
        /// <returns>
        /// List of serializable types
        /// </returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built on the first call; every later call returns the same list
            // instance.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(PrinterInfo)
                };
            }

            return s_KnownTypeList;
        }
        #endregion
    }

}
