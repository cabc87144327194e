// Written from the callers in 039 (InjectConfiguration implements it; the injection panels use it).
namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>The page that shows an injection panel (<see cref="IInjectionConfiguration"/>).</summary>
    public interface IInjectionConfigurationHost
    {
        /// <summary>Shows the injections the panel's values give in the page's preview.</summary>
        void Preview();

        /// <summary>Whether the wizard's Next button is enabled on the page.</summary>
        bool NextEnabled { get; set; }

        /// <summary>The context of the wizard.</summary>
        ISequenceWizardContext WizardContext { get; }
    }
}
