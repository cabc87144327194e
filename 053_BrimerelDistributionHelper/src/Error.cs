namespace Brimerel.Distribution.Helper
{
  /// <summary>
  /// Values follow Windows Installer exit codes so callers can treat this process like an
  /// installer.
  /// </summary>
  internal enum Error
  {
    // ReSharper disable once UnusedMember.Global
    Success = 0,
    // ReSharper disable once InconsistentNaming
    NotEnoughDiskSpace = 1307,
    // ReSharper disable once InconsistentNaming
    CouldNotCreateDirectory = 1317,
    UserExit = 1602,
    /// <summary>
    /// Takes the value after UserExit, so it is 1603.
    /// </summary>
    InstallFailure,
    // ReSharper disable once UnusedMember.Global
    // ReSharper disable once InconsistentNaming
    UnknownProduct = 1605,
    // ReSharper disable once InconsistentNaming
    InstallSourceAbsent = InstallFailure,
    // ReSharper disable once InconsistentNaming
    BadConfiguration = 1610,
    // ReSharper disable once InconsistentNaming
    ProductUninstalled = 1614,
    // ReSharper disable once InconsistentNaming
    InstallAlreadyRunning = 1618,
    // ReSharper disable once InconsistentNaming
    InstallPackageOpenFailed = 1619,
    // ReSharper disable once InconsistentNaming
    InstallPackageRejected = 1625,
    // ReSharper disable once InconsistentNaming
    InstallPlatformUnsupported = 1633,
    // ReSharper disable once InconsistentNaming
    InvalidCommandLine = 1639,
    // ReSharper disable once InconsistentNaming
    RebootInitiated = 1641,
    // ReSharper disable once InconsistentNaming
    RebootRequired = 3010
  }
}
