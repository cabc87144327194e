// Missing from the tree; written from its callers (020's gradient point lists): the points of a curve
// in the order they were added.
using System.Collections.Generic;
using Mivotor.Common.Plotting.Geometry;

namespace Mivotor.Common.Plotting
{
    public interface IPointList : IReadOnlyList<Point2D>
    {
    }

    public class PointList : List<Point2D>, IPointList
    {
    }
}
