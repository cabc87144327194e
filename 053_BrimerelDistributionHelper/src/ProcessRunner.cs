/*
 * Runs the process described by a ProcessParameter and turns its outcome into an integer result.
 * Execute returns early when there is no executable or the current bundle action is blocked;
 * otherwise it starts the process, polls it once a second until it exits, optionally copies its
 * console output to the log, and pauses WaitTime seconds. Two static handler fields, shared by
 * every call, are raised before start and after completion, and the completion handler can replace
 * the returned code.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

// ReSharper disable MemberHidesStaticFromOuterClass
namespace Brimerel.Distribution.Helper
{
    internal static class ProcessRunner
    {
        /// <summary>
        /// Milliseconds per wait in the polling loop.
        /// </summary>
        private const int Timeout = 1000;
        internal static EventHandler<EventArgs> ProcessBeginEventHandler;
        internal static EventHandler<ResultEventArgs> ProcessCompleteEventHandler;

        #region Static members

        internal static int Execute(ProcessParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }

            if (!parameter.HasExecutable())
            {
                Logger.WriteLine("[INFO] No executable is defined");

                // ERROR_INVALID_COMMAND_LINE
                return 0x667;
            }

            if (parameter.IsBlocked())
            {
                // The WiX bundle action is blocked; exit gracefully
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Operation not permitted for WiX bundle action: {0}",
                                               parameter.WixBundleAction));
                // Zero is returned, so a blocked action counts as a result of 0 without starting
                // anything.
                return 0;
            }

            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Operation permitted for WiX bundle action: {0}",
                                           parameter.WixBundleAction));

            // ReSharper disable UseObjectOrCollectionInitializer
            var process = new Process();
            // This is the object cached by ProcessParameter, so it holds the values present when
            // it was first read.
            process.StartInfo = parameter.ProcessStartInfo;
            // ReSharper restore UseObjectOrCollectionInitializer

            try
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Starting process: {0}", process.StartInfo.FileName));
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Process arguments: {0}", process.StartInfo.Arguments));
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Working directory: {0}",
                                               process.StartInfo.WorkingDirectory));

                Logger.WriteLine("[INFO] Starting process");
                // Raised before Start, so listeners are told even if Start then throws; that
                // exception still propagates after the finally block disposes the process.
                RaiseProcessBeginEvent();
                process.Start();
                // Output that is not logged is still drained, so a full pipe cannot stall the
                // program either.
                if (!parameter.LogConsoleOutput)
                {
                    process.StandardOutput.ReadToEndAsync();
                    process.StandardError.ReadToEndAsync();
                }

                Logger.WriteLine("[INFO] Waiting for process to exit");
                do
                {
                    // Waits up to one second per pass; the loop ends only once HasExited is true.
                    process.WaitForExit(Timeout);

                    if (parameter.LogConsoleOutput)
                    {
                        try
                        {
                            // ReadToEnd blocks until the stream closes, so stderr is drained in the
                            // background while the first pass reads all of stdout.
                            var stdErrRead = process.StandardError.ReadToEndAsync();
                            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] stdout: {0} ",
                                                           process.StandardOutput.EndOfStream
                                                               ? string.Empty
                                                               : process.StandardOutput.ReadToEnd()));
                            // Result blocks until the background stderr read finishes, which is
                            // when the stream closes.
                            Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] stderr: {0} ",
                                                           stdErrRead.Result));
                        }
                        catch (Exception e)
                        {
                            // A failed read is logged and the loop keeps polling.
                            Logger.WriteLine(e.Message);
                        }
                    }
                } while (!process.HasExited);

                // A failure reading the exit code is logged here, so the pause and the result step
                // still run.
                try
                {
                    Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Process exit code: {0}", process.ExitCode));
                }
                catch (Exception e)
                {
                    Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[ERROR] Failure: {0}", e));
                }

                // With the ProcessParameter default of 3, the thread sleeps 3 seconds here.
                if (0 < parameter.WaitTime)
                {
                    Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[INFO] Waiting {0} seconds for processes to finish",
                                                   parameter.WaitTime));
                    Thread.Sleep(TimeSpan.FromSeconds(parameter.WaitTime));
                }

                // The exit code, or 0x653 when the process is not seen as exited, goes through the
                // completion handler, which may replace it.
                return RaiseProcessCompleteEvent(process.HasExited ? process.ExitCode : 0x653);
            }
            finally
            {
                // provide a way to ensure cleanup even in the case of an exception
                if (process != null)
                {
                    process.Dispose();
                }
            }
        }

        private static void RaiseProcessBeginEvent()
        {
            try
            {
                // Copying the field first means the null check and the call see the same delegate
                // even if the field changes in between.
                var eventHandler = ProcessBeginEventHandler;

                if (eventHandler != null)
                {
                    eventHandler(null, new EventArgs());
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[ERROR] Event error: {0}", e));
            }
        }

        private static int RaiseProcessCompleteEvent(int result)
        {
            try
            {
                var eventHandler = ProcessCompleteEventHandler;

                if (eventHandler == null)
                {
                    return result;
                }

                // The handler may overwrite Result and that value is returned: a handler setting
                // Result to 0 turns an exit code of 5 into 0.
                var resultEventArgs = new ResultEventArgs(result);
                eventHandler(null, resultEventArgs);
                return resultEventArgs.Result;
            }
            catch (Exception e)
            {
                // Handler failures are logged and the unchanged code is returned.
                Logger.WriteLine(string.Format(CultureInfo.InvariantCulture, "[ERROR] Event error: {0}", e));
                return result;
            }
        }

        #endregion
    }
}
