/*
 * Holds the values a rule compares against, typed by a Chromeleon IType. It also holds the unit
 * and count of a previous-period window and a list of possible values as text.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IQueryValueCollection : IEnumerable<QueryValue>
    {
        IType ChromeleonType { get; }
        QueryValue this[int index] { get; }
        DuringPreviousIdentifier DuringPrevious { get; }
        int DuringPreviousInterval { get; }
        bool HasValues { get; }
        IEnumerable<String> PossibleValues { get; }
        int ValueCount { get; }

        /// <summary>
        /// Both AssignValues overloads take params, so callers pass one value or several inline;
        /// this one omits the cultureInvariant flag.
        /// </summary>
        void AssignValues(params object[] values);
        void AssignValues(bool cultureInvariant, params object[] values);
        void ReplaceValues(IQueryValueCollection valueCollection);
        void Reset();
        void Reset(bool raiseEvent);
        ParseResult Validate(String valueText);
    }
}
