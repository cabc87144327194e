using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface for a Chromeleon sample.
    /// </summary>
    public interface IProcedureSample : IInjection
    {
        /// <summary>
        /// Number of injections made from this sample.
        /// </summary>
        INumericValue NumberOfInjections { get; }
    }
}
