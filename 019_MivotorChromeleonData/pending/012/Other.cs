// Pending for 012: types of Mivotor.Chromeleon.Common namespaces that 019's files name.
namespace Mivotor.Chromeleon.Common.Symbols.Interfaces
{
    public enum AuditLevel
    {
    }
}

namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
    public interface ISecurableObject
    {
    }
}
