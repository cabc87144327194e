/*
 * Command kinds numbered from zero upward, so LogCommand has the value 7.
 */
namespace TriPlusII.CmDDK.Common
{
   public enum Cmd_Type
   {
       CheckAvailability = 0x0,
       GetInstrumentSettings,
       Connect,
       Shutdown,
	   GetModuleConfiguration,
       SetModuleConfiguration,
	   ServerName,
       LogCommand
   }
}
