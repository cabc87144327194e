/*
 * Collects the outcome of a synchronization. This is a success flag with an error message, plus
 * sets of ambiguous or missing component names, missing signal names and missing component traces.
 * The sets start empty, are never reassigned after construction, and are filled by callers through
 * the exposed ISet references.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    public class SynchronizeResult : ISynchronizeResult
    {
        #region Construction

        public SynchronizeResult()
        {
            Successful = true;

            ErrorMessage = string.Empty;

            AmbiguousComponentNames = new HashSet<string>();

            MissingComponentNames = new HashSet<string>();

            MissingSignalNames = new HashSet<string>();

            MissingComponentTraces = new HashSet<string>();
        }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// A null or empty message means success and clears the message; any other text marks
        /// failure and is kept.
        /// </summary>
        internal void SetError(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                Successful = true;
                ErrorMessage = string.Empty;
            }
            else
            {
                Successful = false;
                ErrorMessage = errorMessage;
            }
        }

        public bool Successful { get; private set; }
        public string ErrorMessage { get; private set; }

        public ISet<string> AmbiguousComponentNames { get; private set; }
        public ISet<string> MissingComponentNames { get; private set; }
        public ISet<string> MissingSignalNames { get; private set; }
        public ISet<string> MissingComponentTraces { get; private set; }

        #endregion
    }
}
