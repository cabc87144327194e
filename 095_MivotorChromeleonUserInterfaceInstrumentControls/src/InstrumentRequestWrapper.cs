// Written from the callers in 044: carries a request out on an instrument and shows what went wrong, or what its
// ready check found.
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    public static class InstrumentRequestWrapper
    {
        /// <summary>Carries the request out; an exception is shown to the user.</summary>
        public static void Invoke(Action method)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            try
            {
                method();
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
        }

        /// <summary>Shows why a request on an instrument failed.</summary>
        public static void HandleException(Exception exception)
        {
            if (exception == null)
                return;
            Exception shown = exception is AggregateException && exception.InnerException != null ? exception.InnerException : exception;
            MessageBox.Show(Form.ActiveForm, shown.Message, "Instrument", MessageBoxButtons.OK,
                shown is InstrumentException ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
        }

        /// <summary>
        /// Carries the checked request out. When its ready check finds results of the level given or above,
        /// they are shown; with a request that ignores the check, the user may carry that one out instead
        /// (DialogResult.Ignore). OK when the check found nothing of that level, Abort when the request failed.
        /// </summary>
        public static DialogResult ReadyCheckWithResultsDialog(Func<ReadyCheckResults> checkedRequest, Func<ReadyCheckResults> ignoringRequest = null, AuditLevel level = AuditLevel.Error)
        {
            ReadyCheckResults results;
            try
            {
                results = checkedRequest();
            }
            catch (Exception exception)
            {
                HandleException(exception);
                return DialogResult.Abort;
            }
            if (results == null || !results.Any(item => item.Level >= level))
                return DialogResult.OK;
            using (var form = new CheckResultsForm(results) { AllowIgnore = ignoringRequest != null })
            {
                DialogResult answer = form.ShowDialog(Form.ActiveForm);
                if (answer == DialogResult.Ignore && ignoringRequest != null)
                {
                    try
                    {
                        ignoringRequest();
                    }
                    catch (Exception exception)
                    {
                        HandleException(exception);
                        return DialogResult.Abort;
                    }
                }
                return answer;
            }
        }

        /// <summary>
        /// Carries a ready-checked request out while the wait cursor shows and returns what its check found;
        /// the request gets the progress of the check to report to. An exception is shown and gives no results.
        /// </summary>
        public static ReadyCheckResults ReadyCheckWithProgressDialog(Func<IReadyCheckController, ReadyCheckResults> request)
        {
            Cursor previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                return request(new ReadyCheckProgress());
            }
            catch (Exception exception)
            {
                HandleException(exception);
                return new ReadyCheckResults();
            }
            finally
            {
                Cursor.Current = previous;
            }
        }

        private class ReadyCheckProgress : IReadyCheckController
        {
        }
    }
}

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>The progress of a ready check a request reports to (ReadyCheckWithProgressDialog hands it in; no caller reports yet).</summary>
    public interface IReadyCheckController
    {
    }
}
