using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Brimerel.GCMS.Win32;

namespace Brimerel.GCMS.Xcalibur
{
    /// <summary>
    /// Member order must match the native vtable across all three groups below; adding or moving a
    /// method shifts every later slot.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("1CDECF91-4CA8-11d2-9F4E-00001C600BCF")]
    public interface IComponentInterface2
    {
        /* IExtCpnMgr members */

        // Creates a window which allows the user to view
        // the current component.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr CreateVisual(IntPtr hParent);

        // Returns a 20x20 image of a representation of
        // the component to put on the buttonbar.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr GetButtonImage();

        // Returns an OLE composite menu to use for in-
        // place activation menu merging, or zero if the
        // clicked component doesn't have a merged inplace
        // menu, and the user should get the default menu
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr GetInPlaceMenu();

        // Gets the string for a menu item with the given id
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        String GetMenuString(UInt32 id);

        // Gets the flags for a menu item with the given id
        [MethodImpl(MethodImplOptions.PreserveSig)]
        UInt32 GetMenuFlags(UInt32 id);

        // Execute the command for menu item with the given 
        // id
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void ExecuteCommand(UInt32 id);

        /* IStorage methods */

        // Initialize the object to a blank state
        void New();

        // Open the object from the storage
        void Open([MarshalAs(UnmanagedType.Interface)] IStorage storage);

        // Save the object to the storage
        void Save([MarshalAs(UnmanagedType.Interface)] IStorage storage);

        // Returns true if object has been modified since last save.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        bool IsModified();

        // Returns whether the object can be saved to storage or not.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        bool CanBeSaved();

        // Returns true if it is OK to pass the window messages
        // to the component for pre-translation, false if messages
        // are being sent in raw. msg contains the message code
        // and action any required info (eg key code) that was
        // filled in by PreTranslateMessage. Currently the only
        // message that is pre translated is KEYDOWN.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        bool CompPreTranslate([MarshalAs(UnmanagedType.Struct)] ref Message msg);

        /* IPrintable */
		
        // Print the specified page to the specified DC.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void Print(IntPtr hDC, [MarshalAs(UnmanagedType.Struct)] ref Rectangle rect, int pageNumber);

        // Return the number of pages in the object.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int PageCount();

        // Return true if the object can currently be printed.
        [MethodImpl(MethodImplOptions.PreserveSig)]
        bool CanBePrinted();
    }
}
