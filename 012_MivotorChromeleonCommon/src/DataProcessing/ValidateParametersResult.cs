using System;
using System.Collections.Generic;
using Protobuf = ProtoBuf;
using System.Text;
using System.Linq;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	/// <summary>
	/// Result of Server.ValidateParameters
	/// </summary>
	[Protobuf.ProtoContract]
	public class ValidateParametersResult : DataProcessingResult
	{
		/// <summary>
		/// Parameterless constructor for serialization
		/// </summary>
		public ValidateParametersResult()
		{
		}

		/// <summary>
		/// Dictionary of parameter IDs to localized error messages
		/// </summary>
		[Protobuf.ProtoMember(1)]
		public Dictionary<String, String> Errors { get; set; }

		/// <summary>
		/// Gets total size of object, used to calculate memory usage
		/// </summary>
		public int Size
		{
			// Estimates memory as UTF-16 byte counts of keys and values, for example "ab" plus
			// "xyz" gives 4 + 6 = 10 bytes.
			get
			{
				Int32 totalSize = 0;
				if (Errors != null)
				{
					// A null key or value would throw here, because GetByteCount rejects null
					// strings.
					totalSize += Errors.Sum(error => Encoding.Unicode.GetByteCount(error.Key) + Encoding.Unicode.GetByteCount(error.Value));
				}

				return totalSize;
			}
		}
	}
}
