using System;
using System.Linq;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// Class containing information on library references the workspace.
    /// </summary>
    public class LibraryReferenceInfo
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="LibraryReferenceInfo"/> class.
        /// </summary>
        /// <param name="affectedProcessingMethod">The affected processing method.</param>
        /// <param name="affectedLibraries">The uris of the affected libraries.</param>
        public LibraryReferenceInfo(Uri affectedProcessingMethod, IEnumerable<Uri> affectedLibraries)
        {
            AffectedProcessingMethod = affectedProcessingMethod;
            // Copying into a list takes a snapshot, so later changes to the caller's sequence do
            // not show here. A null affectedLibraries throws from ToList, while a null processing
            // method is stored as given.
            AffectedLibraries = affectedLibraries.ToList();
        }

        /// <summary>
        /// Processing method that references the result library.
        /// </summary>
        public Uri AffectedProcessingMethod { get; private set; }

        /// <summary>
        /// Uris of the affected result libraries.
        /// </summary>
        public IEnumerable<Uri> AffectedLibraries { get; private set; }
    }
}
