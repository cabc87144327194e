using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    /// <summary>
    /// Command that creates IntactProteinProcessor.BuildChromatograms compatible
    /// arguments from the given serialized data.
    /// </summary>
    [ProtoContract]
    public class IntactProteinDeconvolutionCommand : DataProcessingCommand
    {
        #region Constructors

        /// <summary>
        /// For protobuf-net deserialization only.
        /// </summary>
        private IntactProteinDeconvolutionCommand()
        { }

        /// <summary>
        /// Given a set of mass spec injection Uri's and a serialized NonTargetedMSProcessorParameters,
        /// builds the arguments needed to call 
        /// IntactProteinProcessor as well as the IntactProteinValidator to extract the needed chromatogram data.
        /// </summary>
        /// <param name="injectionUris"></param>
        /// <param name="serializedDeconvParams"></param>
        /// <param name="conditions">from injection.SampleTextFields[DesignFactor5] </param>
        /// <param name="injectionIdsToConditionsMapping">injection.Id to injection.SampleTextFields[DesignFactor5] </param>
        public IntactProteinDeconvolutionCommand(
            IEnumerable<Uri> injectionUris,
            string serializedDeconvParams,
            List<string> conditions = null,
            Dictionary<string, string> injectionIdsToConditionsMapping = null)
        {
            // A null argument leaves its property null rather than empty. Only InjectionUris turns
            // null into an empty result.
            if (null != injectionUris)
            {
                // Stored as strings because this list, not the Uri objects, is what gets
                // serialized.
                SerializableInjectionUris =
                    injectionUris.Select(item =>
                        item.ToString()).ToList();
            }
            if (null != serializedDeconvParams)
            {
                SerializedDeconvolutionParameters = serializedDeconvParams;
            }
            if (conditions != null)
            {
                Conditions = conditions;
            }
            if (injectionIdsToConditionsMapping != null)
            {
                InjectionIdsToConditionsMapping = injectionIdsToConditionsMapping;
            }
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        /// <param name="other"></param>
        public IntactProteinDeconvolutionCommand(IntactProteinDeconvolutionCommand other)
        {
            // The URI list is copied, but Conditions and InjectionIdsToConditionsMapping are
            // shared with the source. A change to either one shows in both commands.
            SerializableInjectionUris = other.SerializableInjectionUris == null
                ? null
                : new List<string>(other.SerializableInjectionUris);
            SerializedDeconvolutionParameters = other.SerializedDeconvolutionParameters;
            Conditions = other.Conditions;
            InjectionIdsToConditionsMapping = other.InjectionIdsToConditionsMapping;
            ResultId = other.ResultId;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Private, so only the serializer and InjectionUris reach it.
        /// </summary>
        [ProtoMember(1)]
        private List<string> SerializableInjectionUris { get; set; }

        [ProtoMember(2)]
        public string SerializedDeconvolutionParameters { get; set; }

        /// <summary>
        /// from: injection.SampleTextFields[DesignFactor5])
        /// </summary>
        [ProtoMember(3)]
        public List<string> Conditions { get; set; }

        /// <summary>
        /// Dictionary: injection.Id ->to-> injection.SampleTextFields[DesignFactor5])
        /// </summary>
        [ProtoMember(4)]
        public Dictionary<string, string> InjectionIdsToConditionsMapping { get; set; }

        /// <summary>
        /// A null list yields an empty array. Otherwise the sequence is lazy: each enumeration
        /// creates new Uri objects, and an unparsable string throws only when it is reached.
        /// </summary>
        public IEnumerable<Uri> InjectionUris
        {
            get
            {
                if (null == SerializableInjectionUris)
                {
                    return new Uri[0];
                }
                else
                {
                    return SerializableInjectionUris.Select(
                        item => new Uri(item));
                }
            }
        }


        #endregion
    }
}
