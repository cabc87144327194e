// Written from the callers in 038, 034 and 005: the options of the instrument method wizard.
namespace Mivotor.Chromeleon.InstrumentMethodEditor
{
    public class InstrumentMethodWizardOptions
    {
        /// <summary>What the wizard does itself when it finishes (set before it is shown).</summary>
        public InstrumentMethodWizardFinishOptions FinishOptions { get; set; }
    }
}
