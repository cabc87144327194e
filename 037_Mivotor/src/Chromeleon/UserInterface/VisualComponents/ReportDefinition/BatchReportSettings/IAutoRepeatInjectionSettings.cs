using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Interface for injection settings
    /// </summary>
    public interface IAutoRepeatInjectionSettings
        : ICM6Deserializable
        , INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether this settings have been modified
        /// </summary>
        /// <value>true, if settings are modified, otherwise, false</value>
        bool IsModified { get; set; }

        /// <summary>
        /// Contains criterias for filtering injections. If one of the criteria described in the enum is set to true,
        /// the injection is used for batch evaluation
        /// </summary>
        InjectionTypeCondition InjectionTypeCondition { get; set; }

        /// <summary>
        /// Contains the custom condition. Only valid, if InjectionRepeatType is RepeatInjectionUnderCertainConditions. 
        /// </summary>
        InjectionQueryCondition CustomCondition { get; set; }

        /// <summary>
        /// Indicates whether injections are filtered at all (all injection types included and custom condition true)
        /// </summary>
        bool AreInjectionsFiltered { get; }

        /// <summary>
        /// If true, the scope of the batch report shall be limited for a maximum number. This is needed if a series
        /// i.e. with a dilution series we only want to use the first 6 standards
        /// </summary>
        bool LimitNumberOfRepeats { get; set; }

        /// <summary>
        /// If LimitNumberOfRepeats is true, indicates the maximum number of times that the autorepeat area shall be repeated.
        /// </summary>
        /// <remarks>The maxmimum takes precedence with respect to the limitation of injections due to the rows available on the page!</remarks>
        int MaximumNumberOfRepeats { get; set; }

        /// <summary>
        /// Gets the injections which are described by the injection settings of the sequence
        /// </summary>
        /// <returns>List of injections to be evaluated in batch mode</returns>
        /// <remarks>The injections are in sequence order</remarks>
        IList<IInjection> GetFilteredInjections();
    }
}
