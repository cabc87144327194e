// Written from the caller in 005 (InstanceController registers it as IWizardFactory).
namespace Mivotor.Chromeleon.ProcessingMethodWizards
{
    /// <summary>The shell's wizard service (<see cref="IWizardFactory"/>).</summary>
    public class WizardFactory : IWizardFactory
    {
    }
}
