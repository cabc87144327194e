/*
 * Declares a service's account type, domain, name, SecureString password and message as read-write
 * properties.
 */
using System.Security;

namespace Mivotor.Chromeleon.Common.Services
{
  public interface IServiceAccountSetting
  {
    ServiceAccountType AccountType { get; set; }
    string Domain { get; set; }
    string Name { get; set; }
    SecureString Password { get; set; }
    string Message { get; set; }
  }
}
