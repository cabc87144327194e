using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// This class implements a slightly specialized version of <see cref="IRedirectInfo"/>
    /// for items belonging to a <see cref="ISequence"/>. The thus created structure provides
    /// redirect data from the parent sequence, with the addition of a 'redirected' item
    /// look-up. This allows to push down redirect information to the child Analytical/Bio
    /// Programs and their respective injections, thus hiding the parent/sequence.
    /// </summary>
    internal class DependentRedirectInfo : IDependentRedirectInfo
    {
        #region Redirect Settings

        /// <summary>
        /// Custom redirect setting class for items belonging to a <see cref="ISequence"/>.
        /// </summary>
        private class DependentDataVaultSettings : Chromeleon7DataVaultSettings
        {
            #region Instance Data

            /// <summary>
            /// The item for which the redirect settings are sought.
            /// </summary>
            private readonly IDataItem m_Item;

            #endregion

            /// <summary>
            /// Constructor for redirect setting used by items owned by a <see cref="ISequence"/>.
            /// </summary>
            /// <param name="item">
            /// The <see cref="IDataItem"/> which has its settings defined by the owning <see cref="ISequence" />.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// If item is a null reference.
            /// </exception>
            public DependentDataVaultSettings(IDataItem item)
            {
                // Checked early so a missing item fails at construction rather than on the first
                // property read.
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }

                m_Item = item;
            }

            /// <inheritdoc />
            public override bool ItemAuditTrailEnabled
            {
                get
                {
                    // Every setting is read from the parent sequence's original vault settings on
                    // each access, so changes to the parent show at once. With no parent sequence
                    // the result is false.
                    var parentSequence = Item.Sequence as IDataItem;
                    return (parentSequence != null)
                        && parentSequence.RedirectInfo.OriginalDataVaultSettings.ItemAuditTrailEnabled;
                }
                // Settings are owned by the parent sequence and cannot be set on a child.
                set { throw new NotSupportedException(); }
            }

            /// <inheritdoc />
            public override bool VersioningEnabled
            {
                get
                {
                    var parentSequence = Item.Sequence as IDataItem;
                    return (parentSequence != null) && parentSequence.RedirectInfo.OriginalDataVaultSettings.VersioningEnabled;
                }
                set { throw new NotSupportedException(); }
            }

            /// <inheritdoc />
            public override bool PrivilegedActionsEnabled
            {
                get
                {
                    var parentSequence = Item.Sequence as IDataItem;
                    return (parentSequence != null)
                        && parentSequence.RedirectInfo.OriginalDataVaultSettings.PrivilegedActionsEnabled;
                }
                set { throw new NotSupportedException(); }
            }

            /// <inheritdoc />
            public override void SetAllSettings(Chromeleon7DataVaultSettings otherSettings)
            {
                // Bulk assignment is refused for the same reason as the single setters.
                throw new NotSupportedException();
            }

            #region Properties

            /// <summary>
            /// Gets the item for which these settings are defined.
            /// </summary>
            internal IDataItem Item
            {
                get { return m_Item; }
            }

            #endregion
        }

        #endregion

        #region Instance Data

        /// <summary>
        /// The DataItem object that should be redirected.
        /// </summary>
        private readonly IDataItem m_Item;

        /// <summary>
        /// Created once per item; its properties still look up the parent on every read.
        /// </summary>
        private readonly DependentDataVaultSettings m_Settings;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor for the case of a redirected data item hanging on a parent
        /// sequence.
        /// Note that we rely in the sequence being active before we are called.
        /// All values will be taken from he parent object.
        /// </summary>
        /// <param name="item">
        /// A child <see cref="IDataItem"/> that should be part of a <see cref="ISequence"/>
        /// with a valid RedirectInfo object.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If item is a null reference.
        /// </exception>
        public DependentRedirectInfo(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            m_Item = item;
            m_Settings = new DependentDataVaultSettings(item);
        }

        #endregion

        #region IDependentRedirectInfo interface

        /// <inheritdoc />
        public Chromeleon7DataVaultSettings OriginalDataVaultSettings
        {
            get
            {
                return m_Settings;
            }
        }

        /// <inheritdoc />
        public Uri OriginalUrl
        {
            get
            {
                // A child that is no longer under a sequence gets null here instead of an
                // exception.
                var parentSequence = Item.Sequence as IDataItem;
                if (parentSequence == null)
                {
                    return null; // Shouldn't happen
                }

                return GetAlternateChildUrl(
                    parentSequence.Url,
                    Item.Url,
                    parentSequence.RedirectInfo.OriginalUrl);
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public Uri RedirectUrl
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                if (parentSequence == null)
                {
                    return null; // Shouldn't happen
                }

                return GetAlternateChildUrl(
                    parentSequence.Url,
                    Item.Url,
                    parentSequence.RedirectInfo.RedirectUrl);
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public IIdentity User
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                if (parentSequence == null)
                {
                    return null; // Shouldn't happen
                }
                // The user comes straight from the parent; a child has none of its own.
                return parentSequence.RedirectInfo.User;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public Version OriginalDataVaultSchemaVersion
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                // Without a parent sequence the version is null, not a default version.
                return parentSequence == null
                    ? null
                    : parentSequence.RedirectInfo.OriginalDataVaultSchemaVersion;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public Version OriginalDataVaultServiceVersion
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                return parentSequence == null
                    ? null
                    : parentSequence.RedirectInfo.OriginalDataVaultServiceVersion;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public Version XVaultServiceVersion
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                return parentSequence == null
                    ? null
                    : parentSequence.RedirectInfo.XVaultServiceVersion;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public Guid OriginalItemId
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                // Without a parent sequence Guid.Empty is returned, so callers see no item id.
                return parentSequence == null
                    ? Guid.Empty
                    : parentSequence.RedirectInfo.OriginalItemId;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public Guid RedirectedItemId
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                return parentSequence == null
                    ? Guid.Empty
                    : parentSequence.RedirectInfo.RedirectedItemId;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public bool UsesMSDevice
        {
            get
            {
                var parentSequence = Item.Sequence as IDataItem;
                // With no parent sequence this reports false.
                return (parentSequence != null) && parentSequence.RedirectInfo.UsesMSDevice;
            }
            set { throw new NotSupportedException(); }
        }

        /// <inheritdoc />
        public IDataItem Item
        {
            get { return m_Item; }
        }

        #endregion

        private static Uri GetAlternateChildUrl(Uri parentUrl, Uri childUrl, Uri alternateParentUrl)
        {
            // A null alternate parent URL means the parent has none, so the child has none either.
            if (alternateParentUrl != null)
            {
                // Only replace the part of the URL that apply to the original parent item url
                var parentUrlLength = parentUrl.ToString().Length;
                var childUrlAsString = childUrl.ToString();
                // The child URL must start with the parent URL text; the prefix is cut off by
                // length alone, with no check that it matches, and a shorter child URL throws.
                var urlSuffix = childUrlAsString.Substring(parentUrlLength, childUrlAsString.Length - parentUrlLength);

                // Joined as plain strings, so no separator is added between the alternate parent
                // and the suffix.
                var newUrl = alternateParentUrl + urlSuffix;
                return new Uri(newUrl);
            }

            return null;
        }

        /// <summary>
        /// Returns a readable string representation of this object.
        /// </summary>
        /// <returns>Readable string representation of this object.</returns>
        public override string ToString()
        {
            return string.Format("R-Info [Org:{0} Redirect:{1} OrgItemId: {2} RedirectItemId: {3}]",
                OriginalUrl, RedirectUrl, OriginalItemId, RedirectedItemId);
        }
    }
}
