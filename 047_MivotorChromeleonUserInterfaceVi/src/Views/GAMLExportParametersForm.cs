/*
 * Lets the user edit a cloned set of GAML or AnDI export parameters: channels, filename formula,
 * injection-condition sheets and a data definition file. The constructor initializes the child
 * controls from the clone, shows the stored data definition file, and only then hooks the combo
 * box's SelectedIndexChanged handler. Opening the drop-down rebuilds the list from the installed
 * Exports folder and the user data folder. A new selection is turned back into a full path,
 * checked against GamlExport.xsd, and written to the parameters only if it passes. The caller
 * reads the result through EditingObject.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Common.Controls;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class GAMLExportParametersForm : Office2007Form
    {
        /// <summary>
        /// Name of the exports subfolder under the user-level product data folder, taken from
        /// resources; installed files use the fixed InstalledExportsSubFolder instead.
        /// </summary>
        private readonly string m_ExportsSubFolder = Resources.GAMLExportParametersForm_LocalFileSubFolder;
        private const string InstalledExportsSubFolder = "Exports";
        private const string ExportSchemaFile = "GamlExport.xsd";
        private const string AnDIDataDefFile = "AnDIExport.caxt";
        /// <summary>
        /// Holds the text as shown in the combo box, including the local prefix for user files, and
        /// not a full path; the change handler compares against it to skip an unchanged selection.
        /// </summary>
        private string m_DataDefinitionFile;
        private readonly IGAMLExportParameters m_GAMLExportParameters;
        /// <summary>
        /// Fixed once in the constructor; it selects *.caxt or *.cgxt files, whether a None entry
        /// exists, and the help topic.
        /// </summary>
        private readonly bool m_IsAnDI;

        private IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private FormBackgroundPanel formBackgroundPanel;
        private SimpleHelpManagerProvider simpleHelpManagerProvider;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private ButtonAdv buttonAdvCancel;
        private ButtonAdv buttonAdvOk;
        private FilenameFormulaControl filenameFormulaControl;
        private SelectChannelsControl selectChannelsControl;
        private System.Windows.Forms.Label labelDataDefinitionFile;
        private SeparatorLine separatorLineAdditionalData;
        private System.Windows.Forms.ComboBox comboBoxDataDefinitionFile;
        private System.Windows.Forms.ToolTip toolTipDataDefinitionFile;
        private SelectInjCondControl selectInjCondControl;

        #region Constructor

        /// <summary>
        /// private default constructor for win form designer only.
        /// </summary>
        private GAMLExportParametersForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public constructor
        /// sets up controls
        /// </summary>
        /// <param name="resultExportParameters"></param>
        /// <param name="injectionCollection"></param>
        public GAMLExportParametersForm(IGAMLExportParameters resultExportParameters, 
            IEnumerable<IInjection> injectionCollection) : this()
        {
            // All edits go to the object returned by Clone rather than to the passed-in reference.
            // If the clone is not an IGAMLExportParameters, the as-cast leaves this null.
            m_GAMLExportParameters = ((ICloneable)resultExportParameters).Clone() as IGAMLExportParameters;
            // The comparison is ordinal and case-sensitive, so only an extension of exactly "cdf"
            // turns on AnDI mode.
            m_IsAnDI = String.CompareOrdinal(resultExportParameters.FileExtension, "cdf") == 0;

            if (m_IsAnDI)
            {
                // Replaces the GAML help topic that InitializeComponent assigned to the form,
                // since this() has already run.
                simpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.RepDes_PrintExport_AnDIExportParameters);
            }

            // Turns the sequence into a list only when it is not one already, so the child control
            // gets a collection it can enumerate more than once.
            IEnumerable<IInjection> injections = injectionCollection as IList<IInjection> ?? injectionCollection.ToList();

            selectChannelsControl.Initialize(m_GAMLExportParameters);
            filenameFormulaControl.Initialize(m_GAMLExportParameters);
            SetDataDefinitionFileIndex();
            selectInjCondControl.InitializeSetupControl(m_GAMLExportParameters.SheetSetupCollection, injections);
            // Subscribed only after SetDataDefinitionFileIndex has set the initial text and index,
            // so that setup does not run validation or overwrite DataDefinitionFileName.
            comboBoxDataDefinitionFile.SelectedIndexChanged += OnDataDefinitionFileTextBoxChanged;
            // Cleared after all the child controls are initialized, so the dialog starts out
            // unmodified whatever that setup changed.
            m_GAMLExportParameters.IsModified = false;
        }

        /// <summary>
        /// Shows only the file name part of the stored path; when nothing is stored, it falls back
        /// to a single placeholder entry at index 0.
        /// </summary>
        private void SetDataDefinitionFileIndex()
        {
            if (m_GAMLExportParameters != null)
            {
                //Get the file name without the path.
                var dataDefinitionFilePath = Path.GetFileName(m_GAMLExportParameters.DataDefinitionFileName);
                m_DataDefinitionFile = dataDefinitionFilePath;
                comboBoxDataDefinitionFile.Text = m_DataDefinitionFile;
                UpdateToolTip(m_GAMLExportParameters.DataDefinitionFileName);
            }

            // The text is empty when no file name is stored. The list is still empty at this point
            // because it is only filled when the drop-down opens.
            if (string.IsNullOrEmpty(comboBoxDataDefinitionFile.Text))
            {
                if (comboBoxDataDefinitionFile.Items.Count == 0)
                {
                    // GAML gets the None resource entry, while AnDI gets the default
                    // AnDIExport.caxt, which is also recorded as the current file.
                    comboBoxDataDefinitionFile.Items.Add(!m_IsAnDI ? Resources.GAMLExportParametersForm_DataDefinitionFileNone : AnDIDataDefFile);
                    if (m_IsAnDI &&
                        m_GAMLExportParameters != null)
                    {
                        m_DataDefinitionFile = AnDIDataDefFile;
                    }
                }

                // Selecting index 0 here does not fire the change handler, because it is attached
                // later in the constructor.
                comboBoxDataDefinitionFile.SelectedIndex = 0;
            }
        }
        #endregion

        #region Properties

        public IGAMLExportParameters EditingObject
        {
            get { return m_GAMLExportParameters; }
        }

        /// <summary>
        /// Reconstructs the full path by prefixing it with the Exports subfolder
        /// of the user/install level folder where it was found.
        /// </summary>
        public string DataDefinitionFullFilename
        {
            get
            {
                // Example: with the local prefix P, the entry "P x.cgxt" has P removed to leave "
                // x.cgxt", which Trim turns into "x.cgxt" before it is joined to the user folder
                // and m_ExportsSubFolder. Any other entry resolves under InstallationPath\Exports.
                if (m_DataDefinitionFile.StartsWith(Resources.GAMLExportParametersForm_DataDefinitionFileLocal))
                {
                    string trimmedName = m_DataDefinitionFile.Remove(0, Resources.GAMLExportParametersForm_DataDefinitionFileLocal.Length);
                    trimmedName = trimmedName.Trim();
                    return Path.Combine(ApplicationFolders.GetProductDataFolder(DataSourceUserLevel.User), m_ExportsSubFolder, trimmedName);
                }
                return Path.Combine(ApplicationFolders.InstallationPath, InstalledExportsSubFolder, m_DataDefinitionFile);
            }
        }
        #endregion

        #region Dialog Controls Events

        /// <summary>
        /// Processes OK button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAdvOkClick(object sender, EventArgs e)
        {
            // ValidateChildren runs the Validating events of the child controls, and the dialog
            // closes only when all of them pass. The handler is unhooked first, so selection
            // events raised during closing cannot validate again or write to the parameters.
            if (ValidateChildren())
            {
                comboBoxDataDefinitionFile.SelectedIndexChanged -= OnDataDefinitionFileTextBoxChanged;
                DialogResult = DialogResult.OK;
                Close();                 
            }
        }

        /// <summary>
        /// Processes Cancel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAdvCancelClick(object sender, EventArgs e)
        {
            // Cancel leaves the clone as edited so far, but the caller receives
            // DialogResult.Cancel.
            comboBoxDataDefinitionFile.SelectedIndexChanged -= OnDataDefinitionFileTextBoxChanged;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Processes Help button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelpClicked(object sender, CancelEventArgs e)
        {
            // Setting Cancel stops the form's default help-cursor mode; the topic shown is the one
            // associated with the form, either the AnDI or the GAML topic.
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        /// <summary>
        ///  Repopulates the ComboBox with exports found in the installation path and 
        ///  user path individually. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxDataDefinitionFileDropDown(object sender, EventArgs e)
        {
            // The list is rebuilt each time the drop-down opens. For GAML, index 0 is always None,
            // and the change handler treats that index as meaning no file. For AnDI, index 0 is a
            // real file. Installed files are listed before user files.
            comboBoxDataDefinitionFile.Items.Clear();
            string fileExtensions;
            if (!m_IsAnDI)
            {
                comboBoxDataDefinitionFile.Items.Add(Resources.GAMLExportParametersForm_DataDefinitionFileNone);
                fileExtensions = "*.cgxt";
            }
            else
            {
                fileExtensions = "*.caxt";
            }

            string installationPath = ApplicationFolders.InstallationPath;
            string installExports = Path.Combine(installationPath, InstalledExportsSubFolder);
            PopulatecomboBoxDataDefinitionFile(installExports, fileExtensions, true);

            string userPath = ApplicationFolders.GetProductDataFolder(DataSourceUserLevel.User);
            string userExports = Path.Combine(userPath, m_ExportsSubFolder);
            PopulatecomboBoxDataDefinitionFile(userExports, fileExtensions, false);
        }

        /// <summary>
        /// Populates combobox Data Def File with data definition files
        /// </summary>
        /// <param name="exportsFolder"></param>
        /// <param name="searchPattern"></param>
        /// <param name="installed"></param>
        private void PopulatecomboBoxDataDefinitionFile(string exportsFolder, string searchPattern, Boolean installed)
        {
            // A missing folder adds nothing and raises no error.
            if (Directory.Exists(exportsFolder))
            {
                foreach (string foundFile in Directory.GetFiles(exportsFolder, searchPattern))
                {
                    string fileName = Path.GetFileName(foundFile);
                    if (fileName != null)
                    {
                        if (!installed)
                        {
                            // The prefix and space mark a user-level file;
                            // DataDefinitionFullFilename strips them again to choose the user
                            // folder.
                            fileName = Resources.GAMLExportParametersForm_DataDefinitionFileLocal + " " + fileName;
                        }

                        comboBoxDataDefinitionFile.Items.Add(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Adjusts contents of the ComboBox when the entry changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataDefinitionFileTextBoxChanged(object sender, EventArgs e)
        {
            // Picking the entry that is already current does nothing, because this text equals
            // m_DataDefinitionFile.
            if (String.CompareOrdinal(comboBoxDataDefinitionFile.Text, m_DataDefinitionFile) != 0)
            {
                // Clears the indicator from the previous choice before the new file is validated.
                errorProvider.SetError(comboBoxDataDefinitionFile, "");    //clear the error indicator
                m_DataDefinitionFile = comboBoxDataDefinitionFile.Text;
                string fullFilename = DataDefinitionFullFilename;

                // The short-circuit skips validation for the GAML None entry. When validation
                // fails, DataDefinitionFileName keeps its previous value and the error stays
                // visible, but the tooltip below still shows the new path.
                if ((!m_IsAnDI && comboBoxDataDefinitionFile.SelectedIndex == 0) || ValidateXmlFile(fullFilename))
                {
                    if (comboBoxDataDefinitionFile.SelectedIndex == 0 && !m_IsAnDI)
                    {
                        // An empty file name means that no data definition file is used.
                        m_GAMLExportParameters.DataDefinitionFileName = string.Empty;
                    }
                    else
                    {
                        m_GAMLExportParameters.DataDefinitionFileName = DataDefinitionFullFilename;
                    }
                }

                UpdateToolTip(DataDefinitionFullFilename);
            }
        }

        /// <summary>
        /// Updates the tooltip with the complete path for the selected file
        /// </summary>
        /// <param name="caption"></param>
        private void UpdateToolTip(string caption)
        {
            toolTipDataDefinitionFile.SetToolTip(comboBoxDataDefinitionFile, caption);
        }
        #endregion

        /// <summary>
        /// Validates the contents of a GAML Data Definition File against the GAML XML Schema
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <returns>Returns <c>true</c> if the schema validation succeeded</returns>
        private bool ValidateXmlFile(string xmlFile)
        {
            // Starts as true and becomes false on any validation event or on any exception while
            // the file is read.
            bool success = true;
            string installExports = Path.Combine(ApplicationFolders.InstallationPath, InstalledExportsSubFolder);

            string schemaFile = Path.Combine(installExports, ExportSchemaFile);
            XmlReaderSettings schemaSettings = new XmlReaderSettings();
            XmlReader schemaReader = XmlReader.Create(schemaFile, schemaSettings);
            // This read happens outside the try block below, so an exception raised while reading
            // the schema leaves this method instead of being reported through errorProvider.
            XmlSchema schema = XmlSchema.Read(schemaReader,
                                              delegate(object o, ValidationEventArgs ea)//neccessary so that exceptions during schema reado can be caught 
                                              { 
                                                throw ea.Exception;
                                              }
                                             );            
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(schema);
            XmlReaderSettings settings = new XmlReaderSettings
                {
                    ValidationType = ValidationType.Schema,
                    ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings,
                    Schemas = schemaSet
                };

            settings.ValidationEventHandler += delegate(object o, ValidationEventArgs ea) //define the validation event handler
                {
                    success = false;
                    string message;
                    // SetError replaces the previous text, so when there are several events only
                    // the last message stays visible.
                    if (ea.Severity == XmlSeverityType.Warning) 
                    {
                        message = string.Format("{0}{1}{2}", Resources.GAMLExportParametersForm_DataDefinitionFileWarning, Environment.NewLine, ea.Message);
                        errorProvider.SetError(comboBoxDataDefinitionFile, message);
                    }
                    else 
                    {
                        message = string.Format("{0}{1}{2}", Resources.GAMLExportParametersForm_DataDefinitionFileError, Environment.NewLine, ea.Message);
                        errorProvider.SetError(comboBoxDataDefinitionFile, message);
                    }
                };
            XmlReader xml = null;
            try   // read the xmlfile and initiate validation message passing
            {
                // Reading the document to its end is what drives validation. A missing file or
                // malformed XML throws here and is reported like a schema error.
                xml = XmlReader.Create(xmlFile, settings);
                while (xml.Read()) ;
            }
            catch (Exception e)
            {
                success = false;
                string message = string.Format("{0}{1}{2}", Resources.GAMLExportParametersForm_DataDefinitionFileError, Environment.NewLine, e.Message);
                errorProvider.SetError(comboBoxDataDefinitionFile, message);
            }
            finally
            {
                if (xml != null) xml.Close();
            }
            return success;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltips, the error provider, the help provider
            // and the background panel created in InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires DropDown, the OK and Cancel clicks and the Help button.
        /// Enter triggers OK through AcceptButton, and Escape triggers Cancel through CancelButton.
        /// EnableAllowFocusChange lets focus leave a control that fails validation, while
        /// ValidateChildren still blocks OK.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GAMLExportParametersForm));
            toolTip = new System.Windows.Forms.ToolTip(components);
            formBackgroundPanel = new FormBackgroundPanel(components);
            comboBoxDataDefinitionFile = new System.Windows.Forms.ComboBox();
            labelDataDefinitionFile = new System.Windows.Forms.Label();
            separatorLineAdditionalData = new SeparatorLine();
            buttonAdvCancel = new ButtonAdv();
            buttonAdvOk = new ButtonAdv();
            simpleHelpManagerProvider = new SimpleHelpManagerProvider(components);
            errorProvider = new System.Windows.Forms.ErrorProvider(components);
            toolTipDataDefinitionFile = new System.Windows.Forms.ToolTip(components);
            selectInjCondControl = new SelectInjCondControl();
            filenameFormulaControl = new FilenameFormulaControl();
            selectChannelsControl = new SelectChannelsControl();
            ((ISupportInitialize)formBackgroundPanel).BeginInit();
            formBackgroundPanel.SuspendLayout();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            // 
            // toolTip
            // 
            toolTip.AutomaticDelay = 100;
            toolTip.AutoPopDelay = 10000;
            toolTip.InitialDelay = 100;
            toolTip.IsBalloon = true;
            toolTip.ReshowDelay = 2000;
            // 
            // formBackgroundPanel
            // 
            simpleHelpManagerProvider.SetAssociatedHelpTopic(formBackgroundPanel, default(HelpTopicId));
            formBackgroundPanel.BackgroundColor = new BrushInfo(GradientStyle.BackwardDiagonal, Color.WhiteSmoke, Color.FromArgb(231, 243, 255));
            formBackgroundPanel.Border3DStyle = Border3DStyle.Etched;
            formBackgroundPanel.Controls.Add(selectInjCondControl);
            formBackgroundPanel.Controls.Add(comboBoxDataDefinitionFile);
            formBackgroundPanel.Controls.Add(labelDataDefinitionFile);
            formBackgroundPanel.Controls.Add(separatorLineAdditionalData);
            formBackgroundPanel.Controls.Add(filenameFormulaControl);
            formBackgroundPanel.Controls.Add(selectChannelsControl);
            formBackgroundPanel.Controls.Add(buttonAdvCancel);
            formBackgroundPanel.Controls.Add(buttonAdvOk);
            resources.ApplyResources(formBackgroundPanel, "formBackgroundPanel");
            formBackgroundPanel.Name = "formBackgroundPanel";
            formBackgroundPanel.Office2007ColorSchema = Office2007Theme.Default;
            // 
            // comboBoxDataDefinitionFile
            // 
            resources.ApplyResources(comboBoxDataDefinitionFile, "comboBoxDataDefinitionFile");
            simpleHelpManagerProvider.SetAssociatedHelpTopic(comboBoxDataDefinitionFile, default(HelpTopicId));
            comboBoxDataDefinitionFile.FormattingEnabled = true;
            comboBoxDataDefinitionFile.Name = "comboBoxDataDefinitionFile";
            comboBoxDataDefinitionFile.DropDown += ComboBoxDataDefinitionFileDropDown;
            // 
            // labelDataDefinitionFile
            // 
            simpleHelpManagerProvider.SetAssociatedHelpTopic(labelDataDefinitionFile, default(HelpTopicId));
            labelDataDefinitionFile.BackColor = Color.Transparent;
            resources.ApplyResources(labelDataDefinitionFile, "labelDataDefinitionFile");
            labelDataDefinitionFile.Name = "labelDataDefinitionFile";
            // 
            // separatorLineAdditionalData
            // 
            resources.ApplyResources(separatorLineAdditionalData, "separatorLineAdditionalData");
            simpleHelpManagerProvider.SetAssociatedHelpTopic(separatorLineAdditionalData, default(HelpTopicId));
            separatorLineAdditionalData.BackColor = Color.Transparent;
            separatorLineAdditionalData.Image = null;
            separatorLineAdditionalData.LineColor = Color.DimGray;
            separatorLineAdditionalData.Name = "separatorLineAdditionalData";
            separatorLineAdditionalData.TabStop = false;
            // 
            // buttonAdvCancel
            // 
            resources.ApplyResources(buttonAdvCancel, "buttonAdvCancel");
            buttonAdvCancel.Appearance = ButtonAppearance.Office2007;
            simpleHelpManagerProvider.SetAssociatedHelpTopic(buttonAdvCancel, default(HelpTopicId));
            buttonAdvCancel.DialogResult = DialogResult.Cancel;
            buttonAdvCancel.Name = "buttonAdvCancel";
            buttonAdvCancel.Click += ButtonAdvCancelClick;
            // 
            // buttonAdvOk
            // 
            resources.ApplyResources(buttonAdvOk, "buttonAdvOk");
            buttonAdvOk.Appearance = ButtonAppearance.Office2007;
            simpleHelpManagerProvider.SetAssociatedHelpTopic(buttonAdvOk, default(HelpTopicId));
            buttonAdvOk.Name = "buttonAdvOk";
            buttonAdvOk.Click += ButtonAdvOkClick;
            // 
            // errorProvider
            // 
            errorProvider.ContainerControl = this;
            // 
            // toolTipDataDefinitionFile
            // 
            toolTipDataDefinitionFile.AutomaticDelay = 100;
            toolTipDataDefinitionFile.AutoPopDelay = 10000;
            toolTipDataDefinitionFile.InitialDelay = 100;
            toolTipDataDefinitionFile.IsBalloon = true;
            toolTipDataDefinitionFile.ReshowDelay = 2000;
            // 
            // selectInjCondControl
            // 
            resources.ApplyResources(selectInjCondControl, "selectInjCondControl");
            simpleHelpManagerProvider.SetAssociatedHelpTopic(selectInjCondControl, default(HelpTopicId));
            selectInjCondControl.BackColor = Color.Transparent;
            selectInjCondControl.Injections = null;
            selectInjCondControl.Name = "selectInjCondControl";
            // 
            // filenameFormulaControl
            // 
            resources.ApplyResources(filenameFormulaControl, "filenameFormulaControl");
            simpleHelpManagerProvider.SetAssociatedHelpTopic(filenameFormulaControl, default(HelpTopicId));
            filenameFormulaControl.BackColor = Color.Transparent;
            filenameFormulaControl.Name = "filenameFormulaControl";
            // 
            // selectChannelsControl
            // 
            resources.ApplyResources(selectChannelsControl, "selectChannelsControl");
            simpleHelpManagerProvider.SetAssociatedHelpTopic(selectChannelsControl, default(HelpTopicId));
            selectChannelsControl.BackColor = Color.Transparent;
            selectChannelsControl.Name = "selectChannelsControl";
            // 
            // GAMLExportParametersForm
            // 
            AcceptButton = buttonAdvOk;
            simpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.RepDes_PrintExport_GAMLExportParameters);
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.EnableAllowFocusChange;
            CancelButton = buttonAdvCancel;
            Controls.Add(formBackgroundPanel);
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GAMLExportParametersForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            UseOffice2007SchemeBackColor = true;
            HelpButtonClicked += OnHelpClicked;
            ((ISupportInitialize)formBackgroundPanel).EndInit();
            formBackgroundPanel.ResumeLayout(false);
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
