/*
 * Describes which trace to extract and how: a trace type code, an optional retention time window,
 * mass ranges, a filter string, a fragment mass, a delay and an algorithm version. It is sent
 * inside ExtractSignalCommand.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    public class SignalSettings
    {

        /// <summary>
        /// This constructor leaves both retention times null. TraceType and the window can only be
        /// set through the constructors, while the other members are freely settable.
        /// </summary>
        public SignalSettings(int traceType)
        {
            TraceType = traceType;
        }

        public SignalSettings(int traceType, double? start, double? end)
        {
            TraceType = traceType;
            StartRetentionTime = start;
            EndRetentionTime = end;
        }

        [DataMember]
        public double? StartRetentionTime
        {
            get;
            private set;
        }

        [DataMember]
        public double? EndRetentionTime
        {
            get;
            private set;
        }

        [DataMember]
        public int TraceType
        {
            get;
            private set;
        }

        [DataMember]
        public int AlgorithmVersion
        {
            get;
            set;
        }

        [DataMember]
        public double DelayInMin
        {
            get;
            set;
        }

        [DataMember]
        public string AutoFilter
        {
            get;
            set;
        }
        /// <summary>
        /// FragmentMass is nullable, so an unset value is sent as null and stays distinct from
        /// zero.
        /// </summary>
        [DataMember]
        public double? FragmentMass
        {
            get;
            set;
        }

        [DataMember]
        public bool IncludeReference
        {
            get;
            set;
        }

        [DataMember]
        public CmMassRange[] MassRanges
        {
            get;
            set;
        }
    }
}
