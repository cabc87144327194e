// Written from the callers in 038.
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Manages the custom variable and report columns of a grid. Shell: its members are still to be
    /// written from their callers (see 038's report).
    /// </summary>
    public class CustomColumnManager
    {
    }
}
