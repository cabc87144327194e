/*
 * Declares the operations a WCF client can call on a virtual instrument: connect, disconnect and
 * initialize, read status, change operating mode, lock and unlock, validate a method, prepare,
 * start and stop a run, and report that an instrument of a given type has stopped. Only members
 * marked OperationContract are exposed, and WCF must be able to serialize every parameter and
 * return type.
 */
using System;
using System.ServiceModel;
using Brimerel.GCMS.Xcalibur;

namespace Brimerel.GCMS.Services
{
    /// <summary>
    /// Service contract of a virtual instrument: the calls the acquisition host makes on a device
    /// (see <see cref="IVirInst"/>) carried over WCF.
    /// </summary>
    [ServiceContract(Namespace = "Brimerel.GCMS.Services")]
    public interface IVirtualInstrument
    {
        [OperationContract]
        bool Connect();

        [OperationContract]
        bool Disconnect();

        [OperationContract]
        bool Initialize();

        [OperationContract]
        VirInstStatus GetStatus();

        [OperationContract]
        bool ChangeOperatingMode(OperatingMode newMode);

        [OperationContract]
        bool Lock();

        [OperationContract]
        bool Unlock();

        [OperationContract]
        string ValidateMethod(string methodFileName, string sequenceFileName, int sequenceRow);

        [OperationContract]
        bool PrepareForRun(string rawFileName, string methodFileName, string sequenceFileName,
            int sampleRow, StartMode startMode, string vial, double injectionVolume, RunFlags flags);

        [OperationContract]
        bool StartRun();

        [OperationContract]
        bool StopRun();

        [OperationContract]
        bool InstrumentHasStopped(InstrumentType instType);
    }
}
