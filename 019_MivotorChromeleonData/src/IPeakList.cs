using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A readonly view of the list of peaks on a chromatogram
    /// </summary>
    public interface IPeakList : IReadOnlyList<IPeak>
    {
        /// <summary>
        /// return the peak if given component is identified
        /// </summary>
        /// <returns>the peak or null if not found</returns>
        IPeak GetPeakOfComponent ( IComponent component );

        /// <summary>
        /// return peaks if the given time is within the peak, could be multiple peaks because a baseline peak could involve more than one regular peaks.
        /// </summary>
        /// <returns>the peaks or empty list if not found</returns>
        IList<IPeak> GetPeaksAt ( double time );

        /// <summary>
        /// return the peak which has the name from the identification assigned, or it if not found.
        /// </summary>
        /// <returns>the peak or null if not found</returns>
        IPeak GetPeakByName ( string name );

        /// <summary>
        /// window is read according to windowInterpretation. match decides which peak is returned
        /// when several fall within the window around retentionTime.
        /// </summary>
        IPeak GetPeakByRetentionTime ( double retentionTime, WindowInterpretation windowInterpretation, double window, ComponentMatch match );

        /// <summary>
        /// return the peak at given time
        /// </summary>
        /// <returns>the peak or null if not found</returns>
        IPeak GetPeakByReferenceTime ( double time );
    }
}
