using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.RawData;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A collection of baseline segments.
    /// </summary>
    public interface IImportedChromResults
    {
        /// <summary>
        /// Gets the additional meta data.
        /// </summary>
        IAdditionalValueMetaDataCollection AdditionalMetaData { get; }

        /// <summary>
        /// Gets the collection of baselines.
        /// </summary>
        IEnumerable<IImportedBaseline> ImportedBaseline { get; }

        /// <summary>
        /// Appends a baseline to the collection.
        /// </summary>
        /// <param name="startPoint">The beginning of the baseline.</param>
        /// <param name="endPoint">The end of the baseline.</param>
        void AddBaseline(DataPoint startPoint, DataPoint endPoint);

        /// <summary>
        /// Appends a baseline to the collection.
        /// </summary>
        /// <param name="points">The list of points of the baseline.</param>
        void AddBaseline(IEnumerable<DataPoint> points);

        /// <summary>
        /// Gets the collection of peak results.
        /// </summary>
        IImportedPeakResults PeakResults { get; }

        /// <summary>
        /// Validates the peaks and baselines.
        /// </summary>
        /// <returns>True if all the peaks and baselines are valid, false otherwise.</returns>
        bool ValidatePeaksAndBaselines();

        /// <summary>
        /// Removes a baseline.
        /// </summary>
        /// <param name="startTime">The start time of the baseline to remove.</param>
        /// <param name="endTime">The end time of the baseline to remove.</param>
        void RemoveBaseline(DataPoint startTime, DataPoint endTime);

        /// <summary>
        /// Removes a baseline.
        /// </summary>
        /// <param name="points">The points describing the baseline to remove.</param>
        void RemoveBaseline(IEnumerable<DataPoint> points);

        /// <summary>
        /// Gets the collection of group results.
        /// </summary>
        IImportedGroups GroupResults { get; }
    }
}
