/*
 * Enumerates the two environments a wizard may run in, Console and Studio.
 */
namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    public enum WizardEnvironment
    {
        Console,
        Studio,
    }
}
