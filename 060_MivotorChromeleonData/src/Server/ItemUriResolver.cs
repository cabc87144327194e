/*
 * Maps an item URI to item GUIDs by walking its path segments from the top down. For each parent
 * it asks the DataVaultService for the current children of the segment's type, then matches a
 * child by relative id or by name, depending on the item type. The facade overload hands the whole
 * lookup to IDataVaultServiceFacade instead.
 */
namespace Mivotor.Chromeleon.Data.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

    using JetBrains.Annotations;


    internal static class ItemUriResolver
    {
        /// <summary>
        /// Returns the id of the deepest segment, which is Guid.Empty whenever any segment along
        /// the path could not be matched.
        /// </summary>
        public static Guid GetId(this Uri uri, DataVaultService service)
        {
            return GetIds(uri, service).LastOrDefault();
        }

        public static IList<Guid> GetIds(this Uri uri, DataVaultService service)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            var uriComponents = uri.GetItemUriComponents();
            // Only URIs carrying the current version transaction number are accepted; any other
            // number throws.
            if (uriComponents.TransactionNumber != TransactionConstants.CurrentVersionTransactionNumber)
            {
                throw new ArgumentException();
            }

            // At least two segments are required. The first segment is skipped, and the walk
            // starts at index 1 with Guid.Empty as the parent.
            if (uriComponents.Segments.Count < 2)
            {
                throw new ArgumentException();
            }

            // The list has one slot per walked segment, all Guid.Empty at first; for segments
            // root, A and B it has two slots.
            var ids = Enumerable.Repeat(Guid.Empty, uriComponents.Segments.Count - 1).ToList();
            var parentId = Guid.Empty;
            for (var i = 1; i < uriComponents.Segments.Count; i++)
            {
                var segment = uriComponents.Segments[i];
                var childInfo = service.LoadCurrentChildrenOfType(parentId, segment.Type);
                var isOrdered = ItemTypeInfoCollection.Types[segment.Type].IsOrdered;
                ChildTransferData child;
                if (isOrdered)
                {
                    int relativeId;
                    // NumberStyles.None allows digits only, so a sign, spaces or separators make
                    // the segment invalid and throw.
                    if (!int.TryParse(segment.Name, NumberStyles.None, CultureInfo.InvariantCulture, out relativeId))
                    {
                        throw new ArgumentException();
                    }

                    child = childInfo.FirstOrDefault(c => relativeId == c.RelativeId);
                }
                else
                {
                    child = childInfo.FirstOrDefault(
                        c => string.Equals(segment.Name, c.Name, StringComparison.InvariantCultureIgnoreCase));
                }

                if (child == null)
                {
                    // Stops at the first unmatched segment and leaves that slot and all later
                    // slots as Guid.Empty. For example, if A is found but B is missing, the result
                    // is A's id followed by Guid.Empty.
                    break;
                }

                parentId = child.Id;
                ids[i - 1] = child.Id;
            }

            return ids;
        }

        public static Guid GetId(
            this Uri uri,
            [NotNull] IDataVaultServiceFacade dataVaultServiceFacade)
        {
            if (dataVaultServiceFacade == null)
            {
                throw new ArgumentNullException(nameof(dataVaultServiceFacade));
            }

            // The lookup is delegated entirely to the facade, and uri is passed on without a null
            // check here.
            var id = dataVaultServiceFacade.GetId(uri);

            return id;
        }
    }
}
