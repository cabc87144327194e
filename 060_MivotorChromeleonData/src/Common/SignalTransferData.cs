using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Encapsulation of data that needs to be transferred from and to the data vault client for a serie(?)
    /// of raw data items
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoInclude(1, typeof(AxisTransferData))]
    [ProtoContract]
    public class SignalTransferData : RawDataItemTransferData
    {
        /// <summary>
        /// Both axes start as empty objects, so a signal with no axis data still carries non-null
        /// TimeAxis and SignalAxis.
        /// </summary>
        public SignalTransferData()
        {
            TimeAxis = new AxisTransferData();
            SignalAxis = new AxisTransferData();
        }

        /// <summary>
        /// Serialized content of the MetaData object for the signal
        /// </summary>        
        [CmDataMember(), ProtoMember(3, IsRequired=false)]
        public string Metadata { get; set; }

        /// <summary>
        /// Overall number of points
        /// </summary>
        [CmDataMember(), ProtoMember(4, IsRequired=false)]
        public int DataPointCount { get; set; }

        /// <summary>
        /// Time axis of the signal. Protobuf tag 5 is part of the wire contract and must not be
        /// reused or renumbered.
        /// </summary>
        [CmDataMember(), ProtoMember(5, IsRequired=false)]
        public AxisTransferData TimeAxis { get; set; }

        [CmDataMember(), ProtoMember(6, IsRequired=false)]
        public AxisTransferData SignalAxis { get; set; }

        /// <summary>
        /// Tags 7 to 13 follow on from the base fields. A new member needs a fresh, unused tag
        /// number.
        /// </summary>
        [CmDataMember(), ProtoMember(7, IsRequired = false)]
        public string Label { get; set; }

        [CmDataMember(), ProtoMember(8, IsRequired = false)]
        public bool IsEvaluated { get; set; }

        [CmDataMember(), ProtoMember(9, IsRequired = false)]
        public bool IsContinuous { get; set; }

        [CmDataMember(), ProtoMember(10, IsRequired = false)]
        public bool IsFinished { get; set; }

        [CmDataMember(), ProtoMember(11, IsRequired = false)]
        public System.String DetectorDevice { get; set; }

        [CmDataMember(), ProtoMember(12, IsRequired = false)]
        public System.String DriverId { get; set; }

        [CmDataMember(), ProtoMember(13, IsRequired = false)]
        public System.String User { get; set; }

        #region Version 6.70

        /// <summary>
        /// Members in this region came later with tags 14 to 16. Older senders omit them, so
        /// readers get the type defaults (0.0, null).
        /// </summary>
        [CmDataMember(), ProtoMember(14, IsRequired = false)]
        public double LegacyDetectorRangeMax { get; set; }

        [CmDataMember(), ProtoMember(15, IsRequired = false)]
        public double LegacyFactor { get; set; }

        /// <summary>
        /// Additional data for the signal
        /// </summary>
        [CmDataMember(), ProtoMember(16, IsRequired = false)]
        public byte[] AdditionalData { get; set; }
        #endregion

        /// <summary>
        /// Built lazily on first call and then reused. The check is not locked, so two threads may
        /// each build a list, and either result has the same content.
        /// </summary>
        static List<Type> s_KnownTypeList;

        /// <summary> Defines the types that the object can be expanded to for serialization </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list holds AxisTransferData, the same type named in the ProtoInclude above. This
            // keeps the data contract and protobuf views in step.
            if(s_KnownTypeList == null)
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
