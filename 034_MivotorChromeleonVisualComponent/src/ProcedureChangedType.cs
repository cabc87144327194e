/*
 * Tells whether a procedure was newly added or an existing one changed.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public enum ProcedureChangedType
    {
        Added,
        Changed
    }
}
