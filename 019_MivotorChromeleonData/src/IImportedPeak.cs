using System.Diagnostics.CodeAnalysis;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The collection of <see cref="IImportedPeak"/> instances are used by the 3rd party software provider to
    /// write the peak results back into the Chromeleon system.
    /// </summary>
    public interface IImportedPeak
    {
        /// <summary>
        /// Gets or sets the peak number associated with this peak.
        /// </summary>
        /// <value>
        /// The peak number.
        /// </value>
        int PeakNumber { get; set; }

        /// <summary>
        /// Gets or sets the peak description of the given peak
        /// </summary>
        /// <value>
        /// The peak description.
        /// </value>
        IImportedPeakDescription PeakDescription { get; set; }

        /// <summary>
        /// Gets or sets the imported rider baseline.
        /// </summary>
        /// <value>
        /// The imported rider baseline.
        /// </value>
        IImportedRider ImportedRiderBaseline { get; set; }

        /// <summary>
        /// Determines whether this instance is rider. Based upon where the rider assignment, 
        /// the information should be updated on the main peak or the rider peak.
        /// </summary>
        bool IsRider();
    }
}
