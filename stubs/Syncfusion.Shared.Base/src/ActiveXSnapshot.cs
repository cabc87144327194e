// Stand-in for Syncfusion.Windows.Forms.ActiveXSnapshot (Syncfusion.Shared.Base): only the faked mouse click
// that a grid cell renderer sends to its embedded control. The control gets the mouse down, up and click at
// the point through its own handlers (OnMouseDown, OnMouseUp, OnClick, OnMouseClick), as a real click would.
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public static class ActiveXSnapshot
    {
        public static void FakeLeftMouseClick(Control control, Point point)
        {
            if (control == null || control.IsDisposed)
            {
                return;
            }
            var args = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            Invoke(control, "OnMouseDown", args);
            Invoke(control, "OnMouseUp", args);
            Invoke(control, "OnClick", args);
            Invoke(control, "OnMouseClick", args);
        }

        private static void Invoke(Control control, string handler, object args)
        {
            MethodInfo method = control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                null, new[] { handler == "OnClick" ? typeof(System.EventArgs) : typeof(MouseEventArgs) }, null);
            if (method != null)
            {
                method.Invoke(control, new[] { args });
            }
        }
    }
}
