namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Encapsulates the parameters to mount a StandardUser CE7 data vault.
    /// </summary>
    public class MountChromeleon7StandardDataVaultParameters : MountChromeleon7DataVaultParameters
    {}
}
