// Missing from the tree; written from its callers (020's gradient point lists): a point of a plot.
namespace Mivotor.Common.Plotting.Geometry
{
    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
