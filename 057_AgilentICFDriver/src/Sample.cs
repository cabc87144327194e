/*
 * Declares the sample lifecycle states and the interfaces through which samples, their report
 * streams and audit-trail targets are reached. ISample joins IDisposable with IProcessReport, so a
 * sample is a titled source of report lines that also announces state changes and exposes signal,
 * spectrum and analytical-result information with child reports. ISelfInitiatedSample adds the
 * downloaded method and pretreatment together with run and injection settings, while IAdHocSample
 * adds nothing. IDeviceFinder returns an IAuditTrailProcessor that takes audit messages, property
 * settings, gradient starts and fraction tube data.
 */
using System;
using System.Collections.Generic;
using Agilent.InstrumentControl.Interface;
using System.Xml.XPath;
using Mivotor.Chromeleon.Symbols;
using Symbols = Mivotor.Chromeleon.Symbols;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// States a sample moves through. SequenceEngine maps each one onto a SequenceRunState and
    /// treats Complete as the end of a run.
    /// </summary>
    public enum ESampleState
    {
        Preparing = 0,
        Running = 1,
        AcquiringData = 2,
        Complete = 3
    }

    public interface IProcessReport
    {
        event EventHandler Disposed;

        string Title { get; }

        event EventHandler<ReportEventArgs> ReportLineAdded;
    }

    /// <summary>
    /// SequenceEngine polls State until it is Complete and copies Aborted and Error into its run
    /// snapshots.
    /// </summary>
    internal interface ISample : IDisposable, IProcessReport
    {
        string ID { get; }
        bool Aborted { get; }
        string Error { get; }

        ESampleState State { get; }

        event EventHandler<StateChangedEventArgs> StateChanged;

        IEnumerable<IProcessReport> SignalReports { get; }
        IEnumerable<IProcessReport> AnalyticalResultReports { get; }

        IEnumerable<IICSignalInfo> AuxSignalInfos { get; }
        IEnumerable<IICSignalInfo> ChromSignalInfos { get; }
        IEnumerable<IICSpectrumSignalInfo> SpectrumSignalInfos { get; }
        IEnumerable<IICAnalyticalResultInfo> AnalyticalResultInfos { get; }

        event EventHandler<ReportEventArgs> StacktraceLineAdded;
    }

    interface ISelfInitiatedSample : ISample
    {
        string DownloadMethodXml { get; }
        string DownloadPretreatmentXml { get; }

        string DownloadMethodDesc { get; }
        string DownloadPretreatmentDesc { get; }
        RunMode RunMode { get; }
        IICInjectionInfo2 InjectionInfo { get; }
        InjectionMode InjectionMode { get; }
    }

    /// <summary>
    /// A sample for a run the instrument started by itself.
    /// </summary>
    interface IAdHocSample : ISample
    {
    }

    interface IAuditTrailProcessor
    {
        void AuditMessage(AuditLevel auditLevel, string messageText);

        void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, int value);
        void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, string value);
        void AuditSetProperty(RetentionTime time, AuditLevel auditLevel, string propertyName, double value, string unit, int digits);
        void AuditGradientStart(RetentionTime time, AuditLevel auditLevel, string propertyName, RetentionTime duration, double start, double end, string unit, int digits, GradientCurve curve);

        void WriteTubeInformation(int? fractionID,
            string fractionPosition,
            double? fractionVolume,
            double? maximumVolume,
            double? fractionStartTime, double? fractionEndTime,
            FractionTriggerReason fractionStartReason, FractionTriggerReason fractionEndReason,
            PeakDetectorFractionInfo[] peakDetectorInfos);
    }

    /// <summary>
    /// Looks up an audit-trail target either by device ID or by a signal ID plus an index within
    /// the device.
    /// </summary>
    interface IDeviceFinder
    {
        IAuditTrailProcessor FindDevice(string deviceID);
        IAuditTrailProcessor FindChannel2DChm(string signalID, int indexWithinDevice);
    }
}
