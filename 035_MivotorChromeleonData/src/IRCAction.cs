using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// What an action of an invariant recalculation step (a system suitability test's pass or fail
    /// actions) does.
    /// </summary>
    public enum IRCActionType
    {
        Abort,
        Pause,
        ReInject,
        InsertInjection,
        AutoDilution,
        ArithmeticProcessing,
        CopyChannel,
        Derivative,
        SmoothChannel,
        PowerLaw,
        ExtractFrom3D,
        ExtractOptInt,
        ExtractAmperometry,
        ExtractMSChannel,

        // Names the action controls use for the same actions.
        ACombi = ArithmeticProcessing,
        Copy = CopyChannel,
        Extraction3D = ExtractFrom3D,
        Power = PowerLaw,
        Smooth = SmoothChannel,
    }

    /// <summary>An action that makes a channel of the injection (from other channels or a 3D field).</summary>
    public interface IActionChannelHelper
    {
    }

    /// <summary>An action that reads the spectral field (3D data) of the injection.</summary>
    public interface IActionSpectralFieldHelper
    {
    }

    /// <summary>
    /// An action of an invariant recalculation step, run when the step's test passes or fails: its
    /// name, kind, the settings it shows, and how it is stored, hashed and copied.
    /// </summary>
    public abstract class IRCAction : IIRCItem, INotifyPropertyChanged, ICmFormattedSerializable, IHashable
    {
        private const string UniqueIdName = "UniqueID";

        private Guid m_UniqueID = Guid.NewGuid();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The name of the action as shown.</summary>
        public abstract StringValue Name { get; }

        public abstract IRCActionType ActionType { get; }

        /// <summary>The settings of the action as shown (by their display names).</summary>
        public abstract OrderedDictionary DisplayProperties { get; }

        public Guid UniqueID
        {
            get { return m_UniqueID; }
        }

        public abstract object Clone();

        /// <summary>Takes over the settings of an action of the same kind.</summary>
        public virtual void Update(IRCAction other)
        {
        }

        /// <summary>The name with the settings, e.g. "Re-Inject (Number of Reinjections: 2)".</summary>
        public virtual string ToDetailedString()
        {
            OrderedDictionary properties = DisplayProperties;
            if (properties == null || properties.Count == 0)
            {
                return Name.ToString();
            }
            var settings = properties.Cast<System.Collections.DictionaryEntry>().Select(entry => entry.Key + ": " + entry.Value);
            return Name + " (" + string.Join(", ", settings) + ")";
        }

        public override string ToString()
        {
            return Name.ToString();
        }

        public virtual void ReadFrom(ICmSerializationSource source)
        {
            Guid uniqueId;
            if (source.ReadGuid(UniqueIdName, out uniqueId, false))
            {
                m_UniqueID = uniqueId;
            }
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            target.WriteGuid(UniqueIdName, m_UniqueID);
        }

        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty("Action", Name.ToString());
        }

        public virtual void AddToHash(IHashWriter writer)
        {
            writer.WriteEnum(ActionType);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Aborts the queue of injections when the step's test fails.</summary>
    [CmDataContract]
    public class AbortAction : IRCAction
    {
        public override StringValue Name
        {
            get { return new StringValue(new TypeString(255, "Abort", false, true, false)) { UncheckedValue = "Abort" }; }
        }

        public override IRCActionType ActionType
        {
            get { return IRCActionType.Abort; }
        }

        public override OrderedDictionary DisplayProperties
        {
            get { return new OrderedDictionary(); }
        }

        public override object Clone()
        {
            return new AbortAction();
        }
    }
}
