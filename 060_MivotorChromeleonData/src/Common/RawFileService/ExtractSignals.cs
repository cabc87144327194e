// Command, result and result header for extracting several MS signals in one tunneled call (the
// plural of ExtractSignalCommand/-Result/-ResultHeader); no file declared them. 061's
// CommandTask and MSRawFile read these members.
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractSignalsCommand : RawFileCommandBase
    {
        public ExtractSignalsCommand(FileIdentification file, DeviceIdentification deviceId, IEnumerable<SignalSettings> settings, CmMassOptions options)
            : base(file)
        {
            DeviceIdentification = deviceId;
            // Copies the sequence into a new list, so the command keeps its own snapshot of the
            // settings; a null sequence throws ArgumentNullException from the List constructor.
            SignalSettings = new List<SignalSettings>(settings);
            MassOptions = options;
        }

        /// <summary>
        /// The properties keep public setters because the DataContract serializer fills them on the
        /// receiving side without calling the constructor.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; set; }

        [DataMember]
        public List<SignalSettings> SignalSettings { get; set; }

        [DataMember]
        public CmMassOptions MassOptions { get; set; }
    }

    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractSignalsResult
    {
        public ExtractSignalsResult(IEnumerable<MSSignal> signals)
        {
            // The same copy as in the command: the result owns its list, and null signals throw
            // ArgumentNullException.
            Signals = new List<MSSignal>(signals);
        }

        [DataMember]
        public List<MSSignal> Signals { get; set; }
    }

    /// <summary>
    /// Declares no members of its own, so the header carries only what ResultHeaderBase defines.
    /// </summary>
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class ExtractSignalsResultHeader : ResultHeaderBase
    {
    }
}
