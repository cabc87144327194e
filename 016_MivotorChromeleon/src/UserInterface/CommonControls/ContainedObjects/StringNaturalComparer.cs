namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// String comparer utility class.
    /// It uses a natural sorting algorithm. So for example, file-1.txt
    /// will sort before file-10.txt.
    /// </summary>
    public class StringNaturalComparer : IComparer<string>, System.Collections.IComparer
    {
        /// <summary>Compares two texts as <see cref="Compare(string, string)"/> does (a grid's sort column compares its values so).</summary>
        int System.Collections.IComparer.Compare(object x, object y)
        {
            return Compare(x as string, y as string);
        }

        /// <summary>
        /// Compares two strings using a natural sorting algorithm.
        /// </summary>
        /// <param name="x">The first string.</param>
        /// <param name="y">The second string.</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and
        /// value: less than zero if this instance precedes value in the sort order; in otherwords,
        /// less than zero if object1 should sort before object2, zero if the two objects are equal,
        /// or greater than zero if object1 should sort after object2.
        /// </returns>
        public int Compare(string x, string y)
        {
            // Any natural-order rule comes from NaturalCompare. This method adds nothing and
            // passes x and y through unchanged, including null.
            return x.NaturalCompare(y);
        }
    }
}
