using System;
using ProtoBuf;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    /// <summary>
    /// Serializable version of the IDataProcessingCommand interface.  This implementation is setup to track
    /// the type of each command and deserialize based on that type.
    /// Derived classes backing Commands that do not contain reference types internally can simply be
    /// decorated with the ProtoContract attribute to be serailized.
    /// If the derived type contains reference types or is created internally with default constructors rather
    /// than parameterized constructors, this class will need to be subclassed further.  Further subclasses
    /// should expose the data for the derived class as Public properties or fields.  Derived types backing Commands
    /// should not be exposed beyond the Server.Processor implementation.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(1, typeof(SerializedParameterCommand))]
    [ProtoInclude(2, typeof(IntactProteinDeconvolutionCommand))]
    [ProtoInclude(3, typeof(GetSourceSpectrumCommand))]
    [ProtoInclude(4, typeof(GetResolutionAt400Command))]
    [ProtoInclude(5, typeof(ValidateParametersCommand))]
    [ProtoInclude(6, typeof(NonTargetedMSProcessingCommand))]
    public class DataProcessingCommand
    {
        public DataProcessingCommand() { }

        #region BufferableCommandBase Members

        /// <summary>
        /// Numbers 100 and up stay clear of the ProtoInclude tags 1 to 6 above and of subclass
        /// members. Changing any tag breaks exchange with data written using the current numbers.
        /// </summary>
        [ProtoMember(100)]
        public Guid ResultId
        {
            get; set;
        }

        /// <summary>
        /// Optional on the wire. A payload without it deserializes with Version null.
        /// </summary>
        [ProtoMember(101, IsRequired = false)]
        public Version Version
        {
            get; set;
        }

        /// <summary>
        /// Runs before every serialization and overwrites any caller-set Version with
        /// ProductInfo.Version, so the receiver always sees the sender's version.
        /// </summary>
        [ProtoBeforeSerialization]
        private void StampVersion()
        {
            Version = ProductInfo.Version;
        }

        #endregion
    }
}
