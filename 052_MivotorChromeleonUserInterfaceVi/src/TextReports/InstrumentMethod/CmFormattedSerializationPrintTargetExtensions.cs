/*
 * Classifies nodes of a formatted print target by their object type or by the presence of a
 * property named "Selected" or "Value". The Is methods return true if any property matches. The
 * Get methods return the first match, or null when none exists. Name comparisons use string
 * equality, so they are case-sensitive.
 */
using System.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  public static class CmFormattedSerializationPrintTargetExtensions
  {
    private const string PropertyNameValue = "Value";
    private const string PropertyNameSelected = "Selected";

    public static bool IsSmartXSelectableNode(this CmFormattedSerializationPrintTarget printTarget)
    {
      return printTarget.Properties.Any(property => property.Name == PropertyNameSelected);
    }

    public static bool IsSmartXDeviceNode(this CmFormattedSerializationPrintTarget printTarget)
    {
      return printTarget.ObjectType == "SmartXDeviceNode";
    }

    public static bool IsSmartXValueNode(this CmFormattedSerializationPrintTarget printTarget)
    {
      return printTarget.Properties.Any(property => property.Name == PropertyNameValue);
    }

    public static IObjectProperty GetSmartXSelectedProperty(this CmFormattedSerializationPrintTarget printTarget)
    {
      return printTarget.Properties.FirstOrDefault(property => property.Name == PropertyNameSelected);
    }

    public static IObjectProperty GetSmartXValueProperty(this CmFormattedSerializationPrintTarget target)
    {
      return target.Properties.FirstOrDefault(property => property.Name == PropertyNameValue);
    }
  }
}
