/*
 * Runs a caller-supplied function while holding a named, machine-wide mutex, so only one such
 * helper process does its work at a time. Execute registers the assembly resolver and an
 * unhandled-exception logger, logs environment details, then calls LockAndExecute, which polls for
 * the mutex, runs the function and releases the lock. Any exception is logged and turned into
 * InstallFailure, and the exit code is logged on the way out.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
namespace Brimerel.Distribution.Helper
{
  internal static class SingletonExecutor
  {
    /// <summary>
    /// Polling makes MaxRetries + 1 = 21 attempts with a 15-second sleep between them, so it gives
    /// up after at most 20 × 15 = 300 seconds.
    /// </summary>
    private const Int32 MaxWaitSeconds = 15;
    private const Int32 MaxRetries = 20;
    private const String MutexName = @"Global\139F8714-3474-4DB9-BBD1-BD096E3BACFC";
    internal static Int32 Execute(String[] args, Func<String[], int> executor)
    {
      // Stays InstallFailure (1603) unless LockAndExecute returns, so any exception, including the
      // one for a null executor, yields that code.
      Int32 result = unchecked((Int32) Error.InstallFailure);
      try
      {
        AppDomain.CurrentDomain.AssemblyResolve += AssemblyHelper.ResolveEmbeddedAssemblyEventHandler;
        AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
        LogStatus(args);
        if (executor == null)
        {
          throw new ArgumentException("executor");
        }
        result = LockAndExecute(args, executor);
      }
      catch (Exception exception)
      {
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] {0}", exception.Message));
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] {0}", exception.StackTrace));
      }
      finally
      {
        // Writes the code in decimal and hex, e.g. 1603 appears as "1603 (0x643)".
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] Exiting returning: {0} (0x{1})", result, result.ToString("x")));
      }
      return result;
    }
    private static Int32 LockAndExecute(String[] args, Func<String[], int> executor)
    {
      Boolean lockAcquired = false;
      // The Global\ prefix makes the name shared across Windows sessions; the mutex is created
      // unowned, and ownership is taken only by WaitOne below.
      using (Mutex mutex = new Mutex(false, MutexName))
      {
        try
        {
          // Granting full control to the Everyone SID lets processes running under other accounts
          // open and wait on the same mutex.
          MutexAccessRule allowEveryoneRule =
            new MutexAccessRule(
              new SecurityIdentifier(WellKnownSidType.WorldSid, null),
              MutexRights.FullControl,
              AccessControlType.Allow
              );
          MutexSecurity securitySettings = new MutexSecurity();
          securitySettings.AddAccessRule(allowEveryoneRule);
          // Mono has no mutex ACLs; there the lock works without them.
          try { mutex.SetAccessControl(securitySettings); } catch (PlatformNotSupportedException) { }
          try
          {
            for (int i = 0; i <= MaxRetries; i++)
            {
              Logger.WriteLine(
                String.Format(
                  CultureInfo.InvariantCulture,
                  "[INFO] ({0})({1}) Trying to acquire exclusive lock",
                  i * MaxWaitSeconds,
                  MaxWaitSeconds * MaxRetries
                  )
                );
              // A zero timeout only tests the mutex; the waiting is done by Thread.Sleep, so each
              // attempt can be logged with its elapsed seconds.
              if (mutex.WaitOne(0, false))
              {
                lockAcquired = true;
                break;
              }
              // After the last attempt no sleep follows; the executor is not run, and lockAcquired
              // stays false so the finally block skips the release.
              if (i == MaxRetries)
              {
                Logger.WriteLine("[ERROR] Could not acquire exclusive lock");
                return unchecked((Int32) Error.InstallFailure);
              }
              Thread.Sleep(TimeSpan.FromSeconds(MaxWaitSeconds));
            }
          }
          catch (AbandonedMutexException)
          {
            // WaitOne throws this when the previous owner ended without releasing; ownership still
            // passes to this thread, so the work goes ahead and the lock is released afterwards.
            lockAcquired = true;
          }
          Logger.WriteLine("[INFO] Exclusive lock acquired, continuing");
          return executor(args);
        }
        finally
        {
          try
          {
            // Only the owning thread may call ReleaseMutex, hence the flag; failures here are
            // swallowed so they do not replace the executor's result or exception.
            if (lockAcquired)
            {
              Logger.WriteLine("[INFO] Releasing exclusive lock");
              mutex.ReleaseMutex();
            }
          }
          catch
          {
          }
        }
      }
    }
    private static void LogStatus(String[] args)
    {
      // Each label is left-aligned and padded to 30 characters; lines with an empty label repeat
      // the preceding value in another format.
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Invoked from", ArgumentFormatter.WorkingDirectory));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Operating system", Environment.OSVersion.VersionString));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Is 64 bit operating system", Environment.Is64BitOperatingSystem));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Is 64 bit process", Environment.Is64BitProcess));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Computer name", Environment.MachineName));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "CLR version", Environment.Version));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Working folder", Environment.CurrentDirectory));
      // One captured instant feeds all the time lines, so the daylight check, zone name and
      // timestamps agree with one another.
      DateTimeOffset localDateTime = DateTimeOffset.Now;
      TimeZoneInfo localTimeZone = TimeZoneInfo.Local;
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Time zone", localTimeZone.DisplayName));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Time zone time name", localTimeZone.IsDaylightSavingTime(localDateTime) ? localTimeZone.DaylightName : localTimeZone.StandardName));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Is daylight saving time", localTimeZone.IsDaylightSavingTime(localDateTime)));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Local date and time", localDateTime.ToString("O")));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", String.Empty, localDateTime.ToString("yyyy-MM-dd HH:mm:ss zzz")));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "UTC date and time", localDateTime.UtcDateTime.ToString("O")));
      Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", String.Empty, localDateTime.UtcDateTime.ToString("u")));
      if (!args.Any())
      {
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Arguments", "None"));
      }
      else
      {
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[INFO] {0,-30}: {1}", "Arguments", String.Join(", ", args)));
      }
    }
    private static void OnAppDomainUnhandledException(Object sender, UnhandledExceptionEventArgs args)
    {
      try
      {
        // This only logs and cannot stop the runtime from terminating; errors raised while logging
        // are swallowed so the handler does not throw.
        Logger.WriteLine(String.Format(CultureInfo.InvariantCulture, "[ERROR] Unhandled exception: {0}", args == null ? "Unknown" : args.ExceptionObject));
      }
      catch (Exception)
      {
      }
    }
  }
}
