using System;
using System.Linq;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// Class containing information on library references in the workspace.
    /// </summary>
    public class LibraryReferenceStatus
    {
		/// <summary>
		/// Constructs a new instance of <see cref="LibraryReferenceStatus"/>.
		/// </summary>
		public LibraryReferenceStatus()
		{
			// An empty status reports no affected items and an empty sequence, so callers can
			// enumerate it without a null check.
			AffectedItemsFound = false;
			AffectedItems = Enumerable.Empty<LibraryReferenceInfo>();
		}

        /// <summary>
        /// Constructs a new instance of <see cref="LibraryReferenceStatus"/>.
        /// </summary>
        /// <param name="affectedItems">List of <see cref="LibraryReferenceInfo"/>.</param>
        public LibraryReferenceStatus(IEnumerable<LibraryReferenceInfo> affectedItems)
        {
            if (affectedItems == null) { throw new ArgumentNullException("affectedItems"); }

			// Copying once means Any() below and every later enumeration see the same items, even
			// if the source is lazy or changes afterwards.
			AffectedItems = affectedItems.ToList();
			// Computed from the copied list, so it stays in step with AffectedItems. An empty
			// input gives false.
			AffectedItemsFound = AffectedItems.Any();
        }

        /// <summary>
        /// Indicates that affected items were found.
        /// </summary>
        public bool AffectedItemsFound { get; private set; }

        /// <summary>
        /// List of <see cref="LibraryReferenceInfo"/>.
        /// </summary>
        public IEnumerable<LibraryReferenceInfo> AffectedItems { get; private set; }
    }
}
