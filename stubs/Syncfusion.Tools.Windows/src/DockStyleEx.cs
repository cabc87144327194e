// Part of the Syncfusion Tools stand-in (see Ribbon.cs): the docking of a StatusStripEx, as the plain control's DockStyle.
namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>Where a <see cref="StatusStripEx"/> docks (the values of System.Windows.Forms.DockStyle).</summary>
    public enum DockStyleEx
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
        Fill,
    }
}
