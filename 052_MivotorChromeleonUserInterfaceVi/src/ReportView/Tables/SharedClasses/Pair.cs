/*
 * Holds two values immutably and compares pairs by their components. A non-generic factory lets
 * the compiler infer the type arguments.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class Pair<TFirst, TSecond>
    {
        private TFirst m_First;
        private TSecond m_Second;

        public Pair(TFirst first, TSecond second)
        {
            m_First = first;
            m_Second = second;
        }

        public TFirst First
        {
            get { return m_First; }
        }

        public TSecond Second
        {
            get { return m_Second; }
        }

        public override string ToString()
        {
            return string.Format("Pair({0};{1})", m_First, m_Second);
        }

        public override bool Equals(object obj)
        {
            Pair<TFirst, TSecond> otherPair = obj as Pair<TFirst, TSecond>;
            return (otherPair != null) &&
              object.Equals(otherPair.First, First) &&
              object.Equals(otherPair.Second, Second);
        }

        public override int GetHashCode()
        {
            // Null components count as 0, so equal pairs hash the same. Swapped values of the same
            // types also collide. The addition wraps in the default unchecked context.
            return (First != null ? First.GetHashCode() : 0) + (Second != null ? Second.GetHashCode() : 0);
        }

        public static bool operator ==(Pair<TFirst, TSecond> x, Pair<TFirst, TSecond> y)
        {
            // object.Equals makes two null pairs equal and a null pair unequal to any non-null
            // pair.
            return object.Equals(x, y);
        }

        public static bool operator !=(Pair<TFirst, TSecond> x, Pair<TFirst, TSecond> y)
        {
            return !object.Equals(x, y);
        }
    }

    internal static class Pair
    {
        public static Pair<TFirst, TSecond> Create<TFirst, TSecond>(TFirst f, TSecond s)
        {
            return new Pair<TFirst, TSecond>(f, s);
        }
    }
}
