using System;
using Mivotor.Chromeleon.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Stores information for redirecting a chromeleon 6 .Job or .M file.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class RedirectInfo : IValidRedirectInfo, ICmExtensibleDataObject, INotifyPropertyChanged
    {
        /// <summary>
        /// These strings are the serialized member names and the names carried by PropertyChanged.
        /// Renaming one breaks reading existing backups and any listener that compares names.
        /// </summary>
        internal const string RedirectUrlPropertyName = "RedirectUrl";
        internal const string OriginalUrlPropertyName = "OriginalUrl";
        internal const string UserPropertyName = "User";
        internal const string OriginalDataVaultSettingsPropertyName = "OriginalDataVaultSettings";
        internal const string OriginalDataVaultSchemaVersionPropertyName = "OriginalDataVaultSchemaVersion";
        internal const string OriginalDataVaultServiceVersionPropertyName = "OriginalDataVaultServiceVersion";
        internal const string XVaultServiceVersionPropertyName = "XVaultServiceVersion";
        /// <summary>
        /// The value is "RedirectItemId", not the C# property name RedirectedItemId. Listeners and
        /// backups see this string.
        /// </summary>
        internal const string RedirectedItemIdPropertyName = "RedirectItemId";
        internal const string OriginalItemIdPropertyName = "OriginalItemId";
        internal const string UsesMSDevicePropertyName = "UsesMSDevice";
        
        /// <summary>
        /// The <see cref="SequenceData"/> instance that is represented by this <see cref="RedirectInfo"/>.
        /// This sequence data can be accessed, but it's <see cref="SequenceData.RedirectInfo"/> property
        /// should not be overwritten!
        /// </summary>
        private readonly SequenceData m_SequenceData;

        [CmDataMember(MemberName = RedirectUrlPropertyName)]
        private Uri m_RedirectUrl;

        [CmDataMember(MemberName = OriginalUrlPropertyName)]
        private Uri m_OriginalUrl;

        [CmDataMember(MemberName = UserPropertyName)]
        private IIdentity m_User;

        /// <summary>
        /// Only the settings object is fixed for the lifetime of this instance. Both constructors
        /// create it and subscribe to it, so its changes always reach this instance's listeners.
        /// </summary>
        [CmDataMember(MemberName = OriginalDataVaultSettingsPropertyName)]
        private readonly Chromeleon7DataVaultSettings m_OriginalDataVaultSetting; // Serialize as 'overwritten' class DataVaultSettings   
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectInfo"/> class.
        /// </summary>
        /// <param name="sequenceData">The sequence Data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sequenceData"/> is <c>null</c>.</exception>
        public RedirectInfo(SequenceData sequenceData)
        {
            // Every version, item id and device property reads through
            // m_SequenceData.ExtensibleSequenceData, so a null sequence must be rejected here.
            if(sequenceData == null)
                throw new ArgumentNullException("sequenceData");

            m_SequenceData = sequenceData;

            // Keep OriginalDataVaultSettings unique, because there's no equivalent property in the SequenceData
            m_OriginalDataVaultSetting = new Chromeleon7DataVaultSettings();
            m_OriginalDataVaultSetting.PropertyChanged += OriginalDataVaultSettingPropertyChanged;            
        }

        /// <summary>
        /// Copy everything from otherInfo except the sequence data. 
        /// That needs to be related with the specified <paramref name="sequenceData"/>
        /// </summary>
        /// <param name="otherInfo">The other info.</param>
        /// <param name="sequenceData">The sequence data this redirect-info is made for.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="sequenceData"/> is <c>null</c>.
        /// or
        /// <paramref name="otherInfo"/> is <c>null</c>.
        /// </exception>
        public RedirectInfo(IRedirectInfo otherInfo, SequenceData sequenceData)
        {           
            if (sequenceData == null)
                throw new ArgumentNullException("sequenceData");

            if ( otherInfo == null )
                throw new ArgumentNullException("otherInfo");

            // Only the URLs, the user and the settings are copied from otherInfo. The versions,
            // item ids and UsesMSDevice are stored on sequenceData, so they come from the sequence
            // passed in, not from otherInfo.
            m_SequenceData = sequenceData;
            // No listener can be attached yet, so these setters raise no events during
            // construction.
            RedirectUrl = otherInfo.RedirectUrl;
            OriginalUrl = otherInfo.OriginalUrl;
            User = otherInfo.User;
            
            // Keep OriginalDataVaultSettings unique, because there's no equivalent property in the SequenceData
            // Copy, because both with have the same information
            m_OriginalDataVaultSetting = new Chromeleon7DataVaultSettings(otherInfo.OriginalDataVaultSettings);
            
            m_OriginalDataVaultSetting.PropertyChanged += OriginalDataVaultSettingPropertyChanged;            
        }

        /// <summary>
        /// Url of the new location for this sequence.
        /// Using <see langword="null"/> for a value means to do not redirect anymore.
        /// </summary>
        public Uri RedirectUrl
        {
            get { return m_RedirectUrl; }
            set
            {
                m_RedirectUrl = value;
                OnPropertyChanged(RedirectUrlPropertyName);
            }
        }

        /// <summary>
        /// Url of the original location for this sequence.
        /// </summary>
        public Uri OriginalUrl
        {
            get { return m_OriginalUrl; }
            set
            {
                m_OriginalUrl = value;
                OnPropertyChanged(OriginalUrlPropertyName);
            }
        }

        /// <summary>
        /// User information for the owner of this sequence
        /// </summary>
        public IIdentity User
        {
            get { return m_User; }
            set
            {
                m_User = value;
                OnPropertyChanged(UserPropertyName);
            }
        }

        /// <summary>
        /// Gets the information for the data vault settings which were used by the chromeleon 7 session
        /// where the migration was done first
        /// </summary>
        public Chromeleon7DataVaultSettings OriginalDataVaultSettings
        {
            get { return m_OriginalDataVaultSetting; }
        }

        /// <summary>
        /// Gets or sets the schema version of the original data vault file where the redirected
        /// sequence originally was stored.
        /// </summary>
        public Version OriginalDataVaultSchemaVersion
        {
            // This value is not a serialized member of this class. It is stored in the sequence's
            // extensible data and is saved and restored with the sequence.
            get { return m_SequenceData.ExtensibleSequenceData.OriginalDataVaultSchemaVersion; }
            set
            {
                // Setters raise the notification even when the value has not changed.
                m_SequenceData.ExtensibleSequenceData.OriginalDataVaultSchemaVersion = value;
                OnPropertyChanged(OriginalDataVaultSchemaVersionPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the service version of the original data vault file where the redirected
        /// sequence orignally was stored.
        /// </summary>
        public Version OriginalDataVaultServiceVersion
        {
            get { return m_SequenceData.ExtensibleSequenceData.OriginalDataVaultServiceVersion; }
            set
            {
                m_SequenceData.ExtensibleSequenceData.OriginalDataVaultServiceVersion = value;
                OnPropertyChanged(OriginalDataVaultServiceVersionPropertyName);
            }
        }

        public Version XVaultServiceVersion
        {
            get { return m_SequenceData.ExtensibleSequenceData.XVaultServiceVersion; }
            set
            {
                m_SequenceData.ExtensibleSequenceData.XVaultServiceVersion = value;
                OnPropertyChanged(XVaultServiceVersionPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating which device must be used for the redirected sequence.
        /// That's needed if a msd device type is changed to a regular device type because of the removement of the license.
        /// </summary>
        /// <value>
        ///   <see langword="true"/> if it should use a GenericMsDevice Type otherwise, <see langword="false"/>.
        /// </value>
        public bool UsesMSDevice
        {
            get { return m_SequenceData.ExtensibleSequenceData.UsesMSDevice; }
            set
            {
                m_SequenceData.ExtensibleSequenceData.UsesMSDevice = value;
                OnPropertyChanged(UsesMSDevicePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the redirected item id.
        /// The redirected item id saves the already created item id,
        /// in order to know if another migration session has already done the same item.
        /// </summary>
        /// <value>
        /// The redirected item id.
        /// </value>
        public Guid RedirectedItemId
        {
            get { return m_SequenceData.ExtensibleSequenceData.RedirectItemId; }
            set
            {
                m_SequenceData.ExtensibleSequenceData.RedirectItemId = value;
                OnPropertyChanged(RedirectedItemIdPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the id of the original item.
        /// Store the item id inside the sequence data itself, because it could happen that
        /// items were moved. E.g. if you want to deep-search again, then an id is needed, and a
        /// path would be useless.
        /// </summary>
        /// <value>
        /// The item id of the item,
        /// where the sequence data belonged to, before it got redirected.
        /// </value>
        public Guid OriginalItemId
        {
            get { return m_SequenceData.ExtensibleSequenceData.OriginalItemId; }
            set
            {
                m_SequenceData.ExtensibleSequenceData.OriginalItemId = value;
                OnPropertyChanged(OriginalItemIdPropertyName);
            }
        }

        /// <summary>
        /// An event that indicates the value of a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The event arguments are created only when at least one listener is attached.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }

        private void OriginalDataVaultSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                // The inner change is wrapped under the OriginalDataVaultSettings name, with the
                // settings object as the source. Listeners can then tell which nested property
                // changed without subscribing to the settings directly.
                var args = new NestedPropertyChangedEventArgs(OriginalDataVaultSettingsPropertyName, sender, e);
                handler(this, args);
            }
        }
        
        /// <summary>
        /// Extra data that was read from a backup file. Gets implicit set.
        /// E.g. when we use the <see cref="CmDataContractSerializer"/> implicit, to write and read a <see cref="Cm6SampleFile"/> to and from Xml 
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
        
        #region For serialization purpose only        
        
        /// <summary>
        /// The CmDataContract attribute finds this method by the name "GetKnownTypes", so renaming
        /// it breaks serialization. UserData is listed because m_User is declared only as
        /// IIdentity, and the serializer needs the concrete type to read it back.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            yield return typeof(UserData);
            yield return typeof(Chromeleon7DataVaultSettings);
        }
                
        #endregion

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // This is diagnostic text only. The item ids come from the sequence's extensible data,
            // so they reflect the sequence currently attached.
            return string.Format("R-Info [Org:{0} Redirect:{1} OrgItemId: {2} RedirectItemId: {3}]", 
                OriginalUrl, RedirectUrl, OriginalItemId, RedirectedItemId);
        }
    }    
}
