/*
 * Requests a signal trace from one device of a file, described by SignalSettings and mass options.
 * Unlike the scan commands, its properties have public setters, so the request can still be
 * changed after construction. None of the constructor arguments is checked for null.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractSignalCommand : RawFileCommandBase
    {
        public ExtractSignalCommand(FileIdentification file, DeviceIdentification deviceId, SignalSettings settings, CmMassOptions options)
            : base(file)
        {
            DeviceIdentification = deviceId;
            SignalSettings = settings;
            MassOptions = options;
        }

        [DataMember]
        public DeviceIdentification DeviceIdentification
        {
            get;
            set;
        }

        [DataMember]
        public SignalSettings SignalSettings
        {
            get;
            set;
        }

        [DataMember]
        public CmMassOptions MassOptions
        {
            get;
            set;
        }
    }
}
