using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Common.Serialization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the interface of peak identification, the component in the peak table
    /// </summary>
    public interface IPeakIdentification : ISimpleItem, INotifyPropertyChanged, ICustomFieldCompatible, ICloneable
    {
        /// <summary>
        /// the comment about this peak identification.
        /// </summary>
        StringValue Comment { get; }

        /// <summary>
        /// the name if this peak identification
        /// </summary>
        StringValue Name { get; }

        /// <summary>
        /// the calibration type definition for this peak identification, which could be linked to other peaks.
        /// </summary>
        ICalibrationType CalibrationType { get; }
        /// <summary>
        /// settings to apply when integrates peak.
        /// </summary>
        IIntegration Integration { get; }
        /// <summary>
        /// the channel name on which this peak is based.
        /// </summary>
        StringValue Channel { get; }
        /// <summary>
        /// the in-process factor for this peak that is calculated based on the function of this peak's averageAmount and area.
        /// </summary>
        NumericValue Factor { get; }
        /// <summary>
        /// the name of the Group of this peak idnetification.
        /// </summary>
        StringValue Group { get; }

        #region new linked peak functions
        /// <summary>
        /// the linked peak identification,
        /// </summary>
        [Browsable ( false )]
        Guid LinkedItem { get; set; }

        /// <summary>
        /// whether this peak identification is linked peak
        /// </summary>
        [Browsable ( false )]
        bool IsLinkedItem { get; }

        /// <summary>
        /// Discrete properties of the peak. If discrete properties are enbled
        /// </summary>
        [Browsable ( false )]
        IEnumerable<string> DiscreteProperties { get; }

        /// <summary>
        /// the parent of this peak identification, should be always IPeakIdentificationList
        /// </summary>
        [Browsable ( false )]
        IPeakIdentificationList Parent { get; }

        /// <summary>
        /// add given property to discrete properties and then pull the value as its value
        /// </summary>
        void AddToDiscreteProperties ( string propertyName );
        /// <summary>
        /// remove given property out of discrete properties and then repair the property automatically
        /// </summary>
        void RemoveFromDiscreteProperties ( string propertyName );

        /// <summary>
        /// check if given property is a discrete property
        /// </summary>
        /// <returns>true  if given propertyName is a discrete property, otherwise return false.</returns>
        bool IsDiscreteProperty ( string propertyName );
        #endregion
    }
}
