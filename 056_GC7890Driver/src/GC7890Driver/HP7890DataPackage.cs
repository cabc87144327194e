/*
 * Wraps one XML data notification from the instrument and extracts its signal samples and header
 * information. A first package carries SignalName and header attributes on its root. Later
 * packages are built with the first package's attributes and start-time node, taken from
 * AttributesFirstPackage and StartTimeNode, so they report the same SystemID, Tag and Frequency
 * values. DataPackage deserializes the document on each read and decodes its binary payload into
 * numbers.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace GC7890Driver
{
   internal class HP7890DataPackage
   {
      private XmlDocument m_Doc;

      /// <summary>
      /// Header attribute nodes, taken from the first package's root attributes; each is null when
      /// that attribute is absent.
      /// </summary>
      private XmlNode m_attSysIDNode = null;
      private XmlNode m_attXmlnsNode = null;
      private XmlNode m_attTag1Node = null;
      private XmlNode m_attTag2Node = null;
      private XmlNode m_attFrequencyNode = null;

      /// <summary>
      /// Start-time node, either the second child of this root or the one passed in from the first
      /// package.
      /// </summary>
      private XmlNode m_dataStartTimeNode = null;
      private XmlNode m_runStartTimeNode = null;
      private XmlNode m_signalSourceNode = null;

      /// <summary>
      /// Set only by the single-argument constructor, so packages built from first-package data
      /// always report false.
      /// </summary>
      private bool m_isFirstPackage = false;

      /// <summary>
      /// Determines if a xml package is a first package with all the necessary attributes.
      /// The xml package has to enclose a SignalName attribute in its root node.
      /// </summary>
      /// <param name="dataString"></param>
      /// <returns></returns>
      internal static bool IsFirstPackage(string dataString)
      {
         // Any parse error returns false instead of throwing, so malformed text is treated as a
         // follow-up package.
         try
         {
            XmlDocument temp = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            temp.XmlResolver = null;
            temp.LoadXml(dataString);
            // The document must have exactly one top-level node, so an XML declaration or comment
            // before the root makes this false.
            if (temp.ChildNodes.Count == 1 && temp.ChildNodes[0].Attributes != null && temp.ChildNodes[0].Attributes["SignalName"] != null)
            {
               return true;
            }
            else
            {
               return false;
            }

         }
         catch
         {
            return false;
         }
      }

      internal HP7890DataPackage(string dataString)
      {
         m_Doc = new XmlDocument();
         m_Doc.XmlResolver = null;
         m_Doc.LoadXml(dataString);

         XmlNode rootNode = m_Doc.ChildNodes[0];
         m_isFirstPackage= IsFirstPackage(dataString);
         // The root's own attributes serve as the header, and its second child (index 1) is taken
         // as the start-time node.
         InitValues(dataString,rootNode.Attributes, rootNode.ChildNodes[1]);
      }

      internal HP7890DataPackage(string dataString, XmlAttributeCollection attFirstPackage, XmlNode startTimeFirstPackage)
      {
         m_Doc = new XmlDocument();
         m_Doc.XmlResolver = null;
         m_Doc.LoadXml(dataString);

         XmlNode rootNode = m_Doc.ChildNodes[0]; //same like in dataString
         // The header and start time come from the first package, while RunStartTime and
         // SignalSource are still read from this document.
         InitValues(dataString, attFirstPackage, startTimeFirstPackage);
      }


      private void InitValues(string dataString, XmlAttributeCollection attFirstPackage, XmlNode startTimeFirstPackage)
      {

         m_attSysIDNode = attFirstPackage.GetNamedItem("SystemID");
         m_attXmlnsNode = attFirstPackage.GetNamedItem("xmlns");
         m_attTag1Node = attFirstPackage.GetNamedItem("Tag1");
         m_attTag2Node = attFirstPackage.GetNamedItem("Tag2");
         m_attFrequencyNode = attFirstPackage.GetNamedItem("Frequency");

         m_dataStartTimeNode = startTimeFirstPackage;

         XmlNode rootNode = m_Doc.ChildNodes[0];
         // Each direct child of the root is scanned; if a name repeats, the last RunStartTime or
         // SignalSource wins.
         foreach (XmlNode node in rootNode.ChildNodes)
         {
            if (String.Compare(node.Name, "RunStartTime") == 0)
            {
               m_runStartTimeNode = node;
            }
            else
            {
               if (String.Compare(node.Name, "SignalSource") == 0)
               {
                  m_signalSourceNode = node;
               }
            }
         }
      }


      internal bool FirstPackage
      {
         get
         {
            return m_isFirstPackage;
         }
      }

      internal double[] DataPackage
      {
         get 
         {
            // The whole root element is re-encoded as UTF-8 so the serializer can read it as a
            // stream.
            MemoryStream dataStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(m_Doc.DocumentElement.OuterXml));

            if (dataStream != null)
            {
               try
               {
                  //Generate Serializer Object based on type
                  XmlSerializer mySerializer = new XmlSerializer(typeof(Agilent.Analytical.WS7890.Client.DataNotification), "http://www.agilent.com/schemas/Analytical/Instrument/GC7890/2006/");
                  Agilent.Analytical.WS7890.Client.DataNotification newDataNotification = (Agilent.Analytical.WS7890.Client.DataNotification)mySerializer.Deserialize(dataStream);

                  if (newDataNotification.Data.Value != null)
                  {
                     byte[] buffer = newDataNotification.Data.Value;
                     // Integer division drops any trailing bytes beyond a multiple of eight; for
                     // example, a 20-byte payload yields 2 values.
                     double[] retArray = new double[newDataNotification.Data.Value.Length / 8]; //that has to be INT64 values (64 bits = 8 bytes)

                     for (int i = 0; i < newDataNotification.Data.Value.Length / 8; i++)
                     {
                        // Each 8-byte group is reversed in place before BitConverter reads it in
                        // host byte order. For example, bytes 00 00 00 00 00 00 00 05 become 05 00
                        // … 00, which is 5 on a little-endian host. Each call deserializes a fresh
                        // buffer, so the data is never reversed twice.
                        Array.Reverse(buffer, i * 8, 8);
                        retArray[i] = BitConverter.ToInt64(buffer, 8 * i);
                     }

                     // An empty payload is returned as null rather than as an empty array.
                     return retArray.Length > 0 ? retArray : null;
                  }
                  else
                  {
                     return null;
                  }
               }
               catch (Exception)
               {
                  // Any deserialization or decoding error returns null.
                  return null;
               }
            }
            else
            {
               return null;
            }
         }
      }

      internal int? Frequency
      {
         get 
         {
            if (m_attFrequencyNode != null)
            {
               try
               {
                  // A missing or non-integer Frequency attribute gives null instead of an
                  // exception.
                  return Convert.ToInt32(m_attFrequencyNode.InnerText);
               }
               catch
               {
                  return new int?();
               }
            }
            else
            {
               return new int?();
            }

         }
      }

      internal XmlAttributeCollection AttributesFirstPackage
      {
         get 
         {
            // Only a first package hands out its root attributes, which are then passed into the
            // two-argument constructor for later packages.
            if (m_isFirstPackage)
            {
               return m_Doc.ChildNodes[0].Attributes;
            }
            else
         {
            return null;
         }
      }
      }

      internal XmlNode StartTimeNode
      {
         get 
         {
            return m_dataStartTimeNode;
         }
      }

      internal XmlNode RunStartTimeNode
      {
         get 
         {
            return m_runStartTimeNode;
         }
      }

      internal XmlNode SignalSourceNode
      {
         get 
         {
            return m_signalSourceNode;
         }
      }

   }
}
