using System;
using ProtoBuf;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    /// <summary>
    /// Serializable version of the IDataProcessingResult interface.  Similar to the
    /// DataProcessingCommand in that this implementation is setup to track
    /// the type of each Result and deserialize based on that type.
    /// Derived classes backing results that do not contain reference types internally can simply be
    /// decorated with the ProtoContract attribute to be serailized.
    /// If the derived type contains reference types or is created internally with default constructors rather
    /// than parameterized constructors, this class will need to be subclassed further.  Further subclasses
    /// should expose the data for the derived class as Public properties or fields.  Derived types backing Results
    ///  should not be exposed beyond the Server.Processor implementation.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(1, typeof(BuildChromatogramsResult))]
    [ProtoInclude(2, typeof(IntactProteinDeconvolutionResult))]
    [ProtoInclude(3, typeof(IntactProteinDeconvolutionProcessingResults))]
    [ProtoInclude(4, typeof(GetSourceSpectrumResult))]
    [ProtoInclude(5, typeof(GetResolutionAt400Result))]
    [ProtoInclude(6, typeof(ValidateParametersResult))]
    [ProtoInclude(7, typeof(NonTargetedMSProcessingResult))]
    public class DataProcessingResult
    {
        public DataProcessingResult()
        {
        }

        #region BufferableCommandBase Members

        /// <summary>
        /// Numbers 100 and 101 stay clear of the ProtoInclude tags 1 to 7 and of subclass members,
        /// which start at 1. Renumbering breaks payloads written with the current numbers.
        /// </summary>
        [ProtoMember(100)]
        public Guid ResultId
        {
            get; set;
        }

        /// <summary>
        /// Optional on the wire. If absent from a payload, it deserializes as null.
        /// </summary>
        [ProtoMember(101, IsRequired = false)]
        public Version Version
        {
            get;
            set;
        }

        /// <summary>
        /// Runs before each serialization and replaces any assigned Version with
        /// ProductInfo.Version.
        /// </summary>
        [ProtoBeforeSerialization]
        private void StampVersion()
        {
            Version = ProductInfo.Version;
        }

        #endregion
    }
}
