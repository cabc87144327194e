using System;
using System.Globalization;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
	/// <summary>
	/// A key identifying a copied item by the copy id and the relation to its logical parent.
	/// </summary>
	[CmDataContract]
	[ProtoContract]
	public class CopiedItemKey
	{
		/// <summary>
		/// The enum travels through an adapter under the member name "Relation", so the public
		/// property itself carries no serialization attributes.
		/// </summary>
		[CmDataMember(MemberName = "Relation")]
		[ProtoMember(2, Name = "Relation")]
		private readonly EnumSerializationAdapter<ParentChildRelationType> m_RelationAdapter =
			new EnumSerializationAdapter<ParentChildRelationType>();

		// For deserialization
		private CopiedItemKey()
		{ }

		/// <summary>
		/// Constructor, initializes a key for a copied item.
		/// </summary>
		/// <param name="copiedId">The copy id of the item.</param>
		/// <param name="relation">The relation of the item to its logical parent.</param>
		public CopiedItemKey(Guid copiedId, ParentChildRelationType relation)
		{
			CopiedId = copiedId;
			Relation = relation;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="other">Another <see cref="CopiedItemKey"/> object.</param>
		internal CopiedItemKey(CopiedItemKey other)
		{
			CopiedId = other.CopiedId;
			Relation = other.Relation;
		}

		/// <summary>
		/// The copy id of the item.
		/// </summary>
		[ProtoMember(1)]
		[CmDataMember]
		public Guid CopiedId
		{
			get;
			private set;
		}

		/// <summary>
		/// The relation of the item to its logical parent.
		/// </summary>
		public ParentChildRelationType Relation
		{
			get
			{
				return m_RelationAdapter.Value;
			}

			private set
			{
				m_RelationAdapter.Value = value;
			}
		}

		/// <summary>
		/// Indicates whether this instance and a specified object are equal.
		/// </summary>
		/// <param name="obj">Another object to compare to.</param>
		/// <returns>True if obj and this instance are the same type and represent the same value; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// Any non-CopiedItemKey, including null, compares unequal.
			var other = obj as CopiedItemKey;

			if (other == null)
			{
				return false;
			}
			else
			{
				// Equality uses both parts, so the same copy id with a different relation is a
				// different key.
				return CopiedId == other.CopiedId && Relation == other.Relation;
			}
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// Combines exactly the fields compared in Equals, keeping equal keys on equal hash
			// codes for dictionary use.
			return CopiedId.GetHashCode() ^ Relation.GetHashCode();
		}

		/// <summary>
		/// Returns a string which represents the current object.
		/// </summary>
		/// <returns>Returns a string which represents the current object.</returns>
		public override string ToString()
		{
			// Invariant culture keeps the text stable across machines, e.g. "(guid; Relation)".
			return string.Format(CultureInfo.InvariantCulture, "({0}; {1})", CopiedId, Relation);
		}
	}
}
