// Lets the data vault run on PostgreSQL in place of SQL Server or Oracle: sorts the server's errors
// into the data vault's error categories.
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  /// Maps PostgreSQL SQLSTATE codes to the shared error categories used by the base helper. A
  /// code's five characters (digits and capital letters) are read as a base-36 number, so "23505"
  /// and "40P01" each give one error number.
  /// </summary>
  class PostgreSqlExceptionHelper : DataVaultExceptionHelper
  {
    static PostgreSqlExceptionHelper()
    {
      s_KnownErrors = new Dictionary<ErrorCategory, HashSet<int>>();

      AddKnownError(s_KnownErrors, ErrorCategory.Timeout, ToErrorNumber(SqlStateQueryCanceled));
      AddKnownError(s_KnownErrors, ErrorCategory.Deadlock, ToErrorNumber(SqlStateDeadlockDetected));
      AddKnownError(s_KnownErrors, ErrorCategory.DuplicateKey, ToErrorNumber(SqlStateUniqueViolation));
      AddKnownError(s_KnownErrors, ErrorCategory.TemporaryLoginFailure, ToErrorNumber(SqlStateInvalidPassword));
      AddKnownError(s_KnownErrors, ErrorCategory.TemporaryLoginFailure, ToErrorNumber(SqlStateCannotConnectNow));
      AddKnownError(s_KnownErrors, ErrorCategory.InsufficientSpace, ToErrorNumber(SqlStateDiskFull));
      AddKnownError(s_KnownErrors, ErrorCategory.ConnectionLost, ToErrorNumber(SqlStateAdminShutdown));
      AddKnownError(s_KnownErrors, ErrorCategory.ConnectionLost, ToErrorNumber(SqlStateConnectionFailure));
    }

    /// <summary>
    /// The provider helper does the exception type checks and reads the SQLSTATE, so it is
    /// required.
    /// </summary>
    public PostgreSqlExceptionHelper(PostgreSqlProviderHelper providerHelper)
    {
      if (providerHelper == null) throw new ArgumentNullException("providerHelper");

      ProviderHelper = providerHelper;
    }

    protected override bool IsHandledExceptionType(Exception exception)
    {
      return ProviderHelper.IsPostgresException(exception);
    }

    protected override IEnumerable<int> GetErrorNumbers(Exception exception)
    {
      return new[] { ToErrorNumber(ProviderHelper.GetSqlState(exception)) };
    }

    protected override IDictionary<ErrorCategory, HashSet<int>> KnownErrors
    {
      get { return s_KnownErrors; }
    }

    private static int ToErrorNumber(string sqlState)
    {
      int number = 0;
      foreach (char c in sqlState)
        number = number * 36 + (char.IsDigit(c) ? c - '0' : char.ToUpperInvariant(c) - 'A' + 10);
      return number;
    }

    PostgreSqlProviderHelper ProviderHelper { get; set; }

    const string SqlStateUniqueViolation = "23505";
    const string SqlStateDeadlockDetected = "40P01";
    const string SqlStateQueryCanceled = "57014";
    const string SqlStateInvalidPassword = "28P01";
    const string SqlStateCannotConnectNow = "57P03";
    const string SqlStateDiskFull = "53100";
    const string SqlStateAdminShutdown = "57P01";
    const string SqlStateConnectionFailure = "08006";

    static readonly Dictionary<ErrorCategory, HashSet<int>> s_KnownErrors;
  }
}
