using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.InstrumentMethod.Implementation.SmartX;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
   {
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
/// <summary>
/// Creation of SmartX method result messages
/// </summary>
   internal static class SmartXMethodMessages
      {
      /// <summary>
      /// Create the result messages of a SmartX method creation and check.
      /// </summary>
      /// <param name="methodType">Type of SmartX method.</param>
      /// <param name="parameters">SmartX-related parameters.</param>
      /// <returns>Instrument server pipe messages.</returns>
      // We have to catch all exceptions we might get from compiling the SmartX method script.
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
                             Justification = "A SmartX method creation or compilation error should be returned as a ready-check result message.")]
      public static IList<InstrumentServerMessage> Create(SmartXMethodType methodType, InstrumentMethodCheckParameters parameters)
         {
         // The list is allocated before the null check, but nothing is added to it if parameters
         // is null.
         var messages = new List<InstrumentServerMessage>();
         if (parameters == null)
            {
            throw new ArgumentNullException("parameters");
            }

         // SymbolTable is null when executing an instrument method check message in unit tests, load it explicitly.
         // It is already initialized in CheckUIServicesAreUp() to avoid recursion on it in the instrument server so
         // this does not apply for actual instrument checks.
         if (parameters.SymbolTable == null && InstrumentData.ExecutingUnitTests)
            {
            // The symbol table is copied from the method only when no instrument bridge is
            // available; otherwise Add builds it from the instrument.
            if ((parameters.Instrument == null) || (parameters.Instrument.InstrumentBridge == null))
               {
               parameters.SymbolTable = parameters.InstrumentMethod.Method.SymbolTable;
               }
            }

         // Add never throws for method creation or compilation errors, because those become check
         // result messages in the list.
         Add(messages, methodType, parameters);

         return messages;
         }

      /// <summary>
      /// Create the result messages of a SmartX method creation and check.
      /// </summary>
      /// <param name="messages">Existing list of messages to add to.</param>
      /// <param name="methodType">Type of SmartX method.</param>
      /// <param name="parameters">SmartX-related parameters.</param>
      // We have to catch all exceptions we might get from compiling the SmartX method script.
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
                             Justification = "A SmartX method creation or compilation error should be returned as a ready-check result message.")]
      public static void Add(IList<InstrumentServerMessage> messages, SmartXMethodType methodType, InstrumentMethodCheckParameters parameters)
         {
         // These are read outside the try block, so a null InstrumentMethod is not turned into a
         // result message. A null Instrument is allowed; the messages then get no instrument name.
         var baseMethod = parameters.InstrumentMethod;
         var instrument = parameters.Instrument;

         try
            {
            // Create symbol table if needed because SmartX method execution interpolates strings in commands with symbols
            if (parameters.SymbolTable == null)
               {
               parameters.SymbolTable = InstrumentMethodCompiler.CreateSymbolTable(instrument);
               }

            using (SmartXDDKHost host = SmartXServerUtilities.CreateSmartXHost(baseMethod, parameters.SymbolTable))
               {
               IMethod method;
               // Errors and a created method can both be present; each error is reported, and a
               // method, if any, is also preflight-checked.
               IEnumerable<SmartXCheckError> errors = host.TryCreateMethod(methodType, out method);

               if (errors != null)
                  {
                  const string messageType = "AddInstrumentMethodCheckResult";
                  foreach (var error in errors)
                     {
                     InstrumentServerMessage message = ReadyCheckResultConverter.ToPipeMessage(messageType, error);
                     message.SetParameter("SourceUri", baseMethod.Url);
                     messages.Add(message);
                     }
                  }

               if (method != null)
                  {
                  parameters.MethodKind = SmartXServerUtilities.MethodKind(methodType);
                  parameters.Method = method;
                  // Preflight messages are added only for a method that was actually created,
                  // after MethodKind and Method are set on the parameters.
                  PreflightDataMessageCollection.AddMessages(messages, parameters);
                  }
               }
            }
         catch (Exception e)
            {
            sm_Log.Error(e.Message, e);
            InstrumentServerMessage message = SmartXMethodCompilationError(methodType, baseMethod, e);
            messages.Add(message);
            }

         // The support for sequence scoped .NET expressions adds expressions which are instrument server specific.
         // When ready checking the method prior to sending it to the server we need to specify
         // which instrument server should verify the SmartX method because the script might refer to an expression
         // that is only available on a specific instrument server.
         if (instrument != null)
            {
            foreach (InstrumentServerMessage message in messages)
               {
               // This stamps every message in the list, including any the caller added before this
               // call.
               message.Instrument = instrument.Name;
               }
            }
         }

      private static InstrumentServerMessage SmartXMethodCompilationError(SmartXMethodType type, IInstrumentMethod baseMethod, Exception exception)
         {
         // Sometimes SmartX and SmartLib error messages contain identifier which is not known in the locale of the current user.
         // This is irrelevant as the identifiers should not be displayed anyway. We just need and want to know in which line the
         // error occurred and if we get this information the error message makes sense.
         string message = InstrumentServerException.AllErrorMessagesInOneLine(exception);
         string smartXMethodName = SmartXServerUtilities.ShortOperationName(type);
         string resultMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorSmartXMethodCompilationFailedFormat,
                                              smartXMethodName, baseMethod.Name, message);

         InstrumentServerMessage resultMessageObj = new InstrumentServerMessage();
         resultMessageObj.Type = "AddInstrumentMethodCheckResult";
         // The level is converted to the Chromeleon 6 representation that the pipe message
         // expects.
         resultMessageObj.SetParameter("Level", ConvertEnum.ToChromeleon6(AuditLevel.Error));
         resultMessageObj.SetParameter("Message", resultMessage);
         resultMessageObj.SetParameter("SourceUri", baseMethod.Url);
         return resultMessageObj;
         }

      private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(SmartXMethodMessages)));

      }
#pragma warning restore 1591    // Missing XML comment for publicly visible type or member
   }
