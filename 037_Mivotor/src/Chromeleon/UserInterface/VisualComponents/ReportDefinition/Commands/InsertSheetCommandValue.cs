/*
 * Immutable pair of an existing sheet description and a sheet name, passed as the value of a
 * sheet-insertion command.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    public class InsertSheetCommandValue
    {
        public ISheetDescription ExistingSheet { get; private set; }
        public string SheetName { get; private set; }

        public InsertSheetCommandValue(ISheetDescription existingSheet, string sheetName)
        {
            ExistingSheet = existingSheet;
            SheetName = sheetName;
        }
    }
}
