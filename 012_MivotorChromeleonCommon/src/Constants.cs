namespace Mivotor.Chromeleon.Common
{
    /// <summary>Names shared by data contracts.</summary>
    public static class Constants
    {
        /// <summary>XML namespace of the data contracts of the raw file service.</summary>
        public const string TargetNamespace = "http://www.mivotor.com/namespaces/chromeleon";
    }
}
