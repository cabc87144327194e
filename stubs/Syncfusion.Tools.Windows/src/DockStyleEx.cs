// Part of the Syncfusion Tools stand-in (see Ribbon.cs): the docking of a StatusStripEx, as the plain control's DockStyle.
// The designers of the program assign it both as DockStyleEx (005's status bar) and as DockStyle (044's log form),
// so it converts to and from DockStyle.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>Where a <see cref="StatusStripEx"/> docks (the values of System.Windows.Forms.DockStyle).</summary>
    public struct DockStyleEx
    {
        public static readonly DockStyleEx None = DockStyle.None;
        public static readonly DockStyleEx Top = DockStyle.Top;
        public static readonly DockStyleEx Bottom = DockStyle.Bottom;
        public static readonly DockStyleEx Left = DockStyle.Left;
        public static readonly DockStyleEx Right = DockStyle.Right;
        public static readonly DockStyleEx Fill = DockStyle.Fill;

        private readonly DockStyle m_Value;

        private DockStyleEx(DockStyle value)
        {
            m_Value = value;
        }

        public static implicit operator DockStyleEx(DockStyle value)
        {
            return new DockStyleEx(value);
        }

        public static implicit operator DockStyle(DockStyleEx value)
        {
            return value.m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }
}
