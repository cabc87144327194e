/*
 * Editor context shared by procedure controls. It exposes the procedure being edited, the editor
 * mode and a log4net logger. It raises events around changing, saving, cleanup and closing. It
 * also carries settable Suspend flags that each cover a separate kind of automatic update.
 * RequireSave can only be read through this interface.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using log4net;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal interface IProcedureEditorContext
    {
        event EventHandler CleanUp;
        
        event EventHandler<SavingEventArgs> ProcedureSaving;

        event EventHandler ProcedureChanged;

        event EventHandler ProcedureChanging;
        
        event EventHandler ProcedureSaved;

        event EventHandler ProcedureSaveRequired;

        event EventHandler<CancelEventArgs> EditorClosing;

        IProcedure Procedure { get; }

        ProcedureEditorMode Mode { get; }

        ILog Logger { get; }

        bool SuspendChannelListUpdate { get; set; }

        bool SuspendPreferredDataPresentationLayoutUpdate { get; set; }

        bool SuspendPreferredReportDefinitionUpdate { get; set; }

        bool SuspendInstrumentTypeUpdate { get; set; }

        bool RequireSave { get; }
    }
}
