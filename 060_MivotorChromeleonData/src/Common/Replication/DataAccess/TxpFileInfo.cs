using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
	/// <summary>
	/// Describes a raw file with its size on disk
	/// </summary>
    [ProtoContract]
	public class TxpFileInfo
	{
		private TxpFileInfo()
		{
		}
		public TxpFileInfo(Guid id, long sizeOnDisk)
		{
			Id = id;
			SizeOnDisk = sizeOnDisk;
		}

		/// <summary>
		/// The raw file id on the target data vault
		/// </summary>
		[ProtoMember(1)]
		public Guid Id { get; private set; }

		/// <summary>
		/// The size on disk of the raw file (points to the size on disk property of the VA for compound files)
		/// </summary>
		[ProtoMember(2)]
		public long SizeOnDisk { get; private set; }
	}
}
