/*
 * Exposes an optional filter value and two arrays of IIR coefficient properties.
 */
using System;

using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
    internal interface IFilterable
    {
        Nullable<Int32> Filter { get; }
        IDoubleProperty[] IirCoefficientsA { get; }
        IDoubleProperty[] IirCoefficientsB { get; }
    }
}
