namespace Mivotor.Chromeleon.Common.Sii.Tunneling
{
    /// <summary>
    /// The kind of a tunnelled <see cref="SiiMessage"/>.
    /// </summary>
    public enum MessageType
    {
        Unknown,
        Request,
        Response
    }
}
