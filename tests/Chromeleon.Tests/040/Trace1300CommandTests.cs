/*
 * Checks that the leak check command sends its request to the instrument under the GC device's
 * name and reports success only for a Success reply. The instrument class records the device and
 * request of its last call and returns a preset reply. The request is XML whose CustomXML element
 * carries a second XML document as text, so the test parses it twice.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using Brimerel.GCMS.GC;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers;
using Mivotor.Common.Utilities;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Tests
{
    /// <summary>The Trace 1300 task commands, as the GC's dialogs call them: requests to the driver of the GC device.</summary>
    public class Trace1300CommandTests
    {
        private class Instrument : InstrumentStandIn
        {
            /// <summary>
            /// The last device name and request seen, and the reply to return next; the test sets
            /// Reply before each call.
            /// </summary>
            internal string Device, Request, Reply;

            internal Instrument() : base(null, "Instrument") { }

            public override string RequestExternalDriverData(string deviceName, string request)
            {
                Device = deviceName;
                Request = request;
                return Reply;
            }
        }

        private class GC : ISymbol
        {
            public string Name { get { return "GC"; } }
            public SymbolType Type { get { return SymbolType.Device; } }
            public System.Collections.Generic.IEnumerable<ISymbol> Children { get { return new ISymbol[0]; } }
            public ISymbol Child(string name) { return null; }
        }

        [Fact]
        public void ALeakCheckStartGoesToTheGCsDriverAndSucceedsOnlyWhenTheDriverAnswersSuccess()
        {
            var instrument = new Instrument { Reply = "<Reply><Success /></Reply>" };
            var command = new LeakCheckCommand(instrument, new GC());

            Assert.True(command.StartLeakCheck(InletLocation.Back));
            Assert.Equal("GC", instrument.Device);
            // The inner document's Type attribute names the task, and its text is the inlet
            // location.
            XElement request = XElement.Parse(XElement.Parse(instrument.Request).Element("CustomXML").Value);
            Assert.Equal("StartLeakCheck", (string)request.Attribute("Type"));
            Assert.Equal("Back", request.Value);

            // An Error reply makes the same command return false.
            instrument.Reply = "<Reply><Error>Busy</Error></Reply>";
            Assert.False(command.StartLeakCheck(InletLocation.Front));
        }
    }
}
