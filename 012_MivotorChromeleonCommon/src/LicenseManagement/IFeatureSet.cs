using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    /// <summary>
    /// A set of license features having a name (license id) and a value (number).
    /// </summary>
    public interface IFeatureSet
    {
        /// <summary>
        /// Compares contents for equality.
        /// </summary>
        /// <param name="assignments"></param>
        /// <returns></returns>
        bool Equals(LicenseFlagAssignments assignments);

        /// <summary>
        /// names of the licenses
        /// </summary>
        IEnumerable<string> LicenseIds { get; }

        /// <summary>
        /// value of the license
        /// </summary>
        /// <param name="licenseId">name of the license</param>
        /// <returns>value of the license</returns>
        int this[string licenseId] { get; }
    }
}
