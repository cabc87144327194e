/*
 * Adapts Mono.Addins progress reporting to log4net: messages, warnings and errors are logged, any
 * reported error is remembered in ErrorOccured, and cancel, message and progress calls are
 * ignored.
 */
using System;
using log4net;
using Mono.Addins;

namespace Mivotor.Chromeleon.Shell
{
    class AddinProgressStatus : IProgressStatus
    {
        private static log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(AddinProgressStatus));

        #region IProgressStatus Implementation

        public void Cancel()
        {
      }

      public bool IsCanceled
      {
         get
         {
            return false;
         }
      }

      public void Log(string msg)
      {
            s_Log.Info(msg);
      }

      public int LogLevel
      {
         get
         {
            return 2;
         }
      }

      public void ReportError(string message, Exception exception)
      {
            // Set before logging, so a caller can inspect ErrorOccured after the add-in operation
            // whether or not an exception came with the error.
            ErrorOccured = true;

            if (exception != null)
                s_Log.Error(message, exception);
            else
                s_Log.Error(message);
      }

      public void ReportWarning(string message)
      {
            s_Log.Warn(message);
      }

      public void SetMessage(string msg)
      {
      }

        public void SetProgress(double progress)
        {
        }

        #endregion

        /// <summary>
        /// Only ReportError sets this and nothing clears it, so once true it stays true for the
        /// life of the instance.
        /// </summary>
        public bool ErrorOccured { get; private set; }
    }
}
