/*
 * Builds one list entry from a name and the formulas grouped under it. The distinct formula texts
 * and descriptions are each joined into one string, and the entry is marked ambiguous when any
 * formula differs from the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivotor.Chromeleon.CommonControls.CustomFormulasList
{
  /// <summary>
  /// A custom formula entry that merges all formulas sharing one name.
  /// </summary>
  internal class CustomFormulasListItem
  {
    internal CustomFormulasListItem(Tuple<string, IList<Data.ICustomFormula>> item)
    {
      IsAmbiguous = false;
      Name = item.Item1;
      // The list must hold at least one formula, or this indexing throws.
      Data.ICustomFormula firstFormula = item.Item2[0];
      var formulas = new List<string>();
      var descriptions = new List<string>();
      foreach(Data.ICustomFormula formula in item.Item2)
      {
        // Ambiguity relies on the formula type's own Equals.
        if (!formula.Equals(firstFormula))
        {
          IsAmbiguous = true;
        }
        // Texts are compared ignoring case, and the first spelling is kept, so "A+B" then "a+b"
        // yields only "A+B".
        if (!formulas.Any(i => i.Equals(formula.Formula, StringComparison.OrdinalIgnoreCase)))
        {
          formulas.Add(formula.Formula);
        }
        if (!descriptions.Any(i => i.Equals(formula.Description, StringComparison.OrdinalIgnoreCase)))
        {
          descriptions.Add(formula.Description);
        }
      }

      Formula = Concatenate(formulas);
      Description = Concatenate(descriptions);
    }

    public string Name
    {
      get;
      private set;
    }

    public string Formula
    {
      get;
      private set;
    }

    public string Description
    {
      get;
      private set;
    }

    public bool IsAmbiguous
    {
      get;
      private set;
    }

    /// <summary>
    /// Puts a blank line ("\n\n") only between items. An empty list gives an empty string, and a
    /// single item is returned as is.
    /// </summary>
    private string Concatenate(IEnumerable<string> list)
    {
      var ret = new StringBuilder();
      var first = true;
      foreach(var text in list)
      {
        if (!first)
        {
          ret.Append("\n\n");
        }
        ret.Append(text);
        first = false;
      }
      return ret.ToString();
    }
  }
}
