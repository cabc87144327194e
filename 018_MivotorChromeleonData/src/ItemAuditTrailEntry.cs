using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.Common.Serialization.ProtoBuf;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents a single entry in an item audit trail
	/// </summary>
	public class ItemAuditTrailEntry : IItemAuditTrailEntry
	{
		#region Constructors and Finalizers

		/// <summary>
		/// Description must not be null. logEntry, itemType and relativePath are stored without
		/// checks here, unlike the property setters.
		/// </summary>
		internal ItemAuditTrailEntry( int number, ItemOperation operation, ITransactionLogEntry logEntry,
			long transactionNumber, string description, Type itemType, string relativePath )
		{
			if( description == null )
				throw new ArgumentNullException( "description" );

			m_Number = number;
			m_Operation = operation;
			m_TransactionLogEntry = logEntry;
			m_TransactionNumber = transactionNumber;
			m_Description = description;
			m_ItemType = itemType;
			m_RelativePath = relativePath;
		}

		internal ItemAuditTrailEntry()
		{
		}

		internal ItemAuditTrailEntry( ItemAuditTrailEntry entry )
		{
			if( entry == null )
				throw new ArgumentNullException( "entry" );

			m_Number = entry.m_Number;
			m_Operation = entry.m_Operation;
			m_Description = entry.m_Description;
			m_ItemType = entry.m_ItemType;
			m_RelativePath = entry.m_RelativePath;

			// Clones the transaction log entry so the copy does not share it with the source. A
			// log entry that does not implement ICloneable throws InvalidCastException.
			if( entry.m_TransactionLogEntry == null )
				m_TransactionLogEntry = null;
			else
				m_TransactionLogEntry = (ITransactionLogEntry)( entry.m_TransactionLogEntry ).Clone();

			m_TransactionNumber = entry.m_TransactionNumber;
			// The compressed bytes are shared with the source, not copied.
			CompressedDetails = entry.CompressedDetails;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the entry's number that, together with the transaction number, is used as its ID.
		/// </summary>
		public int Number
		{
			get
			{
				return m_Number;
			}
			set
			{
				m_Number = value;
			}
		}

		/// <summary>
		/// Gets or sets the operation (file system operation) for this entry. 
		/// </summary>
		public ItemOperation Operation
		{
			get
			{
				return m_Operation;
			}
			set
			{
				m_Operation = value;
			}
		}

		/// <summary>
		/// Gets or sets the transaction entry within which operation that this audit trail entry represents was performed.
		/// </summary>
		public ITransactionLogEntry TransactionLogEntry
		{
			get
			{
				return m_TransactionLogEntry;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				m_TransactionLogEntry = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of the transaction that this audit trail entry's operation was performed in.
		/// </summary>
		public long TransactionNumber
		{
			get
			{
				return m_TransactionNumber;
			}
			set
			{
				m_TransactionNumber = value;
			}
		}

		/// <summary>
		/// Gets or sets the description. This is an informal, potentially localized description of the operation, containing details about this particular operation.
		/// </summary>
		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				m_Description = value;
			}
		}

		/// <summary>
		/// Gets or sets the system type of the item the operation was performed on. 
		/// </summary>
		public Type ItemType
		{
			get
			{
				return m_ItemType;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				m_ItemType = value;
			}
		}

		/// <summary>
		/// Gets or sets the relative path.
		/// </summary>
		/// <remarks>This specifies where the operation took place - relative to the item the element belongs to. The root
		/// when the operation took place on the item itself. It is formatted as a zero-based list of element indices (root: empty string)
		/// with binary delimiter CustomDelimited (0x01).</remarks>
		public string RelativePath
		{
			get
			{
				return m_RelativePath;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "value" );
				}
				m_RelativePath = value;
			}
		}

		public bool HasDetails
		{
			// Null and empty arrays both mean no details.
			get { return CompressedDetails != null && CompressedDetails.Length > 0; }
		}

		/// <summary>
		/// Expected layout after deflate: ASCII "DATD" (4 bytes), then version byte 1, then a
		/// protobuf DetailsPair. A wrong signature or version returns null rather than throwing.
		/// </summary>
		public IDetailsPair GetDetails()
		{
			if( CompressedDetails != null && CompressedDetails.Length > 0 )
			{
				var compressedStream = new MemoryStream( CompressedDetails );
				var deflateStream = new DeflateStream( compressedStream, CompressionMode.Decompress );

				Encoding encoding = Encoding.ASCII;

				int byteLength = encoding.GetByteCount( "DATD" );
				byte[] readBytes = new byte[byteLength];
				// A single Read may return fewer bytes than requested, and a short read then fails
				// the signature test.
				deflateStream.Read( readBytes, 0, byteLength );

				string sig = encoding.GetString( readBytes );
				int version = deflateStream.ReadByte();
				if( string.CompareOrdinal( sig, "DATD" ) != 0 || version != 1 )
				{
					return null;
				}

				return ProtoBufImpl.Deserialize<DetailsPair>( deflateStream );
			}
			return null;
		}

		/// <summary>
		/// Gets or sets the compressed details.
		/// </summary>
		internal byte[] CompressedDetails { get; set; }


		#endregion

		#region Overrides

		/// <summary>
		/// Returns a <see cref="String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="String" /> that represents this instance.</returns>
		public override string ToString()
		{
			// TransactionLogEntry and its User must be set, or formatting throws.
			return string.Format( CultureInfo.CurrentCulture, "{0} ({1} \"{2}\") ({3}, {4}): \"{5}\"",
				Number, Operation, Description,
				TransactionLogEntry.User.Name, TransactionLogEntry.StartTime, TransactionLogEntry.Comment );
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns>Returns a copy of the object</returns>
		public object Clone()
		{
			return new ItemAuditTrailEntry( this );
		}
		#endregion

		#region IHashable Members

		/// <summary>
		/// Writes this entry to the hash writer.
		/// </summary>
		/// <param name="writer">Hash writer</param>
		public void AddToHash( IHashWriter writer )
		{
			if( writer == null )
				throw new ArgumentNullException( "writer" );

			// only 4,1 changes the way we write the entry
			var customEntry = ( Operation == ItemOperation.FixedItemModified ||
				Operation == ItemOperation.FixedItemRemoved ) &&
				( !writer.IsVerifying || writer.Method >= ItemHashMethod.In4_1 );

			// When writing a new hash that skips these entries, the writer is told the hash
			// requires at least In4_1.
			if( customEntry && !writer.IsVerifying )
				writer.NeedAtLeast( ItemHashMethod.In4_1 );

			if( !customEntry )
			{
				// The field order is part of the hash format. Reordering these writes changes
				// every existing hash.
				writer.WriteInt( Number );
				writer.WriteObject( TransactionLogEntry );
				writer.WriteEnum( Operation );
				writer.WriteString( Description );
				writer.WriteString( RelativePath );
			}
		}
		#endregion

		#region Members
		private int m_Number;
		private ItemOperation m_Operation;
		private ITransactionLogEntry m_TransactionLogEntry;
		private long m_TransactionNumber;
		private string m_Description;
		private Type m_ItemType;
		private string m_RelativePath;
		#endregion
	}
}
