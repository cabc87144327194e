/*
 * Public selector choosing users, groups, or both users and groups together.
 */
namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
  public enum IdentityTypes
  {
    Users,
    Groups,
    UsersAndGroups,
  }
}
