/*
 * Collects Win32 numeric constants, flag enums and interop structures in one static class so that
 * P/Invoke callers can share them; nothing here runs code. Values are grouped by the API family
 * they feed: window messages and styles, shell file operations and folder browsing, hooks, tokens,
 * LSA policy and the service control manager. Several values are built from others by addition or
 * bitwise OR, so changing a base constant shifts every value derived from it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Mivotor.Common
{
	internal static class NativeConstants
	{
		/// <summary>
		/// Profile-type bits; PT_LOCAL is zero, so it is what remains when none of the other bits
		/// is set.
		/// </summary>
		public const uint PT_LOCAL					= 0x00;
		public const uint PT_TEMPORARY				= 0x01;
		public const uint PT_ROAMING				= 0x02;
		public const uint PT_MANDATORY				= 0x04;
		/// <summary>
		/// Win32 return codes; 0xea is 234 decimal, the code for a buffer too small to hold all of
		/// the data.
		/// </summary>
		public const uint ERROR_SUCCESS				= 0x00;
		public const uint ERROR_MORE_DATA			= 0xea;

		/// <summary>
		/// Window messages, styles and ShowWindow/SetWindowPos arguments are typed int to match
		/// Message.Msg in a WndProc override.
		/// </summary>
		public const int WM_PAINT					= 0x000F;
		/// <summary>
		/// 0x8000000 equals 0x08000000, the extended style that keeps a window from being activated
		/// when it is clicked.
		/// </summary>
		public const int WS_EX_NOACTIVATE			= 0x8000000;
		public const int SWP_NOSIZE					= 0x0001;
		public const int SW_HIDE					= 0;
		public const int SW_SHOWNORMAL				= 1;
		public const int SW_SHOWNA					= 8;
		public const int WA_INACTIVE				= 0;
		public const int WM_ACTIVATEAPP				= 0x001C;
		public const int WM_WINDOWPOSCHANGING		= 0x0046;
		public const int WM_MOUSEACTIVATE			= 0x0021;
		/// <summary>
		/// Return values for WM_MOUSEACTIVATE; the EAT form also discards the mouse message that
		/// caused the activation.
		/// </summary>
		public const int MA_NOACTIVATE				= 3;
		public const int MA_NOACTIVATEANDEAT		= 4;
		public const int WM_NCACTIVATE				= 0x0086;
		/// <summary>
		/// 0x00100 is 0x100; the extra leading zero does not change the value.
		/// </summary>
		public const int WM_KEYDOWN					= 0x00100;
		public const int WM_NOTIFY					= 0x004E;
		public const int WM_COMMAND					= 0x0111;
		public const int WM_USER					= 0x0400;
		/// <summary>
		/// Offset for messages reflected back to a control: 0x0400 + 0x1C00 gives 0x2000.
		/// </summary>
		public const int WM_REFLECT					= WM_USER + 0x1C00;
		public const int WM_LBUTTONUP				= 0x0202;
		public const int WM_DESTROY					= 0x0002;
		public const int WM_ACTIVATE				= 0x0006;
		public const int WM_CUT						= 0x0300;
		public const int WM_COPY					= 0x0301;
		public const int WM_PASTE					= 0x0302;
		public const int WM_DRAWCLIPBOARD			= 0x0308;
		public const int WM_CHANGECBCHAIN			= 0x030D;
		/// <summary>
		/// GlobalAlloc flags; GMEM_FIXED is zero, so it applies whenever GMEM_MOVEABLE is not set,
		/// and GMEM_ZEROINIT can be ORed with either.
		/// </summary>
		public const int GMEM_FIXED					= 0x0;
		public const int GMEM_MOVEABLE				= 0x2;
		public const int GMEM_ZEROINIT				= 0x40;
		/// <summary>
		/// AnimateWindow flags meant to be ORed, e.g. AW_SLIDE | AW_HOR_POSITIVE gives 0x00040001
		/// for a left-to-right slide.
		/// </summary>
		public const int AW_ACTIVATE				= 0x00020000;
		public const int AW_BLEND					= 0x00080000;
		public const int AW_CENTER					= 0x00000010;
		public const int AW_HIDE					= 0x00010000;
		public const int AW_HOR_NEGATIVE			= 0x00000002;
		public const int AW_HOR_POSITIVE			= 0x00000001;
		public const int AW_SLIDE					= 0x00040000;
		public const int AW_VER_NEGATIVE			= 0x00000008;
		public const int AW_VER_POSITIVE			= 0x00000004;
		/// <summary>
		/// Negative index passed to GetWindowLong/SetWindowLong to reach the style bits, such as
		/// WS_VSCROLL and WS_HSCROLL.
		/// </summary>
		public const int GWL_STYLE					= -16;
		public const int WS_VSCROLL					= 0x00200000;
		public const int WS_HSCROLL					= 0x00100000;
		public const int WM_COPYDATA				= 0x004A;
		public const int WM_MOUSEMOVE				= 0x0200;
		public const int WM_MOUSEWHEEL				= 0x020A;
		public const int WM_MOUSEHOVER				= 0x02A1;
		public const int WM_MOUSELEAVE				= 0x02A3;
		public const int WM_PARENTNOTIFY			= 0x0210;
		public const int WM_LBUTTONDOWN				= 0x0201;
		public const int WM_RBUTTONDOWN				= 0x0204;
		/// <summary>
		/// Combo-box message that returns the zero-based index of the selected item.
		/// </summary>
		public const int CB_GETCURSEL				= 0x147;
		public const int LVM_FIRST					= 0x1000;
		/// <summary>
		/// List-view messages as offsets from LVM_FIRST: 0x1000 + 31 = 0x101F and 0x1000 + 76 =
		/// 0x104C.
		/// </summary>
		public const int LVM_GETHEADER				= LVM_FIRST + 31;
		public const int LVM_SETITEM				= LVM_FIRST + 76;

		public const int HDM_FIRST					= 0x1200;
		/// <summary>
		/// Header-control messages: HDM_HITTEST = 0x1206, HDM_GETITEM = 0x120B and HDM_SETITEM =
		/// 0x120C.
		/// </summary>
		public const int HDM_HITTEST				= (HDM_FIRST + 6);
		public const int HDM_GETITEM				= (HDM_FIRST + 11);
		public const int HDM_SETITEM				= (HDM_FIRST + 12);

		/// <summary>
		/// Header-item mask bits that say which fields GETITEM and SETITEM read or write; they
		/// combine, e.g. HDI_TEXT | HDI_FORMAT = 0x6.
		/// </summary>
		public const int HDI_WIDTH					= 0x0001;
		public const int HDI_TEXT					= 0x0002;
		public const int HDI_FORMAT					= 0x0004;
		public const int HDI_BITMAP					= 0x0010;
		public const int HDI_IMAGE					= 0x0020;

		/// <summary>
		/// Header format flags. HDF_LEFT is zero and HDF_JUSTIFYMASK (0x3) covers the alignment
		/// bits, so alignment is changed by clearing the mask and ORing in one value; the sort
		/// flags choose the arrow drawn in the header.
		/// </summary>
		public const int HDF_LEFT					= 0x0000;
		public const int HDF_RIGHT					= 0x0001;
		public const int HDF_CENTER					= 0x0002;
		public const int HDF_JUSTIFYMASK			= 0x0003;
		public const int HDF_RTLREADING				= 0x0004;
		public const int HDF_STRING					= 0x4000;
		public const int HDF_BITMAP					= 0x2000;
		public const int HDF_BITMAP_ON_RIGHT		= 0x1000;
		public const int HDF_IMAGE					= 0x0800;
		public const int HDF_SORTUP					= 0x0400;
		public const int HDF_SORTDOWN				= 0x0200;

		/// <summary>
		/// Operation codes for SHFileOperation; a call uses exactly one code, unlike the FOF_ flags
		/// below.
		/// </summary>
		public const uint FO_MOVE					= 0x0001;
		public const uint FO_COPY					= 0x0002;
		public const uint FO_DELETE					= 0x0003;
		public const uint FO_RENAME					= 0x0004;

		/// <summary>
		/// SHFileOperation option flags, typed ushort because that structure's flag field is 16
		/// bits wide; they are ORed, e.g. FOF_SILENT | FOF_NOCONFIRMATION = 0x0014.
		/// </summary>
		public const ushort FOF_MULTIDESTFILES		= 0x0001;
		public const ushort FOF_CONFIRMMOUSE		= 0x0002;
		public const ushort FOF_SILENT				= 0x0004;
		public const ushort FOF_RENAMEONCOLLISION	= 0x0008;
		public const ushort FOF_NOCONFIRMATION		= 0x0010;
		public const ushort FOF_WANTMAPPINGHANDLE	= 0x0020;
		public const ushort FOF_ALLOWUNDO			= 0x0040;
		public const ushort FOF_FILESONLY			= 0x0080;
		public const ushort FOF_SIMPLEPROGRESS		= 0x0100;
		public const ushort FOF_NOCONFIRMMKDIR		= 0x0200;
		public const ushort FOF_NOERRORUI			= 0x0400;
		public const ushort FOF_NOCOPYSECURITYATTRIBS = 0x0800;
		public const ushort FOF_NORECURSION			= 0x1000;
		public const ushort FOF_NO_CONNECTED_ELEMENTS = 0x2000;
		public const ushort FOF_WANTNUKEWARNING		= 0x4000;
		public const ushort FOF_NORECURSEREPARSE	= 0x8000;

		/// <summary>
		/// SHGetFileInfo inputs; SHGFI_LARGEICON is zero, so a large icon comes back unless
		/// SHGFI_SMALLICON is ORed in with SHGFI_ICON.
		/// </summary>
		public const int FILE_ATTRIBUTE_NORMAL		= 0x80;
		public const uint SHGFI_ICON				= 0x000000100;
		public const uint SHGFI_LARGEICON			= 0x000000000;
		public const uint SHGFI_SMALLICON			= 0x000000001;

		/// <summary>
		/// Notifications sent to a folder-browser callback; the A/W pairs are the ANSI and Unicode
		/// forms.
		/// </summary>
		public const int BFFM_INITIALIZED			= 1;
		public const int BFFM_SELCHANGED			= 2;
		public const int BFFM_VALIDATEFAILEDA		= 3;
		public const int BFFM_VALIDATEFAILEDW		= 4;
		public const int BFFM_IUNKNOWN				= 5;

		/// <summary>
		/// Messages the callback sends back to the browser dialog, numbered upward from WM_USER +
		/// 100 (0x400 + 0x64 = 0x464).
		/// </summary>
		public const int BFFM_SETSTATUSTEXTA		= 0x464;
		public const int BFFM_ENABLEOK				= 0x465;
		public const int BFFM_SETSELECTIONA			= 0x466;
		public const int BFFM_SETSELECTIONW			= 0x467;
		public const int BFFM_SETSTATUSTEXTW		= 0x468;
		public const int BFFM_SETOKTEXT				= 0x469;
		public const int BFFM_SETEXPANDED			= 0x46a;

		/// <summary>
		/// Folder-browser option bits, ORed into a single uint.
		/// </summary>
		public const uint BIF_RETURNONLYFSDIRS		= 0x00000001;
		public const uint BIF_DONTGOBELOWDOMAIN		= 0x00000002;
		public const uint BIF_STATUSTEXT			= 0x00000004;
		public const uint BIF_RETURNFSANCESTORS		= 0x00000008;
		public const uint BIF_EDITBOX				= 0x00000010;
		public const uint BIF_VALIDATE				= 0x00000020;
		public const uint BIF_NEWDIALOGSTYLE		= 0x00000040;
		/// <summary>
		/// Shorthand for the new dialog style with an edit box: 0x40 | 0x10 = 0x50.
		/// </summary>
		public const uint BIF_USENEWUI				= (BIF_NEWDIALOGSTYLE | BIF_EDITBOX);
		public const uint BIF_BROWSEINCLUDEURLS		= 0x00000080;
		public const uint BIF_UAHINT				= 0x00000100;
		public const uint BIF_NONEWFOLDERBUTTON		= 0x00000200;
		public const uint BIF_NOTRANSLATETARGETS	= 0x00000400;
		public const uint BIF_BROWSEFORCOMPUTER		= 0x00001000;
		public const uint BIF_BROWSEFORPRINTER		= 0x00002000;
		public const uint BIF_BROWSEINCLUDEFILES	= 0x00004000;
		public const uint BIF_SHAREABLE				= 0x00008000;

		/// <summary>
		/// SetMapMode mode in which the x and y axes scale independently.
		/// </summary>
		public const int MM_ANISOTROPIC				= 8;

		/// <summary>
		/// FlashWindowEx flags; FLASHW_ALL is 1 | 2 = 3, and FLASHW_TIMERNOFG is 8 | 4 = 0xC, so it
		/// includes the timer bit.
		/// </summary>
		public const uint FLASHW_STOP				= 0;
		public const uint FLASHW_CAPTION			= (1 << 0);
		public const uint FLASHW_TRAY				= (1 << 1);
		public const uint FLASHW_ALL				= (FLASHW_CAPTION | FLASHW_TRAY);
		public const uint FLASHW_TIMER				= (1 << 2);
		public const uint FLASHW_TIMERNOFG			= (1 << 3 | FLASHW_TIMER);

		/// <summary>
		/// Hook identifiers for SetWindowsHookEx; the _LL entries are the low-level keyboard and
		/// mouse hooks.
		/// </summary>
		public const int WH_JOURNALRECORD = 0;
		public const int WH_JOURNALPLAYBACK = 1;
		public const int WH_KEYBOARD = 2;
		public const int WH_GETMESSAGE = 3;
		public const int WH_CALLWNDPROC = 4;
		public const int WH_CBT = 5;
		public const int WH_SYSMSGFILTER = 6;
		public const int WH_MOUSE = 7;
		public const int WH_HARDWARE = 8;
		public const int WH_DEBUG = 9;
		public const int WH_SHELL = 10;
		public const int WH_FOREGROUNDIDLE = 11;
		public const int WH_CALLWNDPROCRET = 12;
		public const int WH_KEYBOARD_LL = 13;
		public const int WH_MOUSE_LL = 14;

		/// <summary>
		/// Hook code telling the callback to process the message.
		/// </summary>
		public const int HC_ACTION = 0;

		/// <summary>
		/// Access rights requested when opening a process or thread token.
		/// </summary>
		public const uint STANDARD_RIGHTS_REQUIRED	= 0x000F0000;
		public const uint TOKEN_ASSIGN_PRIMARY		= 0x00000001;
		public const uint TOKEN_DUPLICATE			= 0x00000002;
		public const uint TOKEN_IMPERSONATE			= 0x00000004;
		public const uint TOKEN_QUERY				= 0x00000008;
		public const uint TOKEN_QUERY_SOURCE		= 0x00000010;
		public const uint TOKEN_ADJUST_PRIVILEGES	= 0x00000020;
		public const uint TOKEN_ADJUST_GROUPS		= 0x00000040;
		public const uint TOKEN_ADJUST_DEFAULT		= 0x00000080;
		public const uint TOKEN_ADJUST_SESSIONID	= 0x00000100;

		/// <summary>
		/// Combined token rights: 0xF0000 | 0xFF = 0x000F00FF; TOKEN_ADJUST_SESSIONID is not part
		/// of this mask.
		/// </summary>
		public const uint TOKEN_ALL_ACCESS_P = (
			STANDARD_RIGHTS_REQUIRED		|
			TOKEN_ASSIGN_PRIMARY			|
			TOKEN_DUPLICATE					|
			TOKEN_IMPERSONATE				|
			TOKEN_QUERY						|
			TOKEN_QUERY_SOURCE				|
			TOKEN_ADJUST_PRIVILEGES			|
			TOKEN_ADJUST_GROUPS				| 
			TOKEN_ADJUST_DEFAULT);

		public const int NO_ERROR = 0;
		/// <summary>
		/// 0x7a is 122 decimal, returned when an output buffer is too small.
		/// </summary>
		public const int ERROR_INSUFFICIENT_BUFFER = 0x7a;

		#region Nested type: AccessMask

		/// <summary>
		/// StandardRightsRequired equals Delete | ReadControl | WriteDac | WriteOwner (0x10000 +
		/// 0x20000 + 0x40000 + 0x80000 = 0xF0000), and the three StandardRights aliases all equal
		/// ReadControl.
		/// </summary>
		[Flags]
		public enum AccessMask : uint
		{
			Delete							= 0x00010000,
			ReadControl						= 0x00020000,
			WriteDac						= 0x00040000,
			WriteOwner						= 0x00080000,
			StandardRightsRequired			= 0x000f0000,
			StandardRightsRead				= ReadControl,
			StandardRightsWrite				= ReadControl,
			StandardRightsExecute			= ReadControl,
			AccessSystemSecurity			= 0x01000000,
		}

		#endregion

		#region Nested type: LSA_AccessPolicy

		/// <summary>
		/// LSA policy access bits, one bit per member, ORed to form the access mask for opening a
		/// policy; the underlying type is long.
		/// </summary>
		public enum LSA_AccessPolicy : long
		{
			POLICY_VIEW_LOCAL_INFORMATION	= 0x00000001L,
			POLICY_VIEW_AUDIT_INFORMATION	= 0x00000002L,
			POLICY_GET_PRIVATE_INFORMATION  = 0x00000004L,
			POLICY_TRUST_ADMIN				= 0x00000008L,
			POLICY_CREATE_ACCOUNT			= 0x00000010L,
			POLICY_CREATE_SECRET			= 0x00000020L,
			POLICY_CREATE_PRIVILEGE			= 0x00000040L,
			POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
			POLICY_SET_AUDIT_REQUIREMENTS	= 0x00000100L,
			POLICY_AUDIT_LOG_ADMIN			= 0x00000200L,
			POLICY_SERVER_ADMIN				= 0x00000400L,
			POLICY_LOOKUP_NAMES				= 0x00000800L,
			POLICY_NOTIFICATION				= 0x00001000L,
		}

		#endregion

		#region Nested type: LSA_OBJECT_ATTRIBUTES

		/// <summary>
		/// A C# struct is laid out sequentially by default, so the field order here must match the
		/// native object-attributes record.
		/// </summary>
		public struct LSA_OBJECT_ATTRIBUTES
		{
			public int Length;
			public IntPtr RootDirectory;
			public LSA_UNICODE_STRING ObjectName;
			public uint Attributes;
			public IntPtr SecurityDescriptor;
			public IntPtr SecurityQualityOfService;
		};

		#endregion

		#region Nested type: LSA_UNICODE_STRING

		/// <summary>
		/// Counted UTF-16 string: Length and MaximumLength are byte counts, not character counts,
		/// so "ab" has Length 4, and Buffer need not be null-terminated.
		/// </summary>
		public struct LSA_UNICODE_STRING
		{
			public UInt16 Length;
			public UInt16 MaximumLength;
			public IntPtr Buffer;
		}

		#endregion

		#region Nested type: SID_NAME_USE

		/// <summary>
		/// Account kinds from SID lookups; numbering starts at 1, so SidTypeComputer is 9.
		/// </summary>
		public enum SID_NAME_USE
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer
		}

		#endregion

		#region Nested type: ScmAccess

		/// <summary>
		/// Service control manager rights; ScManagerAllAccess is 0xF0000 | 0x3F = 0xF003F.
		/// </summary>
		[Flags]
		public enum ScmAccess : uint
		{
			StandardRightsRequired		= 0xf0000,
			ScManagerConnect			= 0x0001,
			ScManagerCreateService		= 0x0002,
			ScManagerEnumerateService	= 0x0004,
			ScManagerLock				= 0x0008,
			ScManagerQueryLockStatus	= 0x0010,
			ScManagerModifyBootConfig	= 0x0020,
			ScManagerAllAccess			= StandardRightsRequired | ScManagerConnect | ScManagerCreateService | ScManagerEnumerateService | ScManagerLock | ScManagerQueryLockStatus | ScManagerModifyBootConfig,
		}

		#endregion

		#region Nested type: SecurityDescriptor

		/// <summary>
		/// Security descriptor layout: two bytes and a 16-bit control word, then pointers to the
		/// owner and group SIDs and to the two ACLs; sequential layout pads before the first
		/// pointer.
		/// </summary>
		public struct SecurityDescriptor
		{
			public byte revision;
			public byte size;
			public short control;
			public IntPtr owner;
			public IntPtr group;
			public IntPtr sacl;
			public IntPtr dacl;
		}

		#endregion

		#region Nested type: ServiceAccess

		/// <summary>
		/// Per-service rights. Members may name members declared later, such as ReadControl,
		/// because enum values do not depend on order. ServiceAllAccess is 0xF0000 | 0x1FF =
		/// 0xF01FF, GenericRead is 0x2008D, GenericWrite is 0x20002 and GenericExecute is 0x20170.
		/// </summary>
		[Flags]
		public enum ServiceAccess : uint
		{
			ServiceQueryConfig			= 0x0001,
			ServiceChangeConfig			= 0x0002,
			ServiceQueryStatus			= 0x0004,
			ServiceEnumerateDependents	= 0x0008,
			ServiceStart				= 0x0010,
			ServiceStop					= 0x0020,
			ServicePauseContinue		= 0x0040,
			ServiceInterrogate			= 0x0080,
			ServiceUserDefinedControl	= 0x0100,

			/// <summary>
			/// STANDARD_RIGHTS_REQUIRED comes from the enclosing class; it is a uint constant, so
			/// it fits this uint enum without a cast.
			/// </summary>
			ServiceAllAccess = 
				(
					STANDARD_RIGHTS_REQUIRED	|
					ServiceQueryConfig			| 
					ServiceChangeConfig			|
					ServiceQueryStatus			| 
					ServiceEnumerateDependents	| 
					ServiceStart				|
					ServiceStop					|
					ServicePauseContinue		| 
					ServiceInterrogate			| 
					ServiceUserDefinedControl
				),
			
			GenericRead = 
				(
					ReadControl					|
					ServiceQueryConfig			|
					ServiceQueryStatus			|
					ServiceInterrogate			|
					ServiceEnumerateDependents
				),
			
			GenericWrite =
				(
					ReadControl					|
					ServiceChangeConfig
				),
			
			GenericExecute =
				(
					ReadControl					|
					ServiceStart				|
					ServiceStop					|
					ServicePauseContinue		|
					ServiceUserDefinedControl
				),
			
			AccessSystemSecurity		= 0x01000000,
			Delete						= 0x00010000,
			ReadControl					= 0x00020000,
			WriteDac					= 0x00040000,
			WriteOwner					= 0x00080000,
		}

		#endregion

		#region Nested type: ServiceError

		/// <summary>
		/// Error-control levels that tell the system how to react when the service fails to start.
		/// </summary>
		public enum ServiceError
		{
			ServiceErrorIgnore	= 0x00000000,
			ServiceErrorNormal	= 0x00000001,
			ServiceErrorSevere	= 0x00000002,
			ServiceErrorCritical = 0x00000003,
		}

		#endregion

		#region Nested type: ServiceParameter

		public enum ServiceParameter : uint
		{
			/// <summary>
			/// Passed to a configuration change call to leave that setting as it is.
			/// </summary>
			ServiceNoChange = 0xFFFFFFFF
		}

		#endregion

		#region Nested type: ServiceStart

		/// <summary>
		/// Start types; ServiceDemandStart (3) means the service starts only when requested.
		/// </summary>
		public enum ServiceStart : uint
		{
			ServiceBootStart	= 0x00000000,
			ServiceSystemStart	= 0x00000001,
			ServiceAutoStart	= 0x00000002,
			ServiceDemandStart	= 0x00000003,
			ServiceDisabled		= 0x00000004
		}

		#endregion

		#region Nested type: ServiceType

		/// <summary>
		/// Service type bits; ServiceInteractiveProcess is ORed with one of the Win32 process
		/// types.
		/// </summary>
		[Flags]
		public enum ServiceType : uint
		{
			ServiceKernelDriver			= 0x00000001,
			ServiceFileSystemDriver		= 0x00000002,
			ServiceWin32OwnProcess		= 0x00000010,
			ServiceWin32ShareProcess	= 0x00000020,
			ServiceInteractiveProcess	= 0x00000100,
		}

		#endregion

		#region Nested type: QueryServiceConfiguration

		/// <summary>
		/// Declared as a class, so it marshals as a pointer to a buffer. Field order and the
		/// U4/LPWStr markings must match the native configuration record, and each string is read
		/// from a UTF-16 pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class QueryServiceConfiguration
		{
			[MarshalAs(UnmanagedType.U4)]
			public uint dwServiceType;
			
			[MarshalAs(UnmanagedType.U4)]
			public uint dwStartType;
			[MarshalAs(UnmanagedType.U4)]
			public uint dwErrorControl;
			
			[MarshalAs(UnmanagedType.LPWStr)]
			public String lpBinaryPathName;
			
			[MarshalAs(UnmanagedType.LPWStr)]
			public String lpLoadOrderGroup;
			
			[MarshalAs(UnmanagedType.U4)]
			public UInt32 dwTagID;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String lpDependencies;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String lpServiceStartName;

			[MarshalAs(UnmanagedType.LPWStr)]
			public String lpDisplayName;
		}

		#endregion

	}
}
