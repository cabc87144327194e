using System.IO;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.OpenFiles
{
    /// <summary>
    /// File entity for unknown type of file, only provide access as generic, reading only bytes
    /// </summary>
    internal class UnknownFile : FileEntity
    {
        /// <summary>
        /// Adds no behaviour; the file is served only as raw bytes through the FileEntity base.
        /// </summary>
        public UnknownFile(InstalledDatasource datasource, FileIdentification file,  string fullName, FileStream stream = null)
            : base(datasource, file, fullName, stream)
        {
        }
    }
}
