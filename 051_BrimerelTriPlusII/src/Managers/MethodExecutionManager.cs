using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using Ctc.Palplus.Integration.Driver.Controls;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Views;

namespace Brimerel.TriPlusII.Managers
{
    /// <summary>
    /// Runs the instrument actions of the method view. It shares the editor and instrument
    /// managers of its MethodViewManager, which sets both before Intialize.
    /// </summary>
    public class MethodExecutionManager
    {
        public MethodEditorManager methodEditorManager;
        public VirtualInstrumentManager VirtualInstrumentManager;

        /// <summary>
        /// Menu flags as the host menu reads them: 0 enabled, MF_GRAYED disabled.
        /// </summary>
        private const int MF_ENABLED = 0x0;
        private const int MF_GRAYED = 0x1;

        /// <summary>
        /// The parameters of the last offline command that was started (empty after other commands).
        /// </summary>
        public CommandParameters CommandParameters = new CommandParameters();

        /// <summary>
        /// Raised after a barcode read; Data holds the text to log ("vial: barcode").
        /// </summary>
        public event DataEventHandler BarcodeReadFinished;

        public void Intialize()
        {
            LogUtility.LogMessage("MethodExecutionManager:Intialize - InstID:" + (VirtualInstrumentManager == null ? "" : VirtualInstrumentManager.AppEnvironment.InstID.ToString()));
        }

        /// <summary>
        /// 0 when the menu command can run in the working mode, otherwise MF_GRAYED. A read-only
        /// method allows no command that changes it.
        /// </summary>
        public int GetMenuFlags(uint commandId, eWorkingMode workingMode, bool isReadOnly)
        {
            switch ((eMenuCommandID)commandId)
            {
                case eMenuCommandID.NewMethodTemplate:
                case eMenuCommandID.LoadMethodTemplate:
                case eMenuCommandID.LoadCustomMethod:
                    return isReadOnly ? MF_GRAYED : MF_ENABLED;
                case eMenuCommandID.SaveMethodTemplate:
                    // Templates exist for the standard working modes only.
                    return (workingMode == eWorkingMode.Unknown || workingMode == eWorkingMode.CustomMethod) ? MF_GRAYED : MF_ENABLED;
                case eMenuCommandID.EditMethodConfiguration:
                    // The modes for which the editor view builds its sampler module dialog.
                    bool hasModules = workingMode == eWorkingMode.GC_Liquids || workingMode == eWorkingMode.GC_HeadSpace || workingMode == eWorkingMode.SPME
                        || workingMode == eWorkingMode.SPMEArrow || workingMode == eWorkingMode.CustomMethod;
                    return (hasModules && !isReadOnly) ? MF_ENABLED : MF_GRAYED;
            }
            return MF_GRAYED;
        }

        public bool ExecuteCommand(eMenuCommandID commandId)
        {
            return ExecuteCommand((uint)commandId);
        }

        /// <summary>
        /// Runs a menu command. True when it was carried out; false when it was cancelled, failed
        /// or is unknown.
        /// </summary>
        public bool ExecuteCommand(uint commandId)
        {
            LogUtility.LogMessage("MethodExecutionManager:ExecuteCommand - " + (eMenuCommandID)commandId);
            try
            {
                CommandParameters = new CommandParameters();
                VirtualInstrumentManager vim = VirtualInstrumentManager;
                AppEnvironment env = methodEditorManager.AppEnvironment;
                int triPlusType = (int)methodEditorManager.ConfigurationData.TriPlusType;
                switch ((eMenuCommandID)commandId)
                {
                    case eMenuCommandID.NewMethodTemplate:
                        methodEditorManager.New();
                        return true;
                    case eMenuCommandID.LoadMethodTemplate:
                        return methodEditorManager.LoadMethodTemplate(true, false);
                    case eMenuCommandID.SaveMethodTemplate:
                        methodEditorManager.SaveMethodTemplate();
                        return true;
                    case eMenuCommandID.LoadCustomMethod:
                        return LoadCustomMethod();
                    case eMenuCommandID.EditMethodConfiguration:
                        methodEditorManager.EditSamplerModule();
                        return true;
                    case eMenuCommandID.ShowStatusView:
                        UIUtility.ShowStatusMonitorOnNewThread(IntPtr.Zero, vim, env, "MethodExecutionManager", false, false, vim.RouterAddress(), triPlusType);
                        return true;
                    case eMenuCommandID.ShowVirtualTerminal:
                        UIUtility.ShowTerminalAppOnNewThread(vim, env, triPlusType, vim.TriPlusIIVirtualInstrumentServiceProxy.IsVirtualTerminalConnected(), false);
                        return true;
                    case eMenuCommandID.ShowSamplerView:
                        UIUtility.ShowPAL3DViewerApp(vim, env, triPlusType);
                        return true;
                    case eMenuCommandID.ShowTrayConfiguration:
                        string trays = vim.TriPlusIIVirtualInstrumentServiceProxy.GetModuleConfiguration2();
                        if (!PrepareShowTrayConfiguration2(ref trays)) return false;
                        vim.TriPlusIIVirtualInstrumentServiceProxy.SetModuleConfiguration2(trays);
                        return true;
                    case eMenuCommandID.ShowSyringeConfigurationLS:
                        using (SyringeExchangeDialog dialog = new SyringeExchangeDialog())
                        {
                            dialog.Title = ResourceUtility.GetString("eMenuCommandID_ShowSyringeConfigurationLS");
                            dialog.SetData(vim.TriPlusIIVirtualInstrumentServiceProxy.GetSyringeConfiguration());
                            dialog.ShowDialog();
                            vim.TriPlusIIVirtualInstrumentServiceProxy.SetSyringeConfiguration(dialog.GetData(), methodEditorManager.UserName);
                        }
                        return true;
                    case eMenuCommandID.StopASOperation:
                        return vim.StopASOperation();
                    case eMenuCommandID.ReadBarCode:
                        return ReadBarcode();
                    case eMenuCommandID.StartSyringeOfflineCleanCycle:
                        return RunOfflineCommand(new WashesOfflineCtrl(), "eMenuCommandID_StartSyringeOfflineCleanCycle");
                    case eMenuCommandID.StartFiberConditioningCycleOffline:
                        return RunOfflineCommand(new SPMEFiberConditioningOffline(), "eMenuCommandID_StartFiberConditioningCycleOffline");
                    case eMenuCommandID.StartITEXConditioningCycleOffline:
                        return RunOfflineCommand(new ITEXConditioningCtrl(), "eMenuCommandID_StartITEXConditioningCycleOffline");
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Replaces the method by one of the instrument's methods, chosen by name, with its
        /// parameters and editor data as the instrument reports them.
        /// </summary>
        private bool LoadCustomMethod()
        {
            if (!VirtualInstrumentManager.IsInstrumentAlive())
            {
                MessageBox.Show(ResourceUtility.GetString("CustomMethodCtrl_ErrorMessage_Offline"), methodEditorManager.DeviceName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            var proxy = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy;
            ListBox list = new ListBox();
            list.Dock = DockStyle.Fill;
            foreach (string name in proxy.GetMethodNames())
            {
                list.Items.Add(name);
            }
            string methodName = ShowDialog(list, "eMenuCommandID_LoadCustomMethod") ? list.SelectedItem as string : null;
            if (string.IsNullOrEmpty(methodName))
            {
                return false;
            }
            string cycleName = "";
            string description = "";
            var parameters = proxy.ReadMethodScript(methodName, "", ref cycleName, ref description);
            byte[] editorData = proxy.ReadMethodEditorData(methodName, "", ref cycleName, ref description);
            methodEditorManager.LoadCustomMethod2(editorData, parameters, methodName, description, "");
            return true;
        }

        /// <summary>
        /// Reads the barcode of the vial the user picks and reports it through BarcodeReadFinished.
        /// </summary>
        private bool ReadBarcode()
        {
            TriPlusIIMethodData data = EditOnInstrument(new BarcodeVialCtrl(), "eMenuCommandID_ReadBarCode");
            if (data == null)
            {
                return false;
            }
            var proxy = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy;
            string vial = data.TrayPosition.ToString();
            SampleResultInfo barcode = null;
            if (!proxy.StartReadBarcode(vial) || !proxy.GetBarcode(vial, ref barcode))
            {
                return false;
            }
            if (BarcodeReadFinished != null)
            {
                BarcodeReadFinished(this, new DataEventArgs("", vial + ": " + (barcode == null ? "" : Convert.ToString(barcode.Data))));
            }
            return true;
        }

        /// <summary>
        /// Lets the user set the cycle's values, then starts it on the instrument and follows it on
        /// a background thread. CommandParameters holds what was started.
        /// </summary>
        private bool RunOfflineCommand(MethodBaseCtrl ctrl, string titleKey)
        {
            TriPlusIIMethodData data = EditOnInstrument(ctrl, titleKey);
            if (data == null)
            {
                return false;
            }
            CommandParameters.MethodName = data.GetScripName();
            CommandParameters.MethodScript = data.MethodScript;
            CommandParameters.SetMethodParameters(data.GetMethodParameters());
            VirtualInstrumentManager.SetOfflineCommandParameters("", CommandParameters);
            string msg = VirtualInstrumentManager.StartRunOfflineCommandMethod(true);
            if (!string.IsNullOrEmpty(msg))
            {
                MessageBox.Show(msg, methodEditorManager.DeviceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            ThreadUtility.StartThread("OfflineCommandThread", true, ApartmentState.MTA, VirtualInstrumentManager.ProcessInProgressCommandMethod);
            return true;
        }

        /// <summary>
        /// Shows the control on the current method with the instrument's data; the edited copy on
        /// OK, null when cancelled or the instrument is not alive.
        /// </summary>
        private TriPlusIIMethodData EditOnInstrument(MethodBaseCtrl ctrl, string titleKey)
        {
            if (!VirtualInstrumentManager.IsInstrumentAlive())
            {
                MessageBox.Show(ResourceUtility.GetString("Manager_CannotRunOfflineCommand"), methodEditorManager.DeviceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            TriPlusIIMethodData data = methodEditorManager.MethodEditorView != null ? methodEditorManager.UIMethodData : new TriPlusIIMethodData();
            data.Configuration = methodEditorManager.ConfigurationData;
            data.AppEnvironment = methodEditorManager.AppEnvironment;
            VirtualInstrumentManager.GetInstrumentData(ref data);
            ctrl.Dock = DockStyle.Fill;
            ctrl.SetData(data);
            if (!ShowDialog(ctrl, titleKey))
            {
                return null;
            }
            ctrl.GetData(ref data);
            return data;
        }

        private static bool ShowDialog(Control content, string titleKey)
        {
            using (Form form = new Form())
            {
                form.Controls.Add(content);
                form.Controls.Add(DialogButtons.Create(form));
                form.Text = ResourceUtility.GetString(titleKey);
                form.StartPosition = FormStartPosition.CenterScreen;
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>
        /// Lets the user edit the tray configuration (the XML of the tray configuration packet the
        /// instrument reports: the vial count of each tray). Returns false when the user cancels or
        /// the text is no tray configuration; otherwise trayTypeString holds the edited XML.
        /// </summary>
        public static bool PrepareShowTrayConfiguration2(ref string trayTypeString)
        {
            UserControlDataPacket packet;
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(trayTypeString);
                packet = UserControlDataPacket.FromXml(xml);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }

            using (Form form = new Form())
            {
                DataGridView grid = new DataGridView();
                grid.Dock = DockStyle.Fill;
                grid.AllowUserToAddRows = false;
                grid.Columns.Add("Tray", "Tray");
                grid.Columns.Add("Count", "Count");
                grid.Columns[0].ReadOnly = true;
                foreach (KeyValuePair<string, string> tray in packet.Entries)
                {
                    grid.Rows.Add(tray.Key, tray.Value);
                }
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.Text = ResourceUtility.GetString("eMenuCommandID_ShowTrayConfiguration");
                form.StartPosition = FormStartPosition.CenterScreen;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                foreach (DataGridViewRow row in grid.Rows)
                {
                    packet.Entries[(string)row.Cells[0].Value] = Convert.ToString(row.Cells[1].Value);
                }
            }
            trayTypeString = packet.ToXml().OuterXml;
            return true;
        }
    }
}
