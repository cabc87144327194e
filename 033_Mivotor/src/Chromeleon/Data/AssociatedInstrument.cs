using System;
using System.Linq;
using Mivotor.Common.Serialization;
using System.ComponentModel;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An <see cref="IAssociatedInstrument"/> object represents a '<see cref="ISimpleItem"/> object that 
    /// holds the name of an instrument controlled by Chromeleon and the name of the Chromeleon Instrument Controller
    /// which hosts the respective Instrument Control Service. These two pieces of informations are sufficient to 
    /// bring up any kind of user interface to view and control the Instrument.
    /// </summary>
    [CmDataContract]
    public class AssociatedInstrument : SimpleItem, IAssociatedInstrument, ISimpleItemHelper
    {
        #region Inner Types

        /// <summary>
        /// The name of the property providing the value of the <see cref="InstrumentName"/>.
        /// </summary>
        public const string PropertyInstrumentName = "InstrumentName";

        /// <summary>
        /// The name of the property providing the value of the <see cref="InstrumentServerName"/>.
        /// </summary>
        public const string PropertyInstrumentServerName = "InstrumentServerName";

        /// <summary>
        /// The name of the property that is reported as changed when the instrument's connection changes.
        /// </summary>
        public const string PropertyAvailable = "Available";

        #endregion

        #region Private data
        
        private string m_InstrumentName;
        private string m_InstrumentServerName;

        /// <summary>
        /// Set on both the Dispose() and finalizer paths, so any later call to Dispose does
        /// nothing.
        /// </summary>
        private bool m_Disposed = false;        
        private InstrumentUri m_InstrumentUri;
        private IInstrumentAccess m_InstrumentAccess;

        #endregion

        #region Construction/destruction

        /// <summary>
        /// This private constructor is needed for serialization via <see cref="CmDataContractAttribute"/>.
        /// </summary>
        private AssociatedInstrument()
        {
            // Names start empty rather than null, but no URI is built here; ReadFrom or ItemLoaded
            // creates it after deserialization.
            m_InstrumentName = string.Empty;
            m_InstrumentServerName = string.Empty;
        }

        /// <summary>
        /// Constructs a new <see cref="IAssociatedInstrument"/> object using the specified values.
        /// </summary>
        /// <param name="instrumentName">The name of the instrument controlled by Chromeleon.</param>
        /// <param name="instrumentServerName">The name of the instrument control service which controls the corresponding instrument.</param>
        public AssociatedInstrument(
            string instrumentName,
            string instrumentServerName)
        {
            m_InstrumentName = instrumentName;
            m_InstrumentServerName = instrumentServerName;

            // Must follow both assignments, because the URI is built from the server name and the
            // instrument name together.
            InitializeInstrumentHelpers();
        }

        /// <summary>
        /// Constructs a new <see cref="AssociatedInstrument"/> object 
        /// based on the parameters
        /// </summary>
        /// <param name="id">The ID of the item to be constructed</param>
        /// <param name="copiedId">The next higher ID of the object being copied to create the new item</param>
        /// <param name="relativeId">The relative ID of the item being copied to create the new item</param>									
        internal AssociatedInstrument(
            Guid id,
            Guid copiedId,
            int relativeId)
            : base(id, copiedId, relativeId)
        {
        }

        /// <summary>
        /// Constructs a new <see cref="AssociatedInstrument"/> object as clone of the specified item.
        /// </summary>
        /// <param name="other">The other item to be cloned.</param>
        /// <remarks>The item being cloned must not be deleted.</remarks>
        internal AssociatedInstrument(AssociatedInstrument other)
            : base(Guid.NewGuid(), other.CopiedId, other.RelativeId)
        {
            // clone instrument name
            m_InstrumentName = other.InstrumentName;

            // copy the associated instrument server name
            m_InstrumentServerName = other.m_InstrumentServerName;

            // initialize the instrument helpers
            InitializeInstrumentHelpers();
        }

        /// <summary>
        /// Determines the instrument access object and initializes it as necessary
        /// </summary>
        private IInstrumentAccess InstrumentAccess
        {
            get
            {
                if (m_InstrumentAccess == null)
                {
                    // Created on first read; storing null through the setter makes the next read
                    // create a fresh instance.
                    m_InstrumentAccess = new InstrumentAccess();
                }

                return m_InstrumentAccess;
            }

            set
            {
                m_InstrumentAccess = value;
            }
        }

        /// <summary>
        /// Determines the instrument
        /// </summary>
        private IInstrument Instrument
        {
            get
            {
                // m_InstrumentUri stays null for items built by the private or the (id, copiedId,
                // relativeId) constructor until ReadFrom or ItemLoaded runs, so Instrument and
                // Address return null until then.
                if (m_InstrumentUri != null)
                {
                    // Instruments are looked up by the published transport URI, while Address
                    // exposes the application URI of the same InstrumentUri.
                    return InstrumentAccess.GetInstrument(m_InstrumentUri.PublishedTransportUri);
                }

                return null;
            }
        }
        #endregion

        #region Name properties

        /// <summary>
        /// Returns the name of the instrument represented by this object.
        /// </summary>
        public string InstrumentName
        {
            get { return m_InstrumentName; }
            // The setter does not rebuild m_InstrumentUri, so Address and Instrument keep using
            // the previous names until InitializeInstrumentHelpers runs again through ReadFrom or
            // ItemLoaded.
            internal set { m_InstrumentName = value; }
        }

        /// <summary>
        /// Returns the name of the instrument control service controlling the instrument represented by this
        /// object.
        /// </summary>
        public string InstrumentServerName
        {
            get { return m_InstrumentServerName; }
            // As with InstrumentName, changing this leaves the derived instrument URI unchanged
            // until the helpers are reinitialized.
            internal set { m_InstrumentServerName = value; }
        }

        /// <summary>
        /// Returns the application address of the instrument represented by this object.
        /// </summary>
        /// <returns>The instrument's address, or <c>null</c> if it is not known.</returns>
        public System.Uri Address
        {
            get
            {
                if (m_InstrumentUri != null)
                {
                    return m_InstrumentUri.ApplicationUri;
                }
                return null;
            }
        }

        #endregion

        #region Privates
        #region Connectivity

       
        /// <summary>
        /// Initializes the helpers as needed
        /// </summary>
        private void InitializeInstrumentHelpers()
        {
            // update the instrument helper information
            m_InstrumentUri = new InstrumentUri(m_InstrumentServerName, m_InstrumentName);
        }

        /// <summary>
        /// Raised when the connection status changes
        /// </summary>
        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of "Connection" is forwarded, and it is reported under the name
            // Available; all other instrument property changes are dropped.
            if (e.PropertyName == "Connection")
            {
                OnPropertyChanged(PropertyAvailable);
            }
        }

        #endregion
        #endregion
        #region ISimpleItemHelper Members

        /// <summary>
        /// Callback function which is called by the <see cref="Repository"/> when this item 
        /// is loaded into memory via the <see cref="Repository.GetItem"/> method
        /// 
        /// The function can be used to initialize a object instance that was either created via
        /// <see cref="Repository.Clone"/> or loaded via serialization.
        /// 
        /// Note: This function might be called from an arbitrary thread.
        /// Any cross thread interaction must be properly synchronized.
        /// </summary>
        public void ItemLoaded()
        {
            // initialize the helpers as needed
            InitializeInstrumentHelpers();
        }

        #endregion

        #region ICmDataContract overrides

        /// <summary>
        /// Serializes and deserializes the item to and from the Repository
        /// 
        /// Note: This function is called during changemanagement notifications
        /// the actions are performed with the UPDATE lock held</summary>
        /// <param name="source">The source to deserialize the object from.</param>
		[CmSuppressMemberFilter(PropertyInstrumentName)]
		[CmSuppressMemberFilter(PropertyInstrumentServerName)]
		public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            source.ReadString(PropertyInstrumentName, out m_InstrumentName, true);

            // The URI depends on both names, so the helpers are rebuilt only after both strings
            // have been read.
            source.ReadString(PropertyInstrumentServerName, out m_InstrumentServerName, true);

            // initialize the helpers as needed
            InitializeInstrumentHelpers();
        }


        /// <summary>
        /// Serializes and deserializes the item to and from the Repository
        /// 
        /// Note: This function is called during changemanagement notifications
        /// the actions are performed with the UPDATE lock held</summary>
        /// <param name="target">The target to serialized the object to.</param>
		[CmSuppressMemberFilter(PropertyInstrumentName)]
		[CmSuppressMemberFilter(PropertyInstrumentServerName)]
		public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            // The keys match those read in ReadFrom, so any renaming must change both methods and
            // the constants together.
            target.WriteString(PropertyInstrumentName, m_InstrumentName);

            target.WriteString(PropertyInstrumentServerName, m_InstrumentServerName);
        }

        #endregion
        #region ICloneable Members

        public object Clone()
        {
            // The clone gets a new Guid and keeps CopiedId and RelativeId. It builds its own URI
            // and gets its own InstrumentAccess on first use instead of sharing this item's.
            return new AssociatedInstrument(this);
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Releases the resources associated with the item.
        /// </summary>
        public void Dispose()
        {
            // cleanup resources
            Dispose(true);

            // prevent the GC from calling ~AssociatedInstrument
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Releases the resources associated with the item.
		/// </summary>
		/// <param name="disposing">True to release all resources in which IDisposable is implemented</param>
		private void Dispose(bool disposing)
        {
            // deallocate the instrument
            if (m_Disposed == false)
            {
                // The finalizer path passes false and skips this block, so the instrument is
                // neither detached nor disconnected during finalization; only Dispose() releases
                // it.
                if (disposing == true)
                {
                    // cleanup helpers if necessary
                    if (Instrument != null)
                    {
                        Instrument.PropertyChanged -= OnInstrumentPropertyChanged;

                        // The Instrument property is evaluated again on every read, so the null
                        // check, the handler removal and this disconnect each look the instrument
                        // up anew through InstrumentAccess by its published transport URI.
                        Instrument.DisconnectAsync(this);
                    }
                }
            }

            // indicate that the object has been disposed
            m_Disposed = true;
        }

        #endregion

        #region Destructor
        /// <summary>
        /// Reached only when Dispose() was never called, because Dispose() suppresses finalization.
        /// This path only sets the disposed flag.
        /// </summary>
        ~AssociatedInstrument()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Adds this object's persistent data to the specified hash.
        /// </summary>
        /// <remarks>
        /// This method is intended to be used when a checksum of the persisted data is needed.
        /// Any volatile members should be ignored.
        /// </remarks>
        /// <param name="writer">A hash wruter object that will collect the data to be hashed.</param>
        public override void AddToHash(IHashWriter writer)
        {
            // Add base class data
            base.AddToHash(writer);

            // Add data about this object
            writer.WriteString( this.InstrumentName );
            // Only the two names are hashed, in this order; the URI and the instrument connection
            // are derived, volatile state. Swapping the two writes changes every checksum.
            writer.WriteString( this.InstrumentServerName );
        }
    }
}
