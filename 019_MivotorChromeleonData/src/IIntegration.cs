using Mivotor.Chromeleon.Common.DataTypes;
using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The type of peak filter applied for the sample
    /// </summary>
    public interface IIntegration : IValue, INotifyPropertyChanged, IComparable, IEditableObject
    {
        /// <summary>
        /// Gets or sets a value indicating whether integrator peaks from the ISTD component are not calculated
        /// or exported.
        /// </summary>
        bool ExcludeISTDComponents { get; set; }

        /// <summary>
        /// Gets or sets the integration options (Normal / Exclude Below Minimum / Above Maximum)
        /// </summary>
        IntegrationOption Option { get; set; }

        /// <summary>
        /// Gets or sets whether peaks should be filtered.
        /// </summary>
        IntegrationType Type { get; set; }
    }
}
