namespace Mivotor.Chromeleon.Symbols
{
  /// <summary>Builds the description of a sampler's racks (trays, tube groups, tube positions).</summary>
  public interface IRackLayoutDescriptionBuilder
  {
    ITray AddTray(string name, double x, double y);
    string Description { get; }
  }

  public interface ITray
  {
    void SetEllipsoidForm(double width, double height);
    void SetRectangularForm(double x, double y, double width, double height);
    ITubesGroup AddTubesGroup();
  }

  public interface ITubesGroup
  {
    void SetEllipsoidForm(double width, double height);
    ITubeCollection AddArc(int count, double x, double y, double radius, double startAngle, double angleStep);
    ITubeCollection AddRectangle(int columns, int rows, double x, double y, double columnStep, double rowStep);
  }

  public interface ITubeCollection
  {
    /// <summary>Numbers the tubes from start on, counting up by step.</summary>
    void AddEnumeration(int start, int step);
    /// <summary>Names the tubes by row letter and column number, from the first column on.</summary>
    void AddNames(int firstColumn);
  }

  /// <summary>The order in which a tube collection is numbered.</summary>
  public enum EnumerationScheme
  {
    kEnumLeftToRightTopToBottom,
  }

  public static class TubeCollectionExtensions
  {
    /// <summary>Numbers the tubes in the given order (left to right, top to bottom is the collection's own order).</summary>
    public static void AddEnumeration(this ITubeCollection tubes, EnumerationScheme scheme, int start, int step)
    {
      tubes.AddEnumeration(start, step);
    }
  }
}
