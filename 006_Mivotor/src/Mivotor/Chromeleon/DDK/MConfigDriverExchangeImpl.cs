/*
 * Stores the host pointer, parent window, user ID and debug flag passed to the constructor. The
 * last three are exposed as read-only virtual properties. The host pointer stays protected so that
 * derived classes such as MConfigSendReceiveImpl can hand it to native calls.
 */
namespace Mivotor.Chromeleon.DDK
{
  //**************************************************************************
  /// <summary>
  /// Basis-Klasse für MConfigSendReceive
  /// </summary>
  /// 
	  internal class MConfigDriverExchangeImpl : IConfigDriverExchange
	  {
		  protected unsafe CmDDKCfgHost *m_CmDDKCfgHost;
		  private bool m_DebugMode;
		  private string m_UserID;
		  private System.Windows.Forms.IWin32Window m_ParentWindow ;

		unsafe public MConfigDriverExchangeImpl(CmDDKCfgHost *actCmDDKCfgHost, System.Windows.Forms.IWin32Window parentWindow 
											, string userID, bool debugMode)
		{
			m_ParentWindow = parentWindow;
			m_UserID = userID;
			m_DebugMode = debugMode;
			m_CmDDKCfgHost = actCmDDKCfgHost;
		}	 
		virtual public System.Windows.Forms.IWin32Window ParentWindow 
		{ get{ return m_ParentWindow; } }
		virtual public  string UserID 
		{ get{ return m_UserID; } }
		virtual public bool DebugMode
		{ get{ return m_DebugMode; } }
	  }
}
