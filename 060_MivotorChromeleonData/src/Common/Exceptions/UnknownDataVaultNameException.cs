using System;

namespace Mivotor.Chromeleon.Data.Common.Exceptions
{
    /// <summary>
    /// Raised when a data vault name is found unknown. 
    /// </summary>
    public class UnknownDataVaultNameException : Exception
    {
        /// <summary>
        /// Raised when a data vault name is found unknown 
        /// providing the data vault uri string.
        /// </summary>
        /// <param name="uriString">The data vault uri string</param>
        public UnknownDataVaultNameException(string uriString)
            : base(uriString)
        {}
    }
}
