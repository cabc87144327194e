using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Class to extends the DataVaultException.
    /// </summary>
    public static class DataVaultExceptionExtensions
    {
        /// <summary>
        /// Gets the meaningful DataException.
        /// </summary>
        /// <param Name="exception">The exception.</param>
        /// <returns></returns>
        public static Exception GetMeaningfulDataException(this Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");

            //find out if the exception has inner exception that contains the necessary information that
            //we want to know. Meaningful information might be deeply nested in the exception chain.
            Exception currentException = exception;

            // The chain is searched from the outer exception inward. The first
            // InsufficientDatabaseSpaceException found is returned itself.
            while(currentException != null)
            {
                if (currentException is InsufficientDatabaseSpaceException)
                    return currentException;

                //other known exception we want expose one level up, and we don't need drill down further.
                if (currentException is RawFileHashException)
                {
                    // A RawFileHashException anywhere in the chain returns the outer exception
                    // unchanged, not the nested one.
                    return exception;
                }
                currentException = currentException.InnerException;
            }

            // When neither known type is found, the innermost exception is returned.
            return exception.GetBaseException();
        }

        /// <summary>
        /// Determines whether is DatabaseConnect exception in the specified Name.
        /// </summary>
        /// <param Name="exception">The exception.</param>
        /// <returns>
        /// 	<c>true</c> if the specified Name is DatabaseConnect exception; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDatabaseConnectException(this Exception exception)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");

            // Only a DataAdapterException can count as a connection error. Any other exception
            // type returns false, even one that wraps a SqlException.
            DataAdapterException dataAdapterException = exception as DataAdapterException;
            if (dataAdapterException != null)
            {
                // The message is compared for exact equality with the resource text.
                if (dataAdapterException.Message == ErrorMessages.CannotConnectDatabase)
                    return true;

                if (dataAdapterException.InnerException != null)
                {
                    System.Data.SqlClient.SqlException sQLException = dataAdapterException.InnerException as System.Data.SqlClient.SqlException;
                    // The walk continues only while each inner exception is itself a SqlException,
                    // so the first non-SqlException ends the search.
                    while (sQLException != null)
                    {
                        // SQL error numbers -2, -1 and 2 are treated as connection failures.
                        if (sQLException.Number == -2)
                        {
                            return true;
                        }
                        if (sQLException.Number == -1)
                        {
                            return true;
                        }
                        if (sQLException.Number == 2)
                        {
                            return true;
                        }
                        sQLException = sQLException.InnerException as System.Data.SqlClient.SqlException;
                    }
                }
            }

            return false;
        }
    }
}
