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
        private class Instrument : IInstrument
        {
            internal string Device, Request, Reply;

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public string Name { get { return "Instrument"; } }
            public Uri ApplicationUri { get { return null; } }
            public string UniqueName { get { return Name; } }
            public Progress Connection { get { return Progress.Ready; } }
            public System.Collections.Generic.IEnumerable<IDevice> Devices { get { return new IDevice[0]; } }
            public void ConnectAsync(object owner) { }
            public bool Controlled { get { return true; } }
            public string UserWithControl { get { return "tester"; } }
            public ISymbolTable SymbolTable { get { return null; } }
            public void CheckControl() { }
            public void TakeControl() { }
            public void DisconnectAsync(object owner) { }
            public Mivotor.Common.Utilities.SafeBindingList<ISequenceQueueUiItem> QueueItems { get { return null; } } public bool QueueItemsReady { get { return false; } } public event EventHandler<SequenceTransitEventArgs> SequenceTransitStateChanged { add { } remove { } }
            public bool Running { get { return false; } } public Uri CurrentInjectionUri { get { return null; } } public IQueueControl QueueControl { get { return null; } } public bool SupportsFeature(InstrumentFeature feature) { return false; } public void FlushRawData() { } public event EventHandler<InjectionsChangedEventArgs> PreparingInjectionsChanged { add { } remove { } } public event EventHandler<InjectionChangedEventArgs> InjectionStarted { add { } remove { } } public event EventHandler<InjectionChangedEventArgs> InjectionEnded { add { } remove { } }
            public string ExecuteExternalDriverCommand(string deviceName, string command) { throw new NotSupportedException(); }
            public void SubscribeToExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler) { }
            public void UnsubscribeFromExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler) { }

            public string RequestExternalDriverData(string deviceName, string request)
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
            XElement request = XElement.Parse(XElement.Parse(instrument.Request).Element("CustomXML").Value);
            Assert.Equal("StartLeakCheck", (string)request.Attribute("Type"));
            Assert.Equal("Back", request.Value);

            instrument.Reply = "<Reply><Error>Busy</Error></Reply>";
            Assert.False(command.StartLeakCheck(InletLocation.Front));
        }
    }
}
