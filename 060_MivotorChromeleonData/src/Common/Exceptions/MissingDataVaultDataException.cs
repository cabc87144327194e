using System;

namespace Mivotor.Chromeleon.Data.Common.Exceptions
{
    /// <summary>
    /// Handles missing data vault data. 
    /// </summary>
    public class MissingDataVaultDataException : Exception
    {
        /// <summary>
        /// Handles missing data vault data by providing responsible uri
        /// </summary>
        /// <param name="uriString">Missing data vault uri to identify location</param>
        public MissingDataVaultDataException(string uriString) 
            : base(uriString)
        { }
    }
}
