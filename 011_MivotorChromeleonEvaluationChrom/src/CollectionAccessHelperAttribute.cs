using System;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>What a method marked with <see cref="CollectionAccessHelperAttribute"/> does with the collection.</summary>
    public enum CollectionAccessHelperJob
    {
        /// <summary>The method adds an item to the collection.</summary>
        AddingItemTo,

        /// <summary>The method runs once for each item of the collection and changes none.</summary>
        ForEachItemSimple
    }

    /// <summary>
    /// Marks a method that accesses a collection named by a parameter path (e.g. "peakNode.Matches"), for
    /// the readers and checkers of the code; it changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CollectionAccessHelperAttribute : Attribute
    {
        public CollectionAccessHelperAttribute(CollectionAccessHelperJob job, string collection)
        {
            Job = job;
            Collection = collection;
        }

        public CollectionAccessHelperJob Job { get; private set; }

        /// <summary>The parameter, or the path from a parameter, of the collection.</summary>
        public string Collection { get; private set; }

        /// <summary>The name the method gives one item of the collection.</summary>
        public string ItemName { get; set; }
    }
}
