/*
 * Carries an injection and a sequence together as one value.
 */
using System.Windows.Forms;

using Syncfusion.Grouping;
using Mivotor.Chromeleon.SequenceEditorControl;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// No defaults or checks, so either property may be null.
    /// </summary>
    internal class InjectionEndedInfo
    {
        public Data.IInjection Injection
        { get; set; }

        public Data.ISequence Sequence
        { get; set; }
    }
}
