using Mivotor.Chromeleon.Common.UserManagement.AccessControl;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A lockable data item whose access is controlled by its access control list.
    /// </summary>
    public interface ISecurableItem : ILockableItem, ISecurableObject
    {
    }
}
