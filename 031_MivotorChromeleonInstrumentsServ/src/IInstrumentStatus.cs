/*
 * Exposes an instrument status's name and data, three XPath-navigable symbol views, string-keyed
 * property values, and a method to add custom variable properties.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  using System.Collections.Generic;
  using System.Xml.XPath;

  //
  // IInstrumentStatus
  //
  internal interface IInstrumentStatus
  {
    string Name { get; }
    InstrumentStatusData Data { get; }
    IXPathNavigable ClientSymbols();
    IXPathNavigable InternalSymbols();
    IXPathNavigable InternalSymbolsWithPropertyValues();
    Dictionary<string, string> GetPropertyValues();
    void AddCustomVariableProperties(Dictionary<string, string> values);
  }
}
