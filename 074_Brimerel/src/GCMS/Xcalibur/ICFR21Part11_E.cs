using System;
using System.Runtime.InteropServices;

namespace Brimerel.GCMS.Xcalibur
{
    /// <summary>
    ///   Optional interface for audit trail support in clients
    /// </summary>
    [ComImport, Guid("5319914A-A6A3-48B7-BE25-B80EFD8E97FE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICFR21Part11_E
    {
        /// <summary>
        /// Marks the state that ProduceDifferences later compares against for the audit trail.
        /// </summary>
        void SetStartPoint();

        /// <summary>
        /// The rectangular array is filled with the differences; resetStartPoint lets the current
        /// state become the new baseline.
        /// </summary>
        void ProduceDifferences(String[,] differenceList, bool resetStartPoint);
    }
}
