/*
 * Carries the file information answer: a list of device identifications, the MS device details,
 * the sample information and a FileIntegrityCheckFailed flag. All members are plain settable
 * properties whose defaults are null and false.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
using System.Collections.Generic;  

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class MSFileInformationResult
    {

        [DataMember]
        public List<DeviceIdentification> Instruments
        {
            get;
            set;
        }

        [DataMember]
        public InstrumentInformation MSDeviceInformation
        {
            get;
            set;
        }

        [DataMember]
        public CmSampleInformation SampleInformation
        {
            get;
            set;
        }

        [DataMember]
        public bool FileIntegrityCheckFailed
        {
            get;
            set;
        }
    }
}
