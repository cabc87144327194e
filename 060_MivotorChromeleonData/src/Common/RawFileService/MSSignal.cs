/*
 * Holds a signal trace as three arrays of intensities, times and scan numbers, marked for both
 * data contract and [Serializable]-based serialization.
 */
using System;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [DataContract (Namespace = CmDataContractAttribute.CMNAMESPACE)]
	[Serializable]
    public class MSSignal
    {
		[DataMember]
		public double[] Intensities
		{
			get;
			set;
		}

		[DataMember]
		public double[] Times
		{
			get;
			set;
		}

		[DataMember]
		public int[] ScanNumbers
		{
			get;
			set;
		}
    }
}
