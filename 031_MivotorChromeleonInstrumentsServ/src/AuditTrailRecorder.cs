namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using Bridge;

    /// <summary>Records the audit trail messages of an instrument's runs (placeholder, filled below).</summary>
    internal class AuditTrailRecorder : RawDataRecorder
    {
        internal AuditTrailRecorder(InstrumentAcquisitionInfo acquisitionInfo, RawDataThreadDispatcher rawDataDispatcher)
            : base("AuditTrail", null, acquisitionInfo.InstrumentName, rawDataDispatcher)
        {
            AcquisitionInfo = acquisitionInfo;
        }

        internal InstrumentAcquisitionInfo AcquisitionInfo { get; private set; }

        internal override string StartEventName { get { return null; } }

        public override void AppendData(InstrumentServerMessage message) { throw new NotImplementedException(); }
        public override void FlushIfReasonable(bool immediate) { throw new NotImplementedException(); }
        public override void CloseAndSave() { throw new NotImplementedException(); }
        public override void Abort() { throw new NotImplementedException(); }
    }
}
