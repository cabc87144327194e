/*
 * Supplies the SQL Server specifics to the DataVaultExceptionHelper base: which exceptions it
 * recognizes, how to pull error numbers out of them, and which numbers belong to which
 * ErrorCategory. The number table is built once in the static constructor and shared by every
 * instance through KnownErrors.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Mivotor.Chromeleon.Data.Server
{
  class SqlServerExceptionHelper : DataVaultExceptionHelper
  {
    /// <summary>
    /// -2 is the number SqlClient reports for a command timeout, not a server error code.
    /// </summary>
    private const int SqlServerErrorNumberTimeout = -2;
    private const int SqlServerErrorNumberCouldNotAllocateNewPage = 1101;
    private const int SqlServerErrorNumberCouldNotAllocateSpaceForObject = 1105;
    private const int SqlServerErrorNumberDeadlockVictim = 1205;
    private const int SqlServerErrorNumberDuplicateKey = 2601;
    private const int SqlServerErrorNumberConnectionClosedByHost = 10054;
    private const int SqlServerErrorNumberLoginFailed = 18456;

    static SqlServerExceptionHelper()
    {

      // Used by the DataVaultExceptionHelper.Handle method to automatically
      // wrap known exception types into a more user-friendly format.
      s_KnownErrors = new Dictionary<ErrorCategory, HashSet<int>>();
      AddKnownError(s_KnownErrors, ErrorCategory.Timeout, SqlServerExceptionHelper.SqlServerErrorNumberTimeout);
      AddKnownError(s_KnownErrors, ErrorCategory.Deadlock, SqlServerExceptionHelper.SqlServerErrorNumberDeadlockVictim);
      AddKnownError(s_KnownErrors, ErrorCategory.DuplicateKey, SqlServerExceptionHelper.SqlServerErrorNumberDuplicateKey);
      AddKnownError(s_KnownErrors, ErrorCategory.TemporaryLoginFailure, SqlServerExceptionHelper.SqlServerErrorNumberLoginFailed);
      // InsufficientSpace is registered twice, so both 1101 and 1105 map to that one category.
      AddKnownError(s_KnownErrors, ErrorCategory.InsufficientSpace, SqlServerExceptionHelper.SqlServerErrorNumberCouldNotAllocateNewPage);
      AddKnownError(s_KnownErrors, ErrorCategory.InsufficientSpace, SqlServerExceptionHelper.SqlServerErrorNumberCouldNotAllocateSpaceForObject);
      AddKnownError(s_KnownErrors, ErrorCategory.ConnectionLost, SqlServerExceptionHelper.SqlServerErrorNumberConnectionClosedByHost);
    }

    public SqlServerExceptionHelper()
    {
    }

    protected override bool IsHandledExceptionType(System.Exception exception)
    {
      return exception is SqlException;
    }

    /// <summary>
    /// Precondition: the exception must be a SqlException, so IsHandledExceptionType should pass
    /// first; anything else throws ArgumentException.
    /// </summary>
    protected override IEnumerable<int> GetErrorNumbers(System.Exception exception)
    {
      var errorNumbers = new List<int>();

      var sqlException = exception as SqlException;
      if (sqlException == null)
      {
        throw new System.ArgumentException();
      }

      // One SqlException can carry several SqlError entries, and every entry's number is returned,
      // in collection order.
      foreach (SqlError error in sqlException.Errors)
      {
        errorNumbers.Add(error.Number);
      }

      return errorNumbers;
    }

    protected override IDictionary<ErrorCategory, HashSet<int>> KnownErrors
    {
      get { return s_KnownErrors; }
    }

    private static readonly Dictionary<ErrorCategory, HashSet<int>> s_KnownErrors;
  }
}
