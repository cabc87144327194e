using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence
{
    /// <summary>
    /// Selects an injection of the sequence of the context by name or by number.
    /// </summary>
    internal class SelectInjectionParameterEditorControl : ByNameOrNumberParameterEditorControl
    {
        protected override void OnContextChanged()
        {
            // Without a sequence the names stay empty and numbers run up to 999.
            var names = new string[0];
            int count = 999;
            var sequence = Context.TryGetSequence();
            if (sequence != null && sequence.Injections.Count > 0)
            {
                names = sequence.Injections.Cast<Data.IInjection>().Select(injection => injection.Name).ToArray();
                count = names.Length;
            }
            SetComboBoxItems(names);
            SetNumberRange(1, count); // 1 based counting in parameters
        }
    }
}
