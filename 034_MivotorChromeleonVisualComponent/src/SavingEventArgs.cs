// Written from its callers in 034 (IProcedureEditorContext.ProcedureSaving: the editor's controls end their edits).
using System;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>Raised before the editor saves its eWorkflow.</summary>
    public class SavingEventArgs : EventArgs
    {
    }
}
