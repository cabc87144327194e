using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    /// <summary>
    /// Serialized paramters used for BuildChromatogramsCommand.  Handles the serialization details of non-default
    /// parameters and allows command extensions as new parameters are needed to be serialized.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(1, typeof(BuildChromatogramsCommand))]
    public class SerializedParameterCommand : DataProcessingCommand
    {
        /// <summary>
        /// Parameterless constructor used by derived commands such as BuildChromatogramsCommand,
        /// so that when they are deserialized, their own fields are populated.  It is not public,
        /// so it is only reachable from derived types.
        /// </summary>
        protected SerializedParameterCommand() { }
        /// <summary>
        /// SerializedParameterCommand explicitly exposes the need to serialize and deserialize
        /// a type and the corrosponding serialized paramter buffer.
        /// </summary>
        public SerializedParameterCommand(string parameterName, Type parameterType, string parameterData)
        {
            ParameterName = parameterName;
            ParameterType = parameterType;
            ParameterData = parameterData;
        }

        /// <summary>
        /// Numbers 101 to 103 stay clear of ProtoInclude tag 1 declared on this type. The protected
        /// setters let only derived types, such as the clone constructor, reassign them.
        /// </summary>
        [ProtoMember(101)]
        public string ParameterName { get; protected set; }
        [ProtoMember(102)]
        public Type ParameterType { get; protected set; }
        [ProtoMember(103)]
        public string ParameterData { get; protected set; }
    }

    /// <summary>
    /// Command that creates IProcessor.BuildChromatogram compatible
    /// arguments from the given serialized data.
    /// </summary>
    [ProtoContract]
    public class BuildChromatogramsCommand : SerializedParameterCommand
    {
        #region Constructors
        /// <summary>
        /// Some tricky Serialization is taking places here.  The Protobuf.net serializer
        /// requires a parameterless constructor that is visible.  Because everything else
        /// is setup to decorate the type based on the ParameterName, we can make the 
        /// Parameterless constructor private and allow the serializer to connect with it.
        /// </summary>
        private BuildChromatogramsCommand() { }

        /// <summary>
        /// Given a set of mass spec injection Uri's, creates an IntactProteinProcessor.BuildChromatograms
        /// command.
        /// </summary>
        /// <param name="injectionUris"></param>
        public BuildChromatogramsCommand(IEnumerable<Uri> injectionUris, string parameterName, Type parameterType, string parameterData)
            : base(parameterName, parameterType, parameterData)
        {
            // A null argument leaves the URI list null, which InjectionUris turns into an empty
            // sequence.
            if (injectionUris != null)
            {
                SerializableInjectionUris = injectionUris.Select(uri => uri.ToString()).ToList();
            }
        }

        public BuildChromatogramsCommand(Guid resultId) : base(null, null, null)
        {
            // If the data has already been calculated and cached, just pass the guid along.  The null 
            // parameters will be ignored and the guid will be used to retrieve from the cache.
            ResultId = resultId;
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        /// <param name="other"></param>
        public BuildChromatogramsCommand(BuildChromatogramsCommand other)
        {
            // Goes through the protected base constructor and the protected setters. Every member,
            // including ResultId, is copied, and the URI list gets its own copy.
            ParameterType = other.ParameterType;
            ParameterData = other.ParameterData;
            ParameterName = other.ParameterName;
            SerializableInjectionUris = other.SerializableInjectionUris == null ? null : new List<string>(other.SerializableInjectionUris);
            ResultId = other.ResultId;
        }
        #endregion

        // definition of a member of the serialized parameter pair.  This is common to
        // both NonTargetedMSProcessorParameters and NonTargetedMSValidatorParameters
        public static string SerializedParamterName = "PreloadChannelInfo";

        #region Properties
        /// <summary>
        /// Private, and serialized as member 1 inside this type's own sub-message, so it does not
        /// clash with the base's ProtoInclude tag 1.
        /// </summary>
        [ProtoMember(1)]
        private List<string> SerializableInjectionUris { get; set; }

        /// <summary>
        /// Returns an empty array for a null list. Otherwise it returns a lazy sequence that
        /// creates new Uri objects on each enumeration.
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
                    return
                        SerializableInjectionUris.Select(
                            item => new Uri(item));
                }
            }
        }
        #endregion
    }
}
