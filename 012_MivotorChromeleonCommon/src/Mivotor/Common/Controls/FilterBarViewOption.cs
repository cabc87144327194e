// Written from the callers in 023 (the data navigator's filter bar).
namespace Mivotor.Common.Controls
{
    /// <summary>The views a filter bar offers: all items, the local ones, the favorites.</summary>
    public enum FilterBarViewOption
    {
        All,
        Local,
        Favorites,
    }
}
