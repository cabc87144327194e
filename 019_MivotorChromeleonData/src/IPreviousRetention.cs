/*
 * Value for a component's previous-retention setting: an enable flag, a mode, an option and the
 * number of injections for the average value, supporting IEditableObject editing and IComparable
 * comparison.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for PreviousRetention.
    /// </summary>
    public interface IPreviousRetention : Mivotor.Chromeleon.Common.DataTypes.IValue, INotifyPropertyChanged, System.IComparable, IEditableObject
    {
        bool Enabled { get; set; }
        PreviousRetentionMode Mode { get; set; }
        Mivotor.Chromeleon.Common.DataTypes.NumericValue NumberOfInjectionsForAverageValue { get; }
        PreviousRetentionOption Option { get; set; }
        /// <summary>
        /// The owning component.
        /// </summary>
        IComponent Parent { get; }
    }
}
