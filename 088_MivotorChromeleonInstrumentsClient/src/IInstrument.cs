// Namespace Mivotor.Chromeleon.Instruments.Client: the client's view of one instrument.
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public interface IInstrument : INotifyPropertyChanged, IOnlineControl
    {
        string Name { get; }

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

        /// <summary>Ends the connection the owner holds to the instrument.</summary>
        void DisconnectAsync(object owner);
    }

    /// <summary>Online control of an instrument: driver data updates.</summary>
    public interface IOnlineControl
    {
        void SubscribeToExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler);

        void UnsubscribeFromExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler);
    }

    /// <summary>Names of the IInstrument properties in PropertyChanged.</summary>
    public static class InstrumentPropertyNames
    {
        public const string Controlled = "Controlled";
        public const string UserWithControl = "UserWithControl";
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
