// Written from the callers in 034: the eWorkflow's sequence layout (SequenceLayoutColumnManagement, SequenceLayoutCtrl)
// names this part's columns (ColumnsSetupMixin, ColumnCaptionText) and the report columns of its view layout.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mivotor.Chromeleon.VisualComponents.Procedures")]
