namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
    public interface ISecurableObject
    {
    }
}
