using System;

namespace Mivotor.Chromeleon.Data.Common.Exceptions
{
    /// <summary>
    /// Raised if a data vault host is found unknown. 
    /// </summary>
    public class UnknownDataVaultHostException : Exception
    {
        /// <summary>
        /// Raised if a data vault host is found unknown 
        /// providing the corresponding host name.
        /// </summary>
        /// <param name="dnsSaveHostName">The send host name</param>
        public UnknownDataVaultHostException(string dnsSaveHostName)
            : base(dnsSaveHostName)
        {
        }
    }
}
