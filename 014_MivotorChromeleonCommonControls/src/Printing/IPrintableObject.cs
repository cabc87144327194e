namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// An object that can print itself into a sheet.
    /// </summary>
    public interface IPrintableObject
    {
        /// <summary>
        /// This method will be called from the print sheet to let this object write itself to it
        /// </summary>
        int WriteTo(IPrintSheet sheet, int row);
    }
}
