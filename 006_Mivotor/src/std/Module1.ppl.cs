/*
 * Defines two native-layout structs whose only members are static methods. Each method forwards
 * both struct pointers unchanged to Module1.og or Module1.pc and adds no logic of its own.
 */
namespace std
{
  // TYPE: cppstruct
  [
    Microsoft.VisualC.MiscellaneousBits(64),
    System.Runtime.CompilerServices.NativeCppClass,
    Microsoft.VisualC.DebugInfoInPDB
  ]
  unsafe internal struct NativeValueSlotA
  {
    [System.Runtime.CompilerServices.SpecialName]
    public static void AssignSlot([System.Runtime.InteropServices.In] NativeValueSlotA* _This, NativeValueSlotA* rv)
    {
        global::Module1.og(_This, rv);
    }
  }
}

namespace std
{
  // TYPE: cppstruct
  [
    Microsoft.VisualC.MiscellaneousBits(64),
    System.Runtime.CompilerServices.NativeCppClass,
    Microsoft.VisualC.DebugInfoInPDB
  ]
  unsafe internal struct NativeValueSlotB
  {
    [System.Runtime.CompilerServices.SpecialName]
    public static void CopySlot([System.Runtime.InteropServices.In] NativeValueSlotB* _This, NativeValueSlotB* rv)
    {
        // Same shape as AssignSlot, but it forwards to pc instead of og.
        global::Module1.pc(_This, rv);
    }
  }
}
