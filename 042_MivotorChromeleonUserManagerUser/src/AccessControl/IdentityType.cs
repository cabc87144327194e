/*
 * Internal three-way tag marking an identity as user, group or unknown.
 */
namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
  internal enum IdentityType
  {
    User,
    Group,
    Unknown,
  }
}
