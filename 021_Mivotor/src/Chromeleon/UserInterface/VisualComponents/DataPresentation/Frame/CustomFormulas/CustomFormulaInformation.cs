using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
  /// <summary>
  /// Class that represents a given custom formula, that may have different implementations in different sources.
  /// </summary>
  public class CustomFormulaInformation : ICustomFormulaInformation
  {
    /// <summary>
    /// Gets the name of the custom formula.
    /// </summary>
    /// <value>The custom formula name.</value>
    public string Name { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is ambiguous.
    /// </summary>
    public bool IsAmbiguous { get; set; }

    /// <summary>
    /// Gets the sources in which this custom formula is present.
    /// </summary>
    /// <value>The sources.</value>
    public ICollection<string> Sources { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFormulaInformation"/> class.
    /// </summary>
    /// <param name="name">The name of the custom formula.</param>
    public CustomFormulaInformation(string name)
    {
      Name = name;
      Sources = new List<string>();
      IsAmbiguous = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFormulaInformation"/> class.
    /// </summary>
    /// <param name="other">The other.</param>
    public CustomFormulaInformation(ICustomFormulaInformation other)
    {
      Name = other.Name;
      IsAmbiguous = other.IsAmbiguous;
      // The sources are copied into a new list, so later additions to either object do not affect
      // the other.
      Sources = new List<string>();

      foreach (string source in other.Sources)
        Sources.Add(source);
    }
  }
}
