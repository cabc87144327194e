using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
	/// <summary>
	/// Result of SlimInstrumentInformationCommand.
	/// </summary>
	[DataContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon")]
	public class SlimInstrumentInformationResult
	{
		/// <summary>
		/// Ctor.
		/// </summary>
		public SlimInstrumentInformationResult()
		{}

		/// <summary>
		/// Gets or sets a list of autofilters.
		/// </summary>
		[DataMember]
		public string[] AutoFilters { get; set; }
	}
}
