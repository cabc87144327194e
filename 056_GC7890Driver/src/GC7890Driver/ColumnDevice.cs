using System;
using System.Collections.Generic;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Agilent.Analytical.WS7890.Client;

namespace GC7890Driver
{
    #region Column Device

    /// <summary>
    /// Column device for one GC column. It publishes pressure, flow, flow mode, geometry and the
    /// inlet/outlet connections, and follows whichever inlet or aux EPC channel the column is
    /// attached to.
    /// </summary>
    internal class ColumnDevice : CmDevice
    {
        //   G e n e r a l   v a r i a b l e s
        internal int m_ColumnIndex;
        /// <summary>
        /// Index string used in the reflection paths of the inlet pressure symbols. It stays "0"
        /// until an inlet connection is known, then RefreshInletProperty sets it to the inlet enum
        /// value minus one.
        /// </summary>
        private String m_StrInletPos;
        /// <summary>
        /// Index string for this column's own reflection paths. It is set once from m_ColumnIndex
        /// and never changes.
        /// </summary>
        private String m_StrColumnPos;
        /// <summary>
        /// The inlet or aux EPC device the column is attached to. It is null when there is no
        /// connection or no matching device was found.
        /// </summary>
        protected IControlDevice m_connectedInlet;
        /// <summary>
        /// Callback registered on the connected device's pressure nominal so that setting it
        /// switches this column's flow mode to pressure control. It must be detached from the old
        /// device before m_connectedInlet is replaced.
        /// </summary>
        protected AttachedSymbolParameter m_PressureAttached;
        /// <summary>
        /// Same as m_PressureAttached, but for the flow nominal; it switches the mode to flow
        /// control.
        /// </summary>
        protected AttachedSymbolParameter m_FlowAttached;

        //   P r e s s   v a r i a b l e s
        //  D e c l a r a t i o n
        private IStruct m_PressStruct;                    // pneumatic's EPC struct

        //  C o n t a i n e r
        private CmDoubleSymbol m_PressVal;                // pressure value
        /// <summary>
        /// Setpoint. Setting it turns PressCtrl on and switches FlowMode to pressure control; see
        /// the Attach calls in CreateCmSymbols.
        /// </summary>
        private CmDoubleSymbol m_PressNom;                // pressure nominal
        private CmOnOffSymbol m_PressCtrl;                // pressure control on/off state

        //   F l o w   v a r i a b l e s
        //  D e c l a r a t i o n
        private IStruct m_FlowStruct;                    // flow control struct

        //  C o n t a i n e r
        private CmDoubleSymbol m_FlowVal;                   // flow value
        /// <summary>
        /// Setpoint. Setting it turns FlowCtrl on and switches FlowMode to flow control.
        /// </summary>
        private CmDoubleSymbol m_FlowNom;                   // flow nominal
        private CmOnOffSymbol m_FlowCtrl;                   // flow control on/off state
        /// <summary>
        /// Selects pressure or flow control. Its range is PressureCtrl..FlowCtrl.
        /// </summary>
        private CmColumnFlowModeSymbol m_FlowMode;

        private CmDoubleSymbol m_Diameter;                // column diameter
        private CmDoubleSymbol m_Length;                  // column length
        private CmDoubleSymbol m_FilmThickness;           // column film thickness

        private CmPneumaticConnectionSymbol m_Inlet;      // column inlet
        private CmPneumaticConnectionSymbol m_Detector;   // column outlet


        // P R O P E R T I E S

        internal override GC7890Client.TimebaseLocation InstalledOnTimebase
        {
            // Reads the timebase from the extended configuration. This cast throws if the
            // configuration is of another type.
            get
            {
                return Config.ExtendedConfiguration.InstalledOnInstrument;
            }
        }

        /// <summary>
        /// May be null; callers must check before use.
        /// </summary>
        internal IControlDevice ConnectedInlet
        {
            get
            {
                return this.m_connectedInlet;
            }
        }

        // C O N S T R U C T I O N

        public static ColumnDevice CreateDevice(Mivotor.Chromeleon.DDK.IDDK ddk, GC7890ConfigHelper.ColumnConfig ColumnCfg, DeviceManager DeviceMgr)
        {
            // A column that is not marked installed gets no device, so callers must handle a null
            // return.
            if (!ColumnCfg.ExtendedConfiguration.Installed)
            {
                return null;
            }
            return new ColumnDevice(ddk, ColumnCfg, DeviceMgr);
        }

        /// <summary>
        /// Protected so that instances are created through CreateDevice, which filters out
        /// uninstalled columns.
        /// </summary>
        protected ColumnDevice(IDDK ddk, GC7890ConfigHelper.ColumnConfig ColumnCfg, DeviceManager DeviceMgr)
            : base(ddk, ColumnCfg, DeviceMgr)
        {
        }

        // I N I T I A L I Z AT I O N

        public override bool CreateCmSymbols(IDevice ParentDevice)
        {
            // The base symbols must exist before the device pointer below is created.
            if (!base.CreateCmSymbols(ParentDevice))
            {
                return false;
            }
            try
            {
                //  D E V I C E
                m_DdkDevicePointer = base.CreateDevice(
                    Config.ExtendedConfiguration.DeviceName,
                    Properties.ColumnResources.HID_COLUMN,
                    Config.ExtendedConfiguration.InstalledOnInstrument);
                
                // Must be set before any Create* call, because every column reflection path is
                // built from this index.
                m_ColumnIndex = Config.ExtendedConfiguration.Index;
                
                // The numeric attribute IDs are used as given; their meaning lies with the DDK.
                IAttributeDefinition attr = this.m_DdkDevicePointer as IAttributeDefinition;
                attr.AddVoid(1024);
                attr.AddSmall(1045, '\u0001');

                // Position for string interactions
                this.m_StrColumnPos = this.m_ColumnIndex.ToString();
                // Default inlet position so the initial pressure reflection path in CreatePress
                // has a valid index. The real one is applied once the inlet connection is read.
                this.m_StrInletPos = "0";

                // F L O W   M O D E
                this.CreateFlowMode();

                // P R E S S U R E
                this.CreatePress();
                // FlowMode and PressCtrl must exist before this point, because the Attach calls
                // below bind their callbacks. CreateFlowMode therefore has to run first.
                this.CreatePressCtrl();
                // Writing a pressure setpoint implicitly switches pressure control on.
                this.m_PressNom.Attach(
                    new DependendPropertyCallback(this.m_PressCtrl.OnPropertyCallback_OnOff),
                    OnOffState.On);
                // Writing a pressure setpoint also switches the column to pressure control mode.
                this.m_PressNom.Attach(
                    new DependendPropertyCallback(this.m_FlowMode.OnPropertyCallback_SwitchToFlowOrPressureCtrl),
                    CmColumnFlowModeSymbol.ControlMode.PressureCtrl);

                // Kept as a field so the same instance can later be attached to, and detached
                // from, whichever inlet is connected.
                this.m_PressureAttached = new AttachedSymbolParameter(
                    new DependendPropertyCallback(this.m_FlowMode.OnPropertyCallback_SwitchToFlowOrPressureCtrl),
                    CmColumnFlowModeSymbol.ControlMode.PressureCtrl);

                // F L O W
                this.CreateFlow();
                // Flow control must exist before the flow nominal attaches its on/off callback.
                this.CreateFlowCtrl();
                // Writing a flow setpoint implicitly switches flow control on.
                this.m_FlowNom.Attach(
                    new DependendPropertyCallback(this.m_FlowCtrl.OnPropertyCallback_OnOff),
                    OnOffState.On);
                // Writing a flow setpoint switches the column to flow control mode. Pressure and
                // flow setpoints therefore override each other's mode.
                this.m_FlowNom.Attach(
                    new DependendPropertyCallback(this.m_FlowMode.OnPropertyCallback_SwitchToFlowOrPressureCtrl),
                    CmColumnFlowModeSymbol.ControlMode.FlowCtrl);
                
                // The flow counterpart of m_PressureAttached. It is attached to the connected
                // device's FlowNom.
                this.m_FlowAttached = new AttachedSymbolParameter(
                    new DependendPropertyCallback(this.m_FlowMode.OnPropertyCallback_SwitchToFlowOrPressureCtrl),
                    CmColumnFlowModeSymbol.ControlMode.FlowCtrl);


                // C O L U M N   D I A M E T E R
                this.CreateDiameter();

                // C O L U M N   L E N G T H
                this.CreateLength();

                //      C O L U M N   F I L M   T H I C K N E S S
                this.CreateFilmThickness();

                //  I N L E T
                this.CreateInlet();

                //  D E T E C T O R
                this.CreateDetector();

                // Runs after all symbols exist, so every created symbol gets the owner assignment.
                this.SetOwner();
            }
            catch (Exception ex)
            {
                // Any failure during symbol creation is only traced, and the device reports
                // failure to its caller.
                Trace.WriteLine(ex.Message);
                // The device pointer may already have been created when this returns false.
                return false;
            }

            // Reached only when every symbol was created without an exception.
            return true;
        }

        /// <summary>
        /// Pulls the actual column configuration from the instrument after connecting. It applies
        /// the inlet and outlet and warns about an incomplete setup. It always returns true;
        /// problems are audited only.
        /// </summary>
        internal override bool OnConnectionEstablished()
        {
            // Assumes the instrument reports a column entry for m_ColumnIndex. A shorter array
            // throws here.
            GC_ColumnInfo colInfo = this.m_DeviceManager.StatusManager.GetGCConfig().Variable.Column[this.m_ColumnIndex];
            // Rebinds the pressure and flow reflections to the actually connected inlet. Dependent
            // devices are not refreshed here, unlike in OnSetInlet.
            this.RefreshInletProperty(colInfo.InletConnection);


            // we are not interested in connections to GC/MS shut-off valve / split tee
            PneumaticConnectionEnum actualDetConnection = this.m_DeviceManager.StatusManager.GetGCConfig().Variable.Column[this.m_ColumnIndex].OutletConnection;
            // Relies on the enum order: every value from Detector1 up to GCMSInterface counts as a
            // detector connection. Values outside that range do not update any detector.
            if ((actualDetConnection >= PneumaticConnectionEnum.Detector1) && (actualDetConnection <= PneumaticConnectionEnum.GCMSInterface))
            {
                // Tells the matching detector which column feeds it.
                this.UpdateDetectorConnection(actualDetConnection);
            }


            // A zero diameter or length means the geometry is undefined. IsColumnDefinded also
            // treats zero this way, and a flow setpoint is then rejected in preflight.
            if (colInfo.NominalDiameter == 0)
            {
                this.m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, Properties.ColumnResources.WARN_DIAMETER_NOT_SET);
            }

            if (colInfo.NominalLength == 0)
            {
                this.m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, Properties.ColumnResources.WARN_LENGTH_NOT_SET);
            }

            // Both values mean the inlet is not yet assigned.
            if ((colInfo.InletConnection == PneumaticConnectionEnum.InterfaceToBeFound) ||
                (colInfo.InletConnection == PneumaticConnectionEnum.Undefined))
            {
                this.m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, Properties.ColumnResources.WARN_INLET_NOT_CONNECTED);
            }

            // Both values mean the outlet is not yet assigned.
            if ((colInfo.OutletConnection == PneumaticConnectionEnum.InterfaceToBeFound) ||
                (colInfo.OutletConnection == PneumaticConnectionEnum.Undefined))
            {
                this.m_DdkDevicePointer.AuditMessage(AuditLevel.Warning, Properties.ColumnResources.WARN_OUTLET_NOT_CONNECTED);
            }

            // Warnings do not block the connection.
            return true;
        }

        /// <summary>
        /// Called when the user changes the Inlet symbol. A null value is ignored.
        /// </summary>
        private void OnSetInlet(SetPropertyEventArgs args)
        {
            // The handler is registered only on an int property, so this cast is expected to
            // succeed.
            SetIntPropertyEventArgs ip = args as SetIntPropertyEventArgs;
            if (ip.NewValue.HasValue)
            {
                // The own reflections and m_connectedInlet must be updated first, because the
                // dependent devices refreshed next read this column's new connection.
                this.RefreshInletProperty((PneumaticConnectionEnum)ip.NewValue.Value);
                this.RefreshDependentInlets();
            }
        }

        /// <summary>
        /// Rebinds the pressure, flow and mode symbols to the instrument paths of the given
        /// connection, and swaps the attached inlet device. Any source that is not an inlet or an
        /// aux EPC clears all reflections.
        /// </summary>
        private void RefreshInletProperty(PneumaticConnectionEnum inletSource)
        {
            switch (inletSource)
            {
                // EPC
                case PneumaticConnectionEnum.Inlet1:
                // Both front and back inlet EPC share this branch. Only the index differs.
                case PneumaticConnectionEnum.Inlet2:
                    // The inlet array position is the enum value minus one. This relies on the
                    // numeric values of Inlet1 and Inlet2.
                    this.m_StrInletPos = ((int)(inletSource - 1)).ToString();
                    // Each symbol's old value is invalidated after its path changes, so a reading
                    // from the previous inlet is not shown.
                    this.m_PressVal.CustomizeSymbol("GC_Status.Inlet[" + m_StrInletPos + "].EPC.PressureActual");
                    this.m_PressVal.InvalidateOldValue();

                    // Pressure setpoints are taken from the inlet method, not from the column.
                    this.m_PressNom.CustomizeSymbol(
                        "GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.Pressure.InitialValue",
                        "GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.Pressure.InitialValue");
                    // Ramps are read from the same inlet setpoint node.
                    this.m_PressNom.CustomizeRamp("GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.Pressure");
                    this.m_PressNom.InvalidateOldValue();

                    // Pressure control on/off maps to the inlet's total flow state.
                    this.m_PressCtrl.CustomizeSymbol(
                        "GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.TotalFlowState",
                        "GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.TotalFlowState");
                    this.m_PressCtrl.InvalidateOldValue();

                    // F L O W
                    this.m_FlowNom.CustomizeSymbol(
                        "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow.InitialValue",
                        "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow.InitialValue");
                    this.m_FlowNom.InvalidateOldValue();

                    // Flow readings and setpoints always come from the column's own nodes,
                    // whatever inlet is connected.
                    this.m_FlowVal.CustomizeSymbol("GC_Status.ColumnFlow[" + m_StrColumnPos + "]");
                    this.m_FlowVal.InvalidateOldValue();

                    // Flow control shares the inlet's total flow state with pressure control. Both
                    // on/off symbols therefore reflect the same value.
                    this.m_FlowCtrl.CustomizeSymbol(
                        "GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.TotalFlowState",
                        "GC_Method.GC.Inlet[" + m_StrInletPos + "].Setpoints.TotalFlowState");
                    this.m_FlowCtrl.InvalidateOldValue();

                    // Flow mode is column based and is re-customized so the old value is dropped.
                    this.m_FlowMode.CustomizeSymbol(
                        "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Mode",
                        "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Mode");
                    this.m_FlowMode.InvalidateOldValue();

                    // C O N N E C T   T O   I N L E T
                    foreach (InletDevice inletDevice in this.DeviceManager.InletDeviceList)
                    {
                        // Matches an inlet device when its configured location text occurs,
                        // case-insensitively, in the enum name. The first match wins. With no
                        // match, the previous inlet stays attached.
                        if (inletSource.ToString().ToLower().Contains(inletDevice.Config.ExtendedConfiguration.Location.ToLower()))
                        {
                            // Detaches the previous inlet before the field is overwritten;
                            // otherwise its callbacks would keep switching this column's flow
                            // mode.
                            this.DetachConnectedInlet();
                            this.m_connectedInlet = inletDevice;
                            this.AttachConnectedInlet();
                            break;
                        }
                    }
                    break;

                // AUX EPC (we know that each enum is an incrementation of 1)
                case PneumaticConnectionEnum.AuxEpc1:
                // Relies on AuxEpc1..AuxEpc9 being consecutive enum values.
                case PneumaticConnectionEnum.AuxEpc2:
                case PneumaticConnectionEnum.AuxEpc3:
                case PneumaticConnectionEnum.AuxEpc4:
                case PneumaticConnectionEnum.AuxEpc5:
                case PneumaticConnectionEnum.AuxEpc6:
                case PneumaticConnectionEnum.AuxEpc7:
                case PneumaticConnectionEnum.AuxEpc8:
                case PneumaticConnectionEnum.AuxEpc9:
                    // The zero-based aux channel number. For example, AuxEpc3 gives 2.
                    int auxEPCIndex = inletSource - PneumaticConnectionEnum.AuxEpc1;
                    AuxEPCDevice auxDeviceConnected = null;

                    // C O N N E C T   T O   A U X   E P C
                    foreach (AuxEPCDevice auxDevice in this.DeviceManager.AuxEPCDeviceList)
                    {
                        // Matches on the configured index of the aux device, not on its position
                        // in the list.
                        if (auxDevice.Config.ExtendedConfiguration.Index == auxEPCIndex)
                        {
                            // Old attachments are dropped before the new aux device becomes the
                            // connected one.
                            this.DetachConnectedInlet();
                            this.m_connectedInlet = auxDevice;
                            this.AttachConnectedInlet();

                            // store the aux epc device to handle the connected pressure and flow
                            auxDeviceConnected = auxDevice;
                            break;
                        }
                    }

                    // handle the connected pressure and flow
                    if (auxDeviceConnected != null)
                    {
                        // Pressure is read from the APC module and channel that belong to this aux
                        // device.
                        this.m_PressVal.CustomizeSymbol(
                            "GC_Status.APC[" + auxDeviceConnected.APCIndex + "].Channel[" + auxDeviceConnected.ChannelIndex + "].Actual");
                        this.m_PressVal.InvalidateOldValue();

                        // Aux pressure setpoints live under the aux method index, which can differ
                        // from the channel numbering.
                        this.m_PressNom.CustomizeSymbol(
                            "GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure.InitialValue",
                            "GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure.InitialValue");
                        this.m_PressNom.CustomizeRamp("GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure");
                        this.m_PressNom.InvalidateOldValue();

                        // For aux EPCs, pressure and flow control both follow the aux pressure
                        // state.
                        this.m_PressCtrl.CustomizeSymbol(
                            "GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure.State",
                            "GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure.State");
                        this.m_PressCtrl.InvalidateOldValue();

                        // F L O W
                        this.m_FlowNom.CustomizeSymbol(
                            "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow.InitialValue",
                            "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow.InitialValue");
                        this.m_FlowNom.InvalidateOldValue();

                        this.m_FlowVal.CustomizeSymbol("GC_Status.ColumnFlow[" + m_StrColumnPos + "]");
                        this.m_FlowVal.InvalidateOldValue();

                        this.m_FlowCtrl.CustomizeSymbol(
                            "GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure.State",
                            "GC_Method.GC.AuxPressure[" + auxDeviceConnected.MethodIndex + "].Pressure.State");
                        this.m_FlowCtrl.InvalidateOldValue();

                        this.m_FlowMode.CustomizeSymbol(
                            "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Mode",
                            "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Mode");
                        this.m_FlowMode.InvalidateOldValue();
                    }
                    else
                    {
                        // The selected aux channel is not installed, so the column shows no
                        // pressure or flow.
                        this.ResetPressureAndFlowReflection();
                    }
                    break;

                // NO CONNECTION
                default:
                    // Covers InterfaceToBeFound, Undefined and every other non-pneumatic source.
                    this.ResetPressureAndFlowReflection();
                    break;
            }
        }

        /// <summary>
        /// Inlets and aux EPCs derive their own flow or column links from the column connections,
        /// so all of them are refreshed after any change.
        /// </summary>
        private void RefreshDependentInlets()
        {
            // the connection of this column changed or we are initializing the device -> are there inlet device connected to this one?
            foreach (InletDevice connectedInlet in this.m_DeviceManager.InletDeviceList)
            {
                connectedInlet.RefreshFlowProperty();
            }


            // the connection of this column changed or we are initializing the device -> are there aux epc connected to this one?
            foreach (AuxEPCDevice auxEPC in this.m_DeviceManager.AuxEPCDeviceList)
            {
                auxEPC.RefreshConnectedColumn();
            }
        }

        /// <summary>
        /// Empties all pneumatic reflections and leaves the values null. The connected inlet is
        /// detached and cleared.
        /// </summary>
        private void ResetPressureAndFlowReflection()
        {
            // P R E S S U R E

            this.m_PressVal.ClearAllReflectionStrings();
            // Updating with null makes the displayed value unavailable instead of keeping the last
            // reading.
            this.m_PressVal.DoubleProperty.Update(null);
            this.m_PressVal.InvalidateOldValue();

            this.m_PressNom.ClearAllReflectionStrings();
            this.m_PressNom.DoubleProperty.Update(null);
            this.m_PressNom.InvalidateOldValue();

            this.m_PressCtrl.ClearAllReflectionStrings();
            this.m_PressCtrl.IntProperty.Update(null);
            this.m_PressCtrl.InvalidateOldValue();

            //F L O W

            this.m_FlowNom.ClearAllReflectionStrings();
            this.m_FlowNom.DoubleProperty.Update(null);
            this.m_FlowNom.InvalidateOldValue();

            this.m_FlowVal.ClearAllReflectionStrings();
            this.m_FlowVal.DoubleProperty.Update(null);
            this.m_FlowVal.InvalidateOldValue();

            this.m_FlowCtrl.ClearAllReflectionStrings();
            this.m_FlowCtrl.IntProperty.Update(null);
            this.m_FlowCtrl.InvalidateOldValue();

            this.m_FlowMode.ClearAllReflectionStrings();
            this.m_FlowMode.IntProperty.Update(null);
            this.m_FlowMode.InvalidateOldValue();

            // C O N T A I N E R S

            this.DetachConnectedInlet();            // changing the setpoint of the connected inlet does not change this setpoint, but let us record both
            // Detach runs first, because it needs the old device reference.
            this.m_connectedInlet = null;
        }

        /// <summary>
        /// Removes this column's mode callbacks from the connected device. A null device matches
        /// neither interface, so nothing is done.
        /// </summary>
        private void DetachConnectedInlet()
        {
            if (this.m_connectedInlet is IPressureControlDevice)                // changing the setpoint of the connected inlet does not change this setpoint, but let us record both
            {
                (this.m_connectedInlet as IPressureControlDevice).PressNom.Detach(this.m_PressureAttached);
            }

            if (this.m_connectedInlet is IFlowControlDevice)                    // changing the setpoint of the connected inlet does not change this setpoint, but let us record both
            {
                (this.m_connectedInlet as IFlowControlDevice).FlowNom.Detach(this.m_FlowAttached);
            }
        }

        /// <summary>
        /// Registers this column's mode callbacks on the connected device's setpoints.
        /// m_PressureAttached and m_FlowAttached must already exist.
        /// </summary>
        private void AttachConnectedInlet()
        {
            if (this.m_connectedInlet is IPressureControlDevice)                // changing the setpoint of this device does not change the setpoint of the attached inlet, but let us record both
            {
                (this.m_connectedInlet as IPressureControlDevice).PressNom.Attach(this.m_PressureAttached);
            }

            if (this.m_connectedInlet is IFlowControlDevice)                    // changing the setpoint of this device does not change the setpoint of the attached inlet, but let us record both
            {
                (this.m_connectedInlet as IFlowControlDevice).FlowNom.Attach(this.m_FlowAttached);
            }

        }

        /// <summary>
        /// Called when the user changes the Detector symbol. A null value is ignored.
        /// </summary>
        private void OnSetDetector(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs ip = args as SetIntPropertyEventArgs;
            if (ip.NewValue.HasValue && !((ip.NewValue.Value < (int)PneumaticConnectionEnum.Detector1) && (ip.NewValue.Value > (int)PneumaticConnectionEnum.GCMSInterface)))
            {
                this.UpdateDetectorConnection((PneumaticConnectionEnum)ip.NewValue.Value);
            }
        }

        /// <summary>
        /// Informs the first detector whose pneumatic index equals the connection. If no detector
        /// matches, nothing is changed.
        /// </summary>
        private void UpdateDetectorConnection(PneumaticConnectionEnum newDetConnectionIdx)
        {
            foreach (DetectorDevice detector in this.m_DeviceManager.DetectorDeviceList)
            {
                if (detector.PneumaticDetectorIndex == newDetConnectionIdx)
                {
                    detector.UpdateColumnConnectionInformation(this.m_ColumnIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true when there is no connected inlet or pressure control is off. Otherwise it
        /// returns true only if both the pressure and flow setpoints are zero; null values count as
        /// zero.
        /// </summary>
        internal bool ActualFlowIsOff()
        {
            if (m_connectedInlet != null)
            {
                // The flow control state is not checked; only PressCtrl decides here.
                if (m_PressCtrl.IntProperty.Value.GetValueOrDefault() != 0)
                {
                    return m_PressNom.DoubleProperty.Value.GetValueOrDefault() == 0 &&
                           m_FlowNom.DoubleProperty.Value.GetValueOrDefault() == 0;
                }
            }

            return true;
        }

        /// <summary>
        /// True if the program uses any of this column's pneumatic setpoints, or if the connected
        /// inlet reports one of its own.
        /// </summary>
        internal bool FlowOrPressureAreSet(PreflightEventArgs pgmContext)
        {
            return
                Preflighting.IsUsed(pgmContext.RunContext, m_PressCtrl.IntProperty) ||      // pressure setpoint on
                Preflighting.IsUsed(pgmContext.RunContext, m_PressNom.DoubleProperty) ||    // pressure nominal
                Preflighting.IsUsed(pgmContext.RunContext, m_FlowCtrl.IntProperty) ||       // flow setpoint on
                Preflighting.IsUsed(pgmContext.RunContext, m_FlowNom.DoubleProperty) ||     // flow nominal
                (m_connectedInlet != null && m_connectedInlet.FlowOrPressureAreSet(pgmContext)); // flow or pressure nominal of connected inlet
        }

        // S Y M B O L   C R E A T I O N   M E T H O D S

        private void CreatePress()
        {
            // Both pressure symbols share this configured range.
            double min = Config.ExtendedConfiguration.MinPressure;
            double max = Config.ExtendedConfiguration.MaxPressure;

            //  D E C L A R A T I O N
            this.m_PressStruct = this.m_DdkDevicePointer.CreateStruct  // COLUMN.INLET.PRESSURES
                (
                    "Pressure",
                    Properties.InletResources.HID_PRESS
                );

            //  C O N T A I N E R
            // VALUE inside structure
            this.m_PressVal = new CmDoubleSymbol
                (
                    m_DDK,
                    this.m_PressStruct,                                 // COLUMN.INLET.PRESSURE
                    StandardPropertyID.Value,                           // default property
                    "Value",                                            // symbol name
                    Properties.InletResources.HID_PRESSVAL,             // help id
                    min,                                                // initial min and
                    max,                                                // max values
                    4,                                                  // decimal places
                    SymbolUnitPressure,                                 // unit
                    null,                                               // no states
                    null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            // Uses the default inlet position "0" until a connection is applied.
            this.m_PressVal.CustomizeSymbol("GC_Status.Inlet[" + m_StrInletPos + "].EPC.PressureActual");

            // NOMINAL inside structure
            this.m_PressNom = new CmDoubleSymbol
                (
                    m_DDK,
                    this.m_PressStruct,                                 // COLUMN.INLET.PRESSURE
                    StandardPropertyID.Nominal,                         // nominal
                    "Nominal",                                          // symbol name
                    Properties.InletResources.HID_PRESSNOM,             // help id
                    min,                                                // initial min and
                    max,                                                // max values
                    4,                                                  // decimal places
                    SymbolUnitPressure,                                 // unit
                    null,                                               // no states
                    null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            // The setpoint reflection paths are set later in RefreshInletProperty, because they
            // depend on the connected inlet.
            this.m_PressNom.CustomizeSymbol(true);                      // true -> indicates that this is a setpoint
            this.m_PressNom.DoubleProperty.RampSyntax = true;           // build ramp support

            // setting the inter-member links
            IAttributeDefinition nominalAttr = this.m_PressStruct as IAttributeDefinition;
            // Attribute numbers are used as given. The string names the sibling struct that shares
            // the dependency.
            nominalAttr.AddVoid(1024);
            nominalAttr.AddString(1025, "Flow");    // mutual inter-member dependency of flow and pressure nominal

            // adopt programs for ramp / long-term column protection checks.
            this.m_PressNom.InitializeRampHandling(
                this.m_PressNom.DoubleProperty, // link device parameter
                Config.ExtendedConfiguration.MaxPressureRate,
                3, // minimum time to wait during ramps
                4, // maximum interval a static event might last
                3);

            // additional information for pneumatics framework
            this.m_PressStruct.DefaultGetProperty = this.m_PressVal.DoubleProperty;
            // The pneumatics framework reads Value and writes Nominal through the struct.
            this.m_PressStruct.DefaultSetProperty = this.m_PressNom.DoubleProperty;
            this.m_PressNom.DebugBreak(false, false, false);

            // Start values until the first reflection update arrives.
            this.m_PressVal.InitialUpdate(0.0);
            this.m_PressNom.InitialUpdate(0.0);
        }

        private void CreatePressCtrl()
        {
            this.m_PressCtrl = new CmOnOffSymbol(
                m_DDK,
                this.m_DdkDevicePointer,                                // COLUMN.INLET
                "PressCtrl",                                            // symbol name
                Properties.InletResources.HID_PRESSCTRL);               // help id

            this.m_PressCtrl.CustomizeSymbol(true);
            // Control starts off until the instrument reports otherwise.
            this.m_PressCtrl.InitialUpdate(0);                          // initial value is 0
        }

        private void CreateFlow()
        {
            //  D E C L A R A T I O N
            this.m_FlowStruct = this.m_DdkDevicePointer.CreateStruct  // COLUMN.INLET.FLOW
                (
                    "Flow",
                    Properties.InletResources.HID_FLOW
                );

            //  C O N T A I N E R
            // VALUE inside structure
            this.m_FlowVal = new CmDoubleSymbol
                (
                    m_DDK,
                    this.m_FlowStruct,                                  // COLUMN.INLET.FLOW
                    StandardPropertyID.Value,                           // default property
                    "Value",                                            // symbol name
                    Properties.InletResources.HID_FLOWVAL,              // help id
                    Config.ExtendedConfiguration.MinFlow,               // initial min and
                    Config.ExtendedConfiguration.MaxFlow,               // max values
                    3,
                    SymbolUnitFlow,                                       // unit
                    null,                                               // no states
                    null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );
            // The column flow paths are known at creation, because they depend only on the column
            // index.
            this.m_FlowVal.CustomizeSymbol("GC_Status.ColumnFlow[" + m_StrColumnPos + "]");

            // NOMINAL inside structure
            this.m_FlowNom = new CmDoubleSymbol
                (
                    m_DDK,
                    this.m_FlowStruct,                                  // COLUMN.INLET.FLOW
                    StandardPropertyID.Nominal,                         // nominal
                    "Nominal",                                          // symbol name
                    Properties.InletResources.HID_FLOWNOM,              // help id
                    Config.ExtendedConfiguration.MinFlow,               // initial min and
                    Config.ExtendedConfiguration.MaxFlow,               // max values
                    3,
                    SymbolUnitFlow,                                       // unit
                    null,                                               // no states
                    null,
                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
                );

            this.m_FlowNom.CustomizeSymbol(
                "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow.InitialValue",
                "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow.InitialValue");
            this.m_FlowNom.CustomizeSymbol(true);                       // true -> indicates that this is a setpoint
            this.m_FlowNom.DoubleProperty.RampSyntax = true;            // build ramp support

            // setting the inter-member links
            IAttributeDefinition nominalAttr = this.m_FlowStruct as IAttributeDefinition;
            nominalAttr.AddVoid(1024);
            // Mirrors the "Flow" link on the pressure struct, so each nominal knows its
            // counterpart.
            nominalAttr.AddString(1025, "Pressure");    // mutual inter-member dependency of flow and pressure nominal

            // adopt programs for ramp / long-term column protection checks.
            this.m_FlowNom.InitializeRampHandling(
                this.m_FlowNom.DoubleProperty, // link device parameter
                Config.ExtendedConfiguration.MaxFlowRate,
                3, // minimum time to wait during ramps
                3, // maximum interval a static event might last
                3);

            // additional information for pneumatics framework
            this.m_FlowNom.CustomizeRamp("GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Flow");
            this.m_FlowStruct.DefaultGetProperty = this.m_FlowVal.DoubleProperty;
            // Same get/set split as for pressure.
            this.m_FlowStruct.DefaultSetProperty = this.m_FlowNom.DoubleProperty;

            this.m_FlowVal.InitialUpdate(0.0);
            this.m_FlowNom.InitialUpdate(0.0);
        }

        private void CreateFlowCtrl()
        {
            this.m_FlowCtrl = new CmOnOffSymbol(
                m_DDK,
                this.m_DdkDevicePointer,                                // COLUMN.INLET
                "FlowCtrl",                                             // symbol name
                Properties.InletResources.HID_FLOWCTRL);                // help id

            this.m_FlowCtrl.CustomizeSymbol(true);
            this.m_FlowCtrl.InitialUpdate(0);                           // initial value is 0
        }

        private void CreateFlowMode()
        {
            // The range is limited to the two control modes.
            this.m_FlowMode = new CmColumnFlowModeSymbol(
                m_DDK,                                                  // this
                this.m_DdkDevicePointer,                                // GC.COLUMN
                null,                                                   // no default property
                "FlowMode",                                             // symbol name
                Properties.ColumnResources.HID_FLOWMODE,                // help id
                (int)CmColumnFlowModeSymbol.ControlMode.PressureCtrl,   // min
                (int)CmColumnFlowModeSymbol.ControlMode.FlowCtrl,       // max value
                "",
                typeof(CmColumnFlowModeSymbol.ControlMode));
            this.m_FlowMode.CustomizeSymbol(
                "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Mode",
                "GC_Method.GC.Column[" + m_StrColumnPos + "].Setpoints.Mode");
            this.m_FlowMode.CustomizeSymbol(true);

            // Starts in pressure control.
            this.m_FlowMode.InitialUpdate((int)CmColumnFlowModeSymbol.ControlMode.PressureCtrl);
        }

        private void CreateDiameter()
        {
            this.m_Diameter = new CmDoubleSymbol(
                m_DDK,
                this.m_DdkDevicePointer,
                null,                                                   // no default property
                "Diameter",
                Properties.ColumnResources.HID_DIAMETER,
                Config.ExtendedConfiguration.MinDiameter,
                Config.ExtendedConfiguration.MaxDiameter,
                2,
                SymbolUnitDistance,
                null,                                                   // no states
                null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
            );
            // Geometry is configuration data: it is read from the effective configuration and
            // written to the GC configuration.
            this.m_Diameter.CustomizeSymbol(
                "EffectiveConfiguration.Variable.Column[" + m_StrColumnPos + "].NominalDiameter",
                "GC_Config.Variable.Column[" + m_StrColumnPos + "].NominalDiameter");
            this.m_Diameter.CustomizeSymbol(true);

            // The start value is replaced when the configuration is read.
            this.m_Diameter.InitialUpdate(10.0);
        }

        private void CreateLength()
        {
            this.m_Length = new CmDoubleSymbol(
                m_DDK,
                this.m_DdkDevicePointer,
                null,                                                   // no default property
                "Length",
                Properties.ColumnResources.HID_LENGTH,
                Config.ExtendedConfiguration.MinLength,
                Config.ExtendedConfiguration.MaxLength,
                2,
                "m",
                null,                                                   // no states
                null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
            );
            this.m_Length.CustomizeSymbol(
                "EffectiveConfiguration.Variable.Column[" + m_StrColumnPos + "].NominalLength",
                "GC_Config.Variable.Column[" + m_StrColumnPos + "].NominalLength");

            this.m_Length.CustomizeSymbol(true);
            this.m_Length.InitialUpdate(10.0);
        }

        private void CreateFilmThickness()
        {
            this.m_FilmThickness = new CmDoubleSymbol(
                m_DDK,
                this.m_DdkDevicePointer,
                null,                                                   // no default property
                "FilmThickness",
                Properties.ColumnResources.HID_FILMTHICKNESS,
                Config.ExtendedConfiguration.MinFilmThickness,
                Config.ExtendedConfiguration.MaxFilmThickness,
                2,
                SymbolUnitDistance,
                null,                                                   // no states
                null,
                m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument)
            );
            this.m_FilmThickness.CustomizeSymbol(
                "EffectiveConfiguration.Variable.Column[" + m_StrColumnPos + "].FilmThickness",
                "GC_Config.Variable.Column[" + m_StrColumnPos + "].FilmThickness");
            this.m_FilmThickness.CustomizeSymbol(true);

            this.m_FilmThickness.InitialUpdate(1.0);
        }

        /// <summary>
        /// Only connections that are physically available are offered. Names and values come from
        /// the same list, so their order matches.
        /// </summary>
        private void CreateInlet()
        {
            // depending on physically installed AUXEPCs
            string[] stringRepresentation = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetFriendlyNames(
                this.m_DeviceManager.AvailableInletConnections,
                GC7890Client.GC7890PneumaticConnectionEnumHelper.ConnectionType.Inlet);

            int[] index = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetValues(
                this.m_DeviceManager.AvailableInletConnections);

            int min = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetMinValue(this.m_DeviceManager.AvailableInletConnections);
            int max = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetMaxValue(this.m_DeviceManager.AvailableInletConnections);

            this.m_Inlet = new CmPneumaticConnectionSymbol(
                m_DDK,
                this.m_DdkDevicePointer,
                null,
                "Inlet",
                Properties.ColumnResources.HID_INLET,
                min,
                max,
                stringRepresentation,
                index);

            this.m_Inlet.CustomizeSymbol(
                "EffectiveConfiguration.Variable.Column[" + m_StrColumnPos + "].InletConnection",
                "GC_Config.Variable.Column[" + m_StrColumnPos + "].InletConnection"
            );
            this.m_Inlet.CustomizeSymbol(true);
            // User changes go through OnSetInlet, which rebinds the pneumatics.
            this.m_Inlet.IntProperty.OnSetProperty += new SetPropertyEventHandler(this.OnSetInlet);

            // Starts as unassigned until OnConnectionEstablished reads the real connection.
            m_Inlet.InitialUpdate((int)PneumaticConnectionEnum.InterfaceToBeFound);
        }

        /// <summary>
        /// Same scheme as CreateInlet, but for outlet connections.
        /// </summary>
        private void CreateDetector()
        {
            // depending on physically installed AUXEPCs
            string[] stringRepresentation = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetFriendlyNames(
                this.m_DeviceManager.AvailableOutletConnections,
                GC7890Client.GC7890PneumaticConnectionEnumHelper.ConnectionType.Outlet);

            int[] index = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetValues(
                this.m_DeviceManager.AvailableOutletConnections);

            int min = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetMinValue(this.m_DeviceManager.AvailableOutletConnections);
            int max = GC7890Client.GC7890PneumaticConnectionEnumHelper.GetMaxValue(this.m_DeviceManager.AvailableOutletConnections);

            this.m_Detector = new CmPneumaticConnectionSymbol(
                m_DDK,
                this.m_DdkDevicePointer,
                null,
                "Detector",
                Properties.ColumnResources.HID_DETECTOR,
                min,
                max,
                stringRepresentation,
                index);

            this.m_Detector.CustomizeSymbol(
                "EffectiveConfiguration.Variable.Column[" + m_StrColumnPos + "].OutletConnection",
                "GC_Config.Variable.Column[" + m_StrColumnPos + "].OutletConnection"
            );
            this.m_Detector.CustomizeSymbol(true);
            this.m_Detector.IntProperty.OnSetProperty += new SetPropertyEventHandler(this.OnSetDetector);

            // Starts as unassigned until the connection is read.
            m_Detector.InitialUpdate((int)PneumaticConnectionEnum.InterfaceToBeFound);
        }

        /// <summary>
        /// Returns null if the stored configuration is not a column configuration.
        /// </summary>
        internal GC7890ConfigHelper.ColumnConfig Config
        {
            get { return m_Config as GC7890ConfigHelper.ColumnConfig; }
        }

        #region Preflighting

        /// <summary>
        /// The base call must stay first, because it runs the timebase checks.
        /// </summary>
        public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndSemanticCheck(pgmContext); // due to timebase preflighting

            // CPRO-68: limit the column ramps on End of Semantic Preflight
            Preflighting.RampConstraints(this.m_DdkDevicePointer, pgmContext, this.m_PressNom);
            // Ramp limits use the configured maximum rates set in CreatePress and CreateFlow.
            Preflighting.RampConstraints(this.m_DdkDevicePointer, pgmContext, this.m_FlowNom);

            // CPRO-9629: setpoints might only be set when a control is on
            Preflighting.ControlSetpointConstraints(this.m_DdkDevicePointer, pgmContext, this.m_PressCtrl.IntProperty, this.m_PressNom.DoubleProperty);
            // A setpoint is only allowed while its control is on.
            Preflighting.ControlSetpointConstraints(this.m_DdkDevicePointer, pgmContext, this.m_FlowCtrl.IntProperty, this.m_FlowNom.DoubleProperty);
        }

        /// <summary>
        /// Ready-time checks of the program against the current connection state.
        /// </summary>
        public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
        {
            base.PreflightEndReadyCheck(pgmContext);        // due to timebase preflighting

            // Geometry and connections are configuration values and may only change in manual
            // mode, not from a program.
            Preflighting.OnlySettableInManualMode(this.m_DdkDevicePointer, pgmContext, this.m_Inlet.IntProperty);
            Preflighting.OnlySettableInManualMode(this.m_DdkDevicePointer, pgmContext, this.m_Detector.IntProperty);
            Preflighting.OnlySettableInManualMode(this.m_DdkDevicePointer, pgmContext, this.m_Length.DoubleProperty);
            Preflighting.OnlySettableInManualMode(this.m_DdkDevicePointer, pgmContext, this.m_Diameter.DoubleProperty);
            Preflighting.OnlySettableInManualMode(this.m_DdkDevicePointer, pgmContext, this.m_FilmThickness.DoubleProperty);

            // CPRO-9679: Inlet and detector connection should be different
            Preflighting.CheckNotTheSameValue(this.m_DdkDevicePointer, pgmContext, this.m_Inlet.IntProperty, this.m_Detector.IntProperty);

            // CPRO-10474: this device has to have flow/pressure setpoint, when a flow/pressure setpoint is used by the user
            this.CheckFlow(pgmContext);

            // CPRO-9629: users may not mix flow with pressure control
            this.CheckExclusiveFlowAndPressureUse(pgmContext);

            // CPRO-9629: setpoints might be set in case that the connected inlet provides flow/pressure control
            this.CheckExclusiveFlowCtrlAndPressureUseCtrl(pgmContext);

            // CPRO-9623: flow and pressure control are only possible with a connected inlet which provides their control
            bool bControlAssignedToInlet = (m_connectedInlet != null && m_connectedInlet.hasPressureControl);
            // Flow setpoints are also gated on pressure control of the inlet, because column flow
            // is set through the inlet pressure.
            Preflighting.CheckOnlySettableIfConnected(this.m_DdkDevicePointer, pgmContext, this.m_FlowNom.DoubleProperty, bControlAssignedToInlet);
            Preflighting.CheckOnlySettableIfConnected(this.m_DdkDevicePointer, pgmContext, this.m_PressNom.DoubleProperty, bControlAssignedToInlet);
            Preflighting.CheckOnlySettableIfConnected(this.m_DdkDevicePointer, pgmContext, this.m_FlowCtrl.IntProperty, bControlAssignedToInlet);
            Preflighting.CheckOnlySettableIfConnected(this.m_DdkDevicePointer, pgmContext, this.m_PressCtrl.IntProperty, bControlAssignedToInlet);

            // CPRO-9623: The enabled column pressure has to be covered by the inlet range
            this.CheckPressureRange(pgmContext);

            // CPRO-2951: protect the column by a temperature program if needed
            Preflighting.ProtectColumnContrains(m_DdkDevicePointer,
                pgmContext,
                m_PressCtrl.IntProperty,
                m_DeviceManager.OvenDevice.TempCtrl.IntProperty,
                m_DeviceManager.OvenDevice.TempNom.DoubleProperty);

            // Each pneumatic property gets the same oven protection check.
            Preflighting.ProtectColumnContrains(m_DdkDevicePointer,
                pgmContext,
                m_PressNom.DoubleProperty,
                m_DeviceManager.OvenDevice.TempCtrl.IntProperty,
                m_DeviceManager.OvenDevice.TempNom.DoubleProperty);

            Preflighting.ProtectColumnContrains(m_DdkDevicePointer,
                pgmContext,
                m_FlowCtrl.IntProperty,
                m_DeviceManager.OvenDevice.TempCtrl.IntProperty,
                m_DeviceManager.OvenDevice.TempNom.DoubleProperty);

            Preflighting.ProtectColumnContrains(m_DdkDevicePointer,
                pgmContext,
                m_FlowNom.DoubleProperty,
                m_DeviceManager.OvenDevice.TempCtrl.IntProperty,
                m_DeviceManager.OvenDevice.TempNom.DoubleProperty);
        }

        /// <summary>
        /// Rejects a flow setpoint while length or diameter is zero, because flow needs the
        /// geometry.
        /// </summary>
        private void CheckFlow(PreflightEventArgs pgmContext)
        {
            // CPRO-10474 check the flow setpoint is used when the column geometry is not defined
            if (Preflighting.IsUsed(pgmContext.RunContext, this.m_FlowNom.DoubleProperty) && !this.IsColumnDefinded())
            {
                this.AuditMessage(AuditLevel.Abort, String.Format(
                    Properties.Resources.ERR_UNDEFINED_COLUMN,
                    Preflighting.BuildQualifiedSymbolName(this.m_FlowNom.DoubleProperty, this.DdkDevicePointer),
                    this.DdkDevicePointer.Name));
            }
        }

        /// <summary>
        /// Collects the column's and the connected device's setpoints, so the program may use only
        /// one of them. Errors are reported on the main device.
        /// </summary>
        private void CheckExclusiveFlowAndPressureUse(PreflightEventArgs pgmContext)
        {
            List<IProperty> nomContainer = new List<IProperty>();
            nomContainer.Add(m_FlowNom.DoubleProperty);
            nomContainer.Add(m_PressNom.DoubleProperty);

            // Only devices that report a capability add their setpoint. A device without either
            // capability adds nothing.
            if (this.m_connectedInlet != null && this.m_connectedInlet.hasFlowControl)
            {
                IFlowControlDevice flowInlet = this.m_connectedInlet as IFlowControlDevice;
                nomContainer.Add(flowInlet.FlowNom.DoubleProperty);
            }

            if (this.m_connectedInlet != null && this.m_connectedInlet.hasPressureControl)
            {
                IPressureControlDevice pressInlet = this.m_connectedInlet as IPressureControlDevice;
                nomContainer.Add(pressInlet.PressNom.DoubleProperty);
            }

            Preflighting.ExclusiveSetpointConstraint(
                this.m_DeviceManager.MainDevice.DdkDevicePointer,
                pgmContext,
                nomContainer);
        }

        /// <summary>
        /// The same exclusivity rule for the control on/off properties.
        /// </summary>
        private void CheckExclusiveFlowCtrlAndPressureUseCtrl(PreflightEventArgs pgmContext)
        {
            List<IProperty> nomContainer = new List<IProperty>();
            nomContainer.Add(m_FlowCtrl.IntProperty);
            nomContainer.Add(m_PressCtrl.IntProperty);

            if (this.m_connectedInlet != null && this.m_connectedInlet.hasFlowControl)
            {
                IFlowControlDevice flowInlet = this.m_connectedInlet as IFlowControlDevice;
                nomContainer.Add(flowInlet.FlowCtrl.IntProperty);
            }

            if (this.m_connectedInlet != null && this.m_connectedInlet.hasPressureControl)
            {
                IPressureControlDevice pressInlet = this.m_connectedInlet as IPressureControlDevice;
                nomContainer.Add(pressInlet.PressCtrl.IntProperty);
            }

            Preflighting.ExclusiveSetpointConstraint(
                this.m_DeviceManager.MainDevice.DdkDevicePointer,
                pgmContext,
                nomContainer);
        }

        /// <summary>
        /// Checks the column pressure setpoint against the connected inlet's pressure range. It is
        /// skipped without a pressure-controlling inlet.
        /// </summary>
        private void CheckPressureRange(PreflightEventArgs pgmContext)
        {
            if (this.m_connectedInlet != null && this.m_connectedInlet.hasPressureControl)
            {
                IPressureControlDevice pressureInlet = this.m_connectedInlet as IPressureControlDevice;
                Preflighting.CheckDependentRange(
                    this.m_DdkDevicePointer,
                    pgmContext,
                    m_PressNom.DoubleProperty,
                    pressureInlet.PressNom.DoubleProperty,
                    this.m_DeviceManager.MainDevice.DdkDevicePointer);
            }
        }

        /// <summary>
        /// True only when both diameter and length are non-zero; null counts as zero. Film
        /// thickness is not considered.
        /// </summary>
        internal bool IsColumnDefinded()
        {
            return (m_Diameter.DoubleProperty.Value.GetValueOrDefault() != 0 &&
                    m_Length.DoubleProperty.Value.GetValueOrDefault() != 0);
        }
        #endregion
    }

    #endregion
}
