/*
 * Connects one method editor window to its method data and to the instrument service, for one
 * instrument instance and view. A host sets the public fields, calls Initialize, and creates or
 * adopts a MethodEditorView. It then fills m_method from structured storage, a file, a template or
 * custom-method parameters; New, Open, Load and the custom-method loaders attach the shared
 * ConfigurationData and AppEnvironment and reinitialize the view with the result. Saving first
 * commits the view's edits back into m_method, optionally adding audit trail entries, then writes
 * to storage or a file. Validation, download, sample selection and two InstID/ViewID-scoped custom
 * events go through VirtualInstrumentManager's service proxy, and printing lays the method text
 * out 48 lines per page under a title.
 */
namespace Brimerel.TriPlusII.Managers
{
    /// <summary>
    /// MethodEditorManager
    /// </summary>
    public class MethodEditorManager
    {
        #region Public Members
        /// <summary>
        /// Must be assigned before CreateVisual or the MethodEditorView setter, because both copy
        /// this reference into the view. It must also be assigned before any custom method is set
        /// or loaded, because those paths call it without a null check.
        /// </summary>
        public VirtualInstrumentManager VirtualInstrumentManager;
        /// <summary>
        /// Shared configuration attached to every method object this manager creates or loads. Its
        /// TriPlusType selects the device name shown in captions, prints and error messages.
        /// </summary>
        public Brimerel.TriPlusII.DataObjects.TriPlusIIConfigurationData ConfigurationData = new Brimerel.TriPlusII.DataObjects.TriPlusIIConfigurationData();
        /// <summary>
        /// Shared environment attached to each method object and to the view. InstID and ViewID are
        /// part of the custom event names and log lines. InstanceID of 2 or more adds a suffix to
        /// the device name.
        /// </summary>
        public Brimerel.TriPlusII.DataObjects.AppEnvironment AppEnvironment = new Brimerel.TriPlusII.DataObjects.AppEnvironment();
        /// <summary>
        /// Recorded as the user of each audit trail entry written by SaveWithAuditTrail.
        /// </summary>
        public string UserName = "";
        /// <summary>
        /// Copied into the view only by CreateVisual, so a value set after that call does not reach
        /// the view.
        /// </summary>
        public string HelpFileName = "";
        public System.Collections.Generic.IDictionary<string, string> HelpTopicIDDic = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Selects which SaveWithAuditTrail branch runs.
        /// </summary>
        public Brimerel.TriPlusII.DataObjects.eAuditTrailID AuditTrailID;
        /// <summary>
        /// Like the help settings above, this is passed to the view only when CreateVisual builds
        /// it.
        /// </summary>
        public bool IsProcessOnHelpRequested;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the MethodEditorManager class
        /// </summary>
        public MethodEditorManager()
        {
        }

        /// <summary>
        /// Finalizes an instance of the MethodEditorManager class
        /// </summary>
        ~MethodEditorManager()
        {
            // Detaches the two custom event handlers when the object is collected.
            // UnsubscribeEvent does nothing if Initialize never subscribed them.
            UnsubscribeEvent();
        }
        #endregion Constructors
        #region Public Methods

        #region Initialize
        /// <summary>
        /// Call this after AppEnvironment holds its final InstID and ViewID, because the event
        /// names are built from them. UnsubscribeEvent rebuilds the same names later. Repeated
        /// calls do not subscribe twice, thanks to the isSubscribed guard.
        /// </summary>
        public void Initialize()
        {
            SubscribeEvent();
        }
        #endregion Initialize
        #region Interface Methods
        /// <summary>
        /// Text used as the message box caption. With no configuration it is the fixed default.
        /// Otherwise the name comes from the TriPlus type, and for InstanceID 3 it becomes "name
        /// (3)". InstanceID 0 or 1 leaves the name unchanged.
        /// </summary>
        public string DeviceName
        {
            get
            {
                string name = "TriPlus Autosampler";
                if (ConfigurationData != null)
                {
                    name = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType);
                }
                if (AppEnvironment.InstanceID >= 2)
                {
                    return name + " (" + AppEnvironment.InstanceID + ")";
                }
                else
                {
                    return name;
                }
            }
        }
        /// <summary>
        /// The setter attaches the shared configuration and environment before anything reads the
        /// method. Only custom methods pull instrument data and parameter definitions from the
        /// instrument manager. The view is refreshed only when it already exists.
        /// </summary>
        public Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData MethodData
        {
            get
            {
                return m_method;
            }
            set
            {
                m_method = value;
                // Done first so that IsCustomMethod and the instrument lookups see the current
                // environment and configuration.
                m_method.AppEnvironment = AppEnvironment;
                m_method.Configuration = ConfigurationData;
                if (m_method.IsCustomMethod())
                {
                    VirtualInstrumentManager.GetInstrumentData(ref m_method);
                    VirtualInstrumentManager.GetParameterDefinitions(ref m_method);
                }
                if (m_MethodEditorView != null)
                {
                    m_MethodEditorView.Initialize(m_method, true);
                }
            }
        }
        /// <summary>
        /// Returns the values currently shown in the editor, whether or not they have been
        /// committed. It needs the view to exist.
        /// </summary>
        public Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData UIMethodData
        {
            get
            {
                return m_MethodEditorView.UIDataInfo;
            }
        }
        /// <summary>
        /// Assigning a view also passes it this manager's VirtualInstrumentManager. Assigning null
        /// clears the view without further work.
        /// </summary>
        public Brimerel.TriPlusII.Views.MethodEditorView MethodEditorView
        {
            get
            {
                return m_MethodEditorView;
            }
            set
            {
                m_MethodEditorView = value;
                if (m_MethodEditorView != null)
                {
                    m_MethodEditorView.VirtualInstrumentManager = this.VirtualInstrumentManager;
                }
            }
        }
        /// <summary>
        /// Prefers the mode shown in the view. It falls back to the stored method's mode, and
        /// returns Unknown only when neither the view nor the method exists.
        /// </summary>
        public Brimerel.TriPlusII.DataObjects.eWorkingMode GetCurrentWorkingMode()
        {
            if (MethodEditorView != null)
            {
                return MethodEditorView.GetCurrentWorkingMode();
            }
            if (m_method != null)
            {
                return m_method.WorkingMode;
            }
            return Brimerel.TriPlusII.DataObjects.eWorkingMode.Unknown;
        }
        /// <summary>
        /// Builds a new editor view, copies environment, instrument and help settings into it, and
        /// initializes it. It then re-parents the view's native window under hParent and returns
        /// that window handle to the host.
        /// </summary>
        public System.IntPtr CreateVisual(System.IntPtr hParent)
        {
            m_MethodEditorView = new Brimerel.TriPlusII.Views.MethodEditorView();
            m_MethodEditorView.AppEnvironment = AppEnvironment;
            m_MethodEditorView.VirtualInstrumentManager = this.VirtualInstrumentManager;
            m_MethodEditorView.IsProcessOnHelpRequested = IsProcessOnHelpRequested;
            m_MethodEditorView.HelpFileName = HelpFileName;
            m_MethodEditorView.HelpTopicIDDic = HelpTopicIDDic;
            m_MethodEditorView.Initialize();
            // Reading Handle makes WinForms create the native window if it does not exist yet, so
            // the handle is valid for SetParent.
            var handle = m_MethodEditorView.Handle;
            Brimerel.GCMS.Win32.User32.SetParent(handle, hParent);
            return handle;
        }
        public void SetVisual(System.IntPtr handle)
        {
            // Adopts a view that already exists from its window handle. The handle must belong to
            // a MethodEditorView; otherwise the as-cast gives null. Help settings are not copied
            // on this path.
            m_MethodEditorView = System.Windows.Forms.Control.FromHandle(handle) as Brimerel.TriPlusII.Views.MethodEditorView;
            m_MethodEditorView.AppEnvironment = AppEnvironment;
            m_MethodEditorView.VirtualInstrumentManager = this.VirtualInstrumentManager;
            m_MethodEditorView.Initialize();
        }
        /// <summary>
        /// Starts a fresh, default method and shows it. The view must already exist, since it is
        /// used without a null check.
        /// </summary>
        public void New()
        {
            m_method = new Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData();
            m_method.Configuration = ConfigurationData;
            m_method.AppEnvironment = AppEnvironment;
            if (m_method.IsCustomMethod())
            {
                VirtualInstrumentManager.GetInstrumentData(ref m_method);
                VirtualInstrumentManager.GetParameterDefinitions(ref m_method);
            }
            m_MethodEditorView.Initialize(m_method, true);
        }
        /// <summary>
        /// Reads the method from COM structured storage. On success the storage's COM reference is
        /// released after the view is initialized. On a null result the failure is logged and an
        /// IOException is thrown, worded for RSH or for the other type.
        /// </summary>
        public void Open(Brimerel.GCMS.Win32.IStorage storage)
        {
            m_method = Brimerel.TriPlusII.Utilities.MethodUtility.LoadMethod<Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData>(storage);
            if (m_method != null)
            {
                m_method.Configuration = ConfigurationData;
                m_method.AppEnvironment = AppEnvironment;
                if (m_method.IsCustomMethod())
                {
                    VirtualInstrumentManager.GetInstrumentData(ref m_method);
                    VirtualInstrumentManager.GetParameterDefinitions(ref m_method);
                }
                m_MethodEditorView.Initialize(m_method, true);
            }
            else
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "IComponentInterface2:Open - Failed to open the document");
                if (ConfigurationData.TriPlusType == Brimerel.TriPlusII.DataObjects.eTriPlusType.RSH)
                {
                    throw new System.IO.IOException("TriPlus RSH - Failed to open the document");
                }
                else
                {
                    throw new System.IO.IOException("TriPlus 100 LS - Failed to open the document");
                }
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(storage);
        }
        /// <summary>
        /// Commits the editor's values into m_method. When isCheckValidate is true and the view
        /// reports the data cannot be saved, it returns without changing m_method and without any
        /// message.
        /// </summary>
        public void SaveUI(bool isCheckValidate)
        {
            if (isCheckValidate)
            {
                if (!CanBeSaved())
                {
                    return;
                }
            }
            // SaveData must run before DataInfo is read, so that DataInfo holds the edited values
            // rather than the previous ones.
            m_MethodEditorView.SaveData();
            m_method = m_MethodEditorView.DataInfo;
        }
        public void Save(Brimerel.GCMS.Win32.IStorage storage)
        {
            // When the editor data cannot be saved, nothing is written and an IOException is
            // thrown.
            if (!CanBeSaved())
            {
                throw new System.IO.IOException(Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("Manager_CannotSaveData"));
            }
            // Commits the editor values into m_method before anything is written to storage.
            SaveUI(true);
            // The binary method is written first and the text form second. A failure in either
            // step is logged and thrown as an IOException. The storage is then left unreleased,
            // because the release happens only after both writes succeed.
            if (!Brimerel.TriPlusII.Utilities.MethodUtility.SaveMethod<Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData>(storage, m_method))
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "IComponentInterface2:Open - Can't save data");
                throw new System.IO.IOException(Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("Manager_CannotSaveData"));
            }
            if (!Brimerel.TriPlusII.Utilities.MethodUtility.SaveMethodText<Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData>(storage, m_method))
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "IComponentInterface2:Open - Can't save text data");
                throw new System.IO.IOException(Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("Manager_CannotSaveTextData"));
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(storage);
        }

        /// <summary>
        /// Convenience overload that loads with no instrument object data, so MethodObjects stays
        /// as loaded from the file.
        /// </summary>
        public bool Load(string fileName, bool isLoadTemplate, bool IsStandardTemplateOnly)
        {
            return Load(fileName, isLoadTemplate, IsStandardTemplateOnly, null);
        }
        public bool Load(string fileName, bool isLoadTemplate, bool IsStandardTemplateOnly, Brimerel.TriPlusII.DataObjects.TriPlusIIInstObjectData objectData)
        {
            var ret = true;
            try
            {
				// LoadTemplate replaces m_method through the ref parameter and reports success
				// through its return value.
				var isOK = Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData.LoadTemplate(fileName, objectData, ref m_method);
                if (!isOK)
                {
                    ret = false;
                    string message = Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("Manager_CannotLoadFile");
                    // The error box uses DeviceName as its caption and shows the resource text
                    // "Manager_CannotLoadFile", which is also logged.
                    System.Windows.Forms.MessageBox.Show(message, DeviceName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "IComponentInterface2:Load - " + message);
                }
                else
                {
                    // Custom methods take their instrument data and parameter definitions from the
                    // instrument manager before the view is initialized.
                    if (m_method.IsCustomMethod())
                    {
                        VirtualInstrumentManager.GetInstrumentData(ref m_method);
                        VirtualInstrumentManager.GetParameterDefinitions(ref m_method);
                    }
                    // Object data handed in by the caller, such as a template dialog's clone,
                    // replaces the loaded MethodObjects.
                    if (objectData != null)
                    {
                        m_method.MethodObjects = objectData;
                    }
                    m_method.Configuration = ConfigurationData;
                    m_method.AppEnvironment = AppEnvironment;
                    m_MethodEditorView.Initialize(m_method, true);
                }
            }
            catch (System.Exception exception)
            {
                // Load returns false when an exception is thrown. A false result from
                // LoadTemplate also reports failure, and that path also shows a message box.
                ret = false;
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
            return ret;
        }
        /// <summary>
        /// Commits the editor values, creates the target directory, and writes the method to
        /// fileName. Any exception is logged and turned into a false result, including the
        /// IOException thrown here on a failed write.
        /// </summary>
        public bool Save(string fileName)
        {
            try
            {
                SaveUI(true);
                string directory = System.IO.Path.GetDirectoryName(fileName);
                Brimerel.TriPlusII.Utilities.FileUtility.CreateDirectory(directory);
                if (!Brimerel.TriPlusII.Utilities.MethodUtility.Save<Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData>(fileName, m_method))
                {
                    Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "MethodEditorManager:Save() - Can't save data");
                    throw new System.IO.IOException(Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("Manager_CannotSaveData"));
                }
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
                return false;
            }
            return true;
        }
        #region AuditTrail
        /// <summary>
        /// Saves the editor data to fileName, adding audit trail data when the audit mode asks for
        /// it. It returns false when validation fails, when the comment dialog is cancelled, or
        /// when any exception occurs. In each of those cases the failure is logged and nothing is
        /// written.
        /// </summary>
        public bool SaveWithAuditTrail(string fileName, string headerPara, string headerValue, string headerComment)
        {
            try
            {
                if (!CanBeSaved())
                {
                    return false;
                }
                var uiData = m_MethodEditorView.UIDataInfo;
                // A clone of the committed data taken before SaveData. It gives AddTrailData the
                // old values to compare with the new ones, since SaveData replaces what DataInfo
                // holds.
                Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData oldData = m_MethodEditorView.DataInfo.Clone() as Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData;
                // Only the Audit_NoComments and Audit_MethodComments audit modes write audit trail data. Every other
                // mode saves the editor data with no trail.
                if (AuditTrailID == Brimerel.TriPlusII.DataObjects.eAuditTrailID.Audit_NoComments || AuditTrailID == Brimerel.TriPlusII.DataObjects.eAuditTrailID.Audit_MethodComments)
                {
                    // When a header parameter is supplied, earlier trail entries are cleared. A
                    // single entry with the user name, header parameter, value and comment is
                    // recorded instead of a computed difference.
                    if (!string.IsNullOrEmpty(headerPara))
                    {
                        m_MethodEditorView.SaveData();
                        m_method = m_MethodEditorView.DataInfo;
                        m_method.AuditTrailData.DataList.Clear();
                        m_method.AuditTrailData.Add(UserName, headerPara, headerValue, headerComment);
                    }
                    else
                    {
                        string comment = "";
                        if (AuditTrailID == Brimerel.TriPlusII.DataObjects.eAuditTrailID.Audit_MethodComments)
                        {
                            // The comment dialog is created once, on first use, and reused by
                            // later saves.
                            if (m_AuditCommentDialog == null)
                            {
                                m_AuditCommentDialog = new Brimerel.TriPlusII.Views.AuditCommentDialog();
                                m_AuditCommentDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                                m_AuditCommentDialog.DeviceName = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(m_method.Configuration.TriPlusType);
                            }
                            // Cancelling the comment dialog returns false before SaveData runs, so
                            // neither the view's committed data nor the file changes.
                            if (m_AuditCommentDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                comment = m_AuditCommentDialog.MainControl.Text;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        m_MethodEditorView.SaveData();
                        m_method = m_MethodEditorView.DataInfo;
                        // Every difference entry computed below carries this user name and
                        // comment. The comment stays empty in Audit_NoComments mode.
                        m_method.AuditTrailData.UserName = UserName;
                        m_method.AuditTrailData.Comment = comment;
                        string message = "";
                        string deviceType = "";
                        System.Collections.Generic.IDictionary<string, Brimerel.TriPlusII.DataObjects.TriPlusIIParameterDefinition> parameters = null;
                        // Parameter definitions are read for the method's script only when the
                        // service proxy exists. Otherwise AddTrailData receives null.
                        if (this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy != null)
                        {
                            parameters = this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ReadMethodScript(m_method.GetScripName(), "", ref deviceType, ref message);
                        }
                        // Records the changes between the snapshot taken before SaveData and the
                        // newly committed data.
                        m_method.AddTrailData(oldData, parameters);
                    }
                }
                else
                {
                    // Any other audit mode only commits the editor data, and no trail entry is
                    // added.
                    m_MethodEditorView.SaveData();
                    m_method = m_MethodEditorView.DataInfo;
                }
                // This is the same file write that Save(string) uses. It runs for every branch
                // that reaches this point.
                if (!Brimerel.TriPlusII.Utilities.MethodUtility.Save<Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData>(fileName, m_method))
                {
                    Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID + "MethodEditorManager:Save() - Can't save data");
                    throw new System.IO.IOException(Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("Manager_CannotSaveData"));
                }
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Delegates to the view, which must exist.
        /// </summary>
        public bool IsModified()
        {
            return m_MethodEditorView.IsModified();
        }
        /// <summary>
        /// Discards the view's error text and returns only the verdict.
        /// </summary>
        public bool CanBeSaved()
        {
            string errMsg = null;
            return CanBeSaved(ref errMsg);
        }
        /// <summary>
        /// The view decides and may fill errMsg with the reason. Save, SaveUI, SaveWithAuditTrail,
        /// PageCount and CanBePrinted all depend on this check.
        /// </summary>
        public bool CanBeSaved(ref string errMsg)
        {
            return m_MethodEditorView.CanBeSaved(ref errMsg);
        }
        #region plugIn Wizard
        /// <summary>
        /// Loads the method from storage into m_method, replacing the current one without
        /// refreshing the view, and reports the first injector's sample volume. On any exception it
        /// logs, sets dVolume to 0.5 and returns 1 instead of S_OK.
        /// </summary>
        public uint GetInjectionVolumeFromMethod(Brimerel.GCMS.Win32.IStorage storage, out double dVolume)
        {
            try
            {
                m_method = Brimerel.TriPlusII.Utilities.MethodUtility.LoadMethod<Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData>(storage);
                dVolume = m_method.FirstInjectorData.SampleVolume;
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
                dVolume = 0.5;
                return 1u;
            }
            return Brimerel.GCMS.Win32.W32.S_OK;
        }

        /// <summary>
        /// Refreshes m_method with current instrument data and pushes it into the view before
        /// opening the view's sampler module editor. Exceptions are only logged.
        /// </summary>
        public void EditSamplerModule()
        {
            try
            {
                VirtualInstrumentManager.GetInstrumentData(ref m_method);
                m_MethodEditorView.UpdateMethodData(m_method);
                m_MethodEditorView.EditSamplerModule();
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
        }
        #endregion plugIn Wizard
        /// <summary>
        /// Builds a new custom-mode method from parameters supplied by the caller and shows it.
        /// Instrument data is fetched after configuration and environment are attached. Null
        /// parameters leave the method's defaults in place. An exception is logged, and m_method
        /// may then hold a partly built method.
        /// </summary>
        public void LoadCustomMethod(System.Collections.Generic.IDictionary<string, Brimerel.TriPlusII.DataObjects.TriPlusIIParameterDefinition> parameters, string scripName, string methodDescription, string methodScript)
        {
            try
            {
                m_method = new Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData();
                m_method.WorkingMode = Brimerel.TriPlusII.DataObjects.eWorkingMode.CustomMethod;
                m_method.Configuration = ConfigurationData;
                m_method.AppEnvironment = AppEnvironment;
                VirtualInstrumentManager.GetInstrumentData(ref m_method);
                m_method.MethodDescription = methodDescription;
                if (parameters != null)
                {
                    m_method.SetParameters(parameters);
                }
                m_method.MethodScriptName = scripName;
                m_method.MethodScript = methodScript;
                m_MethodEditorView.Initialize(m_method, true);
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
        }
        /// <summary>
        /// Same as LoadCustomMethod, but a non-null byte packet is also stored as MethodEditorData.
        /// That happens before SetParameters, so parameters applied after it are set on top of the
        /// packet's contents.
        /// </summary>
        public void LoadCustomMethod2(byte[] dataPacketParameters, System.Collections.Generic.IDictionary<string, Brimerel.TriPlusII.DataObjects.TriPlusIIParameterDefinition> parameters, string scripName, string methodDescription, string methodScript)
        {
            try
            {
                m_method = new Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData();
                m_method.WorkingMode = Brimerel.TriPlusII.DataObjects.eWorkingMode.CustomMethod;
                m_method.Configuration = ConfigurationData;
                m_method.AppEnvironment = AppEnvironment;
                VirtualInstrumentManager.GetInstrumentData(ref m_method);
                m_method.MethodDescription = methodDescription;
                if (dataPacketParameters != null)
                {
                    m_method.MethodEditorData = dataPacketParameters;
                }
                if (parameters != null)
                {
                    m_method.SetParameters(parameters);
                }
                m_method.MethodScriptName = scripName;
                m_method.MethodScript = methodScript;
                m_MethodEditorView.Initialize(m_method, true);
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
        }
        public void GetMethodFromAS()
        {
            try
            {
                VirtualInstrumentManager.IsInstrumentAlive();
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
        }
        /// <summary>
        /// Sends the values currently shown in the editor, committed or not, to the instrument. It
        /// sends them only when the instrument answers as alive and a view exists. Errors are
        /// logged and not reported to the caller.
        /// </summary>
        public void SendMethodToAS()
        {
            try
            {
                if (VirtualInstrumentManager.IsInstrumentAlive())
                {
                    if (m_MethodEditorView != null)
                    {
                        Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData method = m_MethodEditorView.UIDataInfo;
                        var parameters = method.GetMethodParameters();
                        string script = method.GetScripName();
                        VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.DownloadMethod(method.GetScripName(), parameters, method.MethodScript);
                    }
                }
            }
            catch (System.Exception exception)
            {
                Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
        }
        /// <summary>
        /// Returns true when nothing can be checked, which means the instrument is not alive or no
        /// view exists. It returns false when the view's own validation fails, when the instrument
        /// reports a problem, or when an exception occurs.
        /// </summary>
        public bool ValidateMethod(bool isShowValidMessage, bool isOverride)
        {
            var ret = true;

            try
            {
                if (VirtualInstrumentManager.IsInstrumentAlive())
                {
                    if (m_MethodEditorView != null)
                    {
                        string message = null;
                        // Local validation runs first. When it fails, this method returns false
                        // and shows no message box of its own.
                        if (!m_MethodEditorView.ValidateData(isOverride, ref message))
                        {
                            return false;
                        }
                        Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData method = m_MethodEditorView.UIDataInfo;
                        var parameters = method.GetMethodParameters();
                        string info = "";
                        var oldcursor = System.Windows.Forms.Cursor.Current;
                        // The wait cursor covers only the service call, and the finally block
                        // restores the previous cursor even when the call throws.
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        try
                        {
                            info = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ValidateMethod2(method.GetScripName(), parameters, method.MethodScript);
                        }
                        catch (System.Exception exception)
                        {
                            // An exception from the service is treated like a validation message,
                            // so its text is shown to the user and the result becomes false.
                            info = exception.Message;
                            Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
						}
                        finally
                        {
                            System.Windows.Forms.Cursor.Current = oldcursor;
                        }
						// An empty reply means the instrument accepted the method. Any text is
						// shown after the device name as an error. The "valid" message appears
						// only when isShowValidMessage is set.
						if (!string.IsNullOrEmpty(info))
						{
							ret = false;
							System.Windows.Forms.MessageBox.Show(Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType) + " - " + info, DeviceName);
						}
						else if (isShowValidMessage)
						{
							System.Windows.Forms.MessageBox.Show(Brimerel.TriPlusII.Utilities.ResourceUtility.GetString("ValidateMethod_Valid"), DeviceName);
						}
					}
				}
			}
			catch (System.Exception exception)
			{
				ret = false;
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
			return ret;
		}

		/// <summary>
		/// Passes only keyboard messages, from WM_KEYFIRST to WM_KEYLAST inclusive, to the view's
		/// PreProcessMessage and returns whether the view handled them. Every other message, or an
		/// exception, gives false.
		/// </summary>
		public bool CompPreTranslate(ref System.Windows.Forms.Message msg)
		{
			try
			{
				var uMsg = (Brimerel.GCMS.Win32.User32.WindowMessage)msg.Msg;
				if (uMsg >= Brimerel.GCMS.Win32.User32.WindowMessage.WM_KEYFIRST && uMsg <= Brimerel.GCMS.Win32.User32.WindowMessage.WM_KEYLAST)
				{
					return m_MethodEditorView.PreProcessMessage(ref msg);
				}
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
			return false;
		}
		#region Print

		/// <summary>
		/// Prints one page of the values currently shown in the editor. Nothing is printed when the
		/// data fails the save check, and exceptions are logged.
		/// </summary>
		public void Print(System.IntPtr hDC, ref System.Drawing.Rectangle rect, int pageNumber)
		{
			try
			{
				if (!CanBePrinted())
				{
					return;
				}
				Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData method = m_MethodEditorView.UIDataInfo;
				Print(hDC, ref rect, pageNumber, method);
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
		}

		/// <summary>
		/// Counts pages for the values currently shown in the editor. It returns 0 when the data
		/// fails the save check or an exception occurs.
		/// </summary>
		public int PageCount()
		{
			try
			{
				if (!CanBeSaved())
				{
					return 0;
				}
				Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData method = m_MethodEditorView.UIDataInfo;
				return PageCount(method);
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
			return 0;
		}

		/// <summary>
		/// Draws one page onto the device context. Row height is the height of the text "0". The
		/// title goes on row 0, rows 1 and 2 are blank, and method text lines start on row 3.
		/// </summary>
		public void Print(System.IntPtr hDC, ref System.Drawing.Rectangle rect, int pageNumber, Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData method)
		{
			Brimerel.GCMS.Win32.GDI32.Size size = default(Brimerel.GCMS.Win32.GDI32.Size);
			try
			{
				// Get a text size
				Brimerel.GCMS.Win32.GDI32.GetTextExtentPoint32(hDC, "0", 1, ref size);

				string text = "";
				// InstanceID of 2 or more adds the instance number in parentheses, as DeviceName
				// does.
				if (AppEnvironment.InstanceID >= 2)
				{
					text = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType) + " (" + AppEnvironment.InstanceID + ")";
				}
				else
				{
					text = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType);
				}

				// Print the title
				string theString = text + " Method - " + Brimerel.TriPlusII.Utilities.EnumToStringUtility.EnumToString(method.WorkingMode);
				Brimerel.GCMS.Win32.GDI32.TextOut(hDC, rect.X, rect.Y, theString, theString.Length);
				// Leave 2 blank lines
				theString = string.Empty;
				Brimerel.GCMS.Win32.GDI32.TextOut(hDC, rect.X, rect.Y + size.cy, theString, theString.Length);
				Brimerel.GCMS.Win32.GDI32.TextOut(hDC, rect.X, rect.Y + (2 * size.cy), theString, theString.Length);
				// Print the Method text from line 4
				var texts = method.GetMethodText();
				// Each page holds up to 48 text lines. Page 2 prints list indexes 48 to 95 on rows
				// 3 to 50. The loop stops early at the end of the list. A pageNumber of 0 or less
				// gives a negative index, so only the title and the blank rows are drawn.
				for (int lineNumber = 0; lineNumber < 48; lineNumber++)
				{
					var pos = (pageNumber - 1) * 48 + lineNumber;
					if (pos < 0 || pos >= texts.Count)
					{
						break;
					}
					theString = texts[pos];
					Brimerel.GCMS.Win32.GDI32.TextOut(hDC, rect.X, rect.Y + ((lineNumber + 3) * size.cy), theString, theString.Length);
				}
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
		}

		/// <summary>
		/// Integer division plus one. With 100 text lines, 100 / 48 = 2 and the result is 3 pages,
		/// the last holding indexes 96 to 99.
		/// </summary>
		public int PageCount(Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData method)
		{
			try
			{
				var texts = method.GetMethodText();
				return (texts.Count / 48) + 1;
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
			return 0;
		}

		/// <summary>
		/// Uses the same rule as CanBeSaved, but an exception from the view is logged and reported
		/// as false.
		/// </summary>
		public bool CanBePrinted()
		{
			try
			{
				return CanBeSaved();
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
			return false;
		}
		#endregion
		#region MethodTemplate
		/// <summary>
		/// Shows the load-template dialog, created once and reused, for a fresh method that has the
		/// editor's current working mode and current instrument data. After OK with a non-empty
		/// file name it returns the result of Load. Cancel, an empty name or an exception give
		/// false.
		/// </summary>
		public bool LoadMethodTemplate(bool ButtonCancelEnable, bool IsStandardTemplateOnly)
		{
			var ret = false;
			try
			{
				if (m_TemplateDialog == null)
				{
					m_TemplateDialog = new Brimerel.TriPlusII.Views.LoadTemplateDialog();
					m_TemplateDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				}
				m_TemplateDialog.ButtonCancelEnable = ButtonCancelEnable;
				m_TemplateDialog.MainControl.IsStandardTemplateOnly = IsStandardTemplateOnly;
				Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData data = new Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData();
				data.WorkingMode = UIMethodData.WorkingMode;
				data.Configuration = ConfigurationData;
				data.AppEnvironment = AppEnvironment;
				VirtualInstrumentManager.GetInstrumentData(ref data);
				m_TemplateDialog.Initialize(data);
				m_TemplateDialog.ShowDialog();
				if (m_TemplateDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					var fileName = m_TemplateDialog.MainControl.GetData();
					Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("MethodEditorManager:LoadMethodTemplate - Template file name:" + fileName);
					if (!string.IsNullOrEmpty(fileName))
					{
						// The dialog's MethodObjects are cloned so the loaded method gets its own
						// copy rather than sharing the dialog's object.
						ret = Load(fileName, false, IsStandardTemplateOnly, (Brimerel.TriPlusII.DataObjects.TriPlusIIInstObjectData)m_TemplateDialog.GetData().MethodObjects.Clone());
					}
				}
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
			return ret;
		}
		/// <summary>
		/// Shows the save-template dialog, created once and reused, with the view's committed data.
		/// After OK it writes the chosen file through Save(string), which logs its own failures.
		/// </summary>
		public void SaveMethodTemplate()
		{
			try
			{
				if (m_SaveTemplateDialog == null)
				{
					m_SaveTemplateDialog = new Brimerel.TriPlusII.Views.SaveTemplateDialog();
					m_SaveTemplateDialog.DeviceName = Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(ConfigurationData.TriPlusType);
					m_SaveTemplateDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				}
				m_SaveTemplateDialog.Initialize(MethodEditorView.DataInfo);
				m_SaveTemplateDialog.ShowDialog();
				if (m_SaveTemplateDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					var fileName = m_SaveTemplateDialog.GetData();
					Save(fileName);
				}
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
			}
		}
		#endregion

        /// <summary>
        /// HS 8300
        /// AS
        /// </summary>
        /// <param name="strVials"></param>
        /// <param name="nVialTypes"></param>
        /// <returns></returns>
        public uint VisualizeList(out string[] strVials, out int[] nVialTypes)
        {
            return OpenSelectionDialog(out strVials, out nVialTypes);
        }


        /// <summary>
        /// These four checks read MethodData, which returns m_method, so a method must already be
        /// set or loaded.
        /// </summary>
        public bool IsSPME()
        {
            return MethodData.IsSPME();
        }

        public bool IsSPMEArrow()
        {
            return MethodData.IsSPMEArrow();
        }

        public bool IsHS()
        {
            return MethodData.IsHS();
        }

        public bool IsLC()
        {
            return MethodData.IsLC();
        }

        #endregion
        #endregion Public Methods
        #region Private Methods

        #region VisualizeList

        /// <summary>
        /// AS
        /// </summary>
        /// <param name="strVials"></param>
        /// <param name="nVialTypes"></param>
        /// <returns></returns>
        private uint OpenSelectionDialog(out string[] strVials, out int[] nVialTypes)
        {
            strVials = new string[] { };
            nVialTypes = new int[] { };
            try
            {
				if (VirtualInstrumentManager.IsInstrumentAlive())
                {
					if (sampleSelectionDlg == null)
					{
						sampleSelectionDlg = new Brimerel.TriPlusII.Views.SampleSelectionDialog();
						sampleSelectionDlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
					}
					// The progress UI and wait cursor cover only the layout request, and the
					// finally block restores both. If the request fails, the error is logged and
					// the dialog is still shown.
					Brimerel.TriPlusII.Utilities.UIUtility.ShowProgressUI();
					var oldcursor = System.Windows.Forms.Cursor.Current;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					try
					{
						byte[] layout = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetModuleConfiguration();
						sampleSelectionDlg.SetData(layout);
					}
					catch (System.Exception ex)
					{
						Brimerel.TriPlusII.Utilities.LogUtility.LogError(ex);
					}
					finally
					{
						System.Windows.Forms.Cursor.Current = oldcursor;
						Brimerel.TriPlusII.Utilities.UIUtility.HideProgressUI();
					}
					sampleSelectionDlg.ShowDialog();
					if (sampleSelectionDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						sampleSelectionDlg.GetSelectedSamples(out strVials, out nVialTypes);
					}
				}
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
			finally
			{
				// Clearing the field in finally means the next call builds a new dialog.
				sampleSelectionDlg = null;
			}

			return Brimerel.GCMS.Win32.W32.S_OK;
        }

        /// <summary>
        /// HS8300
        /// </summary>
        /// <param name="strVials"></param>
        /// <param name="nVialTypes"></param>
        /// <returns></returns>
        private uint OpenSelectionDialog2(out string[] strVials, out int[] nVialTypes)
        {
            strVials = new string[] { };
            nVialTypes = new int[] { };
            try
            {
				if (VirtualInstrumentManager.IsInstrumentAlive())
                {
					if (sampleSelectionDlg == null)
					{
						sampleSelectionDlg = new Brimerel.TriPlusII.Views.SampleSelectionDialog();
						sampleSelectionDlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
					}
					Brimerel.TriPlusII.Utilities.UIUtility.ShowProgressUI();
					var oldcursor = System.Windows.Forms.Cursor.Current;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					try
					{
						string layout = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.GetModuleConfiguration2();
						System.Xml.XmlDocument document = null;
						if (!string.IsNullOrEmpty(layout))
						{
							document = new System.Xml.XmlDocument();
							document.LoadXml(layout);
						}
						sampleSelectionDlg.SetData(document);
					}
					catch (System.Exception ex)
					{
						Brimerel.TriPlusII.Utilities.LogUtility.LogError(ex);
					}
					finally
					{
						System.Windows.Forms.Cursor.Current = oldcursor;
						Brimerel.TriPlusII.Utilities.UIUtility.HideProgressUI();
					}
					sampleSelectionDlg.ShowDialog();
					if (sampleSelectionDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						sampleSelectionDlg.GetSelectedSamples(out strVials, out nVialTypes);
					}
				}
			}
			catch (System.Exception exception)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
            }
			finally
			{
				sampleSelectionDlg = null;
			}

			return Brimerel.GCMS.Win32.W32.S_OK;
        }

        #endregion VisualizeList

		/// <summary>
		/// Subscribe Event
		/// </summary>
		private void SubscribeEvent()
		{
			if (!isSubscribed)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("MethodEditorManager:SubscribeEvent - InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID);
				//ReadMethodScripRequested
				Brimerel.TriPlusII.Utilities.EventUtility.SubscribeEvent(Brimerel.TriPlusII.Interfaces.eEventType.Custom, "EVENT_METHOD_EDITOR_ReadMethodScripRequested" + AppEnvironment.InstID + AppEnvironment.ViewID, new Brimerel.TriPlusII.Definitions.DataEventHandler(OnCustomEvent));
				//GetMethodParametersFromInstrumentRequested
				Brimerel.TriPlusII.Utilities.EventUtility.SubscribeEvent(Brimerel.TriPlusII.Interfaces.eEventType.Custom, "EVENT_METHOD_EDITOR_GetMethodParametersFromInstrumentRequested" + AppEnvironment.InstID + AppEnvironment.ViewID, new Brimerel.TriPlusII.Definitions.DataEventHandler(OnCustomEvent));
				isSubscribed = true;
			}
		}

		/// <summary>
		/// Unsubscribe Event
		/// </summary>
		private void UnsubscribeEvent()
		{
			if (isSubscribed)
			{
				Brimerel.TriPlusII.Utilities.LogUtility.LogMessage("MethodEditorManager:UnsubscribeEvent - InstID:" + AppEnvironment.InstID + " ViewID:" + AppEnvironment.ViewID);
				//ReadMethodScripRequested
				Brimerel.TriPlusII.Utilities.EventUtility.UnsubscribeEvent(Brimerel.TriPlusII.Interfaces.eEventType.Custom, "EVENT_METHOD_EDITOR_ReadMethodScripRequested" + AppEnvironment.InstID + AppEnvironment.ViewID, new Brimerel.TriPlusII.Definitions.DataEventHandler(OnCustomEvent));
				//GetMethodParametersFromInstrumentRequested
				Brimerel.TriPlusII.Utilities.EventUtility.UnsubscribeEvent(Brimerel.TriPlusII.Interfaces.eEventType.Custom, "EVENT_METHOD_EDITOR_GetMethodParametersFromInstrumentRequested" + AppEnvironment.InstID + AppEnvironment.ViewID, new Brimerel.TriPlusII.Definitions.DataEventHandler(OnCustomEvent));
				isSubscribed = false;
			}
		}
		/// <summary>
		/// OnCustomEvent
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnCustomEvent(object sender, Brimerel.TriPlusII.Definitions.DataEventArgs args)
		{
			// Events with no args, name or data are ignored, because the handler needs the data
			// string.
			if (args != null && args.Name != null && args.Data != null)
			{
				if (args.Name == "EVENT_METHOD_EDITOR_ReadMethodScripRequested" + AppEnvironment.InstID + AppEnvironment.ViewID && VirtualInstrumentManager.IsServerAlive())
				{
					//ReadMethodScripRequested
					Brimerel.TriPlusII.Utilities.UIUtility.ShowProgressUI();
					var oldcursor = System.Windows.Forms.Cursor.Current;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					try
					{
						VirtualInstrumentManager.GetInstrumentData(ref m_method);
						string description = "";
						string deviceType = "";
						// For a script read, the data string is the second argument, and "Custom"
						// is passed as the first.
						args.OutData = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ReadMethodScript("Custom", (string)args.Data, ref deviceType, ref description);
						m_method.MethodDescription = description;
						m_MethodEditorView.UpdateMethodData(m_method);
					}
					catch (System.Exception exception)
					{
						Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
					}
					finally
					{
						System.Windows.Forms.Cursor.Current = oldcursor;
						Brimerel.TriPlusII.Utilities.UIUtility.HideProgressUI();
					}
				}

				if (args.Name == "EVENT_METHOD_EDITOR_GetMethodParametersFromInstrumentRequested" + AppEnvironment.InstID + AppEnvironment.ViewID && VirtualInstrumentManager.IsServerAlive())
				{
					//GetMethodParametersFromInstrumentRequested
					Brimerel.TriPlusII.Utilities.UIUtility.ShowProgressUI();
					var oldcursor = System.Windows.Forms.Cursor.Current;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					try
					{
						VirtualInstrumentManager.GetInstrumentData(ref m_method);
						string description = "";
						string deviceType = "";
						// For a parameter request, the data string is the first argument and the
						// second is empty, the same argument order SaveWithAuditTrail uses with
						// GetScripName.
						args.OutData = VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.ReadMethodScript((string)args.Data, "", ref deviceType, ref description);
						m_method.MethodDescription = description;
						m_MethodEditorView.UpdateMethodData(m_method);
					}
					catch (System.Exception exception)
					{
						Brimerel.TriPlusII.Utilities.LogUtility.LogError(exception);
					}
					finally
					{
						System.Windows.Forms.Cursor.Current = oldcursor;
						Brimerel.TriPlusII.Utilities.UIUtility.HideProgressUI();
					}
				}
			}
		}
		#endregion Private Methods

		#region Private Members
		/// <summary>
		/// The editor view. Most public methods use it without a null check, so CreateVisual,
		/// SetVisual or the MethodEditorView setter must run before them.
		/// </summary>
		private Brimerel.TriPlusII.Views.MethodEditorView m_MethodEditorView;
		/// <summary>
		/// The method this manager treats as current. It is replaced by New, Open, Load, the custom
		/// loaders, GetInjectionVolumeFromMethod and every save that commits the view through
		/// DataInfo.
		/// </summary>
		private Brimerel.TriPlusII.DataObjects.TriPlusIIMethodData m_method;
		/// <summary>
		/// Tracks whether the two custom events are currently subscribed. It keeps subscribing and
		/// unsubscribing from being done twice.
		/// </summary>
		private bool isSubscribed;
		private Brimerel.TriPlusII.Views.AuditCommentDialog m_AuditCommentDialog;
		private Brimerel.TriPlusII.Views.LoadTemplateDialog m_TemplateDialog;
		private Brimerel.TriPlusII.Views.SaveTemplateDialog m_SaveTemplateDialog;
		#endregion Private Members
		#region HS 8300

		/// <summary>
		/// Dialog for one sample selection call. It is set to null after each call.
		/// </summary>
		private Brimerel.TriPlusII.Views.SampleSelectionDialog sampleSelectionDlg;
        #endregion HS 8300

    }
}
