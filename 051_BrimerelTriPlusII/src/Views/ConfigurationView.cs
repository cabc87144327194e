/*
 * Hosts one configuration editor control and connects it to a configuration manager that loads and
 * saves instrument settings, either under the application's settings key or in a named file.
 * Loading happens in Init, which runs only after both the host has called Initialize and the
 * control has raised OnLoad, in either order. Init configures the virtual instrument manager from
 * the public fields, reloads the configuration when auto load and save is on, binds its data to
 * the editor and builds the device name. IsCanClose is the exit path: it validates the editor,
 * commits and saves the data, and can then run an availability check whose failure the user may
 * override.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Controls;

namespace Brimerel.TriPlusII.Views
{
    public class ConfigurationView : UserControl
    {
        #region #Fields

        #region Private
        /// <summary>
        /// Set by OnLoad; with m_IsInitialized it gates Init, so loading waits until both flags are
        /// true.
        /// </summary>
        private bool m_IsLoaded = false;
        private bool m_IsInitialized = false;

        /// <summary>
        /// Copied into each configuration manager Init creates and cast to eTriPlusType for the
        /// device name, so it must be set before Init runs.
        /// </summary>
        private int m_TriPlusType;
        private ConfigurationCtrl configurationCtrl;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;

        // ConfigurationManager
        private TriPlusIIConfigurationManager m_ConfigMgr = new TriPlusIIConfigurationManager(false);

        /// <summary>
        /// Supplies the settings key and the instance number to Init and is passed to the virtual
        /// instrument manager and the built-in availability check.
        /// </summary>
        private AppEnvironment m_AppEnvironment = new AppEnvironment();

        /// <summary>
        /// Empty means the configuration is loaded and saved under the settings key; otherwise it
        /// is loaded from and saved to this file.
        /// </summary>
        private string m_FileName = "";

        /// <summary>
        /// When true, Init replaces m_ConfigMgr with a freshly loaded manager and Commit saves the
        /// edited data; when false, the manager assigned through ConfigurationManager is shown as
        /// is and nothing is saved.
        /// </summary>
        private bool m_IsAutoLoadAndSave = true;

        /// <summary>
        /// Built by Init and used as the caption of the availability warning.
        /// </summary>
        private string DeviceName = "";

        private VirtualInstrumentManager VirtualInstrumentManager = new VirtualInstrumentManager();
        #endregion

        /// <summary>
        /// These public fields are copied into VirtualInstrumentManager only inside Init, so
        /// changes made after Init has run do not reach it.
        /// </summary>
        public string ServerName = "localhost";
        public bool IsUseNetService = true;
        public bool IsDirectServerAccess;
        public bool IsCheckAvailability;
        public IntPtr MyParent = IntPtr.Zero;
        public ITriPlusIIVirtualInstrument VirInstService;

        /// <summary>
        /// A handler replaces the built-in availability check and must leave a bool in the event
        /// arguments' OutData, because IsCanClose casts it directly.
        /// </summary>
        public event DataEventHandler CheckAvailibility;

        #endregion

        #region #Constructor

        public ConfigurationView()
        {
            LogUtility.LogMessage("ConfigurationView::ConfigurationView() - Start");
            InitializeComponent();
            LogUtility.LogMessage("ConfigurationView::ConfigurationView - End");
        }
        ~ConfigurationView()
        {
        }

        #endregion

        #region #Properties

        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public bool IsAutoLoadAndSave
        {
            get { return m_IsAutoLoadAndSave; }
            set { m_IsAutoLoadAndSave = value; }
        }

        /// <summary>
        /// Gets or sets the type of the tri plus.
        /// </summary>
        /// <value>The type of the tri plus.</value>
        public int TriPlusType
        {
            get { return m_TriPlusType; }
            set { m_TriPlusType = value; }
        }

        /// <summary>
        /// With IsAutoLoadAndSave off, a manager assigned here before Init is the one whose data
        /// the editor shows and Commit updates.
        /// </summary>
        public TriPlusIIConfigurationManager ConfigurationManager
        {
            get { return m_ConfigMgr; }
            set { m_ConfigMgr = value; }
        }

        public AppEnvironment AppEnvironment
        {
            get { return m_AppEnvironment; }
            set { m_AppEnvironment = value; }
        }

        #endregion

        #region #Event Handlers

        #endregion

        #region #Methods
        public void ShowExtractInjectionButton(bool value)
        {
            this.configurationCtrl.ShowExtractInjectionButton(value);
        }

        public void ShowDeviceName(bool value)
        {
            this.configurationCtrl.ShowDeviceName(value);
        }

        /// <summary>
        /// Marks the host side as ready and tries Init, which loads only if OnLoad has already run.
        /// </summary>
        public void Initialize()
        {
            try
            {
                LogUtility.LogMessage("ConfigurationView::Initialize - Start");

                m_IsInitialized = true;
                Init();

                LogUtility.LogMessage("ConfigurationView::Initialize - End");
            }
            catch (Exception ex)
            {
                // *** Debug
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Returns false to keep the view open when validation or commit fails or when the user
        /// cancels the availability warning; otherwise it returns true.
        /// </summary>
        public bool IsCanClose()
        {
            try
            {
                LogUtility.LogMessage("ConfigurationView::IsCanClose - Start");

                // The && operator skips Commit when validation fails, so invalid data is never
                // saved.
                if (configurationCtrl.ValidateData()
                  && Commit())
                {
                    if (IsCheckAvailability)
                    {
                        bool available = false;

                        if (CheckAvailibility != null)
                        {
                            // The handler receives the committed configuration data and reports
                            // its result back through the same arguments object.
                            DataEventArgs args = new DataEventArgs("", m_ConfigMgr.DataInfo);
                            CheckAvailibility(this, args);
                            available = (bool)args.OutData;
                        }
                        else
                        {
                            available = CheckAvailability();
                        }

                        if (!available)
                        {
                            string msg = ResourceUtility.GetString("Configuration_CheckAvailabilityFailConfirm");
                            LogUtility.LogMessage(msg);

                            // The user can still close with OK; Cancel keeps the view open.
                            if (MessageBox.Show(this, msg, this.DeviceName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }

                LogUtility.LogMessage("ConfigurationView::IsCanClose - End");
            }
            catch (Exception ex)
            {
                // *** Debug
                LogUtility.LogError(ex);
            }

            return true;
        }
        #endregion

        #region #Workspace Message Sinks
        #endregion

        #region #Overriden Methods

        #region OnLoad
        /// <summary>
        /// Marks the control as loaded and tries Init, which runs only if Initialize has already
        /// been called.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                LogUtility.LogMessage("ConfigurationView::OnLoad - Start");

                base.OnLoad(e);

                m_IsLoaded = true;
                Init();

                LogUtility.LogMessage("ConfigurationView::OnLoad - End");
            }
            catch (Exception ex)
            {
                // *** Debug
                LogUtility.LogError(ex);
            }
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #endregion

        #region #Private Methods
        /// <summary>
        /// Shows the wait cursor during the check and restores the previous cursor in finally; any
        /// exception is logged and reported as unavailable.
        /// </summary>
        private bool CheckAvailability()
        {
            Cursor backupCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                return UIUtility.CheckAvailability(m_AppEnvironment, m_ConfigMgr.DataInfo, VirtualInstrumentManager);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                Cursor.Current = backupCursor;
            }

            return false;
        }

        /// <summary>
        /// Running it again, for example by a second Initialize call after loading, repeats every
        /// step and, with auto load on, replaces the manager with a newly loaded one.
        /// </summary>
        private void Init()
        {
            try
            {
                if (!m_IsInitialized || !m_IsLoaded)
                {
                    return;
                }

                LogUtility.LogMessage("ConfigurationView::Init - Start");

                VirtualInstrumentManager.AppEnvironment = m_AppEnvironment;
                VirtualInstrumentManager.IsDirectAccessServer = IsDirectServerAccess;
                VirtualInstrumentManager.VirInstService = VirInstService;
                VirtualInstrumentManager.ServerName = ServerName;
                VirtualInstrumentManager.IsUseNetService = IsUseNetService;
                VirtualInstrumentManager.Initialize();

                // A fresh manager is created each time so that data from an earlier load does not
                // carry over; TriPlusType is set before Load in both branches.
                if (IsAutoLoadAndSave)
                {
                    if (string.IsNullOrEmpty(FileName))
                    {
                        m_ConfigMgr = new TriPlusIIConfigurationManager(false);
                        m_ConfigMgr.SettingsKey_Name = AppEnvironment.SettingsKeyName;
                        m_ConfigMgr.TriPlusType = m_TriPlusType;
                        m_ConfigMgr.Load();
                    }
                    else
                    {
                        m_ConfigMgr = new TriPlusIIConfigurationManager(false);
                        m_ConfigMgr.TriPlusType = m_TriPlusType;
                        m_ConfigMgr.Load(FileName);
                    }
                }

                // Binds the editor to the loaded data or, with auto load off, to the data of the
                // manager assigned from outside.
                if (m_ConfigMgr != null)
                {
                    configurationCtrl.DataInfo = m_ConfigMgr.DataInfo;
                }

                // Instance numbers from 2 upward are appended, for example instance 3 gives the
                // device name followed by " (3)", while instance 1 gives the device name alone.
                if (AppEnvironment.InstanceID >= 2)
                {
                    this.DeviceName = GenericUtilities.GetDeviceName((eTriPlusType)TriPlusType) + " (" + AppEnvironment.InstanceID + ")";
                }
                else
                {
                    this.DeviceName = GenericUtilities.GetDeviceName((eTriPlusType)TriPlusType);
                }

                LogUtility.LogMessage("ConfigurationView::Init - End");
            }
            catch (Exception ex)
            {
                LogUtility.LogError(this.ToString(), ex);
            }
        }

        /// <summary>
        /// Copies the edited data back into the manager and, when auto save is on, saves it to the
        /// settings key or to FileName, matching where Init loaded it from; it returns false only
        /// when saving throws.
        /// </summary>
        private bool Commit()
        {
            if (m_ConfigMgr == null)
            {
                return true;
            }

            try
            {
                // The as cast yields null when the editor's data is not a
                // TriPlusIIConfigurationData.
                m_ConfigMgr.DataInfo = configurationCtrl.DataInfo as TriPlusIIConfigurationData;

                if (IsAutoLoadAndSave)
                {
                    if (string.IsNullOrEmpty(FileName))
                    {
                        m_ConfigMgr.Save(m_ConfigMgr.DataInfo);
                    }
                    else
                    {
                        m_ConfigMgr.Save(m_ConfigMgr.DataInfo, FileName);
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }

            return true;
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationView));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.configurationCtrl = new ConfigurationCtrl();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = Color.WhiteSmoke;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.configurationCtrl, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.TabStop = true;
            // 
            // configurationCtrl
            // 
            this.configurationCtrl.BackColor = Color.WhiteSmoke;
            this.configurationCtrl.DataInfo = null;
            resources.ApplyResources(this.configurationCtrl, "configurationCtrl");
            this.configurationCtrl.Name = "configurationCtrl";
            // 
            // ConfigurationView
            // 			
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ConfigurationView";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
