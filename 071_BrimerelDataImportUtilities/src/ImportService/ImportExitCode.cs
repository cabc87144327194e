namespace Brimerel.DataImport.Utilities.ImportService
{
  /// <summary>
  /// Import result
  /// </summary>
  /// <remarks>The exit codes can be used in the post import plugin to determine whether a plugin failed or worked fine and which URIs have been imported.</remarks>
  enum ImportExitCode
  {
    /// <summary>Exit code describing a crash of the import (Crash).</summary>
    Crash = -532459699,
    /// <summary>Exit code describing a cancel of the import (Canceled).</summary>
    Canceled = -1,
    /// <summary>Exit code describing a success of the import (Successful).</summary>
    Success = 0,
    /// <summary>Exit code describing a warning during the import (Warning).</summary>
    Warning = 1,
    /// <summary>Exit code describing an error during the import (Error).</summary>
    Error = 2,
    /// <summary>Exit code describing a failure of the import (Failure).</summary>
    Failure = 3
  }
}
