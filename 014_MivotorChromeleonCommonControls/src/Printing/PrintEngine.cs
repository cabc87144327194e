namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// Prints a prepared print document on the printer of its printer settings (the printer layout's print engine uses it).
    /// </summary>
    public class PrintEngine
    {
        /// <summary>Prints every sheet of <paramref name="document"/> as one job.</summary>
        public void Print(IPrintDocument document)
        {
            var printDocument = (PrintDocument)document;
            printDocument.SelectAllSheets();
            printDocument.Workbook.PrintEngine.PrintSelectedSheets();
        }
    }
}
