/*
 * Carries a spectral field's metadata strings, its time, scan and signal axes, scan step limits
 * and detector details. Each property is tagged for both the CmDataContract serializer and
 * protobuf-net, with protobuf field numbers 3 to 16. The detector type goes through an enum
 * adapter rather than being serialized directly. GetKnownTypes, named in the contract attribute,
 * gives AxisTransferData as the one extra type the contract serializer must know.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encapsulation of data that needs to be transferred from and to the data vault client for a spectral field
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoInclude(1, typeof(AxisTransferData))]
    [ProtoContract]   
    public class SpectralFieldTransferData : RawDataItemTransferData
    {
        /// <summary>
        /// Creating all three axes here means a newly constructed field never exposes a null axis,
        /// though any of them can still be replaced through its setter.
        /// </summary>
        public SpectralFieldTransferData()
        {
            TimeAxis = new AxisTransferData();
            ScanAxis = new AxisTransferData();
            SignalAxis = new AxisTransferData();
        }

        /// <summary>
        /// Serialized content of the MetaData object for the field
        /// </summary>        
        [CmDataMember(), ProtoMember(3, IsRequired = false)]
        public string Metadata { get; set; }

        #region Version 7.0
        /// <summary>
        /// Serialized content of the MetaData object(version 7.0.0) for the field
        /// </summary>        
        [CmDataMember(), ProtoMember(4, IsRequired=false)]
        public string Metadata70 { get; set; }
        #endregion Version 7.0

        [CmDataMember(), ProtoMember(5, IsRequired = false)]
        public AxisTransferData TimeAxis { get; set; }

        [CmDataMember(), ProtoMember(6, IsRequired = false)]
        public AxisTransferData ScanAxis { get; set; }

        [CmDataMember(), ProtoMember(7, IsRequired = false)]
        public AxisTransferData SignalAxis { get; set; }
        
        [CmDataMember(), ProtoMember(8, IsRequired = false)]
        public double StepMin { get; set; }
        

        [CmDataMember(), ProtoMember(9, IsRequired = false)]
        public double StepMax { get; set; }       

        /// <summary>
        /// RawSpectraKind is sent as a plain int, not through an enum adapter as DetectorType is.
        /// </summary>
        [CmDataMember(), ProtoMember(10, IsRequired = false)]
        public int RawSpectraKind { get; set; }

        [CmDataMember(), ProtoMember(11, IsRequired = false)]
        public System.String DetectorDevice { get; set; }

        #region Version 6.80
        /// <summary>
        /// DetectorType reaches the wire through this adapter under the member name DetectorType,
        /// while the public property below only reads and writes the adapter's Value.
        /// </summary>
        [CmDataMember(MemberName = "DetectorType"), ProtoMember(12, IsRequired = false, Name = "DetectorType")]
        private readonly EnumSerializationAdapter<DetectorType> m_DetectorTypeAdapter = new EnumSerializationAdapter<DetectorType>();

        public DetectorType DetectorType
        {
            get { return m_DetectorTypeAdapter.Value; }
            set { m_DetectorTypeAdapter.Value = value; }
        }
        #endregion Version 6.80

        [CmDataMember(), ProtoMember(13, IsRequired = false)]
        public System.String DriverId { get; set; }

        [CmDataMember(), ProtoMember(14, IsRequired = false)]
        public bool IsFinished { get; set; }

        #region Version 6.90
        [CmDataMember(), ProtoMember(15, IsRequired = false)]
        public bool IsTimeContinuous { get; set; }
        #endregion Version 6.90

        #region Version 7.0
        [CmDataMember(), ProtoMember(16, IsRequired = false)]
        public System.String DetectorSerialNumber { get; set; }
        #endregion Version 7.0

        /// <summary>
        /// Cached known-type list, built on the first GetKnownTypes call and returned unchanged on
        /// every later call.
        /// </summary>
        static List<Type> s_KnownTypeList;

        /// <summary> Defines the types that the object can be expanded to for serialization </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>()
                                  {
                                      typeof(AxisTransferData),
                                  };
            }
            return s_KnownTypeList;
        }
    }
}
