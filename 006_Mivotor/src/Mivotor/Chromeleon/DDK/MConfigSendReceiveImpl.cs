/*
 * Sends a command string through the native host and returns its reply, and uses a monitor to run
 * one call at a time per instance. The input is copied into a native buffer sized for 32000
 * characters. That buffer and the host pointer are passed to Module1.lp, and on success the reply
 * is read back from the same buffer.
 */
namespace Mivotor.Chromeleon.DDK
{
  using System;
  //**************************************************************************
  /// <summary>
  /// Grundstruktur von managed MConfigSendReceive
  /// </summary>
  /// 

	  internal class MConfigSendReceiveImpl : MConfigDriverExchangeImpl, IConfigSendReceive

	  {
		  unsafe public MConfigSendReceiveImpl(CmDDKCfgHost *actCmDDKCfgHost
			  , System.Windows.Forms.IWin32Window parentWindow, string userID, bool debugMode) :
			  base (actCmDDKCfgHost, parentWindow, userID, debugMode)
		  {
		  }
			  
		  virtual unsafe public void SendReceive(string inputString, ref string outputString)
		  {
				char *responseBuffer = null;
				char *nativeStr = null;
				__MIDL_IWinTypes_0009 *handle = null;
						
				try
				{
						System.Threading.Monitor.Enter(this); // synchronize reenter of this -> new Command Execution

						handle = (__MIDL_IWinTypes_0009 *)Module1.ph((uint) sizeof(char) * 32000);
						responseBuffer = (char *)handle;

						//Transfer of the Input-String into a PCHAR
						IntPtr unmanagedPointer = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(inputString);
						nativeStr = (char *)unmanagedPointer.ToPointer();
						// The count includes the terminator, so "abc" copies 4 characters. An
						// input of 32000 or more characters cannot fit with its terminator, so the
						// copy fails and ArgumentException is raised.
						if(Module1.wcsncpy_s (responseBuffer, 32000, nativeStr, (uint) (inputString.Length + 1)) != 0) // Secure Version of wcsncpy
							throw new System.ArgumentException("inputString");
					
						if(Module1.lp(m_CmDDKCfgHost, responseBuffer))
						{
							// If lp returns false, outputString keeps the value the caller passed
							// in.
							outputString = new string(responseBuffer);
						}
				}
				catch(Exception e)
				{
					  // Any failure goes to Module1.la with the host pointer and is then rethrown
					  // unchanged.
					  Module1.la (m_CmDDKCfgHost, e);
					  throw;
				}
				finally
				{
						System.Threading.Monitor.Exit(this); 
						System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)nativeStr);
						Module1.pe (responseBuffer);
				}
		  }
	}
}
