/*
 * Asks for information about a file, with a flag saying whether the file should also be verified.
 * The class is marked for both the standard data contract serializer and the Cm data contract
 * serializer.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
    [CmDataContract]
    public class MSFileInformationCommand : RawFileCommandBase
    {
        public MSFileInformationCommand(FileIdentification fileId, bool performRawFileVerification)
            : base(fileId)
        {
            PerformRawFileVerification = performRawFileVerification;
        }

        /// <summary>
        /// The private parameterless constructor leaves PerformRawFileVerification at false.
        /// </summary>
        private MSFileInformationCommand()
        { }

        [DataMember(Name = "PerformRawFileVerification")]
        [CmDataMember(MemberName = "PerformRawFileVerification", IsRequired = false)]
        public bool PerformRawFileVerification { get; set; }
    }
}
