// Written for the build: a signal parameter change (e.g. a wavelength switch) kept in a signal's
// metadata; SignalMetadata copies the events it is given into these.
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// State lives only in the four CmDataMember fields below, and the properties read and write
    /// them directly, so a serialized event and one built in code carry the same values.
    /// </summary>
    [CmDataContract]
    public class SignalEvent : ISignalEvent
    {
        [CmDataMember(MemberName = "SignalEventTime")]
        private double m_SignalEventTime;

        /// <summary>
        /// Holds the event type through an adapter rather than as the enum itself; it stays null
        /// until a type is set or copied in, and the getter maps that null to Unknown.
        /// </summary>
        [CmDataMember(MemberName = "SignalEventType")]
        private EnumSerializationAdapter<SignalEventType> m_SignalEventType;

        [CmDataMember(MemberName = "SignalEventValue")]
        private double m_SignalEventValue;

        [CmDataMember(MemberName = "ValueUnits")]
        private string m_ValueUnits;

        public SignalEvent()
        {
        }

        /// <summary>
        /// Copies all four values from source and wraps its type in a new adapter; a null source
        /// throws ArgumentNullException before any field is set.
        /// </summary>
        public SignalEvent(ISignalEvent source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            m_SignalEventTime = source.SignalEventTime;
            m_SignalEventType = new EnumSerializationAdapter<SignalEventType>(source.SignalEventType);
            m_SignalEventValue = source.SignalEventValue;
            m_ValueUnits = source.ValueUnits;
        }

        public double SignalEventTime
        {
            get { return m_SignalEventTime; }
            set { m_SignalEventTime = value; }
        }

        public SignalEventType SignalEventType
        {
            // A null adapter, as after the parameterless constructor when no type was set, reads
            // as SignalEventType.Unknown instead of throwing.
            get { return m_SignalEventType == null ? SignalEventType.Unknown : m_SignalEventType.Value; }
            set { m_SignalEventType = new EnumSerializationAdapter<SignalEventType>(value); }
        }

        public double SignalEventValue
        {
            get { return m_SignalEventValue; }
            set { m_SignalEventValue = value; }
        }

        public string ValueUnits
        {
            get { return m_ValueUnits; }
            set { m_ValueUnits = value; }
        }
    }
}
