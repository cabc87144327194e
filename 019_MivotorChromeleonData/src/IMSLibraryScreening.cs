using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the interface for library screening for MS data.
    /// </summary>
    public interface IMSLibraryScreening : INotifyPropertyChanged
    {
        /// <summary>
        /// the search type
        /// </summary>
        MSSearchType SearchType { get; set; }
        /// <summary>
        /// the search mode
        /// </summary>
        MSSearchMode SearchMode { get; set; }
        /// <summary>
        /// the configuration of libraries to search against
        /// </summary>
        BindingList<IScreeningLibraryReference> LibraryReferences { get; }
        /// <summary>
        /// whether the search is using mol weight.
        /// </summary>
        bool SearchWithMolWeight { get; set; }
        /// <summary>
        /// the mol weight if SearchWithMolWeight is true.
        /// </summary>
        INumericValue MolWeight { get; }
        /// <summary>
        /// whether the search is a reverse search.
        /// </summary>
        bool ReverseSearch { get; set; }
        /// <summary>
        /// the threshold for match score
        /// </summary>
        INumericValue MatchThreshold { get; }
        /// <summary>
        /// the threshold for reverse match score
        /// </summary>
        INumericValue ReverseMatchThreshold { get; }
        /// <summary>
        /// the threshold for NIST probability.
        /// </summary>
        INumericValue ProbabilityThreshold { get; }
    }
}
