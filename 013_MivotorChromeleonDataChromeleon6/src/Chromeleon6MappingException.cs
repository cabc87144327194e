/*
 * Defines the exception for Chromeleon 6 data that cannot be loaded or mapped. Besides the usual
 * constructors, two static factories fill a localized resource template and return a new instance,
 * which the caller must throw itself.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Exception class for exceptions occuring during loading and mapping of Chromeleon 6 data into Chromeleon Scheduler content types.
    /// </summary>
    [Serializable]
    public class Chromeleon6MappingException : Exception
    {
        #region Constructors

        public Chromeleon6MappingException()
        {
        }

        public Chromeleon6MappingException(string message)
            : base(message)
        {
        }

        public Chromeleon6MappingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds an instance from serialized data; needed because the class is marked
        /// Serializable.
        /// </summary>
        protected Chromeleon6MappingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        public static Chromeleon6MappingException MissingReferencedComponent(string referencedPeakName, IPeakIdentification component, string location)
        {
            // A missing component shows the literal "<null>" in the message instead of a name.
            string peakNameForMessage = "<null>";
            if (component != null)
            {
                // Name and channel values are joined with a slash, e.g. "Caffeine" and "UV_VIS_1"
                // give "Caffeine/UV_VIS_1".
                peakNameForMessage = component.Name.Value +"/" + component.Channel.Value;
            }

            string s = string.Format(CultureInfo.CurrentCulture,
                Resources.ErrorCantFindReferenceComponent,
                referencedPeakName,
                peakNameForMessage,
                location);

            return new Chromeleon6MappingException(s);
        }


        public static Chromeleon6MappingException UnknownEnumerationValue(string cm6Value, string location)
        {
            // The unknown Cm6 value and its location are filled into the template using the
            // current culture.
            string s = string.Format(CultureInfo.CurrentCulture,
                Resources.ErrorUnknownEnumerationValue,
                cm6Value,
                location);

            return new Chromeleon6MappingException(s);
        }
    }
}
