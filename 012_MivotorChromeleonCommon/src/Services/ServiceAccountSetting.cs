/*
 * Holds the account settings in auto-properties with no checks; the SecureString password is kept
 * as given.
 */
using System.Security;

namespace Mivotor.Chromeleon.Common.Services
{
  public class ServiceAccountSetting : IServiceAccountSetting
  {
    public ServiceAccountSetting()
    {
    }

    public string Domain
    {
      get; set;
    }

    public string Name
    {
      get; set;
    }

    public SecureString Password { get; set; }

    public ServiceAccountType AccountType { get; set; }

    public string Message { get; set; }
  }
}
