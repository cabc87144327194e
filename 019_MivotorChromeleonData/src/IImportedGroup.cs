using System.Diagnostics.CodeAnalysis;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Access to an imported group.
    /// </summary>
    public interface IImportedGroup
    {
        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the calibration reference used by the group.
        /// </summary>
        string CalibrationReference { get; }
    }
}
