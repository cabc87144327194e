using System;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Exception wrapping Chromeleon6 SDK problems for data access.
    /// These exceptions occur only due invalid parameters by our code in the SDK.
    /// </summary>
    [Serializable]
    public class Chromeleon6SDKException : Exception
    {
        /// <summary>
        /// Created the exception.
        /// </summary>
        /// <param name="message">Message describing the problem. Should be well translated, localized and readable by users.
        ///                        Include original error code to allow debugging by support persons.</param>
        /// <param name="innerException">The original Chromeleon6 SDK Com exception.</param>
        public Chromeleon6SDKException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
