/*
 * Wraps the MSSignal produced by a signal extraction; the only constructor takes the signal, and
 * the public setter can replace it.
 */
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract(Namespace = CmDataContractAttribute.CMNAMESPACE)]
	public class ExtractSignalResult
	{
		public ExtractSignalResult(MSSignal signal)
		{
			Signal = signal;
		}

		[DataMember]
		public MSSignal Signal
		{
			get;
			set;
		}
	}
}
