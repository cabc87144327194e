/*
 * Exposes the metadata of a connection through a single read-only property.
 */
namespace Mivotor.Chromeleon.Data.Server
{
    internal interface IConnectionMetadataProvider
    {
        ConnectionMetadata Metadata { get; }
    }
}
