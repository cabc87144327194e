using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using RawFileService = Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Sorts exceptions into error categories by provider-specific error numbers. Subclasses decide
    /// which exception types carry numbers and map the numbers to categories.
    /// </summary>
    internal abstract class DataVaultExceptionHelper
    {
        /// <summary>
        /// Categories that can be queried. A category missing from KnownErrors always answers
        /// false.
        /// </summary>
        protected enum ErrorCategory
	    {
            Timeout,
		    Deadlock,
            DuplicateKey,
            TemporaryLoginFailure,
            InsufficientSpace,
            ConnectionLost
	    }

        protected DataVaultExceptionHelper()
        {
        }

        /// <summary>
        /// Checks if an exception was caused by a deadlock. 
        /// </summary>
        public bool IsDeadlock(Exception exception)
        {
            return IsErrorCategory(exception, ErrorCategory.Deadlock);
        }

        /// <summary>
        /// Checks if an exception was caused by a unexpected timeout.
        /// </summary>
        public bool IsTimeout(Exception exception)
        {
            return IsErrorCategory(exception, ErrorCategory.Timeout);
        }

        /// <summary>
        /// Checks if an exception was caused by a database queuing system when trying to
        /// connect (Oracle only).
        /// </summary>
        public bool IsTemporaryLoginFailure(Exception exception)
        {
            return IsErrorCategory(exception, ErrorCategory.TemporaryLoginFailure);
        }

        /// <summary>
        /// Checks if an exception was caused by temporary overload of the database server
        /// (can be deadlock or timeout)
        /// </summary>
        public bool IsTemporarilyUnavailable(Exception exception)
        {
            // The caller treats these two categories as worth reissuing the request (see
            // CreateAdapterException).
            return IsDeadlock(exception) || IsTimeout(exception);
        }

        /// <summary>
        /// Checks if an exception was caused by a database constraint violation (duplicated key)
        /// </summary>
        public bool IsDuplicateKey(Exception exception)
        {
            return IsErrorCategory(exception, ErrorCategory.DuplicateKey);
        }

        /// <summary>
        /// Checks if an exception was caused by a lack of database resources that can be recovered
        /// at runtime (maximum table size reached/quota exceeded/tablespace full/transaction log full)
        /// </summary>
        public bool IsInsufficientSpace(Exception exception)
        {
            return IsErrorCategory(exception, ErrorCategory.InsufficientSpace);
        }

        /// <summary>
        /// Checks if an exception was caused by a lost connection to the database
        /// </summary>
        public bool IsConnectionLost(Exception exception)
        {
            return IsErrorCategory(exception, ErrorCategory.ConnectionLost);
        }

        /// <summary>
        /// Checks whether a given exception is a database error
        /// </summary>
        /// <remarks>
        /// Note that not all exceptions passed through Wcf barrier
        /// are exposed as database exceptions - others happen very rarely
        /// and only test for most common ones.
        /// For instance, a lost connection is reported as DbException but
        /// we receive a TimeoutException pretending that Wcf has timed out
        /// waiting for a reply instead.
        /// </remarks>
        public bool IsDatabaseError(Exception exception)
        {
            // Searches the whole InnerException chain. The first database-type exception found
            // anywhere in the chain makes the answer true.
            if (exception is DbException || exception is DbCommandInvalidOperationException)
            {
                return true;
            }
        
            return exception.InnerException != null && IsDatabaseError(exception.InnerException);
        }

        /// <summary>
        /// Pretty much all remoting exceptions are RawFileServer related.
        /// </summary>
        public bool IsRawFileServerException(Exception exception)
        {
            // Only the outermost exception is tested here, unlike
            // ShouldRetryRawFileServerException, which walks the chain.
            return exception is System.ServiceModel.FaultException<RawFileService.RawFileServerFault> ||
                   exception is DataVaultServiceException;
        }

        /// <summary>
        /// Some of the remoting server side exceptions indicate a fatal condition that cannot
        /// be workarounded by retrying - we stop the raw file transfer in such a case and
        /// give up with an error.
        /// </summary>
        public bool ShouldRetryRawFileServerException(Exception exception)
        {
            // Walks from the outer exception inward. The first RawFileServer fault or
            // DataVaultServiceException found decides the answer, and any deeper exceptions are
            // ignored.
            for (;exception != null; exception = exception.InnerException)
            {
                var rfsFault = exception as System.ServiceModel.FaultException<RawFileService.RawFileServerFault>;
                if (rfsFault != null)
                {
                    // A fault without an error code is treated as retryable.
                    if (rfsFault.Detail.ErrorCode.HasValue)
                    {
                        var rfserror = rfsFault.Detail.ErrorCode.Value;

                        // Codes 5, 6, 7, 13 and 112 stop the retry. Any other code allows it.
                        if (rfserror == 5)
                            return false;

                        if (rfserror == 6)
                            return false;

                        if (rfserror == 7)
                            return false;

                        if (rfserror == 13)
                            return false;

                        if (rfserror == 112)
                            return false;
                    }
                    return true;
                }

                var serviceException = exception as DataVaultServiceException;

                // For callbacks it is assumed that if we reached a certain threshold
                // in DataVaulService, it means that client is responsive and error is
                // transient (thus can be retried), except for internal error - which,
                // in turn, was triggered by some critial error in our code.
                // Otherwise, the transfer may be retried endlessly since callbacks
                // from the server are so called one-way calls where we don't wait
                // for RPC result. Thus RawFileServer will retry indefinitely as it
                // is explained in DV-19552.
                if (serviceException != null)
                {
                    if (serviceException.DataVaultError == DataVaultError.ServerInternalError)
                        return false;

                    return true;
                }
            }

            // A chain with no recognised exception, or a null exception, counts as retryable.
            return true;
        }

        /// <summary>
        /// Creates an appropriate exception for ADO.NET adapter consumers (Software and WinService)
        /// </summary>
        public Exception CreateAdapterException(string message, Exception innerException)
        {
            // The check order matters. A hash error gets its own message appended and is wrapped,
            // while the three pass-through types that follow are returned unchanged, without
            // wrapping.
            if (innerException is RawFileHashException)
            {
                message = string.Format("{0} {1}", message, innerException.Message);
                return new DataAdapterException(message, innerException);
            }

            if (innerException is DataAdapterException)
            {
                return innerException;
            }
            
            if (innerException is DataAccessDeniedException)
            {
                return innerException;
            }
            
            if (innerException is TransactionCancelledException)
            {
                return innerException;
            }
            
            // Only RawFileServer error code 5 is turned into MSNotSupportedException. The first
            // fault found ends the search whatever its code.
            for(var e = innerException; e != null; e = e.InnerException)
            {
                var fault = e as System.ServiceModel.FaultException<RawFileService.RawFileServerFault>;
                
                if (fault != null)
                {
                    var rfsErrorNumber = fault.Detail.ErrorCode;
                    if (!rfsErrorNumber.HasValue)
                    {
                        break;
                    }

                    // Here we rule out a specific error in RawFileService
                    // Mass spectrometric data in the nup format is not readable by Chromeleon (WINONE-324)
                    if (fault.Detail.ErrorCode.Value != 5)
                    {
                        break;
                    }

                    return new Mivotor.Chromeleon.Data.Exceptions.MSNotSupportedException(fault.Detail.Message);
                }
            }

            // An empty or null message falls back to the generic text.
            if (string.IsNullOrEmpty(message))
            {
                message = ErrorMessages.GenericDataAdapterError;
            }

            // Inform the client if we cannot fulfill the request because DB didn't allowed us to do so
            // and if we think all these problems could be workarounded by re-issuing it.
            Exception exceptionToThrow;
            // Temporary unavailability takes precedence over insufficient space. An error matching
            // both gets the temporary-unavailable exception.
            if (innerException != null && IsTemporarilyUnavailable(innerException))
            {
                exceptionToThrow = new DataSourceTemporarilyUnavailableException(message, innerException);
            }
            else
            {
                if (innerException != null && IsInsufficientSpace(innerException))
                {
                    // The space error is inserted between the wrapper and the original, so the
                    // original stays reachable as its inner exception.
                    innerException = new InsufficientDatabaseSpaceException(ErrorMessages.InsufficientDatabaseSpace, innerException);
                }
                exceptionToThrow = new DataAdapterException(message, innerException);
            }
            return exceptionToThrow;
        }

        public static DataVaultExceptionHelper CreateExceptionHelper(ConnectionManager connectionManager)
        {
            if (connectionManager == null) throw new ArgumentNullException("connectionManager");

            string adoProvider = connectionManager.AdoProvider;
           
            // The provider string must match exactly. Unknown providers throw
            // NotSupportedException.
            switch (adoProvider)
            {
                case "System.Data.SqlClient":
                    return new SqlServerExceptionHelper();
                case "Oracle.ManagedDataAccess.Client":
                case "Oracle.DataAccess.Client":
                    {
                        // The as-cast yields null if ProviderHelper is of another type, and the
                        // Oracle helper then receives null.
                        var providerHelper = connectionManager.ProviderHelper as OracleProviderHelper;
                        return new OracleExceptionHelper(providerHelper);
                    }
                case "Npgsql":
                    return new PostgreSqlExceptionHelper(connectionManager.ProviderHelper as PostgreSqlProviderHelper);
                default:
					throw new NotSupportedException();
            }
        }

        protected bool IsErrorCategory(Exception exception, ErrorCategory category)
        {
            // Only the first handled exception in the chain supplies the numbers (see
            // GetErrorNumbersRecursively).
            var numbers = GetErrorNumbersRecursively(exception);

            HashSet<int> knownNumbers;
            return KnownErrors.TryGetValue(category, out knownNumbers) &&
                numbers.Any(number => knownNumbers.Contains(number));
        }

        /// <summary>
        /// Stops at the outermost exception the subclass handles, so a handled inner exception
        /// below it is never read. A chain with none yields an empty sequence, and so no category
        /// matches.
        /// </summary>
        protected IEnumerable<int> GetErrorNumbersRecursively(Exception exception)
        {
            if (IsHandledExceptionType(exception))
            {
                return GetErrorNumbers(exception);
            }

            if (exception.InnerException == null)
            {
                return new int[0];
            }

            return GetErrorNumbersRecursively(exception.InnerException);
        }

        /// <summary>
        /// Creates the category's set on first use. Adding a duplicate number leaves the set
        /// unchanged.
        /// </summary>
        protected static void AddKnownError(IDictionary<ErrorCategory, HashSet<int>> errors, ErrorCategory category, int errorNumber)
        {
            HashSet<int> numbers;
            if (!errors.TryGetValue(category, out numbers))
            {
                numbers = new HashSet<int>();
                errors.Add(category, numbers);
            }
            numbers.Add(errorNumber);
        }

        protected abstract bool IsHandledExceptionType(Exception exception);
        protected abstract IEnumerable<int> GetErrorNumbers(Exception exception);

        protected abstract IDictionary<ErrorCategory, HashSet<int>> KnownErrors { get; }
    }
}
