using System;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Checks the <see cref="IRedirectInfo" /> being linked with the corresponding <see cref="TransactionPackage" />.
    /// </summary>
    public class XVaultRedirectInfoCheck : IXVaultRedirectInfoCheck
    {
        private readonly IDataBaseAccess m_XVaultDataBaseAccess;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xVaultDataBaseAccess">The XVault data base access component.</param>
        public XVaultRedirectInfoCheck(IDataBaseAccess xVaultDataBaseAccess)
        {
            m_XVaultDataBaseAccess = xVaultDataBaseAccess;
        }

        /// <summary>
        /// Checks if the <see cref="IRedirectInfo" /> is properly linked with the given <see cref="TransactionPackage" />.
        /// An exception will occur in case of an inconsistency.
        /// </summary>
        /// <param name="txpPackage">An instance of <see cref="TransactionPackage" />.</param>
        /// <returns>True if the <see cref="TransactionPackage" /> is properly linked with the <see cref="IRedirectInfo" />.</returns>
        public bool CheckActiveRedirectInfo(TransactionPackage txpPackage)
        {
            // Builds the same id tuple that the transmitter sends, so both overloads check the
            // same link.
            TxpItemId txpItemId = new TxpItemId(txpPackage.XVaultSequenceItemId,
                txpPackage.XVaultSequenceUri,
                txpPackage.SequenceUri,
                txpPackage.NetVaultSequenceItemId);

            return CheckActiveRedirectInfo(txpItemId);
        }

        /// <summary>
        /// Checks if the <see cref="IRedirectInfo" /> is properly linked with the given <see cref="TxpItemId" />.
        /// An exception will occur in case of an inconsistency.
        /// </summary>
        /// <param name="txpItemId">An instance of <see cref="TxpItemId" />.</param>
        /// <returns>True if the <see cref="TxpItemId" /> is properly linked with the <see cref="IRedirectInfo" />.</returns>
        public bool CheckActiveRedirectInfo(TxpItemId txpItemId)
        {
            // Both ids must be set before any database lookup is made.
            if (Guid.Empty == txpItemId.XVaultItemId || Guid.Empty == txpItemId.NetVaultItemId)
                throw new InvalidOperationException(
                    ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo_package_cannot_replication_item_id_is_not_set_properly_);

            Uri xVaultSeqUri = txpItemId.XVaultItemUrl;
            Uri netVaultRedirectUri = txpItemId.RedirectedItemUrl;
            // The XVault sequence is resolved by URL; an empty id means it no longer exists there.
            Guid xVaultSeqItemId = m_XVaultDataBaseAccess.GetId(xVaultSeqUri);
            if (Guid.Empty == xVaultSeqItemId)
                throw new InvalidOperationException(
                    String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo__0__could_not_be_found__it_maybe_deleted__,
                        xVaultSeqUri));

            // A different id at the same URL means the sequence was replaced after the package was
            // created.
            if (txpItemId.XVaultItemId != xVaultSeqItemId)
                throw new InvalidOperationException(
                    String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo_package_created_different_xvault_sequence_previously_located_0__,
                        txpItemId.XVaultItemUrl));

            IRedirectInfo redirectInfo = m_XVaultDataBaseAccess.GetRedirectInfo(xVaultSeqItemId);
            if (redirectInfo != null)
            {
                // The redirect info has to point back to the same NetVault sequence that the
                // package targets.
                if (txpItemId.NetVaultItemId != redirectInfo.OriginalItemId)
                    throw new InvalidOperationException(
                        String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo_package_a_different_netvault_sequence_previously_located_here_0_,
                            redirectInfo.OriginalUrl));

                // When there is no redirect URL, the original URL must match the package's target,
                // compared as text without regard to case.
                if (redirectInfo.RedirectUrl == null && redirectInfo.OriginalUrl != null &&
                    String.Compare(redirectInfo.OriginalUrl.ToString(), netVaultRedirectUri.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                    throw new InvalidOperationException(
                        String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo__0_linked_with__1_linked_with__2_,
                            txpItemId.XVaultItemUrl, txpItemId.RedirectedItemUrl, redirectInfo.OriginalUrl));

                // When there is a redirect URL, it must match the package's target, compared as text
                // without regard to case.
                if (redirectInfo.RedirectUrl != null &&
                    String.Compare(redirectInfo.RedirectUrl.ToString(), netVaultRedirectUri.ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                    throw new InvalidOperationException(
                        String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo__0_linked_with__1_linked_with__2_,
                            txpItemId.XVaultItemUrl, txpItemId.RedirectedItemUrl, redirectInfo.RedirectUrl));

                // Having neither URL counts as not linked, the same as having no redirect info at
                // all.
                if (redirectInfo.RedirectUrl == null && redirectInfo.OriginalUrl == null)
                    throw new InvalidOperationException(
                        String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo__0_not_linked_with_1_,
                            txpItemId.RedirectedItemUrl, txpItemId.XVaultItemUrl));
            }
            else
            {
                throw new InvalidOperationException(
                    String.Format(ErrorMessages.XVaultRedirectInfoCheck_CheckActiveRedirectInfo__0_not_linked_with_1_,
                        txpItemId.RedirectedItemUrl, txpItemId.XVaultItemUrl));
            }

            // Reached only when every check passes; inconsistencies throw, so false is never
            // returned.
            return true;
        }
    }
}
