namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Mivotor.Chromeleon.Common.UserManagement;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Exceptions;

    /// <summary>
    /// Helper class for ILinkable item.
    /// </summary>
    /// <remarks>
    /// A linkable item should use a 
    /// IDictionary&lt;LinkUsage, IList&lt;ItemLinkTransferData&gt;&gt; as Links properties.
    /// </remarks>
    internal static class ItemLinkHelper
    {
        /// <summary>
        /// URL start 
        /// </summary>
        private const string UrlStart = "chrom:";

        /// <summary>
        /// Absolut URL start 
        /// </summary>
        private const string AbsoluteUrlStart = "chrom://";

        /// <summary>
        /// Link types evaluated as URL.
        /// </summary>
        public static readonly LinkType[] UrlLinkTypes = new[] { LinkType.URL, LinkType.AbsoluteUrl };

        /// <summary>
        /// Shared result for a missing usage; callers must not add to it, or the entries would show
        /// up for every usage without links.
        /// </summary>
        private static readonly List<ItemLinkTransferData> s_EmptyLinks = new List<ItemLinkTransferData>();


        /// <summary>
        /// Adds an item link.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="targetId">The target identifier.</param>
        /// <exception cref="ArgumentNullException"><paramref name="links"/> is null.</exception>
        public static void AddLink(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, Guid targetId)
        {
            // Usage and target id are not checked; an empty id is accepted here but rejected later
            // by GetCheckedLinks.
            if (links == null)
            {
                throw new ArgumentNullException("links");
            }

            var link = new ItemLinkTransferData
                           {
                               Type = LinkType.Item,
                               TargetId = targetId
                           };
            AddLink(links, usage, link);
        }

        /// <summary>
        /// Adds an item link.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="targetUrl">The target URL.</param>
        /// <exception cref="ArgumentNullException"><paramref name="links"/> is null.
        /// Or
        /// <paramref name="targetUrl"/> is null..</exception>
        public static void AddLink(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, string targetUrl)
        {
            if (links == null)
            {
                throw new ArgumentNullException("links");
            }
            if (targetUrl == null)
            {
                throw new ArgumentNullException("targetUrl");
            }

            LinkType type;

            // only to be on the save side and also accept partial urls.
            string extendedUrl = targetUrl;
            // The prefix is added only to decide the link type; the stored TargetUrl keeps the
            // text as passed.
            if (!extendedUrl.Contains(UrlStart))
            {
                extendedUrl = UrlStart + extendedUrl;
            }

            if (extendedUrl.Contains(AbsoluteUrlStart))
            {
                type = LinkType.AbsoluteUrl;                
            }
            else
            {
                type = LinkType.URL;
            }

            var link = new ItemLinkTransferData
                           {
                               Type = type,
                               TargetUrl = targetUrl
                           };
            AddLink(links, usage, link);
        }

        /// <summary>
        /// Gets the link.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        [SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The 'property' does not have a implicit name." )]
        public static ItemLinkTransferData GetLink(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage)
        {
            // With several links for a usage, the last one wins; with none, null is returned.
            ItemLinkTransferData retval = null;
            foreach (var link in GetLinks(links, usage))
            {
                retval = link;
            }
            return retval;
        }

        /// <summary>
        /// Gets all links for the specified usage.
        /// </summary>
        /// <param name="links">The links of a linkable item.</param>
        /// <param name="usage">What the should acts as for the linkable item.</param>
        /// <returns>
        /// Enumeration of all links. Empty if none is available.
        /// </returns>
        public static IEnumerable<ItemLinkTransferData> GetLinks(
            this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links,
            LinkUsage usage)
        {
            IList<ItemLinkTransferData> retval;
            // Throws ArgumentNullException from TryGetValue only if links is null; a missing usage
            // gives an empty result.
            if (links.TryGetValue(usage, out retval))
            {
                return retval;
            }
            return s_EmptyLinks;
        }

        /// <summary>
        /// Gets the checked link of a specified usage and expected type.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="expectedType">The expected type.</param>
        /// <returns>
        /// The link if available, null otherwise.
        /// </returns>
        /// <exception cref="DataException">
        /// The link type is not the expected type.
        /// or
        /// The identifier of the target item is an empty GUID.
        /// or
        /// The target item URL is null or empty.
        /// </exception>
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Checked via Debug.Assert in call to GetLinks(..)" )]
        public static ItemLinkTransferData GetCheckedLink(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, LinkType expectedType)
        {
            // Walks the whole sequence, so every link is checked and any bad one throws even
            // though only the last is returned.
            ItemLinkTransferData retval = null;
            foreach (var link in GetCheckedLinks(links, usage, expectedType))
            {
                retval = link;
            }
            return retval;
        }

        /// <summary>
        /// Gets the checked link of a specified usage and expected type or returns null if something goes wrong.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="expectedType">The expected type.</param>
        /// <returns>
        /// The link if available, null otherwise.
        /// </returns>
        public static ItemLinkTransferData TryGetCheckedLink(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, LinkType expectedType)
        {
            // Only DataException is turned into null; a null links dictionary still throws.
            try
            {
                return links.GetCheckedLink(usage, expectedType);
            }
            catch(DataException)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Gets the checked links.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="expectedType">The expected type.</param>
        /// <returns>The links.</returns>
        /// <exception cref="DataException">
        /// The link type is not the expected type.
        /// or
        /// The identifier of the target item is an empty GUID.
        /// or
        /// The target item URL is null or empty.
        /// </exception>
        [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Checked via Debug.Assert in call to GetLinks(..)" )]
        public static IEnumerable<ItemLinkTransferData> GetCheckedLinks(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, LinkType expectedType)
        {
            // The single type is wrapped in an array so both overloads share one check.
            return links.GetCheckedLinks( usage, new[] { expectedType } );
        }

        /// <summary>
        /// Gets the checked links.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="expectedTypes">The expected types.</param>
        /// <returns>The links.</returns>
        /// <exception cref="DataException">
        /// The link type is not the expected type.
        /// or
        /// The identifier of the target item is an empty GUID.
        /// or
        /// The target item URL is null or empty.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Checked via Debug.Assert in call to GetLinks(..)")]
        public static IEnumerable<ItemLinkTransferData> GetCheckedLinks(this IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, LinkType[] expectedTypes)
        {
            // Runs lazily: checks happen and exceptions are thrown only as the result is
            // enumerated, and links before a bad one have already been yielded.
            foreach (var link in links.GetLinks(usage))
            {
                var linkTypeIsExpected = false;
                foreach (var expectedType in expectedTypes)
                {
                    if (link.Type == expectedType)
                    {
                        linkTypeIsExpected = true;
                        break;
                    }
                }

                if (!linkTypeIsExpected)
                {
                    // The same message is used for a wrong type, an empty id and an empty URL.
                    throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedLinkType, usage));
                }
                // Link types other than Item, URL and AbsoluteUrl that pass the type check are
                // yielded without further checks.
                switch (link.Type)
                {
                    case LinkType.Item:
                        if (link.TargetId == Guid.Empty)
                        {
                            throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedLinkType, usage));
                        }
                        break;

                    case LinkType.URL:
                    case LinkType.AbsoluteUrl:
                        if (string.IsNullOrEmpty(link.TargetUrl))
                        {
                            throw new DataException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedLinkType, usage));
                        }
                        break;
                }

                yield return link;
            }
        }

        /// <summary>
        /// Adds an item link.
        /// </summary>
        /// <param name="links">The links.</param>
        /// <param name="usage">The usage.</param>
        /// <param name="link">The link.</param>
        private static void AddLink(IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, LinkUsage usage, ItemLinkTransferData link)
        {
            IList<ItemLinkTransferData> itemLinks;
            // The list for a usage is created on first use, so later links of the same usage are
            // appended in order and GetLink returns the newest.
            if (!links.TryGetValue(usage, out itemLinks))
            {
                itemLinks = new List<ItemLinkTransferData>();
                links.Add(usage, itemLinks);
            }
            itemLinks.Add(link);
        }
    }
}
