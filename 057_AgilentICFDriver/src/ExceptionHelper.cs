/*
 * Renders an exception and its chain of inner exceptions as indented plain text between start and
 * end marker lines.
 */
using System;

namespace Agilent.ICF.Driver
{
    internal static class ExceptionHelper
    {
        private static string Indent(string indent, string source)
        {
            // we want the "Message" aligned in the same way as prefixing with "MESSAGE:"
            // first split up into lines and then add same amount of spaces before the message
            string result = string.Empty;
            // Each piece gets the indent and a newline. Because callers pass text ending in "\n",
            // the last piece is empty, so "a\n" with indent "  " becomes "  a\n  \n".
            string[] lines = source.Split('\n');
            foreach (string line in lines)
            {
                result += indent + line + "\n";
            }
            return result;
        }

        private static string Format(string indent, Exception exception)
        {
            string result = string.Empty;

            result += indent + "Message:\n";
            // Message lines sit three spaces deeper than their heading.
            result += Indent(indent + "   ", exception.Message + "\n");

            result += indent + "Stacktrace:\n";
            result += Indent(indent, exception.StackTrace + "\n\n");

            if (exception.InnerException != null)
            {
                result += indent + "InnerException:\n";
                // Each inner exception is nested three more spaces, so the indentation depth shows
                // the position in the chain.
                result += Format(indent + "   ", exception.InnerException);
            }

            return result;
        }

        public static string Format(Exception ex)
        {
            string result = "*** EXCEPTION start ***\n";

            try
            {
                result += Format(string.Empty, ex);
            }
            finally
            {
                result += "*** EXCEPTION end ***\n";
            }

            return result;
        }
    }
}
