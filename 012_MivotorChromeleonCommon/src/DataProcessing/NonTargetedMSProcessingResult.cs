/*
 * Holds the result of non-targeted MS processing: error messages keyed by string, two log texts,
 * and the results as serialized byte arrays. Size gives a memory estimate from the UTF-16 byte
 * counts of the texts and the lengths of the arrays.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Linq;
using System.Text;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	/// <summary>
	/// Result of Server.PerformNonTargetedMSProcessing
	/// </summary>
	[ProtoContract]
	public class NonTargetedMSProcessingResult : DataProcessingResult
	{
		/// <summary>
		/// Parameterless constructor only used for serialization
		/// </summary>
		public NonTargetedMSProcessingResult()
		{	
		}

		[ProtoMember(1)]
		private readonly Dictionary<String, String> m_Errors = new Dictionary<String, String>();

		public Dictionary<String, String> Errors
		{
			get
			{
				return m_Errors;
			}
		}

		[ProtoMember(2)] public string AlignLog { get; set; }

		[ProtoMember(3)] public string FrameLog { get; set; }

		[ProtoMember(4)] public List<byte[]> SerializedResults { get; set; }

		#region Memory Management
		/// <summary>
		/// Gets total size of object, used to calculate memory usage
		/// </summary>
		public int Size
		{
			get
			{
				// Example: one error "a"→"bc" adds 2+4=6 bytes, the fixed 4 makes 10, and an
				// AlignLog of "xyz" adds 6, giving 16.
				int totalSize = 0;
				if (Errors != null)
				{
					totalSize += Errors.Sum(error => Encoding.Unicode.GetByteCount(error.Key) + Encoding.Unicode.GetByteCount(error.Value));
				}

				// A fixed 4 bytes is always added, whatever the content.
				totalSize += sizeof(Int32);
				if (!string.IsNullOrEmpty(AlignLog))
				{
					totalSize += Encoding.Unicode.GetByteCount(AlignLog);
				}

				if (!string.IsNullOrEmpty(FrameLog))
				{
					totalSize += Encoding.Unicode.GetByteCount(FrameLog);
				}

				if (SerializedResults != null)
				{
					// Each array counts by its Length in bytes.
					totalSize += SerializedResults.Sum(item => item.Length);
				}

				return totalSize;
			}
		}
		#endregion Memory Management
	}
}
