using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// The file (beside the program) of the Studio's default view settings: a sequence's, or a query's
    /// when there is no sequence. A missing file leaves the view settings empty.
    /// </summary>
    public static class DefaultStudioLayoutHelper
    {
        public static string GetDefaultLayout(ISequence sequence)
        {
            return sequence != null ? "Sequence.StudioLayout" : "Query.StudioLayout";
        }

        public static string GetDefaultLayout(DataPresentationContextHelper contextHelper)
        {
            return GetDefaultLayout(contextHelper.CurrentSequence);
        }
    }
}
