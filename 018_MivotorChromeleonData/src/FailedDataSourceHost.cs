/*
 * Records that a named data source failed, keeping the exception and the UTC time of failure, and
 * reports the record as expired five minutes after that time.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;

    internal class FailedDataSourceHost
    {
        public FailedDataSourceHost(string name, Exception exception)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            this.Name = name;
            this.Exception = exception;

            this.FailureTime = DateTime.UtcNow;
        }

        private static readonly TimeSpan ExpirationTime = TimeSpan.FromMinutes(5);

        public string Name { get; private set; }

        public Exception Exception { get; private set; }

        public DateTime FailureTime { get; private set; }

        /// <summary>
        /// Measured against UTC now with &gt;=, so a failure at 10:00:00 counts as expired from
        /// exactly 10:05:00 on.
        /// </summary>
        public bool HasExpired { get { return DateTime.UtcNow - this.FailureTime >= ExpirationTime; } }
    }
}
