
namespace Mivotor.Chromeleon.Data
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// This class implements the mapping of a Chromeleon 6.90 data folder
    /// on a SQL Server 2005 database.
    /// </summary>
    internal class FolderMapper : SecurableItemMapper
    {
        //---------------------------------------------------------------------
        public FolderMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(ISubFolder))
        {
        }
    }
}
