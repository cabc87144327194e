/*
 * Translates a well-known SID type into its Windows account name, e.g. BuiltinAdministratorsSid
 * into a name such as BUILTIN\Administrators as localized by the system.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Security.Principal;

    public static class WindowsSecurity
    {
        public static String GetWellKnownAccount(WellKnownSidType sidType)
        {
            var theSid = new SecurityIdentifier(sidType, null);
            var anAccount = ( NTAccount )theSid.Translate(typeof(NTAccount));
            return anAccount.Value;
        }
    }
}
