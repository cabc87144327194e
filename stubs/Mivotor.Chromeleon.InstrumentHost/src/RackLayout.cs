// Stands in for the instrument host: the rack layout description a sampler driver builds.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  /// <summary>
  /// The layout in the text the drivers write themselves and the clients read (012's RackDescription):
  /// tray{"name";pos{x;y};form{..};tubes{form{..};arc{count;..;enum{start}}|rect{columns;rows;..;enum{start}}}};..
  /// </summary>
  internal class RackLayoutDescriptionBuilder : IRackLayoutDescriptionBuilder
  {
    private readonly List<Node> m_Trays = new List<Node>();

    public ITray AddTray(string name, double x, double y)
    {
      var tray = new Node("tray", "\"" + name + "\"");
      tray.Add(new Node("pos", Text(x), Text(y)));
      m_Trays.Add(tray);
      return tray;
    }

    public string Description
    {
      get { return string.Join(";", m_Trays.Select(tray => tray.ToString())); }
    }

    private static string Text(double value)
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }

    private class Node : ITray, ITubesGroup, ITubeCollection
    {
      private readonly string m_Word;
      private readonly List<object> m_Items = new List<object>();
      private int m_Columns, m_Rows;

      public Node(string word, params string[] values)
      {
        m_Word = word;
        m_Items.AddRange(values);
      }

      public Node Add(Node child)
      {
        m_Items.Add(child);
        return child;
      }

      public override string ToString()
      {
        return m_Word + "{" + string.Join(";", m_Items) + "}";
      }

      public void SetEllipsoidForm(double width, double height)
      {
        Add(new Node("form", "elli", Text(width), Text(height)));
      }

      public void SetRectangularForm(double x, double y, double width, double height)
      {
        Add(new Node("form", "rect", Text(x), Text(y), Text(width), Text(height)));
      }

      public ITubesGroup AddTubesGroup()
      {
        return Add(new Node("tubes"));
      }

      public ITubeCollection AddArc(int count, double x, double y, double radius, double startAngle, double angleStep)
      {
        return Add(new Node("arc", count.ToString(CultureInfo.InvariantCulture), Text(x), Text(y), Text(radius), Text(startAngle), Text(angleStep)) { m_Columns = count, m_Rows = 1 });
      }

      public ITubeCollection AddRectangle(int columns, int rows, double x, double y, double columnStep, double rowStep)
      {
        return Add(new Node("rect", columns.ToString(CultureInfo.InvariantCulture), rows.ToString(CultureInfo.InvariantCulture),
          Text(x), Text(y), Text(columnStep), Text(rowStep)) { m_Columns = columns, m_Rows = rows });
      }

      /// <summary>Row letter and column number from firstColumn on, row by row.</summary>
      public void AddNames(int firstColumn)
      {
        Add(firstColumn == 1 ? new Node("name", "SawH", "\"%Cy%%x%\"")
          : new Node("name", List(i => (char)('A' + i / m_Columns) + (firstColumn + i % m_Columns).ToString(CultureInfo.InvariantCulture))));
      }

      /// <summary>Numbered row by row from start on, by step (a step other than one as the list of the numbers).</summary>
      public void AddEnumeration(int start, int step)
      {
        Add(step == 1 ? new Node("enum", "SawH", start.ToString(CultureInfo.InvariantCulture))
          : new Node("enum", List(i => (start + i * step).ToString(CultureInfo.InvariantCulture))));
      }

      /// <summary>The names of the collection's tubes in the order they come, as a quoted list.</summary>
      private string List(System.Func<int, string> name)
      {
        return "\"" + string.Join(":", Enumerable.Range(0, m_Columns * m_Rows).Select(name)) + "\"";
      }
    }
  }
}
