using System;
using System.Net;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An entry for a transaction log.
    /// </summary>
    [CmDataContract]
    internal class TransactionLogEntry : ITransactionLogEntry, ICloneable, IHashable, ICmExtensibleDataObject
    {
        #region Constructors

        /// <summary>
        ///  Constructs a new TransactionLogEntry.
        /// </summary>
        /// <param name="id">The transaction ID.</param>		
        /// <param name="number">The transaction number.</param>
        /// <param name="dataSourceName">The name of the associated data source.</param>
        /// <param name="user">The identity of the user who performed the transaction</param>
        /// <param name="comment">The entry's comment.</param>	
        /// <exception cref="System.ArgumentNullException">If<paramref name="user"/> or
        /// <paramref name="dataSourceName"/> is a null reference.</exception>
        public TransactionLogEntry(Guid id, long number, string dataSourceName, IIdentity user, string comment = "")
        {
            // Check arguments.
            if (dataSourceName == null)
            {
                throw new ArgumentNullException("dataSourceName");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // The start time is taken when the entry is built, and the duration starts at zero.
            // The owner is expected to set Duration later.
            m_StartTime = DateTimeOffset.Now;
            m_Duration = TimeSpan.Zero;

            m_Id = id;
            m_User = user;
            // Records the name of the machine that built the entry. On an entry read back from
            // storage it is the stored value instead.
            m_ClientComputer = Dns.GetHostName();
            // Comment is not null-checked here, unlike the Comment setter, so an explicit null
            // argument is stored as is.
            m_Comment = comment;
            m_Number = number;
            m_DataSourceName = dataSourceName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionLogEntry"/>
        /// class.  For serialization use only.
        /// </summary>
        internal TransactionLogEntry()
            : base()
        {
        }

        /// <summary>
        /// Copy Constructor.
        /// </summary>
        /// <param name="entry">The entry to copy</param>
        /// <exception cref="System.ArgumentNullException">
        /// If <paramref name="entry"/> is a null reference.
        /// </exception>
        internal TransactionLogEntry(TransactionLogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            m_Id = entry.Id;
            m_User = entry.User;
            m_ClientComputer = entry.ClientComputer;
            m_StartTime = entry.StartTime;
            m_Duration = entry.Duration;
            m_Number = entry.Number;
            m_DataSourceName = entry.DataSourceName;
            m_Comment = entry.Comment;
        }
        #endregion Constructors

        #region Fields

        [CmDataMember(MemberName="Id")]
        private Guid m_Id;
        /// <summary>
        /// Not serialized directly. It goes through SerializableUser as an Id, Name and Type
        /// triple.
        /// </summary>
        private IIdentity m_User;
        [CmDataMember(MemberName="ClientComputer")]
        private string m_ClientComputer;
        [CmDataMember(MemberName="StartTime")]
        private DateTimeOffset m_StartTime;
        /// <summary>
        /// Not serialized directly. It is stored as fractional seconds through
        /// DurationTotalSeconds.
        /// </summary>
        private TimeSpan m_Duration;
        [CmDataMember(MemberName="Number")]
        private long m_Number;
        [CmDataMember(MemberName="DataSourceName")]
        private string m_DataSourceName;
        [CmDataMember(MemberName="Comment")]
        private string m_Comment;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Returns a string representation of the log entry.
        /// </summary>
        /// <returns>A string representation of the log entry.</returns>
        public override string ToString()
        {
            // User must be set, or this throws. An entry that was only deserialized and has no
            // User gets null here.
            return String.Format("{0}, {1}: \"{2}\"", User.Name, StartTime, Comment);
        }

        #endregion Methods

        #region Overrides of ITransactionLogEntry

        /// <summary>
        /// Gets the transaction identifier.
        /// </summary>
        /// <value>The transaction identifier.</value>
        public Guid Id
        {
            get { return m_Id; }
            internal set { m_Id = value; }
        }

        /// <summary>
        /// Gets the transaction number.
        /// </summary>
        /// <value>The transaction number.</value>
        public long Number
        {
            get { return m_Number; }
            internal set { m_Number = value; }
        }

        /// <summary>
        /// Gets the name of the data source on which the operations were performed
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public string DataSourceName
        {
            get { return m_DataSourceName; }
            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_DataSourceName = value;
            }
        }

        /// <summary>
        /// Gets the user performing the transaction.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public IIdentity User
        {
            get { return m_User; }
            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_User = value;
            }
        }

        /// <summary>
        /// Gets the computer name for the client which logged the transaction.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public string ClientComputer
        {
            get { return m_ClientComputer; }
            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_ClientComputer = value;
            }
        }

        /// <summary>
        /// Gets the start time of the transaction.
        /// </summary>
        public DateTimeOffset StartTime
        {
            get { return m_StartTime; }
            internal set { m_StartTime = value; }
        }

        /// <summary>
        /// Gets the duration of the transaction.
        /// </summary>
        public TimeSpan Duration
        {
            get { return m_Duration; }
            internal set { m_Duration = value; }
        }

        /// <summary>
        /// Gets the duration of the transaction in fractional seconds
        /// </summary>
        [CmDataMember(MemberName = "Duration")]
        internal double DurationTotalSeconds
        {
            get { return Duration.TotalSeconds; }
            // Converts back through ticks, truncating. For example, 1.5 s gives 15,000,000 ticks,
            // so precision finer than one tick is lost.
            set { Duration = TimeSpan.FromTicks((Int64)(value * TimeSpan.TicksPerSecond)); }
        }

        /// <summary>
        /// Gets the user identity as serializable object.
        /// </summary>
        [CmDataMember(MemberName = "User")] 
        private SerializableIdentity SerializableUser
        {
            get 
            {
                // Builds a new wrapper on every read. Nothing of the wrapper persists beyond
                // serialization.
                return m_User == null ? null : new SerializableIdentity(m_User);
            }
            set
            {
                // On deserialization the identity is looked up or rebuilt through GetIdentity, so
                // User may be a rebuilt object and not the original account.
                m_User = value == null ? null : value.GetIdentity();
            }
        }
		
        /// <summary>
        /// Gets the comment from the log entry.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public string Comment
        {
            get { return m_Comment; }
            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_Comment = value;
            }
        }

        #endregion Overrides of ITransactionLogEntry

        #region Implementation of ICloneable

        /// <summary>
        /// Creates a copy of this log entry.
        /// </summary>
        /// <returns>The copy.</returns>
        public Object Clone()
        {
            return new TransactionLogEntry(this);
        }

        #endregion Implementation of ICloneable

        #region Overrides of IHashable

        /// <summary>
        /// Adds the fields of this instance of the log entry to a hash.
        /// </summary>
        /// <param name="writer">
        /// The interface used to write fields of this instance to the hash.
        /// </param>
        /// <exception cref="System.ArgumentNullException">If 
        /// <paramref name="writer"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public void AddToHash(IHashWriter writer)
        {
            // Check arguments.
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // The hash covers only Id, user Id, start time and comment. Number, data source,
            // client computer and duration can change without changing the hash, and the field
            // order must stay fixed for existing hashes to match.
            writer.WriteGuid(this.Id);
            writer.WriteGuid(this.User.Id);
            writer.WriteDateTimeOffset(this.StartTime);
            writer.WriteString(this.Comment);
        }
        #endregion Overrides of IHashable

        #region ICmExtensibleDataObject Members

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        #endregion
    }
}
