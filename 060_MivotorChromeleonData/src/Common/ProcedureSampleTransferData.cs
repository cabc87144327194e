#region Using Directives

using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using ProtoBuf;

#endregion

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>	
	/// This is the transfer class of samples of a procedure.
	/// It derives from <see cref="InjectionTransferData"/>.
	/// </summary>
	///<version Format="U(2.1.3.C)"/>
	[ProtoContract]
	[CmDataContract]
	public class ProcedureSampleTransferData : InjectionTransferData
	{
		/// <summary>
		/// Gets or sets the number of injections planned during the acquisition.
		/// </summary>
		/// <remarks>
		/// <para>This property is interesting in case of a maximum check <em
		/// >before</em> all injections are performed, e.g. in case of the maximum
		/// check of a Sequence acquisition.</para>
		/// <para>It is NOT the number of injections resulting from the the flow of
		/// the acquisition but represents
		/// a limit. The resulting number of injections of the acquisition may be
		/// smaller.</para>
		/// </remarks>
		[ProtoMember(1)]
		[CmDataMember]
		public int? NumberOfInjections { get; set; }
	}
}
