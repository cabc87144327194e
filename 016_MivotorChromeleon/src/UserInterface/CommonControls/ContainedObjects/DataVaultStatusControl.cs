// Written from its caller in 005 (VaultStatusView): the control that shows a data vault's status and checks it.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// Shows the status of a data vault (its name and what its status manager knows: reachable, connecting, planned
    /// downtime, its error) and checks the status on a pool thread; the events come on the control's thread.
    /// </summary>
    public class DataVaultStatusControl : UserControl
    {
        private readonly Label m_LabelVault = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 24, Font = new System.Drawing.Font(Control.DefaultFont, System.Drawing.FontStyle.Bold) };
        private readonly TextBox m_TextStatus = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private IDataSource m_DataVault;
        private IDataVaultStatusManager m_StatusManager;
        private string m_LastError;

        public DataVaultStatusControl()
        {
            Controls.Add(m_TextStatus);
            Controls.Add(m_LabelVault);
        }

        /// <summary>Raised (with the vault's URI) when a status check starts.</summary>
        public event EventHandler<DataEventArgs<Uri>> StatusCheckStarted;

        /// <summary>Raised (with the vault's URI) when a status check has ended.</summary>
        public event EventHandler<DataEventArgs<Uri>> StatusCheckCompleted;

        /// <summary>Raised (with the vault's URI) when the vault's error changed.</summary>
        public event EventHandler<DataEventArgs<Uri>> DataVaultErrorChanged;

        /// <summary>The data vault shown (null: none).</summary>
        public IDataSource DataVault
        {
            get { return m_DataVault; }
            set
            {
                m_DataVault = value;
                m_StatusManager = value == null ? null : DataVaultStatusManagerHelper.GetDataVaultStatusManager(value);
                m_LastError = m_StatusManager == null ? null : m_StatusManager.Error;
                ShowStatus();
            }
        }

        /// <summary>The status manager of the vault shown (null while none is).</summary>
        public IDataVaultStatusManager DataVaultStatusManager
        {
            get { return m_StatusManager; }
        }

        /// <summary>Checks the vault's status on a pool thread and shows the result.</summary>
        public Task CheckStatusAsync()
        {
            var statusManager = m_StatusManager;
            if (statusManager == null)
            {
                throw new InvalidOperationException("No data vault is set.");
            }

            var uri = statusManager.DataVaultUri;
            StatusCheckStarted?.Invoke(this, new DataEventArgs<Uri>(uri));
            ShowStatus();
            return statusManager.CheckStatusAsync().ContinueWith(task =>
            {
                if (IsDisposed || !IsHandleCreated)
                {
                    return;
                }
                BeginInvoke(new Action(() =>
                {
                    if (!ReferenceEquals(statusManager, m_StatusManager))
                    {
                        return;
                    }
                    ShowStatus();
                    StatusCheckCompleted?.Invoke(this, new DataEventArgs<Uri>(uri));
                    if (statusManager.Error != m_LastError)
                    {
                        m_LastError = statusManager.Error;
                        DataVaultErrorChanged?.Invoke(this, new DataEventArgs<Uri>(uri));
                    }
                }));
            });
        }

        private void ShowStatus()
        {
            m_LabelVault.Text = m_DataVault == null ? string.Empty : m_DataVault.Name;
            if (m_StatusManager == null)
            {
                m_TextStatus.Text = string.Empty;
            }
            else if (m_StatusManager.IsCheckingStatus || !m_StatusManager.IsVaultAccessed)
            {
                m_TextStatus.Text = string.Empty;
            }
            else if (!m_StatusManager.IsVaultNotPlannedToBeDown)
            {
                m_TextStatus.Text = m_StatusManager.GetUnavailabilityMessage();
            }
            else
            {
                m_TextStatus.Text = m_StatusManager.Error ?? string.Empty;
            }
        }
    }
}
