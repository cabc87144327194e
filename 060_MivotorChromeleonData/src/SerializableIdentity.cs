using System;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An identity class that can be serialized into/from a data contract list.
    /// </summary>
    [CmDataContract]
    internal class SerializableIdentity : ICmExtensibleDataObject
    {
        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        private SerializableIdentity()
        {
            // Create the serializable enum helper fields
            this.SerializableIdentityType = new EnumSerializationAdapter<IdentityType>(IdentityType.User);
        }

        /// <summary>
        /// Creates a new serializable identity based on the supplied identity.
        /// </summary>
        /// <param name="identity">The identity to support serialization.</param>
        public SerializableIdentity(IIdentity identity)
            : this()
        {
            // Check Arguments
            if (identity == null)
            {
                // The object is not built for a null identity.
                throw new ArgumentNullException("identity");
            }

            this.Id = identity.Id;
            this.Name = identity.Name;

            // Any IIdentity that is neither UserData nor AccessGroup is stored as User. On reading
            // back it therefore comes out as a UserData.
            if (identity is UserData)
            {
                this.IdentityType = IdentityType.User;
            }
            else if (identity is AccessGroup)
            {
                this.IdentityType = IdentityType.AccessGroup;
            }
            else
            {
                this.IdentityType = IdentityType.User;
            }
        }

        #endregion Constructor

        #region Properties

        #region Serializable Properties

        /// <summary>
        /// Gets or sets the serializable id.
        /// </summary>
        [CmDataMember(MemberName = "Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the serializable name.
        /// </summary>
        [CmDataMember(MemberName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the serialized identity type.
        /// </summary>
        public IdentityType IdentityType
        {
            get
            {
                return this.SerializableIdentityType.Value;
            }
            set
            {
                this.SerializableIdentityType.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the serializable identity.
        /// </summary>
        [CmDataMember(MemberName = "Type")]
        private EnumSerializationAdapter<IdentityType> SerializableIdentityType { get; set; }

        #endregion Serializable Properties

        #region ICmExtensibleDataObject Properties

        /// <summary>
        /// Keeps unknown members found during deserialization so they can be written back out.
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        #endregion ICmExtensibleDataObject Properties

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the identity corresponding to the serializable identity.
        /// </summary>
        /// <returns>A windows or local user identity</returns>
        public IIdentity GetIdentity()
        {
            IIdentity identity = null;

            // Looks up the live account only when user mode is on. Otherwise, or when the lookup
            // finds nothing, a stand-alone identity is built from the stored Id and Name. The
            // result is therefore never null.
            if (LogonData.IsUserModeEnabled)
            {
                // Try to find the specified user based on the serialized id and access type.
                switch (this.IdentityType)
                {
                    case IdentityType.User:
                        identity = LogonData.FindUser(this.Id);
                        break;
                    case IdentityType.AccessGroup:
                        identity = LogonData.FindAccessGroup(this.Id);
                        break;
                }
            }

            // If a user login is not obtainable then create a valid identity with given serializable identity info.
            if (identity == null)
            {
                switch (this.IdentityType)
                {
                    case IdentityType.User:
                        identity = new UserData(this.Name, this.Id);
                        break;
                    case IdentityType.AccessGroup:
                        identity = new AccessGroup(this.Name, this.Id);
                        break;
                    default:
                        identity = new UserData(this.Name, this.Id);
                        break;
                }
            }

            return identity;
        }
        #endregion Methods
    }
}
