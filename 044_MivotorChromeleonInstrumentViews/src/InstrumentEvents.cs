/*
 * Holds two string constants, each equal to its own name, for use as shared identifiers in the
 * instrument views code.
 */
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Instruments.Client;
using System.Windows.Forms;
using Mivotor.Chromeleon.InstrumentViews;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class  InstrumentEvents
    {
        public const string InstrumentNodeSelected = "InstrumentNodeSelected";
        public const string RebuildInstrumentView = "RebuildInstrumentView";
    }
}
