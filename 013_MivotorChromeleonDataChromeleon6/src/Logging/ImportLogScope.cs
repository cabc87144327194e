namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    using System;


    /// <summary>
    /// Helper class to set the <see cref="ImportLog.Target"/> property.
    /// </summary>
    /// <example>
    /// The usage of ImportLogScope should be:
    /// <code>
    /// using (new ImportLogScope(someTarget)) { ... }
    /// </code>
    /// </example>
    public class ImportLogScope : IDisposable
    {
        /// <summary>
        /// The previous target is captured so that nested scopes restore in reverse order;
        /// disposing out of order would leave the wrong target set.
        /// </summary>
        private readonly IImportLogger m_PreviousLogger;

        /// <summary>
        ///  Initializes a new instance of the <see cref="ImportLogScope" /> class.
        /// </summary>
        /// <param name="target">
        /// <see cref="IImportLogger"/> target to use for the <see cref="ImportLog"/> logger.
        /// </param>
        public ImportLogScope(IImportLogger target)
        {
            // The scope affects only the constructing thread, so it must be disposed on that same
            // thread.
            m_PreviousLogger = ImportLog.Target;
            ImportLog.Target = target;
        }

        #region IDisposable impl.

        /// <summary>
        /// Restores the log target to the previous log target.
        /// </summary>
        public void Dispose()
        {
            ImportLog.Target = m_PreviousLogger;
        }

        #endregion
    }
}
