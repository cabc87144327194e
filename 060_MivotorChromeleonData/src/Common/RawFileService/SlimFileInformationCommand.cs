using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to retrieve slim information about a raw file.
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class SlimFileInformationCommand : RawFileCommandBase
    {

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="fileIdentification">raw file to open</param>
        public SlimFileInformationCommand(FileIdentification fileIdentification)
            : base(fileIdentification)
        {
        }

        /// <summary>
        /// Ctor for serialization
        /// </summary>
        private SlimFileInformationCommand()
        {
        }
    }
}
