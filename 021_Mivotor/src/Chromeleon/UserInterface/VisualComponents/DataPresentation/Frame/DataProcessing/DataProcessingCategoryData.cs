/*
 * Exposes the data processing category's display name as a shared static string read from the
 * resource table.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing
{
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

    public class DataProcessingCategoryData
    {
        public static readonly string CATEGORY_NAME = Resources.NAME_DATA_PROCESSING_CATEGORY;
    }
}
