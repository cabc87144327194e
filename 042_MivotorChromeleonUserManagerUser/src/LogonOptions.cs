/*
 * Bit flags that combine with bitwise OR; None, zero, means no option is set.
 */
using System;

namespace Mivotor.Chromeleon.UserManager.UserInterface
{
  [Flags]
  public enum LogonOptions
  {
    None = 0,
    NoLogonRole = 1,
    AllowSilentLdapLogon = 2,
    AllowServiceLogon = 4,
  }
}
