using Mivotor.Common.Serialization;

namespace Mivotor.DiffModule.Engine
{
    /// <summary>
    /// Two versions of one thing to compare: the master (the changed or newer version) and the slave (the
    /// original or older one), with the kind of comparison.
    /// </summary>
    public class ComparisonPair<T>
    {
        public ComparisonPair(T master, T slave, ComparisonType comparisonType)
        {
            Master = master;
            Slave = slave;
            ComparisonType = comparisonType;
        }

        public T Master { get; private set; }

        public T Slave { get; private set; }

        public ComparisonType ComparisonType { get; private set; }
    }

    /// <summary>Makes the document of differences of a pair of versions.</summary>
    public static class DiffDocumentFactory
    {
        public static IDiffDocument GetDiffDocument(ComparisonPair<IBaseNode> pair)
        {
            return new UnifiedXmlDiffDocument(pair.Slave, pair.Master, pair.ComparisonType);
        }
    }
}
