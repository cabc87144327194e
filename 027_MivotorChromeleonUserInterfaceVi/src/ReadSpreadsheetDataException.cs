/*
 * Declares an exception whose only constructor takes a message and the inner exception that caused
 * it.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    public class ReadSpreadsheetDataException : Exception
    {
        public ReadSpreadsheetDataException( string message, Exception innerException )
            : base( message, innerException )
        { }
    }
}
