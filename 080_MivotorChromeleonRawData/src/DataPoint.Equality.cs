// The copy and the comparison of data points as the chromatogram evaluation (011) writes them
// (Equals keeps the comparison of all fields that every struct has).
namespace Mivotor.Chromeleon.RawData
{
    public partial struct DataPoint
    {
        public DataPoint(DataPoint other)
        {
            X = other.X;
            Y = other.Y;
        }

        public static bool operator ==(DataPoint first, DataPoint second)
        {
            return first.X == second.X && first.Y == second.Y;
        }

        public static bool operator !=(DataPoint first, DataPoint second)
        {
            return !(first == second);
        }
    }
}
