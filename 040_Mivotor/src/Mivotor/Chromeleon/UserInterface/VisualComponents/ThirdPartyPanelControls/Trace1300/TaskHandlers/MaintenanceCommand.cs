using System;

using Mivotor.Chromeleon.Help;
using Brimerel.GCMS;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Controls.InstControl;
using Brimerel.GCMS.Hermes.XmlRequest;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers
{
    #region MaintenanceCommand Class
	/// <summary>
	/// Command that opens the maintenance dialog and answers its IMaintenanceControl calls. Each
	/// call sends one request through ExecuteRequest and treats a null response as failure.
	/// </summary>
	public class MaintenanceCommand : Trace1300Command, IMaintenanceControl
    {
        /// <summary>
        /// Chains to the two-argument constructor first, then records the parent command.
        /// </summary>
        public MaintenanceCommand(Trace1300Command parentCommand, Mivotor.Chromeleon.Instruments.Client.IInstrument instrument, Mivotor.Chromeleon.Common.Symbols.Interfaces.ISymbol symbol)
            : this(instrument, symbol)
        {
            m_parentCommand = parentCommand;
        }

        public MaintenanceCommand(Mivotor.Chromeleon.Instruments.Client.IInstrument instrument, Mivotor.Chromeleon.Common.Symbols.Interfaces.ISymbol symbol)
            : base(instrument, symbol)
        { 
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            var dlg = new MaintenanceDlg(this);
            //
            // Register to show help when ? clicked.
            //
            try
            {
                // If TakeControl throws, the dialog is still disposed by the finally block,
                // because it was created before the try.
                TakeControl();  //  after MaintenanceDlg is constructed, but before ShowDialog call.
                // Windows Forms shows the ? caption button only when the form has neither a
                // minimize nor a maximize box.
                dlg.HelpButton = true;
                dlg.HelpRequested += (object sender, System.Windows.Forms.HelpEventArgs hlpevent)
                    => {
                        ShowHelp(sender as System.Windows.Forms.Control, HelpTopicId.ePanel_Trace1300_Maintenance);
                        // Marking the event handled keeps it from passing on to the parent
                        // control's help handling.
                        hlpevent.Handled = true;
                    };

                dlg.ShowDialog();
            }
            finally
            {
                // Runs on both normal close and exception, so the modal form's handle is released
                // either way.
                dlg?.Dispose();
            }
        }


        #region IMaintenanceControl Members

        /// <summary>
        /// Clear all the items in Maintenance & Servcie List
        /// </summary>
        /// <returns>If succeed return true, otherwise return false</returns>
        public bool ClearMaintenanceRecord()
        {
            // Each request runs under a lock on this instance, so requests from different threads
            // go out one at a time. Any outside code that locks this same object waits on them
            // too.
            lock (this)
            {
                bool cleared = false;
                var response = ExecuteRequest(RequestType.MAINT_CLEARRECORD_REQUEST, null);
                // Success means only that a non-null response came back; the response content is
                // not inspected. The other true/false methods follow the same rule.
                cleared = (response != null);
                return cleared;
            }
        }

        /// <summary>
        /// Set a maintenance item
        /// </summary>
        /// <param name="item">Maintenance item to be set</param>
        /// <returns>If succeed return true, otherwise return false</returns>
        public bool SetMaintenanceItem(MaintenanceItem item)
        {
            lock (this)
            {
                bool set = false;
                var response = ExecuteRequest(RequestType.MAINT_SET_REQUEST, item);
                set = (response != null);
                return set;
            }
        }

        /// <summary>
        /// Get maintenance and sevice list
        /// </summary>
        /// <returns>Maintenance and sevice list</returns>
        public MaintenanceEntry[] GetMaintenanceRecord()
        {
            lock (this)
            {
                MaintenanceEntry[] cmdStatus = null;
                var response = ExecuteRequest(RequestType.MAINT_STATUS_REQUEST, null);

                if (response != null)
                {
                    try
                    {
                        // A payload that fails to deserialize is swallowed, so null means either
                        // no response or an unreadable one; callers cannot tell the two apart.
                        cmdStatus = DataContractUtil.DeserializeString<MaintenanceEntry[]>(response);
                    }
                    catch
                    { }
                }

                return cmdStatus;
            }
        }

        /// <summary>
        /// Get GC status of what needs attentions.
        /// </summary>
        /// <returns>HermesStatus containing status strings.</returns>
        public HermesStatus GetStatus()
        {
            lock (this)
            {
                HermesStatus hermesStatus = null;
                var response = ExecuteRequest(RequestType.STATUS_REQUEST, null);

                if (response != null)
                {
                    try
                    {
                        // As with the maintenance record, null is returned both when no response
                        // arrives and when it cannot be deserialized.
                        hermesStatus = DataContractUtil.DeserializeString<HermesStatus>(response);
                    }
                    catch
                    { }
                }

                return hermesStatus;
            }
        }

        /// <summary>
        /// Append a custome maintenance and service item
        /// </summary>
        /// <param name="description">item description</param>
        /// <returns>If succeed return true, otherwise return false</returns>
        public bool AppendCustomMaintenanceItem(string description)
        {
            lock (this)
            {
                bool add = false;
                var response = ExecuteRequest(RequestType.MAINT_ADDITEM_REQUEST, description);
                add = (response != null);
                return add;
            }
        }

        /// <summary>
        /// Start cooldown
        /// </summary>
        /// <param name="maintenance">maintenance cool type</param>
        /// <returns>If succeed return true, otherwise return false</returns>
        public bool StartCooldown(MaintenanceCool maintenance)
        {
            lock (this)
            {
                bool start = false;
                var response = ExecuteRequest(RequestType.MAINT_STARTCOOL_REQUET, maintenance);
                start = (response != null);
                return start;
            }
        }



        /// <summary>
        /// Stop cooldown
        /// </summary>
        /// <returns>If succeed return true, otherwise return false</returns>
        public bool StopCooldown()
        {
            lock (this)
            {
                bool stop = false;
                var response = ExecuteRequest(RequestType.MAINT_STOPCOOL_REQUEST, null);
                stop = (response != null);
                return stop;
            }
        }

        /// <summary>
        /// Delete a custom maintenance item
        /// </summary>
        /// <param name="index">index of maintenance item to be deleted</param>
        /// <returns>If succeed return true, otherwise return false.</returns>
        public bool DeleteCustomMaintenanceItem(int index)
        {
            lock (this)
            {
                bool delete = false;
                var response = ExecuteRequest(RequestType.MAINT_DELETEITEM_REQUEST, index);
                delete = (response != null);
                return delete;
            }
        }

        /// <summary>
        /// Delete a maintenance and service item
        /// </summary>
        /// <param name="item">maintenance and service item to be deleted</param>
        /// <returns>If succeed return true, otherwise return false.</returns>
        public bool DeleteMaintenanceItem(MaintenanceItem item)
        {
            lock (this)
            {
                bool delete = false;
                var response = ExecuteRequest(RequestType.MAINT_DELSERVICE_REQUEST, item);
                delete = (response != null);
                return delete;
            }
        }


        public MaintenanceCool GetMaintenanceCoolInfo()
        {
            // None is also the result on no response or a deserialization failure, so it cannot be
            // told apart from an instrument that really reports no cooldown.
            var result = MaintenanceCool.None;
            string response = ExecuteRequest(RequestType.MAINTENANCERECORD_GET_ECOOL_REQUEST, null);
            if (response != null)
            {
                try
                {
                    result = DataContractUtil.DeserializeString<MaintenanceCool>(response);
                }
                catch
                { }
            }
            return result;
        }
        #endregion


    }
    #endregion
}
