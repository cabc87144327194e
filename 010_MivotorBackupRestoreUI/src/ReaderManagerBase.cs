/*
 * Reads display metadata and item sizes from a backup archive's XML header, and picks a reader
 * class for that archive. CreateReaderObject loads the header through Restore.ReadArchiveHeader,
 * parses the root's ContainerVersion and returns either ReaderManagerV2 or ReaderManagerV1. The
 * base class keeps the header document. GetDescriptionAndDate reads strings from the
 * ChromeleonHeader node. GetItemSize sums entries of ItemSizes, which nothing here fills, so until
 * a subclass sets it every size lookup yields -1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mivotor.BackupRestore.Engine;
using Mivotor.BackupRestore.UI.Properties;

namespace Mivotor.BackupRestore.UI {
   public class ReaderManagerBase : IReaderManager {
      public XmlDocument HeaderDoc {get;private set;}

      /// <summary>
      /// Keyed by the Filename and RawDataFilename attribute values; a name missing from the map
      /// makes GetItemSize return -1.
      /// </summary>
      protected Dictionary<string, long> ItemSizes {get;set;}

      public ReaderManagerBase (XmlDocument headerDoc) {
         HeaderDoc = headerDoc;
      }

      #region IReaderManager Members

      public void GetDescriptionAndDate (out string commentFull, out string description, out string date,
                                         out string generatorVersion,
                                         out string containerVersion, out bool validOriginalLocation) {
         // Every output gets a value before any checks, so a null header or absent attributes
         // still leave defined results.
         commentFull = string.Empty;
         description = string.Empty;
         date = string.Empty;
         generatorVersion = String.Empty;
         containerVersion = String.Empty;
         validOriginalLocation = true;

         if ((HeaderDoc != null) && (HeaderDoc.DocumentElement != null)) {
            XmlNode node = HeaderDoc.DocumentElement.SelectSingleNode(string.Format("//{0}",
                                                                                    "ChromeleonHeader"));

            // The split yields at most two parts, at the first newline. For example, "Run A" +
            // NewLine + "notes" gives description "Run A", while commentFull keeps both lines. An
            // empty value gives no entries, so the raw value is used instead.
            string[] arrStr = node.Attributes["Description"].Value.Split(new[] {Environment.NewLine},
                                                                         2, StringSplitOptions.RemoveEmptyEntries);

            description = arrStr.Length > 0 ? arrStr[0] : node.Attributes["Description"].Value;
            commentFull = node.Attributes["Description"].Value;

            long creationDate;
            if (node.Attributes["CreationDate"] != null) {
               try {
                  // CreationDate is read as a Windows file time. If it is not numeric or is out of
                  // range, FromFileTime throws and the date stays empty, so the finally block
                  // falls back to the DateCreated text.
                  if (long.TryParse(node.Attributes["CreationDate"].Value, out creationDate))
                     date = DateTime.FromFileTime(creationDate).ToString(CultureInfo.CurrentCulture);
               } catch {
               } finally {
                  if (date.Equals(string.Empty) && (node.Attributes["DateCreated"] != null))
                     date = node.Attributes["DateCreated"].Value;
               }
            } else if (node.Attributes["DateCreated"] != null)
               date = node.Attributes["DateCreated"].Value;

            string genVer;
            if (node.Attributes["GeneratorVersion"] != null) {
               genVer = node.Attributes["GeneratorVersion"].Value;
               generatorVersion = String.Format(Resources.CM_Version, genVer);
            }
            string contVer;
            if (node.Attributes["ContainerVersion"] != null) {
               /* According to the Backup Manager file format 
                * a version is unknown if this attribute is not available */
               contVer = node.Attributes["ContainerVersion"].Value;
               // Container version 0.6 is shown as not available and marks the original location
               // as not valid.
               if (contVer == "0.6") {
                  containerVersion = Resources.NA;
                  validOriginalLocation = false;
               } else
                  containerVersion = contVer;
            }
         }
      }

      /// <summary>
      /// Finds the element by id and adds the sizes of its own files to those of every
      /// ChromeleonElement nested below it. For example, a 100-byte file with 50 bytes of raw data
      /// and one child of 20 bytes gives 170. A null header throws before the try block, but every
      /// other failure returns -1.
      /// </summary>
      public virtual long GetItemSize (XmlNode itemNode) {
         int nId = itemNode.GetId();

         if (HeaderDoc == null)
            throw new ArgumentNullException("xmlDoc");

         try {
            // try to get the item node by it's id
            XmlNode node = HeaderDoc.SelectSingleNode("//ChromeleonElement[@Id=" + nId + "]");

            if (node == null)
               throw new InvalidOperationException("Item not found by Id.");

            // get the file size of the element node
            long nSzFile = ItemSizes[node.Attributes["Filename"].Value];
            if (node.Attributes["RawDataFilename"] != null)
               nSzFile += ItemSizes[node.Attributes["RawDataFilename"].Value];

            // see if there are subnodes
            XmlNodeList nchildren = node.SelectNodes(".//ChromeleonElement");
            if (nchildren != null) {
               foreach (XmlNode child in nchildren) {
                  // get the file size of our subnode
                  if (child.Attributes["Filename"] != null)
                     nSzFile += ItemSizes[child.Attributes["Filename"].Value];
                  if (child.Attributes["RawDataFilename"] != null)
                     nSzFile += ItemSizes[child.Attributes["RawDataFilename"].Value];
               }
            }
            return nSzFile;
         } catch (Exception) {
            return -1; // Element not found, or could not determine size.
         }
      }

      public static IReaderManager CreateReaderObject (string backupFilePath) {
         // Read Backup file headers.
         XmlDocument header = Restore.ReadArchiveHeader(backupFilePath);
         if (header != null) {
            XmlElement rootElement = header.DocumentElement;
            if (rootElement == null)
               return null;
            string cVer = rootElement.GetAttribute("ContainerVersion");
            Version contVersion = null;
            if (!string.IsNullOrEmpty(cVer)) {
               try {
                  // An unparsable version string leaves contVersion null, which selects
                  // ReaderManagerV1.
                  contVersion = new Version(cVer);
               } catch {
                  contVersion = null;
               }
            }
            if (contVersion != null) {
               // Version equality compares every component, so "0.6.0" does not match "0.6" and
               // falls through to V1.
               if (contVersion == new Version("0.6"))
                  return new ReaderManagerV2(header);
               if (contVersion.Major == 2)
                  return new ReaderManagerV2(header);
            }
            return new ReaderManagerV1(header, backupFilePath); // default
         }
         // Null is returned when no header could be read.
         return null;
      }

      #endregion
   }
}
