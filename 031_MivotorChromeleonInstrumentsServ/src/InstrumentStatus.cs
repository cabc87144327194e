using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using System.ServiceModel;
using System.Globalization;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// This class serves as a proxy to provide access to the InstrumentStatus
    /// from IProtocolBridge.  It also provides a consistant view of the
    /// instrument.
    /// </summary>
    internal class InstrumentStatus : IInstrumentStatus
    {
        #region Fields

        /// <summary>
        /// The controller bridge manages the object graph on the Device Server, so
        /// it must be a reference to the object graph, not a copy.
        /// </summary>
        private readonly Mivotor.Chromeleon.Instruments.Server.Bridge.InstrumentServer m_ControllerBridge;

        /// <summary>
        /// The instrument bridge is a local, serializable copy of the instrument object.
        /// </summary>
        private Mivotor.Chromeleon.Instruments.Server.Bridge.Instrument m_InstrumentBridge;

        /// <summary>
        /// The instrument index.
        /// </summary>
        private readonly int m_InstrumentIndex;

        /// <summary>
        /// The instrument name is copied into a string because we want it to remain available
        /// even after the instrument is gone.
        /// </summary>
        private readonly string m_Name;

        /// <summary>
        /// Saves the configuration change count, which is returned by the controller bridge at startup.
        /// If this number changes, it signals that the configuration for this instrument may have changed
        /// and this object is no longer valid.
        /// </summary>
        private readonly int m_ConfigurationChangeCount;

        /// <summary>
        /// Saves the symbol table update count, which is returned by the controller bridge at startup.
        /// If this number changes, it signals that the symbols for this instrument may have changed
        /// and this object is no longer valid.
        /// </summary>
        private readonly int m_SymbolTableUpdateCount;

        /// <summary>
        /// Caches session specific status information such as variables and system tests defined
        /// by the user at runtime.
        /// </summary>
        private InstrumentStatusData m_Data;

        /// <summary>
        /// Stores custom variable test containers for instruments that we want to fake
        /// so that we can retrieve custom variable expressions. Typically used during unit testing.
        /// </summary>
        private readonly CustomVariableTestContainers m_CustomVariableTestContainers;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an instance based on the status of the specified instrument.
        /// </summary>
        ///
        /// <param name = "controllerBridge">
        /// The instrument controller.
        /// </param>
        ///
        /// <param name="index">
        /// The index to the instrument whose status is to be wrapped by this instance
        /// </param>
        ///
        internal InstrumentStatus(Mivotor.Chromeleon.Instruments.Server.Bridge.InstrumentServer controllerBridge, int index)
        {
            m_ControllerBridge = controllerBridge;
            // The bridge may return a copy, so this snapshot goes stale;
            // CheckForConfigurationChanges replaces it when the counts move.
            m_InstrumentBridge = m_ControllerBridge.GetInstrument(index);
            m_InstrumentIndex  = index;
            m_Name             = m_InstrumentBridge.Name;

            // Both counts are captured once here and never refreshed; any later difference makes
            // every symbol or property read fault, so a caller must build a new instance to
            // recover.
            m_ConfigurationChangeCount = m_ControllerBridge.ConfigurationChangeCount;
            m_SymbolTableUpdateCount   = m_ControllerBridge.SymbolTableUpdateCount;

            // Null selects the live custom variables from Data in AddCustomVariableProperties.
            m_CustomVariableTestContainers = null;
        }

        /// <summary>
        /// Constructor only used to simulate instruments for unit tests!
        /// DO NOT USE THIS CONSTRUCTOR FOR ANYTHING ELSE THAN UNIT TESTING!
        /// </summary>
        /// <param name="instrumentName">
        /// The instrument name.
        /// </param>
        internal InstrumentStatus(string instrumentName)
        {
            // This instance has no controller bridge, instrument bridge or counts, so only Name,
            // Data and AddCustomVariableProperties can be used on it.
            if (!InstrumentData.ExecutingUnitTests)
            {
                throw new InvalidOperationException("This constructor must only be called during unit tests!");
            }

            if (string.IsNullOrEmpty(instrumentName))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            }

            // Name is the key for InstrumentStatusDataCollection, so a test instance still gets
            // its session data.
            m_Name = instrumentName;
        }

        #endregion

        #region Properties

        internal Bridge.Instrument InstrumentBridge
        {
            get
            {
                return m_InstrumentBridge;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public InstrumentStatusData Data
        {
            get
            {
                // Here we rely on the InstrumentStatusDataCollection class to ensure that data is
                // valid and up to date.
                if (m_Data == null)
                {
                    // Cached after the first lookup; later calls return the same object even if
                    // the collection would now hand out another.
                    m_Data = InstrumentStatusDataCollection.Instance.GetData(m_Name);
                }

                return m_Data;
            }
        }

        #endregion

        #region Public methods

        public IXPathNavigable ClientSymbols()
        {
            XPathNavigator symbols = RawSymbols().CreateNavigator();
            // Client symbols drop internal entries before constant properties are merged, so an
            // internal symbol never reaches the client.
            SymbolTableFixup.RemoveInternals(symbols);
            SymbolTableFixup.AddInstrumentName(symbols, m_Name);
            SymbolTableFixup.AddConstantProperties(symbols, GetPropertyValues());
            return symbols;
        }

        public IXPathNavigable InternalSymbols()
        {
            XPathNavigator symbols = RawSymbols().CreateNavigator();
            SymbolTableFixup.AddInstrumentName(symbols, m_Name);
            SymbolTableFixup.AddConstantProperties(symbols, GetPropertyValues());
            return symbols;
        }

        public IXPathNavigable InternalSymbolsWithPropertyValues()
        {
            XPathNavigator symbols = RawSymbols().CreateNavigator();
            SymbolTableFixup.AddInstrumentName(symbols, m_Name);
            // Unlike InternalSymbols, all property values are merged, not only constant ones.
            SymbolTableFixup.AddAllProperties(symbols, GetPropertyValues());
            return symbols;
        }

        /// <summary>
        /// A name value pair collection containing the current property values.
        /// </summary>
        public Dictionary<string, string> GetPropertyValues()
        {
            Dictionary<string, string> values = null;

            // Checking the counts and reading the values happen under one mutex, so a
            // configuration change cannot slip in between.
            ConfigurationMutex.Perform(
              () =>
              {
                  // Throws a FaultException when the instrument was deleted, renamed or
                  // reconfigured; values then stays unset.
                  CheckForConfigurationChanges();

                  values = m_InstrumentBridge.PropertyValues;
              });

            return values;
        }

        /// Adds a set of name-value custom variable pairs to an existing instrument status.
        /// The name is prefixed with ":" to form the trigger variable name used by the system,
        /// and the value is the result of evaluating the custom variable's XPath expression in the
        /// context of the instrument status data.
        ///
        /// The updated dictionary (with instrument actual properties and custom variables defined)
        /// can be used to populate a divert information object's Actions collection, among other things.
        ///
        /// This routine is used by audit triggers and system test failure triggers in the method
        /// InstrumentData.GetTriggerParameters, which is used by all of the routines that prepare for
        /// running a single or batch sequence.
        ///
        ///	<param name="values">The dictionary of name-value property pairs</param>
        ///
        public void AddCustomVariableProperties(Dictionary<string, string> values)
        {
            // Test containers replace the session variables completely rather than being added to
            // them.
            if (m_CustomVariableTestContainers != null)
            {
                m_CustomVariableTestContainers.AddOnlinePropertiesValues(values);
            }
            else
            {
                // This is the usual case.
                foreach (CustomVariableContainer cvarContainer in Data.CustomVariables)
                {
                    cvarContainer.AddOnlinePropertiesValues(values);
                }
            }
        }
        #endregion

        #region Private methods

        private IXPathNavigable RawSymbols()
        {
            IXPathNavigable symbols = null;

            ConfigurationMutex.Perform(
              () =>
              {
                  // The check runs first so a stale bridge is never read; if it throws, no symbols
                  // are returned.
                  CheckForConfigurationChanges();

                  symbols = m_InstrumentBridge.XmlSymbolTable;
              });

            return symbols;
        }

        private void CheckForConfigurationChanges()
        {
            // Nested inside callers that already hold the mutex, so Perform must allow reentry
            // from the same thread.
            ConfigurationMutex.Perform(
              () =>
              {
                  // The lookup runs only when one of the two counts has moved; otherwise the saved
                  // bridge is trusted.
                  if (m_ConfigurationChangeCount != m_ControllerBridge.ConfigurationChangeCount ||
                    m_SymbolTableUpdateCount != m_ControllerBridge.SymbolTableUpdateCount)
                  {
                      Mivotor.Chromeleon.Instruments.Server.Bridge.Instrument instrument = m_ControllerBridge.
                          GetInstrument(m_InstrumentIndex);

                      // Has the instrument been deleted?
                      if (instrument == null || String.IsNullOrEmpty(instrument.Name))
                      {
                          // Cleared so the stale bridge cannot be used again after the fault.
                          m_InstrumentBridge = null;
                          string error = String.Format(CultureInfo.CurrentCulture,
                                                       Resources.ErrorInstrumentDeletedFormat, m_Name);

                          ConfigurationChangedFault faultDetail =
                            new ConfigurationChangedFault();
                          faultDetail.InstrumentDeleted = true;

                          throw new FaultException<ConfigurationChangedFault>(
                            faultDetail, error);
                      }

                      // has the instrument been renamed?
                      if (instrument.Name != m_Name)
                      {
                          m_InstrumentBridge = null;
                          string error = String.Format(CultureInfo.CurrentCulture,
                                                       Resources.ErrorInstrumentRenamedFormat, m_Name, instrument.Name);

                          ConfigurationChangedFault faultDetail =
                            new ConfigurationChangedFault();
                          faultDetail.InstrumentRenamed = true;
                          faultDetail.NewInstrumentName = instrument.Name;

                          throw new FaultException<ConfigurationChangedFault>(
                            faultDetail, error);
                      }

                      // Same name at the same index, so the fresh bridge is kept even though the
                      // following checks still fault for this call.
                      m_InstrumentBridge = instrument;

                      // A configuration change is reported ahead of a symbol update when both
                      // counts moved, because the counts are never re-saved and every later call
                      // faults again.
                      if (m_ConfigurationChangeCount !=
                        m_ControllerBridge.ConfigurationChangeCount)
                      {
                          string error = String.Format(CultureInfo.CurrentCulture,
                                                       Resources.ErrorInstrumentConfigurationChangedFormat, m_Name);

                          ConfigurationChangedFault faultDetail =
                            new ConfigurationChangedFault();
                          faultDetail.SymbolsChanged = true;

                          throw new FaultException<ConfigurationChangedFault>(
                            faultDetail, error);
                      }

                      if (m_SymbolTableUpdateCount !=
                        m_ControllerBridge.SymbolTableUpdateCount)
                      {
                          string error = String.Format(CultureInfo.CurrentCulture,
                                                       Resources.ErrorInstrumentSymbolsUpdatedFormat, m_Name);

                          ConfigurationChangedFault faultDetail =
                            new ConfigurationChangedFault();
                          faultDetail.SymbolsUpdated = true;

                          throw new FaultException<ConfigurationChangedFault>(
                            faultDetail, error);
                      }
                  }
              });
        }

        #endregion
    }
}
