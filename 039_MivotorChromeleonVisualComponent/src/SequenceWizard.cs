/*
 * Runs a modal wizard that collects instrument, injection, method and sequence settings through
 * page controls and then saves a new sequence item. The constructor builds three or four pages and
 * creates one SequenceWizardContext. It passes that context to every ISequenceWizardControl in the
 * control tree, so all pages read and write the same state. When a startup instrument is given,
 * ShowDialog first resolves its symbol table and inject device, and closes without showing if that
 * fails. Finish asks for a target location, then checks locks, privileges and title length inside
 * a new transaction before it fills a Sequence from the context and attaches it to the chosen
 * parent. Window bounds and group bar state are stored on closing and restored on construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Chromeleon.VisualComponents.Properties;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Version = System.Version;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// The form owns the wizard control, the shared context and the result URI; callers read
    /// SequenceUri after ShowDialog returns OK.
    /// </summary>
    public class SequenceWizard : Office2007Form
    {
        /// <summary>
        /// The final page; BuildWizardOrder sets it up, and OnWizardControlNext compares the
        /// selected page against it to rearrange the buttons.
        /// </summary>
        private WizardControlPage m_LastPage;
        /// <summary>
        /// The first page in the built order; ShowDialog selects it each time the dialog is shown.
        /// It is the instrument page only when no startup instrument was passed.
        /// </summary>
        private WizardControlPage m_StartPage;
        /// <summary>
        /// The single state object shared by all page controls and read by the Finish handler to
        /// build the sequence.
        /// </summary>
        private readonly SequenceWizardContext m_WizardContext;
        /// <summary>
        /// Stays null until a Finish run reaches the end of its transaction, so a cancelled or
        /// failed wizard leaves SequenceUri null.
        /// </summary>
        private Uri m_SequenceUri;
        private readonly HelpManager m_HelpManager;
        /// <summary>
        /// When set, the instrument selection page is left out and ShowDialog validates this
        /// instrument before the form appears.
        /// </summary>
        private readonly IInstrument m_StartUpInstrument;
        public const string SequenceWizardViewSettingName = "ViewSettings";
        /// <summary>
        /// Title length limit used when the target data source schema is older than
        /// m_NewDescriptionLengthVersion.
        /// </summary>
        private const int MaxSequenceDescriptionLengthOld = 255;
        /// <summary>
        /// Title length limit for schemas at or above m_NewDescriptionLengthVersion.
        /// </summary>
        private const int MaxSequenceDescriptionLengthNew = 1024;

        /// <summary>
        /// Schema version from which titles may use the longer limit; the Finish handler compares
        /// the parent's present schema version against it.
        /// </summary>
        private readonly Version m_NewDescriptionLengthVersion = new Version(7, 2, 0, 3469);

        public SequenceWizard() : this((IFolder)null)
        {
        }

        public SequenceWizard(IFolder initialFolder) : this(initialFolder, null)
        {
        }

        /// <summary>
        /// Step order matters: pages must exist before ApplyRunContext walks the control tree, and
        /// the view settings are written into the context before any page control's Initialize
        /// receives it.
        /// </summary>
        public SequenceWizard(IFolder initialFolder, IInstrument startupInstrument)
        {
            InitializeComponent();
            m_HelpManager = new HelpManager();
            // These two lines override the FixedSingle border and ActiveBorder color set by
            // InitializeComponent, so they must stay after it.
            m_BannerPicture.BorderStyle = BorderStyle.None;
            m_WizardContainer.BackColor = SystemColors.Control;

            m_StartUpInstrument = startupInstrument;
            BuildWizardOrder();
            m_WizardContext = new SequenceWizardContext(m_WizardControl, initialFolder);
            ApplyViewSettings(m_WizardContext);
            ApplyRunContext(this, m_WizardContext);
        }

        /// <summary>
        /// Parameterless overload that routes through the owner-taking ShowDialog, so the startup
        /// instrument check also runs here.
        /// </summary>
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        /// <summary>
        /// Returns Cancel without showing the form when the startup instrument cannot be resolved.
        /// Otherwise it resets the selection to m_StartPage and returns whatever the modal loop
        /// produces.
        /// </summary>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            var result = DialogResult.Cancel;
            if (m_StartUpInstrument != null && !TryInstrument(m_StartUpInstrument, owner))
            {
                Close();
            }
            else
            {
                m_WizardControl.SelectedWizardPage = m_StartPage;
                result = base.ShowDialog(owner);
            }
            return result;
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        private void ApplyViewSettings(ISequenceWizardContext context)
        {
            ViewSettings viewSettings;
            if (CmConfiguration.TryReadUserSetting("SequenceWizardSection", SequenceWizardViewSettingName,
                out viewSettings))
            {
                // Layout is suspended so the bounds change and size change apply together when
                // ResumeLayout runs.
                SuspendLayout();
                var desktopBounds = new Rectangle(viewSettings.Location, viewSettings.WindowSize);

                // Set controls state properties
                context.GroupBarSplitterWidth = viewSettings.GroupBarSplitterWidth;
                context.GroupBarCollapsed = viewSettings.GroupBarCollapsed;

                // If not visible, set default App manager position
                if (IsVisibleOnAnyScreen(desktopBounds))
                {
                    StartPosition = FormStartPosition.Manual;
                    DesktopBounds = desktopBounds;
                }
                else
                {
                    StartPosition = FormStartPosition.WindowsDefaultLocation;
                    Size = viewSettings.WindowSize;
                }
                ResumeLayout(true);
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        private static bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            // The form is visible on a screen if on any screen the position of the application is visible
            foreach (var screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Opens the help topic of the first ISequenceWizardControl found directly on the selected
        /// page. When no page is selected or the page holds no such control, nothing is shown.
        /// </summary>
        private void CallHelp()
        {
            if (m_WizardControl.SelectedPage != null)
            {
                var selectedPage = m_WizardControl.SelectedPage;
                foreach (Control ctrl in selectedPage.Controls)
                {
                    var control = ctrl as ISequenceWizardControl;
                    if (control != null)
                    {
                        m_HelpManager.DisplayTopicId(this, control.HelpId);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the page list in code and links it. With a startup instrument there are three
        /// pages (inject, method, sequence); without one there are four, starting with instrument
        /// selection.
        /// </summary>
        private void BuildWizardOrder()
        {
            // Remove pages form designer
            foreach (WizardControlPage page in m_WizardControl.WizardPages)
            {
                m_WizardControl.RemovePage(page);
            }
            // Add pages according to Sequence Wizard specification:
            // 1. Instrument Selection
            // 2. Injection Configuration
            // 3. Method Configuration
            // 4. Sequence Configuration
            WizardControlPage page1 = null;
            // The instrument page is skipped when a startup instrument was passed, because
            // ShowDialog resolves that instrument itself.
            if (m_StartUpInstrument == null)
            {
                page1 = new WizardControlPage();
                page1.Controls.Add(new InstrumentSelection());
                page1.HelpVisible = false;
                m_WizardControl.AddPage(page1);
            }

            page1 = new WizardControlPage();
            page1.Controls.Add(new InjectConfiguration());
            page1.HelpVisible = false;
            m_WizardControl.AddPage(page1);

            page1 = new WizardControlPage();
            page1.Controls.Add(new MethodConfiguration());
            page1.HelpVisible = false;
            m_WizardControl.AddPage(page1);

            page1 = new WizardControlPage();
            page1.Controls.Add(new SequenceConfiguration());
            page1.HelpVisible = false;
            m_WizardControl.AddPage(page1);

            // Links each page to its neighbours. With four pages, page 0 gets only a next link,
            // page 3 only a previous link, and pages 1 and 2 get both.
            var pages = m_WizardControl.WizardPages.ToList();
            int i;
            for (i = 0; i < pages.Count; i++)
            {
                var page = pages[i];
                if (i - 1 >= 0)
                {
                    page.PreviousPage = pages[i - 1];
                }
                if (i + 1 < pages.Count)
                {
                    page.NextPage = pages[i + 1];
                }
            }

            m_StartPage = pages[0];
            // The first page hides Back, and the last page hides Next and shows Finish rather than
            // having Cancel replace it.
            m_StartPage.BackVisible = false;
            m_LastPage = pages.Last();
            m_LastPage.CancelOverFinish = false;
            m_LastPage.NextVisible = false;

            // Places Back, Next and Cancel in grid columns 0, 1 and 2; OnWizardControlNext later
            // puts Finish in column 1.
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.BackButton).GridPosX = 0;
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.NextButton).GridPosX = 1;
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.CancelButton).GridPosX = 2;
        }

        /// <summary>
        /// Holds the last factor WinForms scaled this form by (1,1 until then), so that
        /// ApplyRunContext can scale the page controls the same way.
        /// </summary>
        private SizeF m_ScaleFactor = new SizeF(1.0f, 1.0f);
        /// <summary>
        /// Records the scaling factor after the base scaling has run; ApplyRunContext reads it.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            m_ScaleFactor = factor;
        }
        
        /// <summary>
        /// Walks the whole control tree depth first. Each ISequenceWizardControl is scaled by
        /// m_ScaleFactor and then initialized with the shared context. Its children are visited as
        /// well, so nested wizard controls are initialized too.
        /// </summary>
        private void ApplyRunContext(Control ctrl, ISequenceWizardContext context)
        {
            var control = ctrl as ISequenceWizardControl;
            if (control != null)
            {
                ctrl.Scale(m_ScaleFactor);
                control.Initialize(context);
            }
            foreach (Control subControl in ctrl.Controls)
            {
                ApplyRunContext(subControl, context);
            }
        }

        /// <summary>
        /// Returns true only if a symbol table is obtained and an inject device choice is accepted.
        /// When the instrument has no symbol table, a connection dialog is opened that may work
        /// offline; a Cancel result from that dialog counts as failure. The context's Instrument is
        /// set before the symbol table check, so it stays set even if that check fails.
        /// </summary>
        private bool TryInstrument(IInstrument instrument, IWin32Window owner)
        {
            var accepted = false;
            if (instrument.SymbolTable != null)
            {
                m_WizardContext.Instrument = instrument;
                accepted = CheckSymbolTable(instrument.SymbolTable.XmlSymbolTable, owner);
            }
            else
            {
                using (var connectionDialog = new InstrumentConnectionProgressDialog())
                {
                    connectionDialog.AllowWorkOffline = true;
                    if (DialogResult.Cancel != connectionDialog.Connect(owner,
                            InstrumentUri.PublishedTransportUriFromApplicationUri(instrument.ApplicationUri),
                            ConnectionRequirements.SymbolTableRead))
                    {
                        m_WizardContext.Instrument = instrument;
                        accepted = CheckSymbolTable(connectionDialog.XmlSymbolTable, owner);
                    }
                    else
                    {
                        // got connectionDialog cancel without connection -> can't connect -> close the sequence wizard
                        m_WizardContext.Log.Error("Can't connect to the instrument - so we have to close the wizard");
                    }
                }
            }
            return accepted;
        }

        /// <summary>
        /// Stores the root of an offline symbol table copy in the context, which ApplyInjectDevice
        /// reads next. It returns false for a null table or when no inject device choice is
        /// accepted.
        /// </summary>
        private bool CheckSymbolTable(IXmlSymbolTable xmlSymbolTable, IWin32Window owner)
        {
            if (xmlSymbolTable != null)
            {
                m_WizardContext.SymbolTableSnapshot =
                    xmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;
                if (ApplyInjectDevice(owner))
                {
                    return true;
                }
                m_WizardContext.Log.Info("No inject device selected");
            }
            else
            {
                m_WizardContext.Log.Error("null symbol table");
            }
            return false;
        }

        /// <summary>
        /// Selects an inject device.
        /// </summary>
        /// <param name="owner">The owner for the MessageBox.</param>
        /// <returns><c>true</c> if the InjectDevice was set; <c>false</c> if set to null or the user canceled the dialog.</returns>
        private bool ApplyInjectDevice(IWin32Window owner)
        {
            // Three cases: with no inject devices the device is cleared and true is returned; with
            // one device it is chosen without asking; with several a selection dialog is shown,
            // and any result other than OK returns false.
            if (m_WizardContext != null && m_WizardContext.SymbolTableSnapshot != null)
            {
                var availableInjectDevices = DeviceHelper.GetInjectDevices(m_WizardContext.SymbolTableSnapshot);
                if (availableInjectDevices.Count() > 0)
                {
                    if (availableInjectDevices.Count() == 1)
                    {
                        m_WizardContext.InjectDevice = availableInjectDevices.First();
                        return true;
                    }
                    using (var injectDeviceSelector =
                        new InjectDeviceSelection(availableInjectDevices.ToList()))
                    {
                        if (injectDeviceSelector.ShowDialog(owner) == DialogResult.OK)
                        {
                            m_WizardContext.InjectDevice = injectDeviceSelector.SelectedInjectDevice;
                            return true;
                        }
                    }
                }
                else
                {
                    m_WizardContext.Log.Info("No inject device available");
                    m_WizardContext.InjectDevice = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing for a null method. Under the UseLatest global policy the copied processing
        /// method is moved to the latest algorithm version.
        /// </summary>
        private void UpdateAlgorithmVersion(IProcessingMethod method)
        {
            if (method == null)
            {
                return;
            }

            // Only the UseLatest policy changes the method. Every other policy
            // leaves it as copied.
            switch (LogonData.GlobalPolicies.AlgorithmVersion_CreateSequenceViaWizard)
            {
                case AlgorithmVersionResult.UseLatest:
                    {
                        method.ApplyLatestAlgorithmVersion();
                    }
                    break;

            }
        }


        /// <summary>
        /// Set only after a successful Finish; it is null after Cancel or a failed save.
        /// </summary>
        public Uri SequenceUri
        {
            get { return m_SequenceUri; }
        }

        /// <summary>
        /// Stores the current location, size and group bar state every time the form closes,
        /// including on Cancel. They are written before the base call, so they are stored even if a
        /// Closing handler cancels the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var viewSettings = new ViewSettings();
            viewSettings.Location = Location;
            viewSettings.WindowSize = Size;
            if (m_WizardContext != null)
            {
                // save the state of the expanded / collapsed group bar pane and the bar splitter size
                viewSettings.GroupBarCollapsed = m_WizardContext.GroupBarCollapsed;
                viewSettings.GroupBarSplitterWidth = m_WizardContext.GroupBarSplitterWidth;
            }

            CmConfiguration.TryWriteUserSetting("SequenceWizardSection", SequenceWizardViewSettingName,
                viewSettings);
            base.OnClosing(e);
        }

        /// <summary>
        /// Handles F1 and context help by showing the current page's topic instead of the default
        /// WinForms help popup.
        /// </summary>
        private void OnSequenceWizardHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // suppress the popup at the right position from winforms
            hlpevent.Handled = true;
            CallHelp();
        }

        /// <summary>
        /// Handles the title bar help button the same way as F1.
        /// </summary>
        private void OnSequenceWizardHelpButtonClicked(object sender, CancelEventArgs e)
        {
            // suppress the OnkeyHelp call to the OS
            e.Cancel = true;
            CallHelp();
        }

        /// <summary>
        /// Closes with Cancel and leaves SequenceUri null.
        /// </summary>
        private void OnWizardControlCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// When Next fires while the last page is selected, the button tab order becomes Back,
        /// Finish, Cancel. Finish moves to column 1 and takes focus, so pressing Enter finishes the
        /// wizard.
        /// </summary>
        private void OnWizardControlNext(object sender, EventArgs e)
        {
            if (m_WizardControl.SelectedPage == m_LastPage)
            {
                m_WizardControl.BackButton.TabIndex = 50;
                m_WizardControl.FinishButton.TabIndex = 51;
                m_WizardControl.CancelButton.TabIndex = 52;
                m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.BackButton).GridPosX = 0;
                m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.FinishButton).GridPosX = 1;
                m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.CancelButton).GridPosX = 2;
                m_WizardControl.FinishButton.Focus();
            }
        }

        /// <summary>
        /// Saves the wizard result as a sequence. The steps are: pick a location, flush the cache,
        /// then inside a new transaction check locks and privileges and validate the title length.
        /// It then deletes any item being overwritten, builds the Sequence from the context and
        /// attaches it to the parent. Every early return inside the transaction leaves without
        /// Complete, so work enlisted in the scope rolls back and the wizard stays open. Any
        /// exception is reported and logged and the form stays open; the picker is always disposed.
        /// </summary>
        private void OnWizardControlFinish(object sender, EventArgs e)
        {
            ObjectPickerDialog objDlg = null;
            try
            {
                objDlg = new ObjectPickerDialog
                {
                    OverwritePrompt = true,
                    Title = Resources.PickerSaveSequenceTitle,
                    PickButtonText = Resources.PickerSaveSequenceButton
                };
                objDlg.AddFilter(ItemTypeId.Sequence);
                objDlg.PickMode = PickMode.PickLocation;

                // The picker's starting location comes from the startup folder first. Otherwise it
                // comes from the template's sequence location, but only if that location exists; a
                // failed existence check is logged and the picker keeps its default.
                objDlg.InstrumentUri = m_WizardContext.InstrumentUri;
                if (m_WizardContext.StartUpFolder != null)
                {
                    objDlg.InitialUrl = m_WizardContext.StartUpFolder.Url;
                }
                else if (m_WizardContext.ConfigurationTemplate != null &&
                         m_WizardContext.ConfigurationTemplate.SequenceLocation.Length > 0)
                {
                    // check if the sequence location exists
                    try
                    {
                        if (ItemCache.Exists(new Uri(m_WizardContext.ConfigurationTemplate.SequenceLocation)))
                        {
                            objDlg.InitialUrl = new Uri(m_WizardContext.ConfigurationTemplate.SequenceLocation);
                        }
                    }
                    catch (DataException ex)
                    {
                        m_WizardContext.Log.Error("Error during data item exists check", ex);
                    }
                }

                if (objDlg.ShowDialog() == DialogResult.OK)
                {
                    // The cache is flushed and pending messages are pumped so that the picker
                    // closes and earlier changes are written before the transaction starts.
                    ItemCache.Flush();
                    Application.DoEvents();
                    var seqUri = objDlg.SelectedUrls.First();
                    using (var animator = new AutoProgressAnimator(this,
                        Resources.GeneratingNewSequenceProgressAnimatorMessage))
                    {
                        // Reports a fixed 0 of 1 progress, so the animator shows activity rather
                        // than a real percentage.
                        animator.OnProgress(0, 1);

                        // RequiresNew keeps this work apart from any surrounding transaction.
                        // TimeSpan.MaxValue requests no scope timeout, though the transaction
                        // system's own maximum still applies.
                        using (var transaction = new TransactionScope(
                            TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                        {
                            // add sequence to sequence create via wizard check
                            Sequence seq = new Sequence();

                            // check privilege on parent
                            IParentItem parentItem;
                            try
                            {
                                // The parent is reloaded so that its lock state is current. A
                                // locked parent or a missing CreateSequenceViaWizard privilege
                                // stops the save before anything is changed.
                                parentItem = ItemCache.GetOrCreateItem(objDlg.SelectedParentUrl) as IParentItem;
                                parentItem.Reload();
                                if (parentItem.Locked)
                                {
                                    MessageBox.Show(this, Resources.ParentLocked,
                                        Resources.SequenceCreationFailedCaption,
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return;
                                }
                                AccessCheck.CheckPrivilege(parentItem, "CreateSequenceViaWizard");
                            }
                            catch (MissingPrivilegeException ex)
                            {
                                MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
                                return;
                            }

                            // If an item already exists at the chosen URL, overwriting it also
                            // needs DeleteSequence, so both privileges go to AuthorizeAndComment
                            // together.
                            IDataItem dataItem = null;
                            ItemCache.TryGetItem(seqUri, out dataItem);
                            var changePrivileges = new List<string>() { "CreateSequenceViaWizard" };
                            if (dataItem != null)
                            {
                                changePrivileges.Add("DeleteSequence");
                            }

                            var privilegeResult = ContainedObjectsHelper.AuthorizeAndComment(parentItem, changePrivileges, null);
                            if (!privilegeResult.IsAuthorized)
                                return;

                            // A comment the user entered during authorization is attached to the
                            // ambient transaction created by the scope above.
                            if (!string.IsNullOrEmpty(privilegeResult.Comment))
                                TransactionHelper.SetTransactionComment(Transaction.Current, privilegeResult.Comment);

                            // check whether we can store the sequence title to the user selected folder
                            var versionCompareResult = parentItem.DataSource.PresentSchemaVersion.CompareTo(m_NewDescriptionLengthVersion);
                            if (versionCompareResult < 0 && m_WizardContext.SequenceTitle.Length > MaxSequenceDescriptionLengthOld)
                            {
                                var title = string.Format(Resources.TitleTooLong,MaxSequenceDescriptionLengthOld);
                                MessageBox.Show(this, title,
                                    Resources.SequenceCreationFailedCaption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }
                            else if (m_WizardContext.SequenceTitle.Length > MaxSequenceDescriptionLengthNew)
                            {
                                var title = string.Format(Resources.TitleTooLong, MaxSequenceDescriptionLengthNew);
                                MessageBox.Show(this, title,
                                    Resources.SequenceCreationFailedCaption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }

                            // These flags must be computed before dataItem.Delete, because they
                            // compare the selected objects' Parent with the item about to be
                            // removed.
                            var reportDefinitionOwnedByParent = false;
                            var dataPresentationOwnedByParent = false;
                            if (dataItem != null)
                            {
                                // Check IReportDefinition
                                if (m_WizardContext.ReportDefinition != null && m_WizardContext.ReportDefinition.Parent == dataItem)
                                {
                                    reportDefinitionOwnedByParent = true;
                                }
                                // check IDataPresentationLayout
                                if (m_WizardContext.DataPresentationLayout != null && m_WizardContext.DataPresentationLayout.Parent == dataItem)
                                {
                                    dataPresentationOwnedByParent = true;
                                }

                                // The existing item is reloaded for a current lock state. It is
                                // deleted only if it is unlocked and DeleteSequence is granted on
                                // the item itself.
                                dataItem.Reload();
                                if (dataItem.Locked)
                                {
                                    MessageBox.Show(this, Resources.OverwriteItemLocked,
                                        Resources.SequenceCreationFailedCaption,
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return;
                                }
                                try
                                {
                                    AccessCheck.CheckPrivilege(dataItem, "DeleteSequence");
                                }
                                catch (MissingPrivilegeException ex)
                                {
                                    MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
                                    return;
                                }
                                dataItem.Delete();
                            }

                            // The sequence name is the last URL segment, unescaped and without its
                            // extension; for example, "My%20Run" becomes "My Run".
                            string seqName = seqUri.Segments.Last();
                            seqName = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(seqName));

                            // Runs only when an inject device was chosen and the new sequence has
                            // an InjectVolume field with a matching type definition.
                            if (m_WizardContext.InjectDevice != null && seq.Injections.Fields.Contains("InjectVolume"))
                            {
                                var iField = seq.Injections.Fields["InjectVolume"];
                                if (iField.TypeDefinitionCollection.ContainsKey("InjectVolume"))
                                {
                                    // First update the inject volume type in the type definition collection
                                    // to now reflect the upper value of the new inject device range. Furthermore
                                    // set the default to the injection valve load volume. The user can re-enable the default
                                    // value.
                                    ContainedObjectsHelper.UpdateInjectVolumeType(m_WizardContext.SymbolTableSnapshot, iField);
                                    // If the device exposes a numeric inject volume property, its
                                    // default becomes the default of the field's InjectVolume
                                    // type.
                                    var injectVolumeProperty = GenericSampler.GetInjectVolumeProperty(
                                        m_WizardContext.InjectDevice);
                                    if (injectVolumeProperty != null)
                                    {
                                        var typeNumeric =
                                            injectVolumeProperty.ValueType as ITypeNumeric;
                                        if (typeNumeric != null)
                                        {
                                            var typeinjectVolume = iField.TypeDefinitionCollection["InjectVolume"] as TypeNumeric;
                                            // set the default to the load volume of the inject device
                                            typeinjectVolume.Default = typeNumeric.Default;
                                        }
                                    }
                                }
                            }

                            // ------------------------------------
                            // help to store the items properly, so they will be seen in the file info control
                            seq.DesignatedSignatureStates = SignatureStatus.SubmittedReviewedApproved;
                            // The sample list is applied before the instrument, channel, title and
                            // name are set on the sequence.
                            m_WizardContext.ApplySampleList(seq, false);
                            seq.InstrumentUri = m_WizardContext.Instrument.ApplicationUri;
                            seq.PreferredChannel = m_WizardContext.PreferredChannel;
                            seq.Title = m_WizardContext.SequenceTitle;
                            seq.Name = seqName;
                            //Ase specific style layouts
                            if ((m_WizardContext.SymbolTableSnapshot != null)
                                && AseInstrumentHelper.IsAseModel(m_WizardContext.SymbolTableSnapshot)
                                && !string.IsNullOrEmpty(AseInstrumentHelper.SequenceLayout))
                            {
                                seq.TableLayoutIsDefault = false;
                                seq.TableLayout = AseInstrumentHelper.SequenceLayout;
                            }

                            // Existing instrument methods are cleared first, so the sequence holds
                            // only the copy of the chosen method.
                            if (m_WizardContext.InstrumentMethod != null)
                            {
                                seq.InstrumentMethods.Clear();
                                m_WizardContext.InstrumentMethod.CopyTo(seq);
                            }
                            if (m_WizardContext.ProcessingMethod != null)
                            {
                                seq.ProcessingMethods.Clear();
                                // Spectral libraries, fixed injection sync and the algorithm
                                // version update run only if the copied object is an
                                // IProcessingMethod. A failed sync is only logged and does not
                                // stop the save.
                                var copiedMethod = m_WizardContext.ProcessingMethod.CopyTo(seq) as IProcessingMethod;
                                if (copiedMethod != null)
                                {
                                    // Copy selected project spectral libraries to sequence parent
                                    foreach (var spectralLibrary in m_WizardContext.SpectralLibraries)
                                    {
                                        spectralLibrary.CopyTo(seq);
                                    }

                                    if (copiedMethod.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
                                    {
                                        var result = copiedMethod.SynchronizeFixedInjections();
                                        if (!result.Successful)
                                        {
                                            m_WizardContext.Log.Info("Failed to synchronize fixed injections" + result.ErrorMessage);
                                        }
                                        else
                                        {
                                            m_WizardContext.Log.Info("Fixed injection synchronization successful");
                                        }
                                    }
                                    else
                                    {
                                        m_WizardContext.Log.Info("Fixed injection synchronization not necessary because of the calibration mode");
                                    }

                                    UpdateAlgorithmVersion(copiedMethod);
                                }
                                else
                                {
                                    m_WizardContext.Log.Error("Failed to copy the processing method.");
                                }
                            }
                            // in case no report definition is selected the newly created sequence will always use the default
                            // report definition
                            if (m_WizardContext.ReportDefinition != null)
                            {
                                // The report definition is either linked by its absolute URI or
                                // copied into the sequence. A definition owned by the overwritten
                                // item is always copied.
                                seq.ReportDefinitions.Clear();
                                // linking a report definition is only possible if the report definition
                                // is not inside the sequence item we are going to overwrite instead of creating a new one
                                if (m_WizardContext.SaveReportDefinitionLink && !reportDefinitionOwnedByParent)
                                {
                                    seq.PreferredReportDefinitionName =
                                        m_WizardContext.ReportDefinition.Url.AbsoluteUri;
                                }
                                else
                                {
                                    m_WizardContext.ReportDefinition.CopyTo(seq);
                                }
                            }

                            // in case no DataPresentationLayout is selected the newly
                            // created sequence will always use the default
                            // DataPresentationLayout
                            if (m_WizardContext.DataPresentationLayout != null)
                            {
                                // The data presentation layout follows the same choice between
                                // link and copy as the report definition.
                                seq.DataPresentationLayouts.Clear();
                                // linking a DataPresentationLayout is only possible
                                // if the DataPresentationLayout is not inside the
                                // sequence item we are going to overwrite instead
                                // of creating a new one
                                if (m_WizardContext.SaveDataPresentationLayoutLink &&
                                    !dataPresentationOwnedByParent)
                                {
                                    seq.PreferredDataPresentationLayoutName =
                                        m_WizardContext.DataPresentationLayout.Url.AbsoluteUri;
                                }
                                else
                                {
                                    m_WizardContext.DataPresentationLayout.CopyTo(seq);
                                }
                            }
                            // Each injection gets the chosen method names where a method was
                            // selected, and a dilution factor, weight and ISTD amount of 1.
                            foreach (Injection injection in seq.Injections)
                            {
                                if (m_WizardContext.InstrumentMethod != null)
                                {
                                    injection.InstrumentMethodName.Value =
                                        m_WizardContext.InstrumentMethod.Name;
                                }
                                if (m_WizardContext.ProcessingMethod != null)
                                {
                                    injection.ProcessingMethodName.Value =
                                        m_WizardContext.ProcessingMethod.Name;
                                }
                                injection.DilutionFactor.Value = 1;
                                injection.Weight.Value = 1;
                                injection.IstdAmount.Value = 1;
                            }
                            // Stores the parent URL in the context, so the SaveConfiguration call
                            // after the transaction can persist it.
                            m_WizardContext.SequenceLocation = parentItem.Url.ToString();

                            // Builds the final item URL: the "chrom" scheme, the parent's host,
                            // and the parent's path plus the file name taken from the new
                            // sequence's URL.
                            var seqItemUrl =
                                new UriBuilder("chrom", parentItem.Url.Host)
                                {
                                    Path =
                                        $"{parentItem.Url.AbsolutePath}/{Path.GetFileName(seq.Url.AbsolutePath)}"
                                };

                            // check if the item already exists
                            // this has to be done because some users do not know that they only have to
                            // enter a sequence name to save a sequence to an existing folder (e.g. Data)
                            // chances are that the selected name is the same as the folder and --> bang!
                            ItemCache.Reload(seqItemUrl.Uri);
                            // A failed existence check is logged and the save continues; only a
                            // confirmed existing item stops it.
                            try
                            {
                                if (ItemCache.Exists(seqItemUrl.Uri))
                                {
                                    MessageBox.Show(
                                        Resources.SequenceAlreadyExists,
                                        Resources.SequenceAlreadyExistsCaption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                                    return;
                                }
                            }
                            catch (DataException ex)
                            {
                                m_WizardContext.Log.Error("Error during data item exists check", ex);
                            }

                            // Setting Parent attaches the sequence. Its URL is recorded before
                            // Complete, so SequenceUri always points to the committed item.
                            seq.Parent = parentItem;
                            m_SequenceUri = seq.Url;
                            transaction.Complete();
                        }
                    }

                    // The configuration is saved and the cache cleared only after the transaction
                    // scope has been disposed, and only on the success path.
                    m_WizardContext.SaveConfiguration();
                    m_WizardContext.ClearCache();

                    DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures are both shown to the user with this form as owner and written to the
                // wizard log. DialogResult is not set, so the form stays open.
                ChromeleonExceptionHandler.ReportError(ex, this, Resources.SequenceCreationFailed);
                m_WizardContext.Log.Error("Sequence Creation Failed", ex);
            }
            finally
            {
                if (objDlg != null)
                    objDlg.Dispose();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceWizard));
            this.m_WizardControl = new Syncfusion.Windows.Forms.Tools.WizardControl();
            this.m_BannerPicture = new System.Windows.Forms.PictureBox();
            this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_WizardContainer = new Syncfusion.Windows.Forms.Tools.WizardContainer();
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).BeginInit();
            this.m_WizardControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_BannerPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).BeginInit();
            this.gradientPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_WizardControl
            // 
            this.m_WizardControl.AutoLayoutBanner = false;
            this.m_WizardControl.AutoLayoutTitle = false;
            this.m_WizardControl.BackButton.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.BackButton.Anchor"));
            this.m_WizardControl.BackButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Standard;
            this.m_WizardControl.BackButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.BackButton.Location")));
            this.m_WizardControl.BackButton.Name = "backButton";
            this.m_WizardControl.BackButton.Text = resources.GetString("m_WizardControl.BackButton.Text");
            this.m_WizardControl.BackButtonCausesValidation = false;
            this.m_WizardControl.BackColor = System.Drawing.Color.White;
            this.m_WizardControl.Banner = this.m_BannerPicture;
            this.m_WizardControl.BannerPanel = this.gradientPanel1;
            this.m_WizardControl.CancelButton.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.CancelButton.Anchor"));
            this.m_WizardControl.CancelButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Standard;
            this.m_WizardControl.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_WizardControl.CancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.CancelButton.Location")));
            this.m_WizardControl.CancelButton.Name = "cancelButton";
            this.m_WizardControl.CancelButton.Text = resources.GetString("m_WizardControl.CancelButton.Text");
            this.m_WizardControl.Controls.Add(this.m_WizardContainer);
            this.m_WizardControl.Controls.Add(this.gradientPanel1);
            this.m_WizardControl.Description = this.label2;
            resources.ApplyResources(this.m_WizardControl, "m_WizardControl");
            this.m_WizardControl.FinishButton.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.FinishButton.Anchor"));
            this.m_WizardControl.FinishButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Standard;
            this.m_WizardControl.FinishButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.FinishButton.Location")));
            this.m_WizardControl.FinishButton.Name = "finishButton";
            this.m_WizardControl.FinishButton.Text = resources.GetString("m_WizardControl.FinishButton.Text");
            this.m_WizardControl.GridBagLayout.ContainerControl = this.m_WizardControl;
            this.m_WizardControl.HelpButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Standard;
            this.m_WizardControl.HelpButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.HelpButton.Location")));
            this.m_WizardControl.HelpButton.Name = "helpButton";
            this.m_WizardControl.HelpButton.Text = resources.GetString("m_WizardControl.HelpButton.Text");
            this.m_WizardControl.Name = "m_WizardControl";
            this.m_WizardControl.NextButton.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.NextButton.Anchor"));
            this.m_WizardControl.NextButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Standard;
            this.m_WizardControl.NextButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.NextButton.Location")));
            this.m_WizardControl.NextButton.Name = "nextButton";
            this.m_WizardControl.NextButton.Text = resources.GetString("m_WizardControl.NextButton.Text");
            this.m_WizardControl.SelectedWizardPage = null;
            this.m_WizardControl.Title = this.label1;
            this.m_WizardControl.WizardPageContainer = this.m_WizardContainer;
            this.m_WizardControl.WizardPages = new Syncfusion.Windows.Forms.Tools.WizardControlPage[0];
            this.m_WizardControl.Finish += new System.EventHandler(this.OnWizardControlFinish);
            this.m_WizardControl.Cancel += new System.EventHandler(this.OnWizardControlCancel);
            this.m_WizardControl.Next += new System.EventHandler(this.OnWizardControlNext);
            // 
            // m_BannerPicture
            // 
            resources.ApplyResources(this.m_BannerPicture, "m_BannerPicture");
            this.m_BannerPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_BannerPicture.Image = global::Mivotor.Chromeleon.VisualComponents.Properties.Resources.Sequence_32x32;
            this.m_BannerPicture.Name = "m_BannerPicture";
            this.m_BannerPicture.TabStop = false;
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BackColor = System.Drawing.Color.White;
            this.gradientPanel1.Controls.Add(this.m_BannerPicture);
            this.gradientPanel1.Controls.Add(this.label1);
            this.gradientPanel1.Controls.Add(this.label2);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_WizardContainer
            // 
            this.m_WizardContainer.BackColor = System.Drawing.SystemColors.ActiveBorder;
            resources.ApplyResources(this.m_WizardContainer, "m_WizardContainer");
            this.m_WizardContainer.Name = "m_WizardContainer";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_WizardControl.CancelButton;
            this.Controls.Add(this.m_WizardControl);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SequenceWizard";
            this.HelpButtonClicked += new CancelEventHandler(this.OnSequenceWizardHelpButtonClicked);
            this.HelpRequested += new HelpEventHandler(this.OnSequenceWizardHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).EndInit();
            this.m_WizardControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_BannerPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gradientPanel1)).EndInit();
            this.gradientPanel1.ResumeLayout(false);
            this.gradientPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Designer-created controls. The Finish, Cancel and Next events, and the form's help
        /// events, are wired to this class's handlers in InitializeComponent.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.WizardControl m_WizardControl;
        private System.Windows.Forms.PictureBox m_BannerPicture;
        private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Syncfusion.Windows.Forms.Tools.WizardContainer m_WizardContainer;

        /// <summary>
        /// Container for designer components; Dispose releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion
    }
}
