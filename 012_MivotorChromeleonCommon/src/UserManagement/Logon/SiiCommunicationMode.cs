namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    /// <summary>
    /// How an instrument integration talks to the instrument server.
    /// </summary>
    public enum SiiCommunicationMode
    {
        Wcf,
        Tunnel
    }
}
