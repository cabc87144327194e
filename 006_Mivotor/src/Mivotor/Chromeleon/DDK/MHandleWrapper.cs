/*
 * Wraps a native window handle pointer as an IWin32Window, so it can be used where a managed owner
 * window is expected, such as the exchange classes' ParentWindow.
 */
namespace Mivotor.Chromeleon.DDK
{
  using System;
  using System.Windows.Forms;
  //**************************************************************************
  /// <summary>
  /// Hilfsklasse zum Kapseln des managed Handles
  /// </summary>
  /// 
  internal class MHandleWrapper : IWin32Window
  {
    private IntPtr m_ParentWindow;
    unsafe public MHandleWrapper(HWND__* parentWindow)
    {
      m_ParentWindow = (IntPtr)parentWindow;
    }
    virtual public IntPtr Handle
    {
      get
      {
        return m_ParentWindow;
      }
    }
  }
}
