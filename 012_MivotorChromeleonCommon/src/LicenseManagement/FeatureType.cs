/*
 * License feature kinds Flag, Count or Unknown; the default value is Flag.
 */
namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    public enum FeatureType
    {
        Flag,
        Count,
        Unknown
    }
}
