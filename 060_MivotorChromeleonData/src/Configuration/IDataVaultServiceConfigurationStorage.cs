/*
 * Stores data vault service configuration as XML documents per user level, through two parallel
 * sets of members, one plain and one suffixed with 70. It also lists legacy data vault names for a
 * user level.
 */
using System.Collections.Generic;
using System.Xml;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Configuration
{
    internal interface IDataVaultServiceConfigurationStorage
    {
        bool FileExists(DataSourceUserLevel userLevel);
        XmlDocument LoadDocument(DataSourceUserLevel userLevel);
        void SaveDocument(XmlDocument document, DataSourceUserLevel userLevel);

        bool FileExists70(DataSourceUserLevel userLevel);
        XmlDocument LoadDocument70(DataSourceUserLevel userLevel);
        void SaveDocument70(XmlDocument document, DataSourceUserLevel userLevel);

        ICollection<string> GetLegacyDataVaultNames(DataSourceUserLevel userLevel);
    }
}
