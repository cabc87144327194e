using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls
{
	/// <summary>
	/// A helper class used to access and modify the system menu of a Form or
	/// other Window.
	/// </summary>
	/// <remarks>
	/// Windows provides APIs to access and modify the layout of the system
	/// menu. If the system menu is needed for forms, this class can be used to
	/// simplify the access. If the methods used do not provide the desired
	/// functionality GetSystemMenu, InsertMenu and EnableMenuItem must be used
	/// to access the system menu directly.
	/// </remarks>
	public class SystemMenuHelper
	{
		// Constants defined in Winuser.h
		private const int WM_SYSCOMMAND = 0x0112;
		/// <summary>
		/// Flag values from Winuser.h; MF_STRING and MF_ENABLED are zero, so passing no flag bit
		/// gives a string item or an enabled state.
		/// </summary>
		private const int MF_SEPARATOR = 0x00000800;
		private const int MF_BYPOSITION = 0x00000400;
		private const int MF_STRING = 0x00000000;
		private const int MF_ENABLED = 0x00000000;
		private const int MF_GRAYED = 0x00000001;
		private const int MF_DISABLED = 0x00000002;

		#region DllImports

		[DllImport("user32.dll")]
		internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
		/// <summary>
		/// SetLastError lets a caller read the Win32 error through Marshal.GetLastWin32Error when
		/// InsertMenu returns false.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIdNewItem, string lpNewItem);
		[DllImport("user32.dll")]
		internal static extern int GetMenuItemCount(IntPtr hMenu);
		[DllImport("user32.dll")]
		internal static extern bool EnableMenuItem(IntPtr hMenu, int idEnableItem, int flags);

		#endregion DllImports

		private Form m_Window;
		private IntPtr m_SystemMenu;
		private bool m_SystemMenuInitialized;

		/// <summary>
		/// Creates a new SystemMenuHelper instance for the given window
		/// </summary>
		/// <param name="window">The Form the system menu shall be accessed</param>
		public SystemMenuHelper(Form window)
		{
			if(window == null)
				throw new ArgumentNullException("window");

			m_Window = window;
		}

		/// <summary>
		/// The menu handle is fetched once and cached; reading m_Window.Handle forces the window
		/// handle to be created if it does not exist yet.
		/// </summary>
		internal IntPtr SystemMenu
		{
			get
			{
				if (m_SystemMenuInitialized == false)
				{
					// Passing false returns the window's current menu copy so changes can be made
					// to it, rather than resetting it to the default menu.
					m_SystemMenu = GetSystemMenu(m_Window.Handle, false);
					m_SystemMenuInitialized = true;
				}
				return m_SystemMenu;
			}
		}

		internal int SystemMenuItemCount
		{
			get { return GetMenuItemCount(SystemMenu); }
		}

		/// <summary>
		/// Inserts a new menu item with the given name at the end of the System Menu
		/// </summary>
		/// <param name="name">The name of the item to be appended</param>
		/// <param name="id">The id of the menu item</param>
		/// <returns>true, if the item was inserted, false otherwise</returns>
		/// <remarks>
		/// The id parameter must be a unique number referring to the new item.
		/// </remarks>
		public bool AppendItem(string name, int id)
		{
			// Inserting by position at the current item count places the new item after the last
			// existing one.
			return InsertMenu(SystemMenu, SystemMenuItemCount, MF_BYPOSITION, id, name);
		}

		/// <summary>
		/// Appends a separator to the end of the System menu
		/// </summary>
		/// <returns>true, if the separator was appended, false otherwise</returns>
		public bool AppendSeparator() {
			// A separator takes no id or text, so zero and an empty string are passed.
			return InsertMenu(SystemMenu, SystemMenuItemCount, (MF_BYPOSITION | MF_SEPARATOR), 0, String.Empty);
		}

		/// <summary>
		/// Checks if the given Window message refers to the menu item with the given id
		/// </summary>
		/// <param name="m">A window message ref. The message must be passed as reference</param>
		/// <param name="id">The menu item id</param>
        /// <remarks>
        /// This method must be called in the overridden WndProc method of the Form owning the
        /// menu item. The message parameter must be passed by reference to allow the message
        /// to be modified.
		/// </remarks>
		public static bool IsMessageOfId(ref Message m, int id)
		{
			// Only WM_SYSCOMMAND carries a system menu item id in WParam; any other message is
			// rejected.
			if (m.Msg != WM_SYSCOMMAND)
				return false;
			return (m.WParam.ToInt32() == id);
		}

		/// <summary>
		/// Enables or disables a menu item
		/// </summary>
		/// <param name="id">The identiier of the item to be enabled/disabled</param>
		/// <param name="enable">If true, the item is enabled, if false, the item is disabled</param>
		public bool EnableMenuItem(int id, bool enable)
		{
			// Disabling uses MF_DISABLED alone, which blocks selection but does not draw the item
			// grayed.
			return EnableMenuItem(SystemMenu, id, enable ? MF_ENABLED : MF_DISABLED);
		}
	}
}
