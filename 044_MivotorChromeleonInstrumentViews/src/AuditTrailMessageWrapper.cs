// Written from its caller in 044 (InstrumentLogForm): a message of a stored audit trail shown in the instrument
// log grid as an IInstrumentLogItem, with the instrument it came from and its one-based row id.
using System;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.InstrumentViews
{
    internal class AuditTrailMessageWrapper : IInstrumentLogItem
    {
        private readonly AuditTrailMessage m_Message;

        public AuditTrailMessageWrapper(AuditTrailMessage message, Uri instrumentUrl, long id)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            m_Message = message;
            InstrumentUrl = instrumentUrl;
            Id = id;
        }

        public long Id { get; private set; }

        public Uri InstrumentUrl { get; private set; }

        public DateTimeOffset Time
        {
            get { return m_Message.Time; }
        }

        public string Message
        {
            get { return m_Message.Message; }
        }

        public AuditLevel Level
        {
            get { return m_Message.Level; }
        }
    }
}
