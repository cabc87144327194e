/*
 * Runs a configured external program for a scheduler action and reports progress through audit
 * trail events. The constructor picks the report object that the argument formula is expanded
 * against: a sequence context when a sequence is given, otherwise a common one. Start expands the
 * arguments, checks that the executable file exists and launches it hidden with a working
 * directory set. Depending on the terminate option, it then returns at once, waits up to a time
 * limit, or polls until the program exits. Start failures and a missing file become an audit
 * message and a false result.
 */
using System;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Common.Scheduler.Contracts.Data;
    using Common.Scheduler.Contracts.Data.Actions;
    using Mivotor.Common.ReportFormula;
    using TaskInterpreter;
    using IReportObject = Mivotor.Common.ReportFormula.IReportObject;

    /// <summary>
    /// Execute an external application.
    /// </summary>
    internal class ExternalProgramWorker : ISingleTaskActionWorker
    {
        #region Variable Declaration
        /// <summary>
        /// The action settings; may be null, in which case Start returns false without doing
        /// anything.
        /// </summary>
        private readonly ExternalProgram m_ExternalProgram;
        /// <summary>
        /// Context that argument formulas are resolved against; set once in the constructor and
        /// never null afterwards.
        /// </summary>
        private readonly IReportObject m_ReportObject;
        #endregion

        #region Constructor
        public ExternalProgramWorker(ExternalProgram externalProgram)
        {
            m_ExternalProgram = externalProgram;
            m_ReportObject = SequenceReportContext.NewCommon();
        }

        /// <summary>
        /// A null sequence falls back to the same common context the one-argument constructor uses.
        /// </summary>
        public ExternalProgramWorker(ExternalProgram externalProgram, Chromeleon.Data.ISequence sequence)
        {
            m_ExternalProgram = externalProgram;
            m_ReportObject = sequence != null ? SequenceReportContext.New(sequence) : SequenceReportContext.NewCommon();
        }
        #endregion

        #region Implementation of IRunAction
        /// <summary>
        /// Executes the given Action.
        /// </summary>
        /// <returns><see langword="true"/> if the Action ran succesfully; otherwise <see langword="false"/>.</returns>
        public bool Start()
        {
            if (m_ExternalProgram == null)
            {
                return false;
            }

            bool result = true;

            Process process = null;

            bool disposeProcess = true;

            // Zero means no time limit; only a nonzero WaitUpTo replaces it.
            var timeout = TimeSpan.Zero;
            try
            {
                // The stored argument text is a formula and is expanded here, before the process
                // is built, so formula values come from the report object at start time.
                string arguments = FormatFormulaInterpreter.InterpretFormula(m_ExternalProgram.Arguments, m_ReportObject, m_ExternalProgram.FormatFormulaOption);

                var processStartInfo = new ProcessStartInfo(m_ExternalProgram.Path, arguments)
                {
                    CreateNoWindow = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                };

                var fileInfo = new FileInfo(m_ExternalProgram.Path);
                if (fileInfo.Exists)
                {
                    // An empty configured working directory falls back to the folder containing
                    // the executable, e.g. a program at C:\Tools\run.exe starts in C:\Tools.
                    processStartInfo.WorkingDirectory = string.IsNullOrEmpty(m_ExternalProgram.WorkingDirectory) ? fileInfo.Directory.FullName : m_ExternalProgram.WorkingDirectory;

                    process = new Process();
                    process.StartInfo = processStartInfo;
                    process.Start();
                    InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(m_ExternalProgram, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProgramStarted, m_ExternalProgram.Path)));

                    // Without a terminate option the worker waits until the process exits.
                    TerminateProgramOption terminateOption = m_ExternalProgram.TerminatProgramOption;
                    if (terminateOption != null)
                    {
                        // Not waiting for termination means the handle is closed in the finally
                        // block and Start returns right after launching.
                        if (!terminateOption.WaitUntilTerminate)
                        {
                            disposeProcess = false;
                        }

                        // A nonzero WaitUpTo takes precedence over WaitUntilTerminate being false:
                        // the worker waits again, but only up to this limit.
                        if (terminateOption.WaitUpTo != TimeSpan.Zero)
                        {
                            disposeProcess = true;
                            timeout = terminateOption.WaitUpTo;
                        }
                    }

                    if (disposeProcess)
                    {
                        if (timeout != TimeSpan.Zero)
                        {
                            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(m_ExternalProgram, string.Format(CultureInfo.CurrentCulture, Properties.Resources.WaitingUpTo, timeout.TotalSeconds)));

                            // For example, a WaitUpTo of 30 seconds becomes WaitForExit(30000).
                            // The return value is ignored, so Start still returns true if the
                            // program is still running when the limit passes.
                            process.WaitForExit((int)timeout.TotalMilliseconds);
                        }
                        else
                        {
                            // With no limit, this loop ends only when the process ends; it checks
                            // every 500 ms and blocks the calling thread the whole time.
                            while (!process.HasExited)
                            {
                                process.Refresh();
                                Thread.Sleep(500);
                            }
                        }

                        // After a timed wait the process may still be running. Only an exited
                        // process has its exit code logged and the termination message sent. The
                        // exit code is only logged and does not change the result.
                        if (process.HasExited)
                        {
                            TaskInterpreterLogHelper.LogInfo(string.Format("Exit Code of {1}: {0}", process.ExitCode, m_ExternalProgram.Path));
                            process.Close();
                            process = null;

                            InvokeAuditTrailMessageChanged(
                               new AuditTrailEventArgs(m_ExternalProgram, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProgramTerminated, m_ExternalProgram.Path)));
                        }
                    }
                }
                else
                {
                    // The missing-file case goes through the ArgumentException handler below, so
                    // it is reported the same way as other argument errors.
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProgramNotFound));
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // Process.Start raises Win32Exception when the operating system cannot start the
                // file.
                result = false;
                disposeProcess = false;
                TaskInterpreterLogHelper.LogError(e);
                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(m_ExternalProgram, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProgramException, m_ExternalProgram.Path, e.Message)));
            }
            catch (ArgumentException argEx)
            {
                // Also covers ArgumentException from constructing FileInfo with an invalid path.
                // Exceptions of other types are not caught and propagate to the caller of Start.
                disposeProcess = false;
                result = false;
                TaskInterpreterLogHelper.LogError(argEx);
                InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(m_ExternalProgram, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProgramException, m_ExternalProgram.Path, argEx.Message)));
            }
            finally
            {
                // Closes the handle only on the no-wait path and after a caught exception; an
                // exited process was already closed and set to null above.
                if (!disposeProcess && process != null)
                {
                    process.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Occurs when information for an audit trail (used to record an action in the database) has been changed
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        /// <summary>
        /// Gets or sets an instance of <see cref="IItemCacheAdapter"/>
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter
        {
            get;
            set;
        }

        /// <summary>
        /// The delegate is copied to a local so that a handler removed on another thread between
        /// the null check and the call cannot cause a null invocation.
        /// </summary>
        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
