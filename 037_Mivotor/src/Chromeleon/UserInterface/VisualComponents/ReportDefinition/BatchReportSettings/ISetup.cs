using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Common interface for setups used in many kinds of settings
    /// </summary>
    public interface ISetup
        : INotifyPropertyChanged
        , ICM6Deserializable
    {
        /// <summary>
        /// Gets the name of the setup.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the setup is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        bool IsActive { get; set; }

        /// <summary>
        /// Evaluates the specified injection.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <returns>true, if the setup's condition is fullfilled, otherwise, false</returns>
        bool Evaluate(IInjection injection);

        /// <summary>
        /// Gets or sets the condition of the setup.
        /// </summary>
        /// <value>The condition.</value>
        SetupCondition Condition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modified.
        /// </summary>
        /// <value><c>true</c> if this instance is modified; otherwise, <c>false</c>.</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Gets the mode, this setup shall be executed.
        /// </summary>
        /// <value>The mode.</value>
        ExecutionMode Mode { get; }
    }
}
