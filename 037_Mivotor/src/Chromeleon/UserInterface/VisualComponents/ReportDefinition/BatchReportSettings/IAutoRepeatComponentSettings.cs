using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using IComponent = Mivotor.Chromeleon.Data.IComponent;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for report component settings.
    /// </summary>
    public interface IAutoRepeatComponentSettings
        : ICM6Deserializable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this settings have been modified
        /// </summary>
        /// <value>true, if settings are modified, otherwise, false</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Type of repeating the components.
        /// </summary>
        ComponentRepeatType RepeatType { get; set; }

        /// <summary>
        /// List of names of components which shall be repeated. Only valid, if repeat type is RepeatSelectedComponents. 
        /// </summary>
        IEnumerable<string> SelectedComponents { get; set; }

        /// <summary>
        /// Contains the custom condition. Only valid, if repeat type is RepeatComponentUnderCertainConditions. 
        /// </summary>
        ResultQueryCondition CustomCondition { get; set; }

        /// <summary>
        /// Contains the custom invariant CM6 condition. Only valid, if repeat type is RepeatComponentsUnderCertainCM6Conditions. 
        /// </summary>
        string CustomCM6ConditionFormula { get; set; }

        /// <summary>
        /// Determines the components which are available in the current result.
        /// </summary>
        /// <returns>The names of the components. May be empty or null (if there is no result at all!) in unexpected cases.</returns>
        IList<IComponent> GetAvailableComponents();

        /// <summary>
        /// Determines the components which are available in the result of the specified channel.
        /// </summary>
        /// <param name="channel">The channel for which the available components are returned.</param>
        /// <returns>The names of the components. May be empty or null at any time.</returns>
        IList<IComponent> GetAvailableComponents(IChannel channel);

        /// <summary>
        /// Determines all components, depending on the settings, fot the current injection
        /// </summary>
        /// <param name="channel">Channel for which the filtered components are gathered. Needed for
        /// components set selection - available compound names depends on selected channel</param>
        /// <returns>
        /// All components of this injection which fulfill the component settings
        /// </returns>
        IList<IComponent> GetFilteredComponents(IChannel channel);
    }
}
