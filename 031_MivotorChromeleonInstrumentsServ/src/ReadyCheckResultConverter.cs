/*
 * Converts ready-check results between pipe messages and ReadyCheckResultItem objects.
 * ToResultItem reads the "Message", "Level", "SourceUri", "Device" and "SourcePositionId"
 * parameters of an incoming message, or wraps an exception with a chosen level. The ToPipeMessage
 * overloads write those same parameter names, usually under the "ReadyCheckResult" type. Levels go
 * through ConvertEnum.ToChromeleon6 when written and ToChromeleon7 when read, so both directions
 * depend on the same parameter names and level mapping.
 */
using Mivotor.InstrumentServerInterfaces;
using System;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal static class ReadyCheckResultConverter
    {
        public static ReadyCheckResultItem ToResultItem(InstrumentServerMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            
            string messageText = message.ParameterValue("Message");
            int? level = message.ParameterValueAsInt("Level");
            // If "Level" yields null, calling .Value throws InvalidOperationException, so an
            // incoming message must carry a level.
            AuditLevel auditLevel = ConvertEnum.ToChromeleon7(level.Value);
            Uri sourceUri = message.ParameterValueAsUri("SourceUri");
            string sourceName = message.ParameterValue("Device");
            // The source position is assigned after construction because the constructor does not
            // take it.
            var resultItem = new ReadyCheckResultItem(messageText, auditLevel, sourceUri, sourceName)
                {
                    SourcePositionId = message.ParameterValue("SourcePositionId")
                };

            return resultItem;
        }

        public static ReadyCheckResultItem ToResultItem(Exception exception, AuditLevel level)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            // The item text is the exception message with details; the item has no source URI.
            string messageText = InstrumentServerException.MessageWithDetails(exception);
            var resultItem = new ReadyCheckResultItem(messageText, level, null);
            return resultItem;
        }

        /// <summary>
        /// Always reports Error level, whatever the exception. All messages in the exception are
        /// joined with CRLF, and "SourceUri" is added only when a URL is given. An empty instrument
        /// is accepted here, but null is not.
        /// </summary>
        public static InstrumentServerMessage ToPipeMessage(Exception exception, string instrument, Uri sourceUrl = null)
        {
            if (exception == null)
                throw new ArgumentNullException(nameof(exception));

            if (instrument == null)
                throw new ArgumentNullException(nameof(instrument));

            var message = new InstrumentServerMessage("ReadyCheckResult");
            message.Instrument = instrument;

            string messageText = InstrumentServerException.AllErrorMessages(exception, "\r\n");
            message.SetParameter("Message", messageText);
            message.SetParameter("Level", ConvertEnum.ToChromeleon6(AuditLevel.Error));
            if (sourceUrl != null)
                message.SetParameter("SourceUri", sourceUrl);

            return message;
        }

        public static InstrumentServerMessage ToPipeMessage(string instrument, AuditLevel level, string messageText)
        {
            // Unlike the exception overload, this one rejects an empty instrument as well as null.
            if (string.IsNullOrEmpty(instrument))
                throw new StringArgumentNullOrEmptyException($"{nameof(instrument)}");
            
            if (messageText == null)
                throw new ArgumentNullException(nameof(messageText));

            var message = new InstrumentServerMessage("ReadyCheckResult", instrument);
            message.SetParameter("Level", ConvertEnum.ToChromeleon6(level));
            message.SetParameter("Message", messageText);
            return message;
        }

        /// <summary>
        /// The base message is built first, so an invalid instrument or text is reported before a
        /// missing response pipe id.
        /// </summary>
        public static InstrumentServerMessage ToPipeMessage(string instrument, AuditLevel level, string messageText, string responsePipeId)
        {
            InstrumentServerMessage message = ToPipeMessage(instrument, level, messageText);
            if (string.IsNullOrEmpty(responsePipeId))
                throw new StringArgumentNullOrEmptyException($"{nameof(responsePipeId)}");

            message.ResponsePipeId = responsePipeId;
            return message;
        }

        public static InstrumentServerMessage ToPipeMessage(string instrument, AuditLevel level, string messageText, Uri source)
        {
            InstrumentServerMessage message = ToPipeMessage(instrument, level, messageText);
            // A null source is simply omitted, so the message matches the three-argument overload.
            if (source != null)
                message.SetParameter("SourceUri", source);

            return message;
        }

        /// <summary>
        /// The caller chooses the message type, and no instrument is set. "SourcePositionId" and
        /// "Device" are written only when non-empty, so a reader gets no value for them when they
        /// are omitted.
        /// </summary>
        public static InstrumentServerMessage ToPipeMessage(string messageType, SmartXCheckError error)
        {
            if (string.IsNullOrEmpty(messageType))
                throw new StringArgumentNullOrEmptyException($"{nameof(messageType)}");

            if (error == null)
                throw new ArgumentNullException(nameof(error));

            var message = new InstrumentServerMessage(messageType);

            message.SetParameter("Message", error.Message);
            message.SetParameter("Level", ConvertEnum.ToChromeleon6(error.Level));
            if (!string.IsNullOrEmpty(error.SourcePositionId))
                message.SetParameter("SourcePositionId", error.SourcePositionId);
            if (!string.IsNullOrEmpty(error.DeviceName))
                message.SetParameter("Device", error.DeviceName);
            
            return message;
        }
    }
}
