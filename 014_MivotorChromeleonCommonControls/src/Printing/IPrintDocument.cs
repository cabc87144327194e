using Mivotor.Common.Controls;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// An implementation of this interface can give you an abstraction for common printing features.
    /// Especially to create a PageLetter printout with column view support.
    /// </summary>
    public interface IPrintDocument : System.IDisposable
    {
        /// <summary>
        /// Data shared by every sheet of this document.
        /// </summary>
        IPrintDataContext Context { get; }

        /// <summary>
        /// Provides access to your printer settings, if available the printer settings of the PrintedPages will be updated as well.
        /// </summary>
        PrinterSettings PrinterSettings { get; set; }

        /// <summary>
        /// Orientation of the printed pages.
        /// </summary>
        PageOrientation PageOrientation { get; }

        /// <summary>
        ///  Returns a list of all available print sheets
        /// </summary>
        IEnumerable<IPrintSheet> Sheets { get; }

        /// <summary>
        /// Provides access to print sheets based on their internal saved names
        /// </summary>
        IPrintSheet this[string name] { get; }

        /// <summary>
        /// Creates and adds a new PrintSheet to the internal list
        /// </summary>
        IPrintSheet AddSheet(string name);

        /// <summary>
        /// unlock and close the ofl backfile.
        /// </summary>
        void Close();
    }
}
