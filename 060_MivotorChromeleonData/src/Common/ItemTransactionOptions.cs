using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// Provides options for a data access instruction package.
	/// </summary>
	/// <remarks>
	/// <para>The options are specified during instruction preparation and transfered to
	/// the server during loading.</para>
	/// </remarks>
	/// <version Format="U(2.1.3.C)"/>
	[ProtoContract(SkipConstructor = true)]
	[CmDataContract]
	public class ItemTransactionOptions : ICmSerializable
	{
		/// <summary>
		///     Indicates if the instruction package must be saved.
		/// </summary>
		[ProtoMember(1)]
		[CmDataMember]
		public bool MustBeSaved { get; set; }

		/// <summary>
		///     Indicates if the creation transaction no should be set on the affected items.
		/// </summary>
		[ProtoMember(2)]
		[CmDataMember]
		public bool SetCreationTxn { get; set; }

		/// <summary>
		///     Indicates if the last update transaction no should be set on the affected items.
		/// </summary>
		[ProtoMember(3)]
		[CmDataMember]
		public bool SetLastUpdateTxn { get; set; }

		/// <summary>
		/// Indicates if the updated transaction no should be set on the affected items.
		/// </summary>
		[ProtoMember(4)]
		[CmDataMember]
		public bool SetUpdatedTxnNo { get; set; }

		/// <summary>
		/// Indicates if the exclusively updated transaction no should be set on the affected folders.
		/// </summary>
		[ProtoMember(5)]
		[CmDataMember]
		public bool SetUpdatedExclusivelyTxnNo { get; set; }

		/// <summary>
		/// Indicates if the children updated transaction no should be set on the affected folders.
		/// </summary>
		[ProtoMember(6)]
		[CmDataMember]
		public bool SetChildrenUpdatedTxnNo { get; set; }

		/// <summary>
		/// Holds the signature state transaction for each signature state to signal signature information updates for each state.
		/// </summary>
		[ProtoMember(7)]
		public IDictionary<SignatureStates, bool?> SetSignatureStateTxn { get; private set; }

		/// <summary>
		/// Indicates if the electronic report update timestamp should be set on the affected items.
		/// </summary>
		[ProtoMember(8)]
		[CmDataMember]
		public bool SetElectronicReportUpdateTxn { get; set; }

		/// <summary>
		/// Indicates if the single injection lock transaction should be set on the affected items.
		/// </summary>
		[ProtoMember(9)]
		[CmDataMember]
		public bool? SetSingleInjectionLockTxn { get; set; }

		/// <summary>
		/// Indicates whether additional items were inserted in the server.
		/// </summary>
		[ProtoMember(10)]
		[CmDataMember]
		public bool Insert { get; set; }

		/// <summary>
		/// Indicates whether additional items were updated in the server.
		/// </summary>
		[ProtoMember(11)]
		[CmDataMember]
		public bool Update { get; set; }

		/// <summary>
		/// Indicates whether additional items were deleted in the server.
		/// </summary>
		[ProtoMember(12)]
		[CmDataMember]
		public bool Delete { get; set; }

		/// <summary>
		/// Indicates whether additional items were moved in the server.
		/// </summary>
		[ProtoMember(13)]
		[CmDataMember]
		public bool Move { get; set; }

		/// <summary>
		/// Indicates whether additional items were renamed in the server.
		/// </summary>
		[ProtoMember(14)]
		[CmDataMember]
		public bool Rename { get; set; }

		/// <summary>
		/// Indicates whether additional items were renumbered in the server.
		/// </summary>
		[ProtoMember(15)]
		[CmDataMember]
		public bool Renumber { get; set; }

		/// <summary>
		/// Indicates whether security information was changed.
		/// </summary>
		[ProtoMember(16)]
		[CmDataMember]
		public bool AccessControlChanged { get; set; }

		/// <summary>
		/// Indicates whether children of one or more folders were added, deleted or changed.
		/// </summary>
		[ProtoMember(17)]
		[CmDataMember]
		public bool ChildrenChanged { get; set; }

		/// <summary>
		/// Indicates whether item should be updated as unversioned item.
		/// </summary>
		[ProtoMember(18)]
		[CmDataMember]
		public bool ForceUnversionedUpdate { get; set; }

		/// <summary>
		/// Indicates whether versioned item is located in hybrid or versioned subtree.
		/// </summary>
		[ProtoMember(19)]
		[CmDataMember]
		public bool HasVersionedAncestor { get; set; }

		/// <summary>
		/// Indicates wether changing name or number should effect all
		/// versions of a logical version or just the version being edited.
		/// </summary>
		[ProtoMember(20)]
		[CmDataMember]
		public bool RenamingAffectsAllVersions { get; set; }

		/// <summary>
		/// Indicates if a rename does not constitute
		/// a logical update of an (hybrid) item.
		/// </summary>
		[ProtoMember(21)]
		[CmDataMember]
		public bool RenamingIsNotLogicalUpdate { get; set; }

		/// <summary>
		/// Indicates if last update shall not be changed.
		/// </summary>
		[ProtoMember(22)]
		[CmDataMember]
		public bool DoNotChangeLastUpdate { get; set; }

		/// <summary>
		/// Indicates if a new logical version shall be created.
		/// </summary>
		[ProtoMember(23)]
		[CmDataMember]
		public bool NewLogicalVersion { get; set; }

		/// <summary>
		/// Indicates if redirect info shall be updated by this instruction.
		/// </summary>
		[ProtoMember(24)]
		[CmDataMember]
		public bool UpdateRedirectInfo { get; set; }

		/// <summary>
		/// Indicates if the hashes of the item or its parent have to be saved.
		/// </summary>
		[ProtoMember(25)]
		[CmDataMember]
		public bool SaveHashes { get; set; }

		/// <summary>
		/// Indicates if exclusivity flag changed.
		/// </summary>
		[ProtoMember(26)]
		[CmDataMember]
		public bool ExclusivelyChanged { get; set; }

		/// <summary>
		/// Contains the known transaction number when the loaded item was known by
		/// the client. This transaction number can be used to compare whether the
		/// client has already loaded the last version.
		/// </summary>
		[ProtoMember(27)]
		[CmDataMember]
		public long LastKnownTransactionNumber { get; set; }

		/// <summary>
		/// Indicates if the client requested to keep the redirects on the requested item.
		/// </summary>
		[ProtoMember(28)]
		[CmDataMember]
		public bool KeepRedirectInfo { get; set; }

		/// <summary>
		/// Initializes the options with their default values.
		/// </summary>
		public ItemTransactionOptions()
		{
			// protobuf-net skips this constructor (SkipConstructor = true), so these defaults only
			// exist on instances created in code. ReadFrom calls Clear on this dictionary and
			// throws if it is null.
			SetSignatureStateTxn = new Dictionary<SignatureStates, bool?>();

			// Only these three signature states are seeded. Reading any other state through the
			// indexer throws KeyNotFoundException until a value has been stored for it.
			SetSignatureStateTxn[SignatureStates.AppliedAndInvariant] = false;
			SetSignatureStateTxn[SignatureStates.NotApplied] = false;
			SetSignatureStateTxn[SignatureStates.Obsolete] = false;

			// Defaults to false rather than null, so a fresh instance reads as an explicit "do not
			// set".
			SetSingleInjectionLockTxn = false;
		}

		/// <summary>
		/// SetSignatureStateTxn has no CmDataMember attribute. It is written and read by hand as
		/// repeated sub-sources named "SetSignatureStateTxnItem", and the name is matched
		/// case-insensitively.
		/// </summary>
		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			// Clearing first drops the three constructor defaults. A source with no signature
			// items therefore yields an empty dictionary, not the seeded one.
			SetSignatureStateTxn.Clear();
			var subSources = source.SubSources.ToList();
			var signatureSubsources = subSources.Where(ss => string.Equals(ss.Name, "SetSignatureStateTxnItem", StringComparison.OrdinalIgnoreCase)).ToList();
			if (signatureSubsources.Count > 0)
			{
				// A new instance replaces the cleared one only when items exist. Add throws
				// ArgumentException if the source holds two items with the same key.
				SetSignatureStateTxn = new Dictionary<SignatureStates, bool?>();
				foreach (var signatureSubsource in signatureSubsources)
				{
					// The key goes through EnumSerializationAdapter, matching the wrapper WriteTo
					// uses for the key.
					EnumSerializationAdapter<SignatureStates> key = signatureSubsource.ReadKnownObject<EnumSerializationAdapter<SignatureStates>>("Key", true);
					bool? value = signatureSubsource.ReadKnownObject<bool?>("Value", true);
					SetSignatureStateTxn.Add(key.Value, value);
				}
			}
		}

		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			// A null dictionary writes no items. Reading that back gives an empty dictionary, not
			// null.
			if (SetSignatureStateTxn != null)
			{
				foreach (var item in SetSignatureStateTxn)
				{
					// This name must stay identical to the filter in ReadFrom, or the items are
					// silently dropped on read.
					var subSource = target.AddSubTarget("SetSignatureStateTxnItem");
					subSource.WriteObject("Key", new EnumSerializationAdapter<SignatureStates>(item.Key));
					subSource.WriteObject("Value", item.Value);
				}
			}
		}
	}
}
