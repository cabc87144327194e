/*
 * Mass tolerance setting with an on/off flag, a numeric tolerance and its unit, raising
 * property-change notifications.
 */
using System.ComponentModel;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    public interface IMassTolerance : INotifyPropertyChanged
    {
        bool IsEnabled { get; set; }
        INumericValue Tolerance { get; }
        MassToleranceUnit Unit { get; set; }
    }
}
