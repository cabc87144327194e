/*
 * License feature category: client, server or Unknown; the default is ClientFeature.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public enum FeatureCategory
    {
        ClientFeature,
        ServerFeature,
        Unknown
    }
}
