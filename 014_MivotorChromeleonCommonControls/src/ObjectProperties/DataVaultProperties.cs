/*
 * Shows a data vault's general properties, schema version, read-only lock and
 * versioning/privileged-actions settings as a WinForms property page, and writes edited values
 * back to the vault. The constructor reads the vault's state only when the status manager reports
 * the vault accessible, then SetControlsState and SetLockControl decide which check boxes are
 * editable from privileges, the license and a console check. Check-state handlers keep the
 * dependent boxes in step. NeedsSaving and GetSaveInfo compare the boxes against the vault and its
 * settings, and Save applies the differences, unlocking first and locking last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.CommonControls.Properties;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public class DataVaultProperties : UserControl, ISavableControl
    {
        #region Member Variables

        /// <summary>
        /// Services are resolved from ServiceLocator on first use, then cached here until Dispose
        /// clears them.
        /// </summary>
        private IConsoleProxy m_ConsoleProxy;
        private ILicenseClient m_LicenseClient;
        private IDataVaultStatusManager m_DataVaultStatusManager;

        #endregion

        /// <summary>
        /// Gets the Console Proxy
        /// </summary>
        private IConsoleProxy ConsoleProxy
        {
            get
            {
                if (m_ConsoleProxy == null)
                {
                    m_ConsoleProxy = ServiceLocator.GetService<IConsoleProxy>();
                }

                return m_ConsoleProxy;
            }
        }

        private ILicenseClient LicenseClient
        {
            get
            {
                if (m_LicenseClient == null)
                {
                    m_LicenseClient = ServiceLocator.GetService<ILicenseClient>();
                }

                return m_LicenseClient;
            }
        }

        private bool IsComplianceTools
        {
            get
            {
                try
                {
                    // The license is queried on every read of this property. A LicenseException
                    // counts as not licensed, and other exceptions propagate to the caller.
                    var license = LicenseClient.GetLicense(LogonData.LicenseUserIdentification, new FeatureSet(LogonData.RequestedLicenses));

                    return license.GrantedLicense["ComplianceTools"] > 0;
                }
                catch (LicenseException)
                {
                    return false;
                }
            }
        }

        internal IDataVaultStatusManager DataVaultStatusManager
        {
            get
            {
                // Built lazily from DataVault, so DataVault must already be set on first access;
                // the constructor assigns it before reading IsVaultAccessible.
                return m_DataVaultStatusManager ?? (m_DataVaultStatusManager = DataVaultStatusManagerHelper.GetDataVaultStatusManager(DataVault));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public IDataSource DataVault
        {
            get; private set;
        }

        private bool IsReadOnlyChanged
        {
            get
            {
                // Example: vault locked and box unchecked gives true. With no vault or an
                // inaccessible vault this is always false, so no lock change is ever reported for
                // it.
                return DataVault != null && DataVaultStatusManager.IsVaultAccessible && DataVault.Locked != m_Locked.Checked;
            }
        }

        private bool IsVersioningEnabledChanged
        {
            // DataVaultSettings stays null when the vault is inaccessible or its settings are
            // another type; then this and the privileged-actions check are false and Save never
            // touches the settings.
            get { return DataVaultSettings != null && DataVaultSettings.VersioningEnabled != m_Versioning.Checked; }
        }

        private bool IsPrivilegedActionsEnabledChanged
        {
            get { return DataVaultSettings != null && DataVaultSettings.PrivilegedActionsEnabled != m_PrivilegedActionsEnabled.Checked; }
        }

        private Chromeleon7DataVaultSettings DataVaultSettings
        {
            get; set;
        }

        public DataVaultProperties()
        {
            InitializeComponent();

            // With the parameterless constructor DataVault stays null. Only the box caption
            // changes here when the user-management server lacks the feature.
            if (!LogonData.IsFeatureSupportedByUserManagementServer("Privileged Actions"))
            {
                m_PrivilegedActionsEnabled.Text = Resources.CommentRequired;
            }
        }

        public DataVaultProperties(IDataSource dataVault)
            : this()
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            DataVault = dataVault;
            m_GeneralProperties.DataItem = dataVault;

            var dataVaultAccessible = DataVaultStatusManager.IsVaultAccessible;
            // An inaccessible vault always shows as unlocked.
            m_Locked.Checked = dataVaultAccessible && dataVault.Locked;

            if (dataVaultAccessible)
            {
                // The as-cast yields null for any other settings type, leaving both boxes at their
                // designer defaults.
                DataVaultSettings = dataVault.ConfiguredSettings as Chromeleon7DataVaultSettings;
            }

            if (DataVaultSettings != null)
            {
                m_PrivilegedActionsEnabled.Checked = DataVaultSettings.PrivilegedActionsEnabled;
                m_Versioning.Checked = DataVaultSettings.VersioningEnabled;
            }

            if (dataVault.Type == DataSourceType.Chromeleon6Legacy || !dataVaultAccessible) // hide controls for File Dataset since the permissions for csv folders are always handled via security ACLs and can not be restricted by Chromeleon privileges.
            {
                SetControlsState(false);
                m_Locked.Enabled = false;
            }
            else
            {
                // Editability follows the vault's real lock state, not the box.
                SetControlsState(!dataVault.Locked);
                SetLockControl();
            }

            if (dataVaultAccessible)
            {
                m_SchemaVersion.Text = dataVault.PresentSchemaVersion.ToString();
            }
        }

        private void SetControlsState(bool state)
        {
            // Read once because each access queries the license client.
            var isComplianceTools = IsComplianceTools;

            // Example: privilege and license present, vault unlocked, versioning unchecked:
            // versioning is editable while privileged actions stays disabled until versioning is
            // checked.
            m_Versioning.Enabled = state && AccessCheck.HasPrivilege(DataVault, "ModifyHistoryAndVersioningMode") && isComplianceTools;
            m_PrivilegedActionsEnabled.Enabled = m_Versioning.Enabled && m_Versioning.Checked;
        }

        private void SetLockControl()
        {
            // && binds tighter than ||: the box is editable when checked with the UnlockFolder
            // privilege, or unchecked with the LockFolder privilege.
            m_Locked.Enabled = m_Locked.Checked && AccessCheck.HasPrivilege(DataVault, "UnlockFolder") ||
                               !m_Locked.Checked && AccessCheck.HasPrivilege(DataVault, "LockFolder");

            // Check for disabled references
            if (m_Locked.Enabled && ConsoleProxy != null)
            {
                // The Lock check runs only while the vault is not locked; a failure disables the
                // box and keeps the reason as a tooltip, which OnMouseMove shows because a
                // disabled control raises no hover events of its own.
                var unlockResult = !DataVault.Locked ? ConsoleProxy.CanPerform(DataVault, DataItemAction.Lock) : null;
                // A null result, for an already locked vault, leaves the box enabled.
                if (unlockResult != null && !unlockResult.Success)
                {
                    m_Locked.Enabled = false;
                    m_ToolTip.SetToolTip(m_Locked, unlockResult.Reason);
                }
            }
        }

        /// <summary>
        /// The tooltip Tag records whether the tooltip is currently shown manually, so Show and
        /// Hide each run once per entry into or exit from the box area.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Need to check mouse position, because checkbox doesn't support OnMouseOver out of the box
            if (m_Locked.Enabled) return;

            // Coordinates are panel-relative because this handler is wired to the panel's
            // MouseMove.
            var c = m_GradientPanel.GetChildAtPoint(e.Location);
            if (m_ToolTip.Tag == null && c == m_Locked)
            {
                var text = m_ToolTip.GetToolTip(m_Locked);
                if (!string.IsNullOrEmpty(text))
                {
                    // The offset places the tooltip just below the box.
                    m_ToolTip.Show(text, m_Locked, 1, m_Locked.Height + 1);
                    m_ToolTip.Tag = m_Locked;
                }
            }
            else if (m_ToolTip.Tag != null && c != m_Locked)
            {
                m_ToolTip.Hide(m_Locked);
                m_ToolTip.Tag = null;
            }
        }

        private void OnVersioningCheckStateChanged(object sender, EventArgs e)
        {
            // Unchecking versioning also clears privileged actions, so privileged actions can
            // never stay on without versioning.
            m_PrivilegedActionsEnabled.Enabled = m_Versioning.Checked;
            if (!m_Versioning.Checked)
            {
                m_PrivilegedActionsEnabled.Checked = false;
            }
        }

        private void OnLockedCheckStateChanged(object sender, EventArgs e)
        {
            // Checking Locked disables the versioning boxes; unchecking re-runs the privilege and
            // license checks.
            SetControlsState(!m_Locked.Checked);
        }

        public void Save()
        {
            // If the user unlocks a locked vault, the unlock happens first so the settings can be
            // written, and the flag is cleared so the final step does not lock again.
            var hasToggleReadOnly = IsReadOnlyChanged;
            if (hasToggleReadOnly && DataVault.Locked)
            {
                // To be able to save other stuff, we have to temporarily disable read-only
                DataVault.Locked = false;
                hasToggleReadOnly = false;
            }

            if (IsVersioningEnabledChanged)
            {
                DataVaultSettings.VersioningEnabled = m_Versioning.Checked;
                // The item audit trail always follows the versioning setting.
                DataVaultSettings.ItemAuditTrailEnabled = DataVaultSettings.VersioningEnabled;
            }

            if (IsPrivilegedActionsEnabledChanged)
            {
                DataVaultSettings.PrivilegedActionsEnabled = m_PrivilegedActionsEnabled.Checked;
            }

            // Example: vault unlocked, box checked, versioning changed: settings are written
            // first, then the vault is locked.
            if (hasToggleReadOnly && !DataVault.Locked)
            {
                // Need to set ReadOnly after other properties were set
                DataVault.Locked = true;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool NeedsSaving
        {
            // True when any of the three boxes differs from the vault or its settings.
            get { return IsReadOnlyChanged || IsVersioningEnabledChanged || IsPrivilegedActionsEnabledChanged; }
        }

        [System.ComponentModel.Browsable(false)]
        public void GetSaveInfo(out IList<string> privilegeIds, out IList<string> privilegedActionIds)
        {
            // Always fresh lists, empty when nothing changed. The lock direction picks the lock or
            // unlock entries, and a change to versioning, privileged actions or both adds one
            // shared entry.
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();

            if (IsReadOnlyChanged)
            {
                if (m_Locked.Checked)
                {
                    privilegeIds.Add("LockFolder");
                    privilegedActionIds.Add(PrivilegedActions.Folder.ReadOnlyOn);
                }
                else
                {
                    privilegeIds.Add("UnlockFolder");
                    privilegedActionIds.Add(PrivilegedActions.Folder.ReadOnlyOff);
                }
            }

            if (IsVersioningEnabledChanged || IsPrivilegedActionsEnabledChanged)
            {
                privilegeIds.Add("ModifyHistoryAndVersioningMode");
                privilegedActionIds.Add(PrivilegedActions.DataVault.ModifyVersioningMode);
            }
        }

        #region IDisposable

        /// <summary>
        /// Disposes instance data
        /// </summary>
        /// <param name="disposing">true to also dispose managed resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping these makes the lazy getters resolve the services again if they are
                // read after disposal.
                m_ConsoleProxy = null;
                m_LicenseClient = null;

                if (components != null)
                {
                    // The container owns the tooltip created in InitializeComponent, so disposing
                    // it disposes the tooltip too.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components;
        private GradientPanel m_GradientPanel;
        private CheckBoxAdv m_Locked;
        private GeneralProperties m_GeneralProperties;
        private CheckBoxAdv m_Versioning;
        private CheckBoxAdv m_PrivilegedActionsEnabled;
        private TextBox m_SchemaVersion;
        private Label m_SchemaLabel;
        private ToolTip m_ToolTip;

        /// <summary>
        /// Layout comes from the resource file. Because the CheckStateChanged handlers are wired
        /// here, setting Checked in the constructor can already run them; the constructor's later
        /// SetControlsState call sets the final enabled state.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVaultProperties));
            m_GradientPanel = new GradientPanel();
            m_SchemaVersion = new TextBox();
            m_SchemaLabel = new Label();
            m_GeneralProperties = new GeneralProperties();
            m_Versioning = new CheckBoxAdv();
            m_PrivilegedActionsEnabled = new CheckBoxAdv();
            m_Locked = new CheckBoxAdv();
            m_ToolTip = new ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)m_GradientPanel).BeginInit();
            m_GradientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_Versioning).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_PrivilegedActionsEnabled).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_Locked).BeginInit();
            SuspendLayout();

            // m_GradientPanel
            resources.ApplyResources(m_GradientPanel, "m_GradientPanel");
            m_GradientPanel.BorderStyle = BorderStyle.None;
            m_GradientPanel.Controls.Add(m_SchemaVersion);
            m_GradientPanel.Controls.Add(m_SchemaLabel);
            m_GradientPanel.Controls.Add(m_GeneralProperties);
            m_GradientPanel.Controls.Add(m_Versioning);
            m_GradientPanel.Controls.Add(m_PrivilegedActionsEnabled);
            m_GradientPanel.Controls.Add(m_Locked);
            m_GradientPanel.Name = "m_GradientPanel";
            m_GradientPanel.MouseMove += OnMouseMove;

            // m_SchemaVersion
            m_SchemaVersion.BackColor = SystemColors.ControlLightLight;
            m_SchemaVersion.BorderStyle = BorderStyle.None;
            resources.ApplyResources(m_SchemaVersion, "m_SchemaVersion");
            m_SchemaVersion.Name = "m_SchemaVersion";
            m_SchemaVersion.ReadOnly = true;

            // m_SchemaLabel
            resources.ApplyResources(m_SchemaLabel, "m_SchemaLabel");
            m_SchemaLabel.Name = "m_SchemaLabel";

            // m_GeneralProperties
            resources.ApplyResources(m_GeneralProperties, "m_GeneralProperties");
            m_GeneralProperties.BackColor = Color.Transparent;
            m_GeneralProperties.Name = "m_GeneralProperties";

            // m_Versioning
            m_Versioning.BackColor = Color.Transparent;
            resources.ApplyResources(m_Versioning, "m_Versioning");
            m_Versioning.MetroColor = Color.Empty;
            m_Versioning.Name = "m_Versioning";
            m_Versioning.Office2007ColorScheme = (Office2007Theme)(-1);
            m_Versioning.Style = CheckBoxAdvStyle.Office2007;
            m_Versioning.ThemesEnabled = false;
            m_Versioning.CheckStateChanged += OnVersioningCheckStateChanged;

            // m_PrivilegedActionsEnabled
            m_PrivilegedActionsEnabled.BackColor = Color.Transparent;
            resources.ApplyResources(m_PrivilegedActionsEnabled, "m_PrivilegedActionsEnabled");
            m_PrivilegedActionsEnabled.MetroColor = Color.Empty;
            m_PrivilegedActionsEnabled.Name = "m_PrivilegedActionsEnabled";
            m_PrivilegedActionsEnabled.Office2007ColorScheme = (Office2007Theme)(-1);
            m_PrivilegedActionsEnabled.Style = CheckBoxAdvStyle.Office2007;
            m_PrivilegedActionsEnabled.ThemesEnabled = false;

            // m_Locked
            m_Locked.BackColor = Color.Transparent;
            resources.ApplyResources(m_Locked, "m_Locked");
            m_Locked.MetroColor = Color.Empty;
            m_Locked.Name = "m_Locked";
            m_Locked.Office2007ColorScheme = (Office2007Theme)(-1);
            m_Locked.Style = CheckBoxAdvStyle.Office2007;
            m_Locked.ThemesEnabled = false;
            m_Locked.CheckStateChanged += OnLockedCheckStateChanged;

            // DataVaultProperties
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(m_GradientPanel);
            Name = "DataVaultProperties";
            ((System.ComponentModel.ISupportInitialize)m_GradientPanel).EndInit();
            m_GradientPanel.ResumeLayout(false);
            m_GradientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)m_Versioning).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_PrivilegedActionsEnabled).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_Locked).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
