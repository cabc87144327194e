using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;

using System;
using System.Windows.Forms;

using Brimerel.GCMS;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Controls.InstControl;
using Brimerel.GCMS.Hermes.XmlRequest;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    /// <summary>
    /// Defines a class that handles the ColumnEval panel.
    /// </summary>
    public class ColumnEvalCommand : Trace1300Command, IColumnEvalControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnEvalCommand"/> class.
        /// </summary>
        /// <param name="parentCommand">The parent command.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="symbol">The symbol.</param>
        public ColumnEvalCommand(Trace1300Command parentCommand, IInstrument instrument, ISymbol symbol) : this(instrument, symbol)
        {
            // This assignment runs after the chained constructor, so device discovery has already
            // finished before the parent command is set.
            m_parentCommand = parentCommand;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnEvalCommand"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="symbol">The symbol.</param>
        public ColumnEvalCommand(IInstrument instrument, ISymbol symbol)
            : base(instrument, symbol)
        {
            // Discovery runs once, at construction. The Has* properties reflect the device tree at
            // that moment and are never reset or refreshed.
            DiscoverDevices();
        }
        #endregion

        #region Command overrides
        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override void Execute()
        {
            using (ColumnSetupDlg dlg = new ColumnSetupDlg(this))
            {
                // Control is taken only after the dialog object has been constructed, and before
                // it is shown modally.
                TakeControl();
                dlg.HelpButton = true;
                dlg.HelpRequested += (sender, hlpevent) =>
                {
                    this.ShowHelp(sender as Control, VersionInfo.ColumnEvalSetupPageHelpTopicId);
                    // The event is marked as handled so that the default Windows Forms help
                    // behaviour does not also run.
                    hlpevent.Handled = true;
                };

                dlg.ShowDialog();
            }
        }
        #endregion

        #region IColumnEvalControl implementation
        /// <summary>
        /// Gets the current status of a column evaluation.
        /// </summary>
        /// <param name="location">The inlet to check.</param>
        /// <returns>The status of the current evaluation.</returns>
        public ColumnEvalStatus GetColumnEvalStatus(InletLocation location)
        {
            // All requests lock on this instance, so calls from the dialog and any other thread
            // reach the instrument one at a time.
            lock (this)
            {
                // Default none...
                ColumnEvalStatus status = ColumnEvalStatus.None;
                string sResponse = ExecuteRequest(RequestType.GetStatus, location);
                // A null response means the request failed. In that case the status stays None,
                // and it also stays None if the response cannot be deserialized.
                if (sResponse != null)
                {
                    try
                    {
                        status = DataContractUtil.DeserializeString<ColumnEvalStatus>(sResponse);
                    }
                    catch
                    {
                    }
                }

                return status;
            }
        }

        /// <summary>
        /// Get the current column values
        /// </summary>
        /// <param name="location">The inlet to retrieve data for.</param>
        /// <returns>Current column data</returns>
        public ColumnInfo GetColumnInfo(InletLocation location)
        {
            lock (this)
            {
                ColumnInfo info = null;
                string sResponse = ExecuteRequest(RequestType.GetColumnInfo, location);
                // This method returns null when the request fails or the response cannot be
                // deserialized. Callers must check for null.
                if (sResponse != null)
                {
                    try
                    {
                        info = DataContractUtil.DeserializeString<ColumnInfo>(sResponse);
                    }
                    catch
                    {
                    }
                }

                return info;
            }
        }

        /// <summary>
        /// Sends new column data to the inlet
        /// </summary>
        /// <param name="location">The inlet to update.</param>
        /// <param name="info">Updated column data</param>
        /// <returns>True if the command was successful</returns>
        public bool SendColumnInfo(InletLocation location, ColumnInfo info)
        {
            lock (this)
            {
                bool result = false;
                ColumnInfoData data = new ColumnInfoData(location, info);
                string sResponse = ExecuteRequest(RequestType.SetColumnInfo, data);
                // Success means only that a response arrived. Its content is not inspected.
                result = (sResponse != null);

                return result;
            }
        }

        /// <summary>
        /// Sends the measured flow
        /// </summary>
        /// <param name="location">The inlet to update.</param>
        /// <param name="flow">The measured flow</param>
        /// <returns>True if the command was successful</returns>
        public bool SendMeasuredFlow(InletLocation location, VolumeFlow flow)
        {
            lock (this)
            {
                bool result = false;
                MeasuredFlowData data = new MeasuredFlowData(location, flow);
                string sResponse = ExecuteRequest(RequestType.SetMeasuredFlow, data);
                result = (sResponse != null);

                return result;
            }
        }

        /// <summary>
        /// Starts the column evaluation
        /// </summary>
        /// <param name="location">The inlet to start evaluation on.</param>
        /// <returns>True if the evaluation was started</returns>
        public bool StartColumnEval(InletLocation location)
        {
            lock (this)
            {
                // The initial true is always overwritten by the response check on the next line.
                bool result = true;
                string sResponse = ExecuteRequest(RequestType.StartEval, location);
                result = (sResponse != null);

                return result;
            }
        }

        /// <summary>
        /// Stops the column evaluation
        /// </summary>
        /// <param name="location">The inlet to stop evaluation on.</param>
        /// <returns>True if the evaluation was stopped</returns>
        public bool StopColumnEval(InletLocation location)
        {
            lock (this)
            {
                bool result = false;
                string sResponse = ExecuteRequest(RequestType.StopEval, location);
                result = (sResponse != null);

                return result;
            }
        }
        #endregion

        #region IColumnEvalControl properties
        /// <summary>
        /// Gets a value indicating whether ACC 1 is installed..
        /// </summary>
        /// <value><c>true</c> if ACC 1 is installed; otherwise, <c>false</c>.</value>
        public bool HasAuxCarrierModule1
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether ACC 2 is installed..
        /// </summary>
        /// <value><c>true</c> if ACC 2 is installed; otherwise, <c>false</c>.</value>
        public bool HasAuxCarrierModule2
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has back inlet.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has back inlet; otherwise, <c>false</c>.
        /// </value>
        public bool HasBackInlet
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has front inlet.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has front inlet; otherwise, <c>false</c>.
        /// </value>
        public bool HasFrontInlet
        {
            get;
            private set;
        }
        #endregion

        #region Members
        private const string ModuleKeyName = "Module";
        private const string LocationKeyName = "Location";
        private const string DeviceTypeKeyName = "DeviceType";
        #endregion

        #region Methods
        private void EvaluateAuxModule(ISymbol symbol)
        {
            // Only module numbers 1 and 2 are recognized. Other values, including -1 for a missing
            // value, are ignored. Flags are only ever set, never cleared.
            int module = SymbolReader.GetIntValue(symbol, ModuleKeyName);
            switch (module)
            {
                case 1:
                    HasAuxCarrierModule1 = true;
                    break;

                case 2:
                    HasAuxCarrierModule2 = true;
                    break;
            }
        }

        private void EvaluateInlet(ISymbol symbol)
        {
            try
            {
                // A missing value casts to (Location)(-1), which matches neither Front nor Rear
                // and is ignored.
                Location location = (Location)SymbolReader.GetIntValue(symbol, LocationKeyName);
                switch (location)
                {
                    case Location.Front:
                        HasFrontInlet = true;
                        break;
                    case Location.Rear:
                        HasBackInlet = true;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
            }
        }

        private HermesDeviceType GetDeviceType(ISymbol deviceSymbol)
        {
            // The deviceSymbol parameter is not used. This always returns Main.
            HermesDeviceType devType = HermesDeviceType.Main;

            return devType;
        }

        private void DiscoverDevices()
        {

            // Only direct children of the device symbol are examined. Nested devices are not
            // searched.
            foreach (ISymbol symbol in m_deviceSymbol.Children)
            {
                if (symbol.Type == Chromeleon.Common.Symbols.Interfaces.SymbolType.Device)
                {
                    // A child with no DeviceType value reads as -1, and is skipped unless the enum
                    // defines -1.
                    HermesDeviceType devType = (HermesDeviceType)SymbolReader.GetIntValue(symbol, DeviceTypeKeyName);
                    switch (devType)
                    {
                        case HermesDeviceType.Inlet:
                            EvaluateInlet(symbol);
                            break;
                        case HermesDeviceType.AuxCarrier:
                            EvaluateAuxModule(symbol);
                            break;
                        default:
                            break;
                    }
                }
                
            }
        }
        #endregion
    }
}
