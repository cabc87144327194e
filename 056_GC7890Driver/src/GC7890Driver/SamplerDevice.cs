/*
 * Models the GC autosampler as a Chromeleon device. The static CreateDevice returns null when the
 * sampler is not installed; otherwise it picks a subclass from the tray model string and falls
 * back to this generic class. CreateCmSymbols registers the DDK device and fills firmware, model
 * and serial with placeholder strings. OnConnectionEstablished later overwrites those placeholders
 * with values read from the GC. During operation, OnNewStatus follows the ALS failure state across
 * status updates, and the StopInject command sends a stop only after an ownership query confirms
 * this client owns the GC.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

namespace GC7890Driver
{
    /// <summary>
    /// Generic sampler; also the base of the model-specific sampler classes that CreateDevice can
    /// return.
    /// </summary>
    class SamplerDevice : CmDevice
    {
        //Enums
        protected enum EnableEnum { Off = 0, On = 1 };

        /// <summary>
        /// Identity strings: set to placeholders at creation and replaced from the GC configuration
        /// once a connection exists.
        /// </summary>
        protected IStringProperty m_FirmwareVersion = null;
        protected IStringProperty m_ModelNumber = null;
        protected IStringProperty m_SerialNumber = null;

        protected ICommand m_StopInjectCmd = null;
        /// <summary>
        /// Created only when the tray configuration reports a barcode reader, so it stays null
        /// otherwise.
        /// </summary>
        protected CmBoolSymbol m_UseBCR = null;

        //Instance creator
        public static SamplerDevice CreateDevice(IDDK ddk, GC7890ConfigHelper.SamplerConfig SamplerCfg, DeviceManager DeviceMgr)
        {
            // Callers must handle a null return for an uninstalled sampler.
            if (false == SamplerCfg.ExtendedConfiguration.Installed)
                return null;

            // The choice is made on the model text only; any model not listed, including an empty
            // string, gets the generic SamplerDevice.
            string strModel = SamplerCfg.TrayConfiguration.FixedConfiguration.Model;

            switch (strModel)
            {
                case "G2614A":
                    return new Sampler_G2614A_Device(ddk, SamplerCfg, DeviceMgr);

                case "G4514A":
                case "G4520A":
                    return new Sampler_7693A_Device(ddk, SamplerCfg, DeviceMgr);

                default:
                    return new SamplerDevice(ddk, SamplerCfg, DeviceMgr);
            }
        }


        /// <summary>
        /// Null means no status has been seen yet; OnNewStatus uses this to treat the first update
        /// as a baseline instead of a change.
        /// </summary>
        protected Agilent.Analytical.WS7890.Client.ALSStatusRunState? m_LastFailureState = null;
        protected SamplerDevice(IDDK ddk, GC7890ConfigHelper.SamplerConfig SamplerCfg, DeviceManager DeviceMgr)
            : base(ddk, SamplerCfg, DeviceMgr)
        {

        }

        //Create symbols, commands, properties
        override public bool CreateCmSymbols(Mivotor.Chromeleon.Symbols.IDevice ParentDevice)
        {
            // Base creation must succeed before the sampler's own DDK device is registered.
            if (!base.CreateCmSymbols(ParentDevice))
                return false;

            try
            {

                // The device pointer must exist before any property or command below is created on
                // it.
                m_DdkDevicePointer = base.CreateDevice(((GC7890ConfigHelper.ExtendedConfig)Config.ExtendedConfiguration).DeviceName, Properties.SamplerResources.HID_SAMPLER, ((GC7890ConfigHelper.ExtendedConfig)Config.ExtendedConfiguration).InstalledOnInstrument);
                SetOwner();

                // These three string properties are updated right away with placeholder resources,
                // so they are never blank before a connection.
                m_FirmwareVersion = RenmeVikProperties.CreateStringProperty(m_DDK, m_DdkDevicePointer, RenmeVikProperties.StringPropertyID.FIRMWARE_VERSION);
                m_ModelNumber = RenmeVikProperties.CreateStringProperty(m_DDK, m_DdkDevicePointer, RenmeVikProperties.StringPropertyID.MODEL_NUMBER);
                m_SerialNumber = RenmeVikProperties.CreateStringProperty(m_DDK, m_DdkDevicePointer, RenmeVikProperties.StringPropertyID.SERIAL_NUMBER);

                // Generic model for gc ALS
                // Fill some place holder information
                m_FirmwareVersion.Update(Properties.Resources.MSG_DEMO_FIRMWARE);
                m_ModelNumber.Update(Properties.Resources.MSG_DEMO_MODEL);
                m_SerialNumber.Update(Properties.Resources.MSG_DEMO_SERIAL);

                // The command is created before CollectSharableSymbols, which adds it to the
                // shared list.
                CreateStopInjectCmd();

                // CreateUseBCR and CollectSharableSymbols test the same BCRInstalled flag, so
                // m_UseBCR is created exactly when it is later added to the shared list.
                if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
                {
                    CreateUseBCR();
                }

                CollectSharableSymbols();
            }
            catch (Exception e)
            {
                // Errors are only traced; the false return value is what reports the failure.
                System.Diagnostics.Trace.WriteLine(e.Message);
                return false;
            }

            return true;
        }

        internal GC7890ConfigHelper.SamplerConfig Config
        {
            // m_Config is cast with as, so this returns null if the stored config is not a
            // SamplerConfig.
            get { return (m_Config as GC7890ConfigHelper.SamplerConfig); }
        }

        internal override GC7890Client.TimebaseLocation InstalledOnTimebase
        {
            get { return Config.ExtendedConfiguration.InstalledOnInstrument; }
        }

        void CreateStopInjectCmd()
        {
            // StopInject is a command with no parameters; the handler below does all the work.
            m_StopInjectCmd = m_DdkDevicePointer.CreateCommand("StopInject", Properties.InjectorResources.HID_STOP_INJECT_CMD);
            m_StopInjectCmd.AuditLevel = Mivotor.Chromeleon.Symbols.AuditLevel.Full;
            m_StopInjectCmd.OnCommand += new Mivotor.Chromeleon.Symbols.CommandEventHandler(m_StopInjectCmd_OnCommand);
        }

        /// <summary>
        /// Clearing the list first means a repeated call does not add the same symbols twice.
        /// </summary>
        void CollectSharableSymbols()
        {
            // cmds are executable in every mode, however in this case no buttons are needed
            SharableSymbols.Clear();
            SharableSymbols.Add(m_StopInjectCmd);

            if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
            {
                SharableSymbols.Add(m_UseBCR.IntProperty);
            }

        }

        /// <summary>
        /// The bool is backed by EnableEnum, so its int property holds Off = 0 or On = 1.
        /// </summary>
        private void CreateUseBCR()
        {
            // bool via enum is used to get a nice combobox
            m_UseBCR = new CmBoolSymbol(m_DDK, m_DdkDevicePointer, null, "UseBCR", Properties.SamplerResources.HID_USE_BCR, 
                typeof(SamplerDevice.EnableEnum));
            m_UseBCR.CustomizeSymbol(true);
            string BCREnableMethodName = "GC_Method.Sampler.Tray.UseBarcodeReader";
            m_UseBCR.CustomizeSymbol(BCREnableMethodName, BCREnableMethodName);
            // Convert.ToInt32(false) is 0, so the reader starts as Off.
            m_UseBCR.InitialUpdate(Convert.ToInt32(false));
        }
        //End Create Symbols

        //gets called with every status update
        override internal void OnNewStatus(GC7890Communication.Transaction_HandleGCStatusRequest StatusTransaction)
        {
            // Only the ALS part of the GC status is used.
            Agilent.Analytical.WS7890.Client.ALSStatus ALSstatus = StatusTransaction.GC_Status.ALS;

            // On the first update the state is stored without reporting, so a failure already
            // present at startup is not reported.
            if (null == m_LastFailureState)
            {
                // first transaction
                m_LastFailureState = ALSstatus.FailureState;
                return;
            }

            System.Nullable<Agilent.Analytical.WS7890.Client.ALSStatusRunState> failureState = m_LastFailureState;
            // A change is reported only when the new failure state differs from the stored one; a
            // new failure code under an unchanged state goes unseen.
            if (failureState.GetValueOrDefault() != ALSstatus.FailureState || !failureState.HasValue)
            {
                // status change
                m_LastFailureState = ALSstatus.FailureState;
                // The stored state is updated before the switch, so each change is handled once.
                switch (ALSstatus.FailureCode)
                {
                    // list of messages that may not get printed
                    case 0:
                    // Codes 0 and 105 change the stored state but produce no message.
                    case 105:
                        break;
                    case 104:
                        // Code 104 aborts the running sample with the vial-not-found message
                        // instead of logging the code.
                        m_DdkDevicePointer.AbortSample(Properties.SamplerResources.ERR_VIAL_NOT_FOUND);
                        break;
                    default:
                        // Other codes are logged twice: at Trace level with the decoded error
                        // text, and at Full level with the whole ALS status object formatted into
                        // the same message.
                        AuditMessage(AuditLevel.Trace, string.Format(Properties.SamplerResources.ERR_ALS_ERROR_CODE, GC7890Client.SamplerErrorCode.GetErrorString(ALSstatus.FailureCode)));
                        // log more detailed info to hint why a failure occoured
                        AuditMessage(AuditLevel.Full, string.Format(Properties.SamplerResources.ERR_ALS_ERROR_CODE, ALSstatus));
                        break;
                }
            }
        }

        // called when connection was successfully established
        override internal bool OnConnectionEstablished()
        {            
            // The base result is kept and returned unchanged; the reads below only refresh the
            // identity strings.
            bool baseStatus = base.OnConnectionEstablished();
            Agilent.Analytical.WS7890.Client.ALSControllerInfo controllerinfo = null;
            controllerinfo = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.Controller;
            // If the GC reports no controller information, the firmware and model placeholders
            // stay in place.
            if (null != controllerinfo)
            {
                //set values to symbols                 
                m_FirmwareVersion.Update(controllerinfo.FirmwareRev);
                m_ModelNumber.Update(controllerinfo.Model);
            }
            
            
            Agilent.Analytical.WS7890.Client.ALSTrayInfo trayinfo = null;
            trayinfo = m_DeviceManager.StatusManager.GetGCConfig().Fixed.ALS.Tray;
            // The serial number comes from the tray's manufacturing ID, not from the controller.
            if (null != trayinfo)
            {
                m_SerialNumber.Update(trayinfo.ManufacturingID);
            }


            return baseStatus;
        }

        // gets called when connecting to gc
        public override bool CompareConfig(GC7890ConfigHelper.ConfigManager configManager)
        {
            // Starts from the base comparison; each mismatch below sets the result to false but
            // checking continues, so every mismatch is audited in one pass.
            bool compareState = base.CompareConfig(configManager);

            GC7890ConfigHelper.SamplerConfig samplerConfig = configManager.GetSamplerConfig();
            if (null != samplerConfig &&
                samplerConfig.ExtendedConfiguration.Installed)
            {
                // The controller model from the stored configuration must match the model reported
                // by the GC.
                if (false == GC7890Helper.ConfigCompareHelper.CheckModelName(m_DdkDevicePointer, Config.ControllerConfiguration.ExtendedConfiguration.Model
                    , samplerConfig.ControllerConfiguration.ExtendedConfiguration.Model, Properties.Resources.DEVICE))
                    compareState = false;
                if (false == samplerConfig.ControllerConfiguration.ExtendedConfiguration.Installed)
                {
                    m_DdkDevicePointer.AuditMessage(AuditLevel.Trace, Properties.SamplerResources.ERR_CONTROLLER_NOT_INSTALLED);
                    compareState = false;
                }

                // Tray checks run only when the stored configuration has a tray, so a GC tray with
                // none configured is not flagged.
                if (Config.TrayConfiguration.ExtendedConfiguration.Installed)
                {
                    if (false == GC7890Helper.ConfigCompareHelper.CheckModelName(m_DdkDevicePointer, Config.TrayConfiguration.ExtendedConfiguration.Model
                        , samplerConfig.TrayConfiguration.ExtendedConfiguration.Model, Properties.Resources.DEVICE))
                        compareState = false;
                    if (false == samplerConfig.TrayConfiguration.ExtendedConfiguration.Installed)
                    {
                        m_DdkDevicePointer.AuditMessage(AuditLevel.Trace, Properties.SamplerResources.ERR_TRAY_NOT_INSTALLED);
                        compareState = false;
                    }
                }

                // A configured barcode reader that the GC reports as absent fails the comparison;
                // an extra reader on the GC does not.
                if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled && samplerConfig.TrayConfiguration.FixedConfiguration.BCRPresent == false)
                {
                    m_DdkDevicePointer.AuditMessage(AuditLevel.Trace, Properties.SamplerResources.ERR_BCR_NOT_INSTALLED);
                    compareState = false;
                }

            }
            else
            {
                // A missing or uninstalled sampler on the GC fails the comparison with a single
                // message.
                m_DdkDevicePointer.AuditMessage(AuditLevel.Trace, Properties.Resources.ERR_DEVICE_NOT_INSTALLED);
                compareState = false;
            }

            return compareState;
        }

        void m_StopInjectCmd_OnCommand(CommandEventArgs args)
        {
            // Ownership is queried first; the stop is sent only if the query ends normally and
            // reports ownership.
            GC7890Communication.Transaction_HasOwnership t_hasowner = new GC7890Communication.Transaction_HasOwnership();
            t_hasowner.SendTransaction();
            // A query that does not end normally is reported as unknown ownership, separately from
            // a confirmed lack of ownership.
            if (t_hasowner.TransactionStatus != GC7890Communication.TransactionStatus.AT_eTRsNormTerm)
            {
                AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Core, Properties.MainResources.MSG_UNKNOWN_OWNERSHIP);
                return;
            }
            if (!t_hasowner.HasOwnership)
            {
                AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Core, Properties.MainResources.MSG_MISSING_OWNERSHIP);
                return;
            }

            // The stop transaction's status is not checked after sending.
            GC7890Communication.Transaction_GC_Command t_stopinj = new GC7890Communication.Transaction_GC_Command(GC7890Communication.Transaction_GC_Command.Type.SampleInjectStop);
            t_stopinj.SendTransaction();
        }
    }
}
