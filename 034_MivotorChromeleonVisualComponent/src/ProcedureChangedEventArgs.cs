// Written from its callers in 034 (ProcedureEditor raises it when a save adds or changes an eWorkflow).
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>Tells which eWorkflow an editor saved, and whether the save added or changed it.</summary>
    public class ProcedureChangedEventArgs : EventArgs
    {
        public ProcedureChangedEventArgs(IProcedure procedure, ProcedureEditor editor, ProcedureChangedType changeType)
        {
            Procedure = procedure;
            Editor = editor;
            ChangeType = changeType;
        }

        public IProcedure Procedure { get; private set; }

        public ProcedureEditor Editor { get; private set; }

        public ProcedureChangedType ChangeType { get; private set; }
    }
}
