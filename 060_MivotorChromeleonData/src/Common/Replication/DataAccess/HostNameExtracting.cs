/*
 * Picks a data vault address from a set of data items. It uses either the first item with a usable
 * host or, when any item carries redirect information, the first such redirect. Both paths pass
 * the chosen Uri through GetDataVaultUrl, and both return null when no item qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    internal class HostNameExtracting
    {
        public static Uri GetDataVaultUri(IEnumerable<IDataItem> items)
        {
            // Only items whose Url exists and has a non-empty DnsSafeHost qualify, so an empty
            // sequence gives null.
            var item = items.FirstOrDefault(x => (null != x.Url && !string.IsNullOrEmpty(x.Url.DnsSafeHost)));

            var uri = item == null || null == item.Url ? null : item.Url.GetDataVaultUrl();
            // Throws only when a qualifying item was found but GetDataVaultUrl gave null for it;
            // with no qualifying item the result is simply null.
            if (null == uri && item != null)
            {
                throw new ArgumentNullException(
                    string.Format("Target host is not defined for item: {0}", item.Url));
            }
            return uri;
        }

        public static Uri GetRedirectDataVaultUri(IEnumerable<IDataItem> dataItems, out bool isRedirected)
        {
            Uri redirectDataVaultUri = null;
            // The sequence is materialized once, so the Any check and the private lookup see the
            // same items.
            var items = dataItems as IDataItem[] ?? dataItems.ToArray();
            isRedirected = items.Any(x => (x.RedirectInfo != null && (x.RedirectInfo.OriginalUrl != null || x.RedirectInfo.RedirectUrl != null)));
            if (isRedirected)
            {
                redirectDataVaultUri = GetRedirectDataVaultUri(items);
            }
            return redirectDataVaultUri;
        }

        private static Uri GetRedirectDataVaultUri(IEnumerable<IDataItem> dataItems)
        {
            var redirectFound = dataItems.FirstOrDefault(x => (x.RedirectInfo != null && (x.RedirectInfo.OriginalUrl != null || x.RedirectInfo.RedirectUrl != null)));

            Uri uri = redirectFound == null ? null : redirectFound.RedirectInfo.OriginalUrl ?? redirectFound.RedirectInfo.RedirectUrl;
            return null == uri ? uri : uri.GetDataVaultUrl();
        }
    }
}
