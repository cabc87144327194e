namespace Mivotor.Chromeleon.Common
{
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Turns the logon data handed to a started program into XML and back.
    /// </summary>
    public static class PersistUnencryptedData
    {
        private const string ElementName = "LogonUserData";

        public static string SerializeUserData(LogonUserData userData)
        {
            return CmDataWriter.SerializeObjectToString(ElementName, userData);
        }

        public static LogonUserData DeserializeXml(string xml)
        {
            return CmDataReader.DeserializeObjectFromString<LogonUserData>(ElementName, xml, true, new[] { typeof(LogonUserData) });
        }
    }
}
