using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
	/// <summary>
	/// Defines the unique identification and source data vault, XVaultItemId and XVaultItemUrl for a TXP; 
	/// as well as the redirected/target data vault XVaultItemUrl and NetVaultItemId for NetVault.
	/// When TXP is re-targeted via a proxy server, the data vault URL will change but the VaultItemId will remain the same.
	/// </summary>
	[DataContract]
	[ProtoBuf.ProtoContract]
	public class TxpItemId
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TxpItemId"/> class.
		/// This constructor is used from the de-serialization process, 
		/// so make sure you do not throw a null ref exception if null happens to be passed as argument value of the serialization uri arguments. 
		/// </summary>
		private TxpItemId()
		{

		}

		/// <summary>
		/// Both Guids must be non-empty and both URLs non-null; only the private constructor and
		/// CreateCleanup can build an instance that breaks these rules.
		/// </summary>
		public TxpItemId(Guid xVaultItemId, [NotNull]Uri xVaultItemUrl, [NotNull]Uri redirectedItemUrl, Guid netVaultItemId)
		{
			if (null == xVaultItemUrl)
			{
				throw new ArgumentNullException("xVaultItemUrl");
			}
			if (null == redirectedItemUrl)
			{
				throw new ArgumentNullException("redirectedItemUrl");
			}
			if (Guid.Empty == xVaultItemId)
			{
				throw new ArgumentException("xVaultItemId must be a non-empty Guid");
			}
			if (Guid.Empty == netVaultItemId)
			{
				throw new ArgumentException("netVaultItemId must be a non-empty Guid");
			}
			XVaultItemId = xVaultItemId;
			XVaultItemUrl = xVaultItemUrl;
			RedirectedItemUrl = redirectedItemUrl;
			NetVaultItemId = netVaultItemId;
		}

		[DataMember]
		[ProtoBuf.ProtoMember(1)]
		public Guid XVaultItemId { get; private set; }

		/// <summary>
		/// When TXP is re-targeted via a proxy server, the XVaultItemUrl value will change but the ItemId will remain the same;
		/// as such, the redirected data vault target Uri, has all the same meaning and is there for diagnostics purposes.
		/// Note that there are some specific cases, where the RedirectedUri can be null, like in the NetVault backup case.
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		[DataMember]
		public Uri RedirectedItemUrl { get; private set; }

		[ProtoBuf.ProtoMember(3)]
		[DataMember]
		public Uri XVaultItemUrl { get; private set; }

		/// <summary>
		///  Only defined for both source and target machine with NetVault support,
		///  used in Chromeleon Backup tool.
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		[DataMember]
		public Guid NetVaultItemId { get; private set; }

		#region IEquatable<TxpItemId> implementation

		/// <summary>
		/// Identity here is only the two Guids, so two ids that differ just in their URLs compare
		/// equal. This matches a TXP re-targeted through a proxy, where the URL changes but the
		/// item id stays the same.
		/// </summary>
		internal sealed class ItemIdEqualityComparer : IEqualityComparer<TxpItemId>
		{
			public int GetHashCode(TxpItemId x)
			{
				// The multiplication has precedence over XOR, so both Guid hashes are scaled by
				// 397 before they are combined. The ids are not checked for null, so a null
				// argument throws.
				return x.XVaultItemId.GetHashCode() * 397 ^ x.NetVaultItemId.GetHashCode() * 397;
			}

			public bool Equals(TxpItemId x, TxpItemId y)
			{
				return x.XVaultItemId == y.XVaultItemId && x.NetVaultItemId == y.NetVaultItemId;
		}
		}

		/// <summary>
		/// Unlike ItemIdEqualityComparer, this compares all four fields, URLs included, so the
		/// default equality is stricter than the comparer's.
		/// </summary>
		private bool Equals(TxpItemId other)
		{
			return XVaultItemId.Equals(other.XVaultItemId) &&
				Equals(XVaultItemUrl, other.XVaultItemUrl) &&
				Equals(RedirectedItemUrl, other.RedirectedItemUrl) &&
				Equals(NetVaultItemId, other.NetVaultItemId);
		}

		public override string ToString()
		{
			return String.Format("XVault Item ID: {0}, XVault Item Url: {1}, Redirected Url: {2}, NetVault Item Id: {3}", XVaultItemId, XVaultItemUrl, RedirectedItemUrl, NetVaultItemId);
		}

		#region Overrides of Object

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact type must match, so an instance of a subclass never equals a base
			// instance.
			if (obj.GetType() != GetType()) return false;
			return Equals((TxpItemId)obj);
		}

		public override int GetHashCode()
		{
			// Unchecked lets the multiplication by 397 wrap on overflow instead of throwing. The
			// URL hashes are folded in without scaling, and a null URL adds 0.
			unchecked
			{
				var hashCode = XVaultItemId.GetHashCode() * 397;
				hashCode = hashCode ^ (XVaultItemUrl != null ? XVaultItemUrl.GetHashCode() : 0);
				hashCode = hashCode ^ (RedirectedItemUrl != null ? RedirectedItemUrl.GetHashCode() : 0);
				hashCode = hashCode ^ NetVaultItemId.GetHashCode() * 397;

				return hashCode;
			}
		}

		#endregion
		#endregion
		/// <summary>
		/// This builds a placeholder with empty Guids and null RedirectedItemUrl, bypassing the
		/// constructor checks. Code that reads its ids or redirect URL must allow for that.
		/// </summary>
		internal static TxpItemId CreateCleanup(Uri controllerVaultItem)
		{
			var dummyId = new TxpItemId
			{
				XVaultItemUrl = controllerVaultItem
			};
			return dummyId;
		}
	}
}
