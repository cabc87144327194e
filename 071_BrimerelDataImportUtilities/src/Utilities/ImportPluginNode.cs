using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Addins;

namespace Brimerel.DataImport.Utilities.Utilities
{
  /// <summary>
  /// An import plug-in as its add-in description declares it at the extension point
  /// <see cref="ImportAddinManager.ExtensionPath"/>:
  /// <c>&lt;ImportPlugin id="..." type="Class, Assembly" name="AnDI" extensions="*.cdf;*.cdf.gz"/&gt;</c>.
  /// The type implements <see cref="IImportPlugin"/>.
  /// </summary>
  [ExtensionNode("ImportPlugin")]
  public class ImportPluginNode : TypeExtensionNode, IImportPluginNode
  {
    [NodeAttribute("name", true)]
    private string m_Name;

    [NodeAttribute("extensions", true)]
    private string m_Extensions;

    public string Name
    {
      get { return m_Name; }
    }

    /// <summary>The file patterns of the description, separated there by semicolons.</summary>
    public IEnumerable<string> Extensions
    {
      get
      {
        return (m_Extensions ?? string.Empty)
          .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
          .Select(pattern => pattern.Trim())
          .ToArray();
      }
    }
  }
}
