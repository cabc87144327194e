using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Utilities
{
    /// <summary>
    /// Custom formula source manager
    /// </summary>
    public class CustomFormulaSourceManager : IDisposable
    {
        #region Members...
        /// <summary>
        /// Keyed by CustomFormulaSourceHelper.GetSourceKey, so the key, not the object reference,
        /// decides duplicates. The sorted list makes GetSources return sources in key order.
        /// </summary>
        private readonly SortedList<string, ICustomFormulaSource> m_Sources;
        /// <summary>
        /// True only while a constructor registers the initial sources. It is used to hold back the
        /// registration events during that time.
        /// </summary>
        private readonly bool m_Init;
        private bool m_Disposed;
        #endregion

        #region Events...
        #region SourceRegistered
        /// <summary>
        /// Occurs when a custom formula source is registered.
        /// </summary>
        public event EventHandler<EventArgs> SourceRegistered;

        private void RaiseSourceRegistered()
        {
            if (m_Init)    // during initialization don't create any events.
                return;

            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot leave a null delegate to invoke.
            var evh = SourceRegistered;
            if (evh != null)
                evh(this, new EventArgs());
        }
        #endregion
        #region SourceUnregistered
        /// <summary>
        /// Occurs when a custom formula source is unregistered.
        /// </summary>
        public event EventHandler<EventArgs> SourceUnregistered;

        private void RaiseSourceUnregistered()
        {
            if (m_Init)    // during initialization don't create any events.
                return;

            var evh = SourceUnregistered;
            if (evh != null)
                evh(this, new EventArgs());
        }
        #endregion
        #endregion

        #region SetupSourceManager
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFormulaSourceManager"/> class.
        /// </summary>
        /// <param name="sequence"></param>
        public CustomFormulaSourceManager(ISequence sequence)
        {
            // The list is created before the null check, so a manager built from a null sequence
            // is empty but still usable.
            m_Sources = new SortedList<string, ICustomFormulaSource>();

            if (sequence == null)
                return;

            m_Init = true;
            {
                // Anything that does not implement ICustomFormulaSource becomes null here, and
                // RegisterSource skips it by returning false. This holds for the sequence and for
                // every item below.
                ICustomFormulaSource source = sequence as ICustomFormulaSource;
                RegisterSource(source);

                foreach (IReportDefinition rd in sequence.ReportDefinitions)
                {
                    source = rd as ICustomFormulaSource;
                    RegisterSource(source);
                }

                foreach (IDataPresentationLayout layout in sequence.DataPresentationLayouts)
                {
                    source = layout as ICustomFormulaSource;
                    RegisterSource(source);
                }

                // Only the sequence path registers processing methods; the query constructor does
                // not.
                foreach (var method in sequence.ProcessingMethods)
                {
                    source = method as ICustomFormulaSource;
                    RegisterSource(source);
                }
            }
            m_Init = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFormulaSourceManager"/> class.
        /// </summary>
        /// <param name="query"></param>
        public CustomFormulaSourceManager(IInjectionQueryDataItem query)
        {
            m_Sources = new SortedList<string, ICustomFormulaSource>();
            if (query == null)
                return;

            m_Init = true;
            {
                ICustomFormulaSource source = query as ICustomFormulaSource;
                RegisterSource(source);

                foreach (IReportDefinition rd in query.ReportDefinitions)
                {
                    source = rd as ICustomFormulaSource;
                    RegisterSource(source);
                }

                foreach (IDataPresentationLayout layout in query.DataPresentationLayouts)
                {
                    source = layout as ICustomFormulaSource;
                    RegisterSource(source);
                }
            }

            m_Init = false;
        }
        #endregion

        #region Sources Management
        /// <summary>
        /// Gets the sources.
        /// </summary>
        /// <value>The sources.</value>
        protected SortedList<string, ICustomFormulaSource> Sources
        {
            get { return m_Sources; }
        }

        /// <summary>
        /// Gets the source by its unique name.
        /// </summary>
        /// <param name="sourceName">Name of the source.</param>
        /// <returns></returns>
        protected ICustomFormulaSource GetSource(string sourceName)
        {
            // An unknown name gives null. A null name throws from SortedList.ContainsKey.
            if (m_Sources.ContainsKey(sourceName))
                return m_Sources[sourceName];

            return null;
        }

        /// <summary>
        /// Registers the formula source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public bool RegisterSource(ICustomFormulaSource source)
        {
            // A null source returns false here, whereas UnregisterSource throws on null.
            if (source == null)
                return false;

            string sourceKey = CustomFormulaSourceHelper.GetSourceKey(source);

            // A second source with an existing key is ignored. Because of this, the change handler
            // is attached at most once per key.
            if (!m_Sources.ContainsKey(sourceKey))
            {
                source.SourceChanged += OnSourceChanged;
                m_Sources.Add(sourceKey, source);
                // Raised after the add, so handlers already see the new source in GetSources.
                RaiseSourceRegistered();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unregisters the custom formula source.
        /// </summary>
        /// <param name="source">The source.</param>
        public bool UnregisterSource(ICustomFormulaSource source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            string sourceKey = CustomFormulaSourceHelper.GetSourceKey(source);

            if (m_Sources.ContainsKey(sourceKey))
            {
                source.SourceChanged -= OnSourceChanged;
                m_Sources.Remove(sourceKey);
                // Raised after the removal, so handlers no longer see the source.
                RaiseSourceUnregistered();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the sources.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ICustomFormulaSource> GetSources()
        {
            // This is the live Values view, not a copy. Registering or unregistering while a
            // caller enumerates it throws InvalidOperationException.
            return m_Sources.Values;
        }
        #endregion

        /// <summary>
        /// Called when [source changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CustomFormulaSourceChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnSourceChanged(object sender, CustomFormulaSourceChangedEventArgs e)
        {
        }

        #region Dispose...
        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Only the change handlers are detached. The list is not cleared, so
                    // GetSources still returns the sources after disposal.
                    foreach (KeyValuePair<string, ICustomFormulaSource> pair in m_Sources)
                    {
                        pair.Value.SourceChanged -= OnSourceChanged;
                    }
                }
                m_Disposed = true;
            }
        }
        #endregion
    }
}
