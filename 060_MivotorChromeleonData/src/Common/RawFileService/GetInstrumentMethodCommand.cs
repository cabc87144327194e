using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Command used to retrieve a list of instrument methods
    /// </summary>
    [DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
    public class GetInstrumentMethodCommand : RawFileCommandBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileId">The path to the run to extract the method</param>
        /// <param name="deviceIdentification">The device identification</param>
        public GetInstrumentMethodCommand(FileIdentification fileId, DeviceIdentification deviceIdentification)
            : base(fileId)
        {
            DeviceIdentification = deviceIdentification;
            // -1 stands for no particular method index; Mode All tells the server to return every
            // method.
            Index = -1;
            Mode = GetInstrumentMethodMode.All;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileId">The path to the run to extract the method</param>
        /// <param name="index">The method index</param>
        /// <param name="deviceIdentification">The device identification</param>
        public GetInstrumentMethodCommand(FileIdentification fileId, int index, DeviceIdentification deviceIdentification)
            : base(fileId)
        {
            DeviceIdentification = deviceIdentification;
            Index = index;
            // Mode SingleIndex tells the server to use Index to pick one method.
            Mode = GetInstrumentMethodMode.SingleIndex;
        }

        /// <summary>
        /// Gets the <see cref="DeviceIdentification"/>.
        /// </summary>
        [DataMember]
        public DeviceIdentification DeviceIdentification { get; private set; }

		/// <summary>
		/// Gets or sets the index of the method within the raw file.
		/// </summary>
		[DataMember]
		public int Index { get; private set; }

		/// <summary>
		/// Decides whether Index is used; it is set by whichever constructor built the command.
		/// </summary>
		[DataMember]
		public GetInstrumentMethodMode Mode { get; private set; }
	}
}
