using System.ComponentModel;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for autorepeat group settings
    /// </summary>
    public interface IAutoRepeatGroupSettings
        : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether the grouping is enabled
        /// </summary>
        /// <value><c>true</c> if grouping is enabled; otherwise, <c>false</c>.</value>
        bool IsGroupingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a sort formula
        /// </summary>
        /// <value>The sort formula</value>
        string SortFormula { get; set; }

        /// <summary>
        /// Gets or sets the group size
        /// </summary>
        /// <value>The group size</value>
        int GroupSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this settings have been modified
        /// </summary>
        /// <value>true, if settings are modified, otherwise, false</value>
        bool IsModified { get; set; }
    }
}
