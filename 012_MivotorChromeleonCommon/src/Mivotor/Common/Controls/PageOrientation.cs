namespace Mivotor.Common.Controls
{
    /// <summary>The orientation of printed pages.</summary>
    public enum PageOrientation
    {
        Portrait,
        Landscape,
    }
}
