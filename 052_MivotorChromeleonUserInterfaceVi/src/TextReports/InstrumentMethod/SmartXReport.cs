/*
 * Prints the startup, shutdown and standby settings of an instrument method as text sections.
 * WriteReport gives the method to a SmartXDDKHost and stops without output if the host reports no
 * SmartX support. Otherwise it fetches each type's settings in the order SmartXTypes yields them.
 * Each setting is serialized into a CmFormattedSerializationPrintTarget tree. ReportObject then
 * walks that tree depth first: value nodes become name-value lines, and device or category nodes
 * become heading lines whose descendants are indented one level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Implementation.SmartX;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
  internal class SmartXReport : ITextReport
  {
    #region Constructors
    public SmartXReport(IMethod method, InstrumentMethodTextReportSettings settings)
    {
      Method = method;
      Settings = settings;
    }
    #endregion Constructors

    #region ITextReport Members
    public void WriteReport(TextReportTarget target)
    {
      // The using block disposes the host when the method ends, including on the early return.
      using (SmartXDDKHost smartXHost = new SmartXDDKHost())
      {
        smartXHost.Method = Method;
        if (!smartXHost.SupportsSmartX)
          return;

        foreach (SmartXSettings setting in SmartXTypes().Select(type => smartXHost.GetSmartX(type).Settings))
          ReportSmartXSetting(target, setting);
      }
    }
    #endregion ITextReport Members

    #region Properties    
    public IMethod Method { get; private set; }
    
    public InstrumentMethodTextReportSettings Settings { get; private set; } 
    #endregion Properties
    
    #region Private Methods
    private void ReportSmartXSetting(TextReportTarget reportTarget, SmartXSettings setting)
    {
      reportTarget.WriteSectionHeader(SectionNameFromSmartXType(setting.Type));

      // The root print target is built from the type's text. ReportObject writes nothing for the
      // root because it has no Parent; only its descendants produce lines.
      CmFormattedSerializationPrintTarget source = new CmFormattedSerializationPrintTarget(setting.Type.ToString());
      setting.WriteTo(source);

      ReportObject(reportTarget, source);
    }

    /// <summary>
    /// Only the device or category branch swaps in a deeper subtarget, so only its children move
    /// one IndentOffset further in. A value node's children stay at the value's own level. A
    /// non-root node that is not a value node goes down the device branch; the assertion is checked
    /// only in debug builds.
    /// </summary>
    private void ReportObject(TextReportTarget target, CmFormattedSerializationPrintTarget source)
    {
      if (source.Parent != null)
      {
        if (source.IsSmartXValueNode())
          ReportValueNode(target, source);
        else
        {
          Debug.Assert(source.IsSmartXDeviceNode());
          ReportDeviceOrCategoryNode(target, source);
          target = target.CreateSubtarget();
        }
      }

      foreach (CmFormattedSerializationPrintTarget child in source.Children)
        ReportObject(target, child);
    }

    /// <summary>
    /// Writes the display name and, for a selectable node, a space and the selected value in angle
    /// brackets after it.
    /// </summary>
    private void ReportDeviceOrCategoryNode(TextReportTarget target, CmFormattedSerializationPrintTarget source)
    {
      target.BeginLine();
      target.Write(source.DisplayName);
      if (source.IsSmartXSelectableNode())
      {
        target.Write(" ");
        ReportSelectedProperty(target, source);
      }
    }

    private void ReportValueNode(TextReportTarget target, CmFormattedSerializationPrintTarget source)
    {
      IObjectProperty valueProperty = source.GetSmartXValueProperty();
      if (valueProperty == null)
        throw new InvalidOperationException("object has no Value property");

      // A value with empty text produces no line at all, not even the name.
      if (valueProperty.Value.Length == 0)
        return;

      target.BeginLine();
      // For selectable value nodes the bracketed selection comes before the name, the reverse of
      // the order in device lines.
      if (source.IsSmartXSelectableNode())
      {
        ReportSelectedProperty(target, source);
        target.Write(" ");
      }
      target.Write(source.DisplayName);
      target.WriteNameValueSeparator();
      target.Write(valueProperty.Value);
    }

    private void ReportSelectedProperty(TextReportTarget target, CmFormattedSerializationPrintTarget source)
    {
      // Throws InvalidOperationException if the node has no Selected property. Otherwise the
      // selected value is written wrapped in angle brackets.
      IObjectProperty selectedProperty = source.GetSmartXSelectedProperty();
      if (selectedProperty == null)
        throw new InvalidOperationException("object has no Selected property");

      target.Write(string.Format("<{0}>", selectedProperty.Value));
    }

    /// <summary>
    /// Yields the sections in a fixed order: startup, shutdown, standby.
    /// </summary>
    private static IEnumerable<SmartXType> SmartXTypes()
    {
      yield return SmartXType.StartUp;
      yield return SmartXType.Shutdown;
      yield return SmartXType.Standby;
    }

    private static string SectionNameFromSmartXType(SmartXType type)
    {
      // Maps each of the three types to its section title from Resources; any other value falls
      // through to the exception.
      switch (type)
      {
        case SmartXType.StartUp:
          return Resources.SmartStartUpSectionName;

        case SmartXType.Shutdown:
          return Resources.SmartShutdownSectionName;

        case SmartXType.Standby:
          return Resources.SmartStandbySectionName;
      }

      throw new InvalidOperationException("Unknown SmartX type");
    } 
    #endregion Private Methods   
  }
}
