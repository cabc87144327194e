// Written from its callers in 034 (ProcedureEditor creates it; the editor's pages read it as IProcedureEditorContext).
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using log4net;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// What the pages of one eWorkflow editor share: the eWorkflow, the editor's mode, and the
    /// notifications of saving, reloading and closing. A change of the eWorkflow marks it as
    /// needing a save.
    /// </summary>
    internal sealed class ProcedureEditorContext : IProcedureEditorContext, IDisposable
    {
        private IProcedure m_Procedure;

        public ProcedureEditorContext(IProcedure procedure, ProcedureEditorMode mode, ILog logger)
        {
            if (procedure == null)
            {
                throw new ArgumentNullException("procedure");
            }
            Mode = mode;
            Logger = logger;
            Procedure = procedure;
        }

        public event EventHandler CleanUp;
        public event EventHandler<SavingEventArgs> ProcedureSaving;
        public event EventHandler ProcedureChanged;
        public event EventHandler ProcedureChanging;
        public event EventHandler ProcedureSaved;
        public event EventHandler ProcedureSaveRequired;
        public event EventHandler<CancelEventArgs> EditorClosing;

        public IProcedure Procedure
        {
            get { return m_Procedure; }
            set
            {
                if (m_Procedure != null)
                {
                    m_Procedure.PropertyChanged -= OnProcedurePropertyChanged;
                }
                m_Procedure = value;
                if (m_Procedure != null)
                {
                    m_Procedure.PropertyChanged += OnProcedurePropertyChanged;
                }
            }
        }

        public ProcedureEditorMode Mode { get; set; }

        public ILog Logger { get; private set; }

        public bool SuspendChannelListUpdate { get; set; }

        public bool SuspendPreferredDataPresentationLayoutUpdate { get; set; }

        public bool SuspendPreferredReportDefinitionUpdate { get; set; }

        public bool SuspendInstrumentTypeUpdate { get; set; }

        public bool RequireSave { get; private set; }

        public void NotifyEditorSaving()
        {
            Raise(ProcedureSaving, new SavingEventArgs());
        }

        public void NotifyEditorSavingAs()
        {
            Raise(ProcedureSaving, new SavingEventArgs());
        }

        /// <summary>The eWorkflow is saved: it needs no save until it changes again.</summary>
        public void NotifyEditorSaved()
        {
            RequireSave = false;
            Raise(ProcedureSaved, EventArgs.Empty);
        }

        public void NotifyProcedureChanging()
        {
            Raise(ProcedureChanging, EventArgs.Empty);
        }

        public void NotifyProcedureChanged()
        {
            Raise(ProcedureChanged, EventArgs.Empty);
        }

        /// <summary>Asks the pages whether the editor may close; false when one refuses.</summary>
        public bool NotifyEditorClosing()
        {
            var args = new CancelEventArgs();
            Raise(EditorClosing, args);
            return !args.Cancel;
        }

        public void NotifyEditorCleanUp()
        {
            Raise(CleanUp, EventArgs.Empty);
        }

        /// <summary>Reads the eWorkflow again as it is stored; its unsaved changes are gone.</summary>
        public void ReloadProcedure()
        {
            m_Procedure.Reload();
            RequireSave = false;
        }

        public void Dispose()
        {
            Procedure = null;
        }

        private void OnProcedurePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RequireSave = true;
            Raise(ProcedureSaveRequired, EventArgs.Empty);
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
