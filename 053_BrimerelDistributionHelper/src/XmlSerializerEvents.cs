/*
 * Attaches logging handlers to an XmlSerializer's unknown-attribute, unknown-element and
 * unknown-node events, so content the target type does not map is reported with its line, position
 * and target object. InjectEvents must run before Deserialize; the handlers only log, so
 * deserialization continues and the unknown content is skipped.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
namespace Brimerel.Distribution.Helper
{
  internal static class XmlSerializerEvents
  {
    internal static void InjectEvents(XmlSerializer xmlSerializer)
    {
      if (xmlSerializer == null)
      {
        throw new ArgumentNullException("xmlSerializer");
      }
      // Calling this twice on one serializer attaches each handler twice, so every unknown item
      // would be logged twice.
      xmlSerializer.UnknownAttribute += OnUnknownAttribute;
      xmlSerializer.UnknownElement += OnUnknownElement;
      xmlSerializer.UnknownNode += OnUnknownNode;
    }
    private static void OnUnknownAttribute(Object sender, XmlAttributeEventArgs args)
    {
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] {0}, {1}: Unknown attribute: {2}, Object: {3}, Expected one of: {4}", args.LineNumber, args.LinePosition, args.Attr, args.ObjectBeingDeserialized, args.ExpectedAttributes));
    }
    private static void OnUnknownElement(Object sender, XmlElementEventArgs args)
    {
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] {0}, {1}: Unknown element: {2}, Object: {3}, Expected one of: {4}", args.LineNumber, args.LinePosition, args.Element, args.ObjectBeingDeserialized, args.ExpectedElements));
    }
    private static void OnUnknownNode(Object sender, XmlNodeEventArgs args)
    {
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] {0}, {1}: Unknown node: {2}, Object: {3}, Node text: {4}", args.LineNumber, args.LinePosition, args.Name, args.ObjectBeingDeserialized, args.Text));
    }
  }
}
