/*
 * Tells whether the procedure editor is creating a new procedure or modifying one.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal enum ProcedureEditorMode
    {
        Creation,
        Modification,
    }
}
