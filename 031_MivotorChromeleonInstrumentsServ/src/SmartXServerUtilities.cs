using Mivotor.Chromeleon.Instruments.Server.Bridge;
using System;
using System.Globalization;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Implementation.SmartX;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;

namespace Mivotor.Chromeleon.Instruments.Server
    {
    /// <summary>
    /// SmartX Methods Utilities.
    /// </summary>
    internal static class SmartXServerUtilities
        {
        #region Public Methods

        /// <summary>
        /// Get a short operation name for SmartX method type.
        /// </summary>
        /// <param name="smartXType">
        /// SmartX method type.
        /// </param>
        /// <returns>
        /// Short operation name.
        /// </returns>
        public static String ShortOperationName(SmartXMethodType smartXType)
            {
            String name;

            switch (smartXType)
                {
                case SmartXMethodType.WakeupNow:
                    name = Resources.MessageShortOperationNameWakeUp;
                    break;
                case SmartXMethodType.BlockingStartup:
                case SmartXMethodType.NonBlockingStartup:
                    name = Resources.MessageShortOperationNameStartup;
                    break;
                case SmartXMethodType.BlockingShutdown:
                    name = Resources.MessageShortOperationNameShutdown;
                    break;
                case SmartXMethodType.Standby:
                    name = Resources.MessageShortOperationNameStandby;
                    break;
                default:
                    // Types without a dedicated resource fall back to the host's display name.
                    name = SmartXDDKHost.DisplayNameFromSmartXMethodType(smartXType);
                    break;
                }

            return name;
            }

        /// <summary>
        /// Gets the full operation name for a SmartX method type.
        /// </summary>
        /// <param name="smartXType">
        /// The SmartX method type.
        /// </param>
        /// <returns>
        /// The full operation name.
        /// </returns>
        public static String FullOperationName(SmartXMethodType smartXType)
            {
            String name;

            switch (smartXType)
                {
                case SmartXMethodType.BlockingStartup:
                case SmartXMethodType.NonBlockingStartup:
                case SmartXMethodType.WakeupNow:
                    name = Resources.MessageFullOperationNameSmartStartup;
                    break;

                case SmartXMethodType.BlockingShutdown:
                case SmartXMethodType.Standby:
                    name = Resources.MessageFullOperationNameSmartShutdown;
                    break;

                default:
                    name = SmartXDDKHost.DisplayNameFromSmartXMethodType(smartXType);
                    break;
                }

            return name;
            }

        /// <summary>
        /// Get base method which contains SmartX startup methods.
        /// </summary>
        /// <param name="sequence">
        /// Sequence which contains instrument methods.
        /// </param>
        /// <returns>
        /// Base method which contains SmartX startup methods.
        /// </returns>
        public static IInstrumentMethod EquilibrationBaseMethod(ISequence sequence)
            {
            if (sequence == null)
                {
                throw new ArgumentNullException("sequence");
                }

            IInstrumentMethod method = null;
            IInjectionList injections = sequence.Injections;
            // The first Waiting injection decides the result; injections in any other state are
            // skipped, and null is returned if none is waiting.
            for (Int32 i = 0; method == null && i < injections.Count; ++i)
                {
                IInjection injection = injections[i];
                InjectionStatus injectionStatus = (InjectionStatus)(Int32)injection.Status;
                if (injectionStatus == InjectionStatus.Waiting)
                    {
                    String methodName = (String)injection.InstrumentMethodName;
                    // A waiting injection with no method name is an error, not a reason to look
                    // further down the list.
                    if (String.IsNullOrEmpty(methodName))
                        {
                        String message = String.Format(CultureInfo.CurrentCulture, Resources.ErrorStartupBaseMethodEmptyFormat, sequence.Name);
                        throw new InvalidOperationException(message);
                        }

                    sequence.InstrumentMethods.TryGetValue(methodName, out method);
                    if (method == null)
                        {
                        String message = String.Format(CultureInfo.CurrentCulture, Resources.ErrorStartupBaseMethodDoesNotExistFormat,
                                                       sequence.Name, methodName);
                        throw new ItemNotFoundException(message);
                        }
                    }
                }

            return method;
            }

        /// <summary>
        /// Get base method which contains SmartX shutdown methods.
        /// </summary>
        /// <param name="sequence">
        /// Sequence which contains instrument methods.
        /// </param>
        /// <returns>
        /// Base method which contains SmartX shutdown methods.
        /// </returns>
        public static IInstrumentMethod ShutdownBaseMethod(ISequence sequence)
            {
            if (sequence == null)
                {
                throw new ArgumentNullException("sequence");
                }

            IInstrumentMethod method = null;
            IInjectionList injections = sequence.Injections;
            // The scan runs backwards, so the last Waiting, Zombie or Running injection decides
            // the result; null is returned if there is none.
            for (Int32 i = injections.Count - 1; method == null && i >= 0; --i)
                {
                IInjection injection = injections[i];
                InjectionStatus injectionStatus = (InjectionStatus)(Int32)injection.Status;
                if ((injectionStatus == InjectionStatus.Waiting) ||
                    (injectionStatus == InjectionStatus.Interrupted) ||
                    (injectionStatus == InjectionStatus.Running))
                    {
                    String methodName = (String)injection.InstrumentMethodName;
                    if (String.IsNullOrEmpty(methodName))
                        {
                        String message = String.Format(CultureInfo.CurrentCulture, Resources.ErrorShutdownBaseMethodEmptyFormat, sequence.Name);
                        throw new InvalidOperationException(message);
                        }

                    sequence.InstrumentMethods.TryGetValue(methodName, out method);
                    if (method == null)
                        {
                        String message = String.Format(CultureInfo.CurrentCulture, Resources.ErrorShutdownBaseMethodDoesNotExistFormat,
                                                       sequence.Name, methodName);
                        throw new ItemNotFoundException(message);
                        }
                    }
                }

            return method;
            }

        /// <summary>
        /// Get a default shutdown base method resolving instruments methods.
        /// </summary>
        /// <param name="instrumentData">
        /// Instrument Data Item.
        /// </param>
        /// <param name="smartXType">
        /// Type of SmartX operation.
        /// </param>
        /// <returns>
        /// Shutdown base method.
        /// </returns>
        public static IInstrumentMethod ShutdownBaseMethod(InstrumentData instrumentData, SmartXMethodType smartXType)
            {
            if (instrumentData == null)
                {
                throw new ArgumentNullException("instrumentData");
                }

            // Only shutdown-type operations are accepted because the fallback URL is specific to
            // shutdown and standby.
            if ((smartXType != SmartXMethodType.BlockingShutdown) && (smartXType != SmartXMethodType.Standby))
                {
                throw new ArgumentOutOfRangeException("smartXType");
                }

            // The last started method takes precedence over the configured shutdown base method.
            IInstrumentMethod method = instrumentData.LastStartedMethod;
            if (method != null)
                {
                // We cannot Reload transient objects
                if (InstrumentDataItemUtilities.IsTransient(method.Url) == false)
                    {
                    method.Reload();
                    }
                }
            else
                {
                Uri baseMethodUrl = instrumentData.SmartShutdownBaseMethodUrl(smartXType);
                method = BaseMethod(baseMethodUrl, smartXType);
                }

            return method;
            }

        /// <summary>
        /// Get base method using its url.
        /// </summary>
        /// <param name="baseMethodUrl">
        /// Url of base method.
        /// </param>
        /// <param name="smartXType">
        /// Type of SmartX method.
        /// </param>
        /// <returns>
        /// Base method.
        /// </returns>
        public static IInstrumentMethod BaseMethod(Uri baseMethodUrl, SmartXMethodType smartXType)
            {
            if (baseMethodUrl == null)
                {
                throw new ArgumentNullException("baseMethodUrl");
                }

            // We get the latest changes to the method vaults in two situations:
            // 1. If Url is transient we cannot do reload. This used to be the case for methods run embedded in sequences.
            // 2. If Url points to some other write protected vault content, we get updates based
            //    on the currently executing run client (through IScriptService).
            //
            // If none of these conditions applies, then the locally installed SmartX method is used.
            if (!InstrumentDataItemUtilities.IsTransient(baseMethodUrl)
                && !ItemCache.Reload(baseMethodUrl, ItemReloadOptions.None) && !ItemCache.Exists(baseMethodUrl))
                {
                String errorMessage;
                // A method under an X-vault location gets a message saying the downloaded method
                // was removed instead of showing its URL.
                if (InstrumentDataItemUtilities.IsXVaultLocation(baseMethodUrl))
                    {
                    errorMessage = String.Format(CultureInfo.CurrentCulture,
                                                      Resources.ErrorDownloadedSmartXBaseMethodRemovedFormat, ShortOperationName(smartXType));
                    }
                else
                    {
                    errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorSmartXBaseMethodDoesNotExistFormat,
                                                      ShortOperationName(smartXType), baseMethodUrl.ToString());
                    }

                throw new ItemNotFoundException(errorMessage);
                }

            IDataItem item = InstrumentDataItemUtilities.GetItem(baseMethodUrl);
            IInstrumentMethod method;

            IProcedure procedure = item as IProcedure;
            if (procedure != null)
                {
                if (procedure.SmartStartupBaseMethodAvailable == false)
                    {
                    String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorNoEWorkflowSmartXBaseMethodFormat,
                                                          FullOperationName(smartXType));
                    throw new InvalidOperationException(errorMessage);
                    }

                // A procedure is resolved recursively through its startup base method; this is
                // used even for shutdown types.
                method = BaseMethod(procedure.GetSmartStartupBaseMethod(), smartXType);
                }
            else
                {
                // Any item that is neither a procedure nor an instrument method is rejected.
                method = item as IInstrumentMethod;
                if (method == null)
                    {
                    String errorMessage = String.Format(CultureInfo.CurrentCulture, Resources.ErrorIllegalSmartXBaseMethodTypeFormat,
                                                          baseMethodUrl.ToString());
                    throw new InvalidOperationException(errorMessage);
                    }
                }

            return method;
            }

         /// <summary>
         /// Get method kind from SmartX method type.
         /// </summary>
         /// <param name="methodType">
         /// SmartX method type.
         /// </param>
         /// <returns>
         /// Method kind.
         /// </returns>
         public static ProgramKind MethodKind(SmartXMethodType methodType)
            {
            ProgramKind kind;

            switch (methodType)
                  {
                  case SmartXMethodType.WakeupNow:
                     kind = ProgramKind.Wakeup;
                     break;

                  case SmartXMethodType.BlockingStartup:
                  case SmartXMethodType.NonBlockingStartup:
                     kind = ProgramKind.Startup;
                     break;

                  case SmartXMethodType.BlockingShutdown:
                     kind = ProgramKind.Shutdown;
                     break;

                  case SmartXMethodType.Standby:
                     kind = ProgramKind.Standby;
                     break;

                  // Only the five known types map to a kind; any other value throws.
                  default:
                     throw new ArgumentOutOfRangeException("methodType");
                  }

            return kind;
            }

        /// <summary>
        /// Get a new SmartX host for given base method.
        /// </summary>
        /// <param name="baseMethod">
        /// SmartX base method.
        /// </param>
        /// <param name="symbolTable">
        /// The symbol table for macro expansion.
        /// </param>
        /// <returns>
        /// SmartX host.
        /// </returns>
        public static SmartXDDKHost CreateSmartXHost(IInstrumentMethod baseMethod, ISymbolTable symbolTable)
            {
            // The host is constructed before the argument check, so a null base method throws
            // after a host instance already exists.
            SmartXDDKHost host = new SmartXDDKHost();
            if (baseMethod == null)
                {
                throw new ArgumentNullException("baseMethod");
                }

            // A given symbol table replaces the method's own table; the method object itself is
            // modified, not a copy.
            if (symbolTable != null)
                {
                baseMethod.Method.SymbolTable = symbolTable;
                }

            host.Method = baseMethod.Method;
            return host;
            }

        #endregion Public Methods
        }
    }
