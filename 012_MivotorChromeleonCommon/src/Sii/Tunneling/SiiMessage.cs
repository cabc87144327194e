/*
 * A serializable envelope for tunnelled instrument calls. It carries a kind, a name, a target
 * instrument Uri, a per-message Guid Id, an initiator Guid, a parameter list and a return value.
 * Requests are built with the parameterless or the type/name/Uri constructor and filled through
 * AddParameter. Responses are built with the copy constructor, which keeps the request's Id, Name,
 * InstrumentUri and Initiator so a reply can be matched to its request. GetResult then casts the
 * stored return value for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Properties;

namespace Mivotor.Chromeleon.Common.Sii.Tunneling
{
    [Serializable]
    public class SiiMessage
    {
        public SiiMessage()
        {
            Type = MessageType.Unknown;
            Name = string.Empty;
            InstrumentUri = null;
            // Each new message gets a fresh Id. The response constructor copies it instead, so
            // request and response share one Id.
            Id = Guid.NewGuid();
            Initiator = Guid.Empty;
            Parameters = new List<object>();
        }

        /// <summary>
        /// Chaining to this() gives the message a new Id and an empty Parameters list before the
        /// given values are applied.
        /// </summary>
        public SiiMessage(MessageType type, string name, Uri instrumentUri)
            : this()
        {
            Type = type;
            Name = name;
            InstrumentUri = instrumentUri;
            Initiator = Guid.Empty;
        }

        public const string CheckControl = "IControllable::CheckControl";
        public const string GetControlled = "IControllable::GetControlled";
        public const string GetUserCanTakeControl = "IControllable::GetUserCanTakeControl";
        public const string GetUserWithControl = "IControllable::GetUserWithControl";
        public const string CheckConnection = "Instrument::CheckConnection";

        /// <summary>
        /// Copy constructor that creates response message with the return value.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="returnValue"></param>
        public SiiMessage(SiiMessage message, object returnValue)
        {
            // A null request still yields a message. It has Type Unknown, a fresh Id and the given
            // return value, but nothing to correlate with.
            if (message != null)
            {
                Name = message.Name;
                InstrumentUri = message.InstrumentUri;
                Initiator = message.Initiator;
                // Request parameters are not carried over, so the response starts with an empty
                // list.
                Parameters = new List<object>();
                Id = message.Id;
                Type = MessageType.Response;
                // These four exception families are stored as objects, and the serializer's
                // known-type list includes them. Any other Exception is stored as its ToString
                // text. For example, an ArgumentException arrives as a string, so
                // GetResult<Exception> on it throws InvalidCastException.
                if (returnValue is FaultException ||
                    returnValue is CommunicationException ||
                    returnValue is TimeoutException ||
                    returnValue is SiiTunnelException)
                {
                    ReturnValue = returnValue;
                }
                else if (returnValue is Exception)
                {
                    ReturnValue = returnValue.ToString();
                }
                else
                {
                    ReturnValue = returnValue;
                }
            }
            else
            {
                // Parameters is not assigned in this branch and stays null. AddParameter on such a
                // message throws NullReferenceException, while ToString skips the parameters.
                Name = string.Empty;
                InstrumentUri = null;
                Id = Guid.NewGuid();
                Initiator = Guid.Empty;
                Type = MessageType.Unknown;
                ReturnValue = returnValue;
            }
        }

        public void AddParameter(object parameter)
        {
            Parameters.Add(parameter);
        }

        public T GetResult<T>()
        {
            // A null ReturnValue gives default(T), for example 0 for int. Otherwise this is a
            // plain cast, so a boxed int read as long throws InvalidCastException.
            return ReturnValue == null ? default(T) : (T)ReturnValue;
        }

        public override string ToString()
        {
            var message = string.Format("{0} Name: {1} Id: {2} Initiator: {3}", Type, Name, Id, Initiator);
            if (Parameters != null)
            {
                // Each parameter is appended in list order. For example, two parameters give "...
                // Initiator: <guid> Parameter: 5 Parameter: abc".
                message = Parameters.Aggregate(message, (current, parameter) => current + string.Format(" Parameter: {0}", parameter));
            }
            if (ReturnValue != null)
            {
                message += " Return value:" + ReturnValue;
            }

            return message;
        }

        #region properties

        /// <summary>
        /// Gets the message Id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets or sets the initiator of the message.
        /// </summary>
        public Guid Initiator { get; set; }

        /// <summary>
        /// Gets the name of the message.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the Uri for the instrument. The Uri helps to determine the recipient instrument of the message.
        /// </summary>
        public Uri InstrumentUri { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public MessageType Type { get; private set; }

        /// <summary>
        /// Gets the parameter in the message.
        /// </summary>
        public List<object> Parameters { get; private set; }

        /// <summary>
        /// Gets the result returned.
        /// </summary>
        public object ReturnValue { get; private set; }

        #endregion
    }
}
