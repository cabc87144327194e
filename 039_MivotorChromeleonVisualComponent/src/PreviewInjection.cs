// Written from the callers in 039 (PreviewInjectionList's columns, SequenceWizardContext.ApplySampleList).
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// An injection of the wizard's preview (<see cref="PreviewSequence"/>): it has no parent and is never
    /// saved; its browsable properties are the preview's columns.
    /// </summary>
    internal class PreviewInjection : Injection
    {
        public PreviewInjection(string name) : base(name)
        {
        }
    }
}
