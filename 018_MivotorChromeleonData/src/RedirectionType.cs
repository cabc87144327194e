/*
 * Redirection kinds numbered from 0. UnknownEnumValue takes 0, so a default value is not the same
 * as Unknown.
 */
namespace Mivotor.Chromeleon.Data
{
   public enum RedirectionType
   {
      UnknownEnumValue,
      Unknown,
      NotRedirected,
      SchedulerHandledOriginalItem,
      SchedulerHandledXVaultItem,
      ReplicatedOriginalItem,
      ReplicatedXVaultItem,
      ReplicatedRemoteXVaultItem,
      ReplicatedLocalXVaultItem
   }
}
