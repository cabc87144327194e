// Written from the caller in 005 (InstanceController registers the service).
namespace Mivotor.Chromeleon.ProcessingMethodWizards
{
    /// <summary>
    /// The service through which the shell offers its wizards (005 registers <see cref="WizardFactory"/>).
    /// No part of the program asks it for a member.
    /// </summary>
    public interface IWizardFactory
    {
    }
}
