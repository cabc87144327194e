namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// Base class for Library Reference dialog buttons
    /// </summary>
    public enum LibraryReferenceDlgButtons
    {
        /// <summary>
        /// Defines a constants for an Ok library Reference dialog button
        /// </summary>
        Ok,
        /// <summary>
        /// Defines a constants for a Yes No library Reference dialog buttons
        /// </summary>
        YesNo
    }

    /// <summary>
    /// Base class for library Reference dialog icons
    /// </summary>
    public enum LibraryReferenceDlgIcon
    {
        /// <summary>
        /// Defines a constants for an information Library Reference dialog buttons
        /// </summary>
        Information,
        /// <summary>
        /// Defines a constants for a Warning library Reference dialog buttons
        /// </summary>
        Warning,
        /// <summary>
        /// Defines a constants for a Question library Reference dialog buttons
        /// </summary>
        Question,
        /// <summary>
        /// Defines a constants for an Error library Reference dialog buttons
        /// </summary>
        Error,
        /// <summary>
        /// No buttons to the library Reference dialog initially
        /// </summary>
        None
    }
}
