namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// Prints a prepared print document on its printer (the printer layout's print engine uses it).
    /// Not yet written: its members follow from 047's callers (work in progress of 047).
    /// </summary>
    public class PrintEngine
    {
    }
}
