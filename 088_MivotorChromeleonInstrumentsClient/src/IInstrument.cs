// Namespace Mivotor.Chromeleon.Instruments.Client: the client's view of one instrument.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public partial interface IInstrument : INotifyPropertyChanged, IOnlineControl, IConnectable
    {
        string Name { get; }

        /// <summary>The name that tells the instrument apart from those of other servers.</summary>
        string UniqueName { get; }

        /// <summary>The instrument's devices (from its symbol table once connected).</summary>
        IEnumerable<IDevice> Devices { get; }

        /// <summary>The instrument's application URI (cm-instrument://server/instrument).</summary>
        Uri ApplicationUri { get; }

        /// <summary>Whether this client has control of the instrument.</summary>
        bool Controlled { get; }

        /// <summary>The user controlling the instrument, empty when nobody does.</summary>
        string UserWithControl { get; }

        ISymbolTable SymbolTable { get; }

        /// <summary>Throws MissingPrivilegeException when the user may not take control.</summary>
        void CheckControl();

        void TakeControl();

        /// <summary>Sends a request to the driver of the device and returns its answer.</summary>
        string RequestExternalDriverData(string deviceName, string request);

        string ExecuteExternalDriverCommand(string deviceName, string command);

        /// <summary>Starts a connection to the instrument held by the owner; Connection reports its progress.</summary>
        void ConnectAsync(object owner);

        /// <summary>Ends the connection the owner holds to the instrument.</summary>
        void DisconnectAsync(object owner);

        /// <summary>Raised when a queued sequence moves between its vault and the instrument.</summary>
        event EventHandler<SequenceTransitEventArgs> SequenceTransitStateChanged;
    }

    /// <summary>Online control of an instrument: driver data updates.</summary>
    public interface IOnlineControl
    {
        void SubscribeToExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler);

        void UnsubscribeFromExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler);
    }

    /// <summary>What can be connected to (an instrument): how far this client's connection has come.</summary>
    public interface IConnectable
    {
        /// <summary>How far this client's connection to the instrument has come.</summary>
        Progress Connection { get; }
    }

    /// <summary>Names of the IInstrument properties in PropertyChanged.</summary>
    public static class InstrumentPropertyNames
    {
        public const string Controlled = "Controlled";
        public const string UserWithControl = "UserWithControl";
        public const string Connection = "Connection";
        public const string RunState = "RunState";
        public const string Consumables = "Consumables";
        public const string SymbolTable = "SymbolTable";
        public const string Running = "Running";
    }

    /// <summary>What a connection to an instrument must have reached before it counts as made.</summary>
    public enum ConnectionRequirements
    {
        /// <summary>The instrument's symbol table is read, with its online values.</summary>
        SymbolTableRead,

        /// <summary>The instrument's queue is read (QueueItemsReady).</summary>
        Queue,

        /// <summary>The symbol table and the queue are read.</summary>
        Full,
    }

    /// <summary>What a screen needs of the instrument it is connected to.</summary>
    [Flags]
    public enum ConnectionDemands
    {
        None = 0,
        /// <summary>The user's profile of the instrument (its panels and settings) is read.</summary>
        Profile = 1,
        /// <summary>The instrument's queue and run are watched (injection ends, symbol values).</summary>
        Monitoring = 2,
    }

    /// <summary>The state of the client's connection to an instrument.</summary>
    public enum Progress
    {
        None,
        Offline,
        Ready,
        /// <summary>The connection (or a search of the instrument's audit trail) has started.</summary>
        Started,
        /// <summary>The instrument could not be reached.</summary>
        NotConnected,
        Cancelled,
    }

    /// <summary>An instrument refused or failed an operation.</summary>
    public class InstrumentException : Exception
    {
        public InstrumentException(string message) : base(message)
        {
        }
    }

    /// <summary>The driver gave no answer to a request.</summary>
    public class EmptyResponseException : Exception
    {
    }
}
