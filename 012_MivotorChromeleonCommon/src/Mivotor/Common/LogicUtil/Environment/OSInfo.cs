namespace Mivotor.Common.LogicUtil.Environment
{
    /// <summary>
    /// The operating system this process runs on, as servers report it to their clients.
    /// </summary>
    public static class OSInfo
    {
        /// <summary>Platform, version and service pack, e.g. "Microsoft Windows NT 10.0.17763.0".</summary>
        public static string VersionString
        {
            get { return System.Environment.OSVersion.VersionString; }
        }
    }
}
