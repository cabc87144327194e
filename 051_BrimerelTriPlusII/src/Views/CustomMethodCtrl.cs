/*
 * Embeds an external method editor that edits the parameters of a custom method script and moves
 * data between it and TriPlusIIMethodData. SetData rebuilds a client driver from the serialized
 * client configuration held in the data, takes its configuration and scheduler services, reloads
 * the method script, and then fills the editor. Parameter values are written into the scheduler
 * when the data is marked new; otherwise the stored serialized editor state is used. GetData
 * reverses this: it serializes the editor's result into MethodEditorData, pushes it to the
 * configuration service and reads the parameter values back from the scheduler into the data's
 * arrays. The two service fields are set only by SetData, so GetData depends on an earlier
 * successful SetData.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Media;

using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Controls;

using Ctc.Palplus.Integration;
using Ctc.Palplus.Integration.Controls.MethodEditorControl;
using Ctc.Palplus.Integration.Driver;
using Ctc.Palplus.Integration.Driver.Controls.MethodEditorConfigurations;
using Ctc.Palplus.Integration.Driver.Controls;
using Ctc.Palplus.Integration.Driver.Implementation;
using Ctc.Palplus.Integration.Driver.DataExchange;
using Ctc.Palplus.Integration.Driver.Scheduled;

namespace Brimerel.TriPlusII.Views
{
    public class CustomMethodCtrl : MethodBaseCtrl
    {
        #region #Fields
        /// <summary>
        /// Both services come from the driver built in SetData, and a later SetData call replaces
        /// them.
        /// </summary>
        IPalPlusSchedulerService m_driverService;
        IPalPlusConfigurationService m_ConfigurationService;
        private IContainer components;
        private Ctc.Palplus.Integration.Controls.MethodEditorControl.Forms.MethodEditorControl methodEditorControl;
        /// <summary>
        /// Holds the last serialized editor state, either loaded in SetData or saved in GetData; it
        /// starts as an empty array.
        /// </summary>
        byte[] m_Parameters = new byte[0];
        #endregion

        #region #Constructor
        /// <summary>
        /// The theme set here replaces the one assigned in InitializeComponent; buttons are hidden
        /// and read-only parameters are still displayed.
        /// </summary>
        public CustomMethodCtrl()
        {
            this.InitializeComponent();

            // *** Theme setting
            this.methodEditorControl.MethodEditorTheme = new MethodEditorTheme
            {
                ParameterFontFamilyName = "Microsoft Sans Serif",
                ParameterFontSize = 12,
                ParameterFontBrushEven = new SolidColorBrush(System.Windows.Media.Colors.Blue),
                ParameterFontBrushOdd = new SolidColorBrush(System.Windows.Media.Colors.Blue),
                GroupingFontFamilyName = "Microsoft Sans Serif",
                GroupingFontSize = 15,
                GroupingFontBrush = new SolidColorBrush(System.Windows.Media.Colors.Blue),
                AlternationBrushEven = new SolidColorBrush(System.Windows.Media.Colors.LightCyan),
                AlternationBrushOdd = new SolidColorBrush(System.Windows.Media.Colors.White),
            };
            this.methodEditorControl.ShowButtons = false; // *** for not debug mode
            this.methodEditorControl.HideReadOnlyParameters = false;
        }

        #endregion

        #region #Methods

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="dataInfo">The data info.</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            // When the data carries no client configuration, it is left unchanged, which matches
            // SetData having built no driver for it.
            try
            {
                if (dataInfo.InstrumentObjects.ClientConfiguration == null || dataInfo.InstrumentObjects.ClientConfiguration.Length == 0)
                {
                    return;
                }

                // **** Get the 3G UI Editor data
                UserControlDataPacket resultPacket = this.methodEditorControl.Configuration.SaveResult(true);
                // The serialized result becomes the stored editor state, and clearing the new flag
                // makes the next SetData restore this state rather than rebuild it from parameter
                // values.
                m_Parameters = resultPacket.ToByteArray();

                dataInfo.MethodEditorData = m_Parameters;
                dataInfo.isNewMethodEditorData = false;

                // The result is pushed into the configuration service before the parameters are
                // read, so the values the scheduler returns reflect the user's edits.
                m_ConfigurationService.SaveUserControlData(resultPacket);

                ParameterCollection paraCollection = m_driverService.GetMethodParameters(dataInfo.MethodScriptName);
                UpdateMethodParameters(paraCollection, dataInfo);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="dataInfo">The data info.</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // Without a client configuration no driver can be created, so the editor is
                    // left untouched.
                    if (dataInfo.InstrumentObjects.ClientConfiguration == null || dataInfo.InstrumentObjects.ClientConfiguration.Length == 0)
                    {
                        LogUtility.LogMessage("InstID:" + this.m_dataInfo.AppEnvironment.InstID + " CustomMethodCtrl:SetData - " + ResourceUtility.GetString("CustomMethodCtrl_ErrorMessage_Offline"));
                        return;
                    }

                    // *** Note: this.m_dataInfo.AppEnvironment.InstID is InstWorkspace instance number. Here is the first instance workspace for 3G UI Editor.
                    this.m_dataInfo = dataInfo;
                    ExchangeDataPackage packet = ExchangeDataPackage.FromByteArray(dataInfo.InstrumentObjects.ClientConfiguration);
                    // Each call creates a new client driver from the serialized package, and its
                    // services are what both this method and GetData work with.
                    IPalPlusDriver pagClient = ScriptingFactory.CreateClientDriver(packet);
                    this.m_ConfigurationService = pagClient.Services.GetService<IPalPlusConfigurationService>();
                    this.m_driverService = pagClient.Services.GetService<IPalPlusSchedulerService>();

                    // Check the editor is contain the method.
                    AddMethodScript(dataInfo.MethodScriptName, dataInfo.MethodScript);

                    // New data path: parameter values are written into the scheduler, and the
                    // editor configuration is taken from it and serialized.
                    if (dataInfo.isNewMethodEditorData)
                    {
                        if (dataInfo.MethodEditorData == null || dataInfo.MethodEditorData.Length == 0)
                        {
                            // *** Set the method parameter value
                            this.m_driverService.SetMethodParameters(dataInfo.MethodScriptName, GetParameterCollection(dataInfo));
                            // The packet is requested only after SetMethodParameters, so it
                            // carries the values just written.
                            dataInfo.MethodEditorData = this.m_ConfigurationService.UserControls.GetMethodEditorConfigurationPacket(dataInfo.MethodScriptName).ToByteArray();
                        }

                        // The data is still empty when no editor packet could be produced for the
                        // method; the user is told and SetupUI is skipped.
                        if (dataInfo.MethodEditorData == null || dataInfo.MethodEditorData.Length == 0)
                        {
                            MessageBox.Show(this, ResourceUtility.GetString("CustomMethodCtrl_ErrorMessage_InvalidMethod"), GenericUtilities.GetDeviceName(dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                        m_Parameters = dataInfo.MethodEditorData;
                        this.methodEditorControl.Configuration = ControlConfiguration.Create<MethodEditorConfiguration>(Ctc.Palplus.Integration.Driver.Controls.UserControlDataPacket.FromByteArray(m_Parameters));
                    }
                    else
                    {
                        // Stored data path: the serialized editor state is saved into the
                        // configuration service first, so the configuration then fetched for the
                        // method reflects it.
                        m_Parameters = dataInfo.MethodEditorData;

                        UserControlDataPacket dataPacket = Ctc.Palplus.Integration.Driver.Controls.UserControlDataPacket.FromByteArray(m_Parameters);
                        this.m_ConfigurationService.SaveUserControlData(dataPacket);

                        this.methodEditorControl.Configuration = this.m_ConfigurationService.UserControls.GetMethodEditorConfiguration(dataInfo.MethodScriptName);
                    }

                    // * Initial control
                    SetupUI(dataInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Setups the UI.
        /// </summary>
        /// <param name="dataInfo">The data info.</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        { }

        /// <summary>
        /// This method return method if method parameter is changed by user.
        /// </summary>
        /// <param name="dataInfo">The data info.</param>
        /// <returns>True if method parameter is changed.</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            // Returns true on every call regardless of the data.
            return true;
        }

        /// <summary>
        /// Gets the parameter collection.
        /// </summary>
        /// <param name="dataInfo">The data info.</param>
        /// <returns></returns>
        private ParameterCollection GetParameterCollection(TriPlusIIMethodData dataInfo)
        {
            // Builds the scheduler's parameter set from the parallel arrays MethodParameterNames
            // and MethodParameterValues, pairing entries by index.
            ParameterCollection paraCollection = new ParameterCollection();

            if (dataInfo.MethodParameterNames != null && dataInfo.MethodParameterNames.Length > 0)
            {
                // Each entry is handled in its own try block, so one bad parameter is logged and
                // skipped while the rest are still set.
                for (int i = 0; i < dataInfo.MethodParameterNames.Length; i++)
                {
                    try
                    {
                        // Reference parameters are addresses: an empty or null value becomes null,
                        // and any other text is parsed as a Uri, which throws, and is logged, if
                        // the text is not an absolute address.
                        if (dataInfo.MethodParameterValues[i].IsReferenceType)
                        {
                            if (dataInfo.MethodParameterValues[i].Value == null || string.IsNullOrEmpty(dataInfo.MethodParameterValues[i].Value.ToString()))
                            {
                                paraCollection.SetValue(dataInfo.MethodParameterNames[i], null);
                            }
                            else
                            {
                                paraCollection.SetValue(dataInfo.MethodParameterNames[i], new Uri(dataInfo.MethodParameterValues[i].Value.ToString()));
                            }
                        }
                        else
                        {
                            // A parameter with a unit is set with that unit, for example value 2.5
                            // with unit "ml" becomes SetValue(name, 2.5, "ml"); the (double)
                            // unboxing throws unless the boxed value is a double, so a boxed int
                            // is logged and skipped.
                            if (!string.IsNullOrEmpty(dataInfo.MethodParameterValues[i].UnitSymbol))
                            {
                                paraCollection.SetValue(dataInfo.MethodParameterNames[i], (double)dataInfo.MethodParameterValues[i].Value, dataInfo.MethodParameterValues[i].UnitSymbol);
                            }
                            else
                            {
                                paraCollection.SetValue(dataInfo.MethodParameterNames[i], dataInfo.MethodParameterValues[i].Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtility.LogMessage(string.Format("*** Parameter {0} = {1}", dataInfo.MethodParameterNames[i], (dataInfo.MethodParameterValues[i] == null ? "null" : dataInfo.MethodParameterValues[i].ToString())));
                        LogUtility.LogError(ex);
                    }
                }
            }

            return paraCollection;
        }

        /// <summary>
        /// Updates the method parameters.
        /// </summary>
        /// <param name="paraCol">The para col.</param>
        /// <param name="dataInfo">The data info.</param>
        private void UpdateMethodParameters(ParameterCollection paraCol, TriPlusIIMethodData dataInfo)
        {
            // Copies values back from the scheduler into the data by index and works as the
            // reverse of GetParameterCollection.
            if (dataInfo != null)
            {
                for (int j = 0; j < dataInfo.MethodParameterNames.Length; j++)
                {
                    try
                    {
                        // Reference parameters store the absolute address as the value and the
                        // referenced module's name as the display default; a missing value stores
                        // null and the localized "none" text.
                        if (dataInfo.MethodParameterValues[j].IsReferenceType)
                        {
                            object paraValue = paraCol.GetValue(dataInfo.MethodParameterNames[j]);
                            if (paraValue == null)
                            {
                                dataInfo.MethodParameterValues[j].Value = null;
                                dataInfo.MethodParameterValues[j].DefaultValue = ResourceUtility.GetString("General_None");
                            }
                            else
                            {
                                Uri url = (Uri)paraValue;
                                dataInfo.MethodParameterValues[j].Value = url.AbsoluteUri;
                                dataInfo.MethodParameterValues[j].DefaultValue = ModuleReference.FromAddress(url).Name;
                            }
                        }
                        else
                        {
                            // A parameter with a unit is read back in that same unit, so the
                            // stored number keeps the unit the data declares.
                            if (!string.IsNullOrEmpty(dataInfo.MethodParameterValues[j].UnitSymbol))
                            {
                                dataInfo.MethodParameterValues[j].Value = paraCol.GetValue(dataInfo.MethodParameterNames[j], dataInfo.MethodParameterValues[j].UnitSymbol);
                            }
                            else
                            {
                                dataInfo.MethodParameterValues[j].Value = paraCol.GetValue(dataInfo.MethodParameterNames[j]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failing parameter's name and its current value in the scheduler are
                        // logged, and the loop continues.
                        LogUtility.LogMessage(string.Format("*** Parameter {0} = {1}", dataInfo.MethodParameterNames[j], (paraCol.GetValue(dataInfo.MethodParameterNames[j]) == null ? "null" : paraCol.GetValue(dataInfo.MethodParameterNames[j]).ToString())));
                        LogUtility.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the method script.
        /// </summary>
        /// <param name="scriptName">Name of the script.</param>
        /// <param name="methodScript">The method script.</param>
        /// <returns></returns>
        private string AddMethodScript(string scriptName, string methodScript)
        {
            // Returns an empty string on success or a message when a missing script has no source;
            // SetData ignores the result.
            string result = string.Empty;

            // When both name and source are given, an already loaded script is removed first, so
            // the following check reloads it and the scheduler always holds the current source.
            if (!string.IsNullOrEmpty(scriptName) && !string.IsNullOrEmpty(methodScript))
            {
                if (IsContainScript(scriptName))
                {
                    // *** Remove the old script
                    LogUtility.LogMessage("InstID:" + this.m_dataInfo.AppEnvironment.InstID + " CustomMethodCtrl:RemoveMethod - ScriptName = " + scriptName);
                    this.m_driverService.RemoveMethod(scriptName);
                }
            }

            // Without a source, a script that is already loaded is kept as it is; a missing one
            // cannot be loaded and yields the message.
            if (!IsContainScript(scriptName))
            {
                LogUtility.LogMessage("InstID:" + this.m_dataInfo.AppEnvironment.InstID + " CustomMethodCtrl:AddMethodScript - ScriptName = " + scriptName);

                if (string.IsNullOrEmpty(methodScript))
                {
                    result = "The method is not supported yet: ScriptName = " + scriptName;
                    return result;
                }
                this.m_driverService.LoadMethodOrScript(methodScript.ToTextStream(), scriptName);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is contain script] [the specified script name].
        /// </summary>
        /// <param name="scriptName">Name of the script.</param>
        /// <returns>
        /// 	<c>true</c> if [is contain script] [the specified script name]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsContainScript(string scriptName)
        {
            // Looks the name up among the scheduler's loaded method names using the default string
            // equality, so the match is case-sensitive.
            string[] methodNames = this.m_driverService.GetMethodNames();

            if (methodNames.Contains(scriptName))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the designer container when disposing from code, then defers to the base
        /// control.
        /// </summary>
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomMethodCtrl));
            MethodEditorTheme methodEditorTheme1 = new MethodEditorTheme();
            System.Windows.Media.LinearGradientBrush linearGradientBrush1 = new System.Windows.Media.LinearGradientBrush();
            System.Windows.Media.LinearGradientBrush linearGradientBrush2 = new System.Windows.Media.LinearGradientBrush();
            System.Windows.Media.SolidColorBrush solidColorBrush1 = new System.Windows.Media.SolidColorBrush();
            System.Windows.Media.SolidColorBrush solidColorBrush2 = new System.Windows.Media.SolidColorBrush();
            this.methodEditorControl = new Ctc.Palplus.Integration.Controls.MethodEditorControl.Forms.MethodEditorControl();
            this.SuspendLayout();
            // 
            // methodEditorControl
            // 
            this.methodEditorControl.Configuration = null;
            resources.ApplyResources(this.methodEditorControl, "methodEditorControl");
            this.methodEditorControl.HideReadOnlyParameters = false;
            linearGradientBrush1.EndPoint = (System.Windows.Point)resources.GetObject("linearGradientBrush1.EndPoint");
            methodEditorTheme1.AlternationBrushEven = linearGradientBrush1;
            linearGradientBrush2.EndPoint = (System.Windows.Point)resources.GetObject("linearGradientBrush2.EndPoint");
            methodEditorTheme1.AlternationBrushOdd = linearGradientBrush2;
            solidColorBrush1.Color = System.Windows.Media.Color.FromArgb(255, 128, 128, 128);
            methodEditorTheme1.GroupingFontBrush = solidColorBrush1;
            methodEditorTheme1.GroupingFontFamilyName = "Arial";
            methodEditorTheme1.GroupingFontSize = 18D;
            solidColorBrush2.Color = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
            methodEditorTheme1.ParameterFontBrushEven = solidColorBrush2;
            methodEditorTheme1.ParameterFontBrushOdd = solidColorBrush2;
            methodEditorTheme1.ParameterFontFamilyName = "Tahoma";
            methodEditorTheme1.ParameterFontSize = 12D;
            this.methodEditorControl.MethodEditorTheme = methodEditorTheme1;
            this.methodEditorControl.Name = "methodEditorControl";
            this.methodEditorControl.ParameterNameColumnWidth = 120D;
            this.methodEditorControl.ShowButtons = true;
            this.methodEditorControl.ToolTipMaxWidth = double.NaN;
            this.methodEditorControl.UnitColumnWidth = 30D;
            this.methodEditorControl.UseTabControl = true;
            this.methodEditorControl.ValueColumnWidth = 70D;
            // 
            // CustomMethodCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.methodEditorControl);
            this.Name = "CustomMethodCtrl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
