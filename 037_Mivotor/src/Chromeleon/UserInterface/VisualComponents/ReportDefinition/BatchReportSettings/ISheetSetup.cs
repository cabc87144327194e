using System.ComponentModel;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Represents a specific sheet of a report definition which is combined
    /// with settings how this report definition shall be processed.
    /// The setups are used for instance in printing, exporting a results.
    /// </summary>
    /// <seealso cref="ISheetSetup"/>
    public interface ISheetSetup
        : ISetup
        , INotifyPropertyChanged
        , ICM6Deserializable
    {
        /// <summary>
        /// Gets the sheet description the setups belong to.
        /// </summary>
        /// <value>The sheet description.</value>
        ISheetDescription SheetDescription { get; }
    }
}
