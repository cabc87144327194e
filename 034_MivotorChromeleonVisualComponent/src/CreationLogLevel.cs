/*
 * Three severity levels, Info, Warning and Error, used to tag each creation info item.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public enum CreationLogLevel
    {
        Info, 
        Warning,
        Error
    }
}
