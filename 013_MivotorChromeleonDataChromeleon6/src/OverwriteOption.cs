/*
 * Enumerates five overwrite choices: throw, skip item, overwrite, ask, cancel.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    public enum OverwriteOption
    {
        Throw,

        SkipItem,

        Overwrite,

        Ask,

        Cancel
    }
}
