/*
 * Presents a RedirectInfoData record through IRedirectInfo as a read-only view: each getter reads
 * the wrapped record, and each setter accepts a value and discards it.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// This class is a wrapper of the RedirectInfoData
    /// </summary>
    internal class DataVaultFacadeRedirectInfo : IRedirectInfo
    {
        private readonly RedirectInfoData m_RedirectInfoData;

        /// <summary>
        /// The record is stored as given; a null record is not rejected here, and every property
        /// read and ToString then throw NullReferenceException.
        /// </summary>
        public DataVaultFacadeRedirectInfo(RedirectInfoData redirectInfoData)
        {
            m_RedirectInfoData = redirectInfoData;
        }

        #region IRedirectInfo Members

        public Uri RedirectUrl
        {
            get { return m_RedirectInfoData.RedirectUrl; }
            set {}
        }

        public Uri OriginalUrl
        {
            get { return m_RedirectInfoData.OriginalUrl; }
            set {}
        }

        /// <summary>
        /// The identity is not stored: each read looks it up from the record's user value through
        /// LogonData.FindUser, so the result reflects the logon data at the time of the call.
        /// </summary>
        public IIdentity User
        {
            get { return LogonData.FindUser(m_RedirectInfoData.User); }
            set {}
        }

        public Chromeleon7DataVaultSettings OriginalDataVaultSettings
        {
            get { return m_RedirectInfoData.OriginalDataVaultSettings; }
        }

        public Version OriginalDataVaultSchemaVersion
        {
            get { return m_RedirectInfoData.OriginalDataVaultSchemaVersion; }
            set {}
        }

        public Version OriginalDataVaultServiceVersion
        {
            get { return m_RedirectInfoData.OriginalDataVaultServiceVersion; }
            set {}
        }

        public Version XVaultServiceVersion
        {
            get { return m_RedirectInfoData.XVaultServiceVersion; }
            set {}
        }

        public Guid OriginalItemId
        {
            get { return m_RedirectInfoData.OriginalItemId; }
            set {}
        }

        public Guid RedirectedItemId
        {
            get { return m_RedirectInfoData.RedirectedItemId; }
            set {}
        }

        public bool UsesMSDevice
        {
            get { return m_RedirectInfoData.UsesMSDevice; }
            set {}
        }

        #endregion

        /// <summary>
        /// Yields text of the form R-Info [Org:&lt;original url&gt; Redirect:&lt;redirect url&gt;
        /// OrgItemId: &lt;guid&gt; RedirectItemId: &lt;guid&gt;], with empty text in place of a
        /// null URL.
        /// </summary>
        public override string ToString()
        {
            return string.Format("R-Info [Org:{0} Redirect:{1} OrgItemId: {2} RedirectItemId: {3}]", OriginalUrl,
                RedirectUrl, OriginalItemId, RedirectedItemId);
        }
    }
}
