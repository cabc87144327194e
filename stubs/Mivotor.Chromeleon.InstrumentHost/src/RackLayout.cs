// Stands in for the instrument host: the rack layout description a sampler driver builds.
using System.Globalization;
using System.Xml.Linq;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  /// <summary>The layout as XML: Racks/Tray/TubesGroup/Arc with the numbers given.</summary>
  internal class RackLayoutDescriptionBuilder : IRackLayoutDescriptionBuilder
  {
    private readonly XElement m_Root = new XElement("Racks");

    public ITray AddTray(string name, double x, double y)
    {
      var tray = new XElement("Tray", new XAttribute("Name", name), Attr("X", x), Attr("Y", y));
      m_Root.Add(tray);
      return new Node(tray);
    }

    public string Description
    {
      get { return m_Root.ToString(SaveOptions.DisableFormatting); }
    }

    private static XAttribute Attr(string name, double value)
    {
      return new XAttribute(name, value.ToString(CultureInfo.InvariantCulture));
    }

    private class Node : ITray, ITubesGroup, ITubeCollection
    {
      private readonly XElement m_Element;

      public Node(XElement element)
      {
        m_Element = element;
      }

      public void SetEllipsoidForm(double width, double height)
      {
        m_Element.Add(new XElement("Ellipse", Attr("Width", width), Attr("Height", height)));
      }

      public void SetRectangularForm(double x, double y, double width, double height)
      {
        m_Element.Add(new XElement("Rectangle", Attr("X", x), Attr("Y", y), Attr("Width", width), Attr("Height", height)));
      }

      public ITubesGroup AddTubesGroup()
      {
        var group = new XElement("TubesGroup");
        m_Element.Add(group);
        return new Node(group);
      }

      public ITubeCollection AddArc(int count, double x, double y, double radius, double startAngle, double angleStep)
      {
        var arc = new XElement("Arc", new XAttribute("Count", count), Attr("X", x), Attr("Y", y),
          Attr("Radius", radius), Attr("StartAngle", startAngle), Attr("AngleStep", angleStep));
        m_Element.Add(arc);
        return new Node(arc);
      }

      public ITubeCollection AddRectangle(int columns, int rows, double x, double y, double columnStep, double rowStep)
      {
        var rectangle = new XElement("Rectangle", new XAttribute("Columns", columns), new XAttribute("Rows", rows), Attr("X", x), Attr("Y", y),
          Attr("ColumnStep", columnStep), Attr("RowStep", rowStep));
        m_Element.Add(rectangle);
        return new Node(rectangle);
      }

      public void AddNames(int firstColumn)
      {
        m_Element.Add(new XElement("Names", new XAttribute("FirstColumn", firstColumn)));
      }

      public void AddEnumeration(int start, int step)
      {
        m_Element.Add(new XElement("Enumeration", new XAttribute("Start", start), new XAttribute("Step", step)));
      }
    }
  }
}
