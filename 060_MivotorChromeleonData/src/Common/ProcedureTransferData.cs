#region Using Directives

using System;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using ProtoBuf;

#endregion

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>	
	/// This is the transfer class of procedure objects.
	/// It derives from <see cref="VersionTransferData"/>.
	/// </summary>
	///<version Format="U(2.1.3.B)"/>
	[ProtoContract]
	[CmDataContract]
	public class ProcedureTransferData : VersionTransferData
	{
		/// <summary>
		/// Gets or sets the type of the procedure.
		/// </summary>
		[ProtoMember(1)]
		[CmDataMember]
		public string Type { get; set; }

		/// <summary>
		/// Backing field for <see cref="State"/>.
		/// </summary>
		[ProtoMember(2, Name = "State")]
		[CmDataMember(MemberName = "State")]
		private readonly EnumSerializationAdapter<ProcedureState> m_StateAdapter = new EnumSerializationAdapter<ProcedureState>();

		/// <summary>
		/// Gets or sets the state of the procedure.
		/// </summary>
		public ProcedureState State
		{
			// State is stored in the adapter field, which is serialized as "State" with protobuf
			// field 2. Only the attributes on that field fix the stored format, so this property's
			// name is not part of it.
			get { return m_StateAdapter.Value; }
			set { m_StateAdapter.Value = value; }
		}
	}
}
