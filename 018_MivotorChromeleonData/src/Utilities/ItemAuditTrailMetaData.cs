using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Mivotor.Chromeleon.Data.Utilities
{
 /// <summary>
 /// What an item audit trail entry tells about the item beyond its description: the name to show
 /// for the item, the injection it belongs to and whether it is an MS signal. It travels appended
 /// to the entry's description text (CombineTextWithMetaData) and is read back from it
 /// (SeparateTextAndMetaData).
 /// </summary>
 public class ItemAuditTrailMetaData
 {
  private const string Marker = "\n[ItemAuditTrailMetaData]";
  private const string ElementName = "MetaData";

  public ItemAuditTrailMetaData(string displayName, IInjection injection, bool isMSSignal)
   : this(displayName, injection != null ? injection.Name : null, injection != null ? injection.RelativeId : -1, isMSSignal)
  {
  }

  private ItemAuditTrailMetaData(string displayName, string injectionName, int injectionNumber, bool isMSSignal)
  {
   DisplayName = displayName;
   InjectionName = injectionName;
   InjectionNumber = injectionNumber;
   IsMSSignal = isMSSignal;
  }

  public string DisplayName { get; private set; }

  public string InjectionName { get; private set; }

  /// <summary>The number of the injection; -1 when there is none.</summary>
  public int InjectionNumber { get; private set; }

  public bool IsMSSignal { get; private set; }

  /// <summary>
  /// The name of a component's mass trace as the component traces name their channels:
  /// "@MT_{component}_Quan" for the quan trace, "@MT_{component}_Conf{n}" for the n-th further trace.
  /// Null when the injection's processing method has no such component or trace.
  /// </summary>
  public static string CreateComponentTraceName(IInjection injection, Guid componentCopiedId, Guid traceId)
  {
   if (injection == null)
    throw new ArgumentNullException("injection");
   var method = injection.ProcessingMethod;
   var component = method == null ? null : method.Components.FirstOrDefault(c => c.CopiedId == componentCopiedId);
   if (component == null || component.MassTraceExtractionSettings == null)
    return null;

   var settings = component.MassTraceExtractionSettings;
   if (settings.QuanPeak != null && settings.QuanPeak.Id == traceId)
    return string.Format(CultureInfo.InvariantCulture, "@MT_{0}_Quan", (string)component.Name);
   int confNumber = 1;
   foreach (var trace in settings.MassTraceSettingsList.Where(t => t != settings.QuanPeak))
   {
    if (trace.Id == traceId)
     return string.Format(CultureInfo.InvariantCulture, "@MT_{0}_Conf{1}", (string)component.Name, confNumber);
    confNumber++;
   }
   return null;
  }

  /// <summary>Appends the metadata to the text.</summary>
  public static string CombineTextWithMetaData(string text, ItemAuditTrailMetaData metaData)
  {
   if (metaData == null)
    return text;
   var element = new XElement(ElementName,
    new XAttribute("DisplayName", metaData.DisplayName ?? string.Empty),
    new XAttribute("InjectionName", metaData.InjectionName ?? string.Empty),
    new XAttribute("InjectionNumber", metaData.InjectionNumber),
    new XAttribute("IsMSSignal", metaData.IsMSSignal));
   return text + Marker + element.ToString(SaveOptions.DisableFormatting);
  }

  /// <summary>
  /// Splits a description into its text and the metadata appended to it; the metadata is null
  /// when the description holds none.
  /// </summary>
  public static Tuple<string, ItemAuditTrailMetaData> SeparateTextAndMetaData(string description)
  {
   int index = description == null ? -1 : description.LastIndexOf(Marker, StringComparison.Ordinal);
   if (index < 0)
    return Tuple.Create(description, (ItemAuditTrailMetaData)null);
   try
   {
    var element = XElement.Parse(description.Substring(index + Marker.Length));
    var metaData = new ItemAuditTrailMetaData((string)element.Attribute("DisplayName"), (string)element.Attribute("InjectionName"),
     (int)element.Attribute("InjectionNumber"), (bool)element.Attribute("IsMSSignal"));
    return Tuple.Create(description.Substring(0, index), metaData);
   }
   catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is ArgumentNullException)
   {
    return Tuple.Create(description, (ItemAuditTrailMetaData)null);
   }
  }
 }
}
