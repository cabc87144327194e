/*
 * Sorts Oracle exceptions into error categories for DataVaultExceptionHelper. A static table,
 * built once per process, maps each category to its Oracle error numbers. Recognising the
 * exception type and reading its error numbers are left to OracleProviderHelper.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
  class OracleExceptionHelper: DataVaultExceptionHelper
  {
    static OracleExceptionHelper()
    {
      s_KnownErrors = new Dictionary<ErrorCategory, HashSet<int>>();

      // A category can hold more than one number. ConnectionLost gets two.
      AddKnownError( s_KnownErrors, ErrorCategory.Timeout, OracleErrorNumberOperationCanceled );
      AddKnownError( s_KnownErrors, ErrorCategory.Deadlock, OracleErrorNumberDeadlock );
      AddKnownError( s_KnownErrors, ErrorCategory.DuplicateKey, OracleErrorNumberUniqueConstraintViolated );
      AddKnownError( s_KnownErrors, ErrorCategory.ConnectionLost, OracleErrorNumberSessionKilled );
      AddKnownError( s_KnownErrors, ErrorCategory.ConnectionLost, OracleErrorNumberNotLoggedOn );
    }

    /// <summary>
    /// A null providerHelper throws ArgumentNullException. The helper is needed because both
    /// overrides below call it.
    /// </summary>
    public OracleExceptionHelper( OracleProviderHelper providerHelper )
    {
      if ( providerHelper == null ) throw new ArgumentNullException( "providerHelper" );

      ProviderHelper = providerHelper;
    }


    protected override bool IsHandledExceptionType( Exception exception )
    {
      return ProviderHelper.IsOracleException( exception );
    }

    protected override IEnumerable<int> GetErrorNumbers( Exception exception )
    {
      return ProviderHelper.GetOracleErrorNumbers( exception );
    }

    protected override IDictionary<ErrorCategory, HashSet<int>> KnownErrors
    {
      get
      {
        return s_KnownErrors;
      }
    }


    OracleProviderHelper ProviderHelper { get; set; }


    /// <summary>
    /// These numbers are the keys of the known-error table built in the static constructor.
    /// </summary>
    const int OracleErrorNumberUniqueConstraintViolated = 1;
    const int OracleErrorNumberSessionKilled = 28;
    const int OracleErrorNumberDeadlock = 60;
    const int OracleErrorNumberNotLoggedOn = 1012;
    const int OracleErrorNumberOperationCanceled = 1013;

    static readonly Dictionary<ErrorCategory, HashSet<int>> s_KnownErrors;
  }
}
