namespace Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of VersionInfoVariableResources.resx.
    /// </summary>
    internal class VersionInfoVariableResources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo.VersionInfoVariableResources", typeof(VersionInfoVariableResources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string COMMENT => ResourceManager.GetString("COMMENT", Culture);
        internal static string COMMENT_HEADER => ResourceManager.GetString("COMMENT_HEADER", Culture);
        internal static string COMPUTER_NAME => ResourceManager.GetString("COMPUTER_NAME", Culture);
        internal static string COMPUTER_NAME_HEADER => ResourceManager.GetString("COMPUTER_NAME_HEADER", Culture);
        internal static string DATA_VAULT => ResourceManager.GetString("DATA_VAULT", Culture);
        internal static string DATA_VAULT_HEADER => ResourceManager.GetString("DATA_VAULT_HEADER", Culture);
        internal static string ERR_NO_VERSION_INFO => ResourceManager.GetString("ERR_NO_VERSION_INFO", Culture);
        internal static string NAME_VERSION_INFO_CATEGORY => ResourceManager.GetString("NAME_VERSION_INFO_CATEGORY", Culture);
        internal static string NUMBER => ResourceManager.GetString("NUMBER", Culture);
        internal static string NUMBER_HEADER => ResourceManager.GetString("NUMBER_HEADER", Culture);
        internal static string OPERATOR => ResourceManager.GetString("OPERATOR", Culture);
        internal static string OPERATOR_HEADER => ResourceManager.GetString("OPERATOR_HEADER", Culture);
        internal static string TIME => ResourceManager.GetString("TIME", Culture);
        internal static string TIME_HEADER => ResourceManager.GetString("TIME_HEADER", Culture);
    }
}
