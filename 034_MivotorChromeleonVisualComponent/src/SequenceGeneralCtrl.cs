/*
 * Edits the general settings of a sequence definition: preferred report definition, layout and
 * channel, storage location, name, description, custom variables and formulas, signature states,
 * single-injection append options, smart startup and notifications. Initialize stores the editor
 * context and fills every control while m_Initializing is true, so that most change handlers do
 * not write the loaded values back. After that, the handlers write each user change straight into
 * m_Context.Procedure.SequenceDefinition. The channel combo is filled by a BackgroundWorker that
 * scans shortcut-associated instruments and methods in its own item cache. Its completion handler
 * then adds non-shortcut methods on the UI thread. ProcedureChanging and ProcedureChanged move the
 * association-list subscriptions from the old procedure to the new one.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.Common.Symbols.Helper;
    using Mivotor.Chromeleon.CommonControls.CustomFormulasList;
    using Mivotor.Chromeleon.CommonControls.ObjectProperties;
    using Mivotor.Chromeleon.CustomVariableManager;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
    using Mivotor.Chromeleon.Help;
    using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
    using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
    using Mivotor.Common.Controls;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
    using Mivotor.Common.GridExtensions.Syncfusion;
    using Mivotor.Chromeleon.Instruments.Client;
    using Common.Symbols.Interfaces;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard;

    using Syncfusion.Grouping;
    using Syncfusion.Windows.Forms.Grid;
    using Syncfusion.Windows.Forms.Grid.Grouping;
    using Syncfusion.Windows.Forms.Tools;

    internal partial class SequenceGeneralCtrl : UserControl, IProcedureControl
    {
        #region Constants and Fields

        /// <summary>
        /// Upper bound checked by ValidateSequenceName: a 255-character name passes and a
        /// 256-character name fails and is not stored.
        /// </summary>
        private const int MaxSequenceNameLength = 255;

        /// <summary>
        /// Upper bound checked by ValidateSequenceDescription in the same way; text longer than
        /// this is flagged and not copied into the definition.
        /// </summary>
        private const int MaxSequenceDescriptionLength = 255;

        /// <summary>
        /// Suffix appended to an image key to name its shortcut-overlay variant.
        /// InitializeAssociatedMethodImages builds these keys and both preferred-method fill
        /// routines look them up again.
        /// </summary>
        private const string ShortcutExtension = "_Shortcut";

        /// <summary>
        /// Name of the single editable grid field; SaveValue and QueryValue compare the field name
        /// against it to route values to and from CustomFieldValues.
        /// </summary>
        private const string CustomFieldValueMappingName = "Value";

        /// <summary>
        /// Width given to a grid column instead of hiding it, so the user can still drag it wider
        /// again.
        /// </summary>
        private const int MinimumColWidth = 1;

        /// <summary>
        /// Extra pixels added to the negative icon padding so the error icon is drawn inside the
        /// validated control rather than beside it.
        /// </summary>
        private const int ErrorProviderControlOffset = 2;

        /// <summary>
        /// Name stored in the DataVaultHelper entry that stands for the current data vault.
        /// ApplyPath, UpdatePathControls and OnDataVaultSelectedIndexChanged compare against it to
        /// detect that entry.
        /// </summary>
        private const string DefaultDataVault = "C26A27E1-4177-43C6-B0AA-FDB204ED2C86";

        /// <summary>
        /// Shared by both preferred-method combos; holds one plain image and one shortcut-overlay
        /// image per association type, keyed by type name.
        /// </summary>
        private readonly ImageList m_AssociatedMethodImageList = new ImageList();

        /// <summary>
        /// Serializes the grid's QueryValue and SaveValue handlers so a read and a write of a
        /// custom field value do not interleave.
        /// </summary>
        private readonly object m_LockObject = new object();

        /// <summary>
        /// Collects channel names off the UI thread. It must support cancellation because
        /// RunChannelWorker cancels a busy run when a new request arrives.
        /// </summary>
        private readonly BackgroundWorker m_ChannelWorker = new BackgroundWorker();

        /// <summary>
        /// Hold the CustomFormulaSource objects that are relevant for the UserControl
        /// </summary>
        private System.Collections.Generic.List<ICustomFormulaSource> m_CustomFormulaSources = new System.Collections.Generic.List<ICustomFormulaSource>();

        /// <summary>
        /// Hold all names of custom formulas added during the last inspector window session.
        /// This will help to determine whether one of the formula names was deleted after the fact,
        /// which would still "anchor" the names.
        /// </summary>
        private System.Collections.Generic.List<string> m_AddedFormulaNames = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Set by Initialize; most handlers dereference it and the procedure without a null check,
        /// so they rely on Initialize having run.
        /// </summary>
        private IProcedureEditorContext m_Context;

        /// <summary>
        /// Report context handed to the name, location and description formula boxes and to the
        /// formula list; recreated whenever the procedure is replaced.
        /// </summary>
        private ProcedureReportContext m_ReportContext;

        /// <summary>
        /// Created in SetTableStyle for the custom variables grid.
        /// </summary>
        private GridLastColumnAutosizer m_AutoSizer;

        /// <summary>
        /// Grid data source listing the sequence's custom fields; rows are added and removed
        /// through it, and grid records yield ICustomField objects.
        /// </summary>
        private CustomFieldCollectionProxy m_CustomFieldsProxy;

        /// <summary>
        /// True while Initialize or OnContextProcedureChanged fill the controls; handlers that
        /// check it skip writing back into the definition, and ApplyPath does nothing.
        /// </summary>
        private bool m_Initializing;

        /// <summary>
        /// Set when a channel refresh is requested while the worker is busy; the completion handler
        /// clears it and starts a fresh run.
        /// </summary>
        private bool m_PendingRequest;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Creates the designer controls, builds the method icon list and wires grid, formula list
        /// and worker events; the sequence data is loaded later by Initialize.
        /// </summary>
        public SequenceGeneralCtrl()
        {
            // Must run first, because every line below uses controls created there.
            this.InitializeComponent();
            // Builds the icons before any preferred-method combo is filled, since the fill
            // routines look images up by key.
            this.InitializeAssociatedMethodImages();

            // grid events
            this.m_CustomVariables.ExceptionRaised += this.OnExceptionRaised;
            // Error messages for the current cell are redirected into the record's error text
            // instead of the grid's default display.
            this.m_CustomVariables.TableControlCurrentCellErrorMessage += this.OnTableControlCurrentCellErrorMessage;
            // Keeps the shared Remove button in step with the grid selection.
            this.m_CustomVariables.SelectedRecordsChanged += this.OnCustomVariablesSelectedRecordsChanged;

            // Nothing is selected yet, so removal starts disabled.
            this.m_RemoveCustomVariable.Enabled = false;
            // With WantTabKey off, Tab leaves the grid instead of moving between cells;
            // ProcessCmdKey adds the matching Shift+Tab behaviour.
            this.m_CustomVariables.WantTabKey = false;
            // Puts a current cell in place when the grid is entered by keyboard so that editing
            // can start immediately.
            this.m_CustomVariables.TableControl.GotFocus += this.OnTableControlGotFocus;
            // Column hiding is intercepted so a column dragged to zero width shrinks instead of
            // disappearing.
            this.m_CustomVariables.TableModel.ColsHiding += this.OnTableModelColsHiding;
            // Re-evaluates the Remove button when the variables tab comes back into view.
            this.m_CustomVariables.VisibleChanged += this.OnCustomVariablesVisibleChanged;

            // Hide "Add New" row
            this.m_CustomFormulasList.ShowAddNewRow = false;

            // Formula sources are loaded when the formulas tab is shown rather than at
            // construction, when no context exists yet.
            this.m_CustomFormulasList.VisibleChanged += this.OnCustomFormulasListVisibleChanged;

            // The formula list drives the same Remove button as the variables grid, depending on
            // which tab is visible.
            this.m_CustomFormulasList.SelectedRecordsChanged += this.OnCustomFormulasListSelectedRecordsChanged;

            // Cancellation is requested by RunChannelWorker and read back in the DoWork finally
            // block; the worker is not interrupted mid-run.
            this.m_ChannelWorker.WorkerSupportsCancellation = true;
            // DoWork runs on a thread-pool thread; RunWorkerCompleted is raised back on the UI
            // thread that started it.
            this.m_ChannelWorker.DoWork += this.OnChannelWorkerDoWork;
            this.m_ChannelWorker.RunWorkerCompleted += this.OnChannelWorkerRunWorkerCompleted;
        }

        /// <summary>
        /// Adds the TIC channel display name at most once if any of the given instruments contains
        /// a device, at any nesting depth, whose driver ID matches one of two fixed mass
        /// spectrometer IDs. It is called from DoWork on the worker thread.
        /// </summary>
        private void CheckForInstrumentMsDevice(System.Collections.Generic.IEnumerable<Uri> instruments, System.Collections.Generic.IList<string> channels)
        {
            // One access object serves every instrument lookup in the loop.
            InstrumentAccess access = new InstrumentAccess();
            IInstrument iInstrument;
            
            foreach (Uri uri in instruments)
            {
                try
                {
                    // Instruments that cannot be found or have no symbol table are skipped without
                    // error.
                    if (access.TryFindInstrument(uri, out iInstrument) && iInstrument.SymbolTable != null)
                    {
                        // Recursive enumeration means a matching driver nested inside a module
                        // still counts; the driver ID comparison is exact and case-sensitive.
                        if (DeviceHelper.GetAllSubDevicesRecursive(iInstrument.SymbolTable.XmlSymbolTable.RootSymbol).Any(device => string.Equals(DeviceHelper.GetDriverID(device), "Brimerel.MassSpectrometer") || string.Equals(DeviceHelper.GetDriverID(device), "Brimerel.LegacyMSDriver")))
                        {
                            // Case-insensitive check so that a name already added by another pass
                            // is not duplicated.
                            if (!channels.Any(s => s.Equals(ProcessingMethod.TicChannelDisplayName, StringComparison.OrdinalIgnoreCase)))
                            {
                                channels.Add(ProcessingMethod.TicChannelDisplayName);
                            }

                            // One matching instrument is enough; the remaining instruments are not
                            // examined.
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one instrument is logged and the loop goes on to the next;
                    // without a context the exception is dropped silently.
                    if (this.m_Context != null)
                    {
                        this.m_Context.Logger.Error("Failed to check instruments for MS device", e);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the MS quantitation channel display name at most once if any processing method has
        /// a component with mass trace extraction settings that carry a quan peak. It is called
        /// from the worker for shortcut methods and from the completion handler for non-shortcut
        /// methods.
        /// </summary>
        private void CheckForMsQuantitation(System.Collections.Generic.IEnumerable<Uri> processingMethods, System.Collections.Generic.IList<string> channels)
        {
            IDataItem dataItem;
            IProcessingMethod processingMethod;

            foreach (Uri uri in processingMethods)
            {
                try
                {
                    // URLs not found in the item cache, or items that are not processing methods,
                    // are skipped.
                    if (ItemCache.TryGetItem(uri, out dataItem))
                    {
                        processingMethod = dataItem as IProcessingMethod;
                        if (processingMethod != null)
                        {
                            // Components without extraction settings, or with settings but no quan
                            // peak, do not qualify.
                            if (processingMethod.Components.Any(comp => comp.MassTraceExtractionSettings != null && comp.MassTraceExtractionSettings.QuanPeak != null))
                            {
                                if (!channels.Any(s => s.Equals(ProcessingMethod.MsQuanChannelDisplayName, StringComparison.OrdinalIgnoreCase)))
                                {
                                    channels.Add(ProcessingMethod.MsQuanChannelDisplayName);
                                }

                                // The first qualifying method ends the scan because the channel
                                // can only be added once.
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors on one method are logged and the next method is tried.
                    if (this.m_Context != null)
                    {
                        this.m_Context.Logger.Error("Failed to check processing methods for quan peak", e);
                    }
                }
            }
        }

        /// <summary>
        /// Appends every non-3D channel used by each instrument method, skipping names already in
        /// the list regardless of case. For example, with "UV_VIS_1" present and a method using
        /// "uv_vis_1" and "UV_VIS_2", only "UV_VIS_2" is added.
        /// </summary>
        private void MergeInstrumentMethodChannels(System.Collections.Generic.IEnumerable<Uri> instrumentMethods, System.Collections.Generic.IList<string> channels)
        {
            IDataItem dataItem;
            IInstrumentMethod instrumentMethod;

            foreach (Uri uri in instrumentMethods)
            {
                try
                {
                    if (ItemCache.TryGetItem(uri, out dataItem))
                    {
                        instrumentMethod = dataItem as IInstrumentMethod;
                        if (instrumentMethod != null)
                        {
                            // 3D channels are filtered out before the duplicate check, so they
                            // never reach the preferred channel list.
                            foreach (var channel in instrumentMethod.Method.GetUsedChannels().Where(channel => !channel.Is3DChannel))
                            {
                                if (!channels.Any(s => s.Equals(channel.Name, StringComparison.OrdinalIgnoreCase)))
                                {
                                    channels.Add(channel.Name);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (this.m_Context != null)
                    {
                        this.m_Context.Logger.Error("Failed to check instrument methods for channel", e);
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts a channel scan for the shortcut-linked methods and all instruments, or queues a
        /// restart if one is running. Non-shortcut methods are not passed to the worker;
        /// OnChannelWorkerRunWorkerCompleted checks them on the UI thread afterwards.
        /// </summary>
        private void RunChannelWorker()
        {
            if (!this.m_ChannelWorker.IsBusy)
            {
                // These queries are lazy; the ChannelWorker constructor below evaluates them on
                // the UI thread, before the background run starts.
                var associatedInstruments = this.m_Context.Procedure.SequenceDefinition.AssociatedInstruments.Select(ai => ai.Address);
                var associatedProcessingMethods = this.m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.Where(apm => apm.Shortcut).Select(apm => apm.MethodUrl);
                var associatedInstrumentMethods = this.m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.Where(aim => aim.Shortcut).Select(aim => aim.MethodUrl);

                // The snapshot object is the worker argument, so DoWork never touches the live
                // association lists.
                var channelWorker = new ChannelWorker(associatedInstruments, associatedProcessingMethods, associatedInstrumentMethods);
                this.m_ChannelWorker.RunWorkerAsync(channelWorker);
            }
            else
            {
                // The running job is not stopped early. It finishes, reports Cancelled because of
                // the pending cancellation, and the completion handler then restarts it because of
                // the flag. For example, two quick list changes give one cancelled run followed by
                // one fresh run.
                m_ChannelWorker.CancelAsync();
                m_PendingRequest = true;
            }
        }

        /// <summary>
        /// Rebuilds SequenceLocation as "/vault/path" from the combo and the path box, trimming
        /// slashes at both ends of each part. For example, vault "Vault1/" and path "/User/Seq/"
        /// give "/Vault1/User/Seq", and vault "Vault1" with an empty path gives "/Vault1/". Nothing
        /// happens while initializing.
        /// </summary>
        private void ApplyPath()
        {
            if (!this.m_Initializing)
            {
                string dataVault;

                // The combo holds either plain strings or a DataVaultHelper, so SelectedItem can
                // be either type.
                DataVaultHelper dataVaultHelper = this.m_DataVault.SelectedItem as DataVaultHelper;
                if (dataVaultHelper != null && string.Equals(dataVaultHelper.DataVaultName, DefaultDataVault, StringComparison.OrdinalIgnoreCase))
                {
                    // The current-vault entry is stored under a fixed local vault name instead of
                    // its display text.
                    dataVault = "ChromeleonLocal";
                }
                else
                {
                    // Only leading and trailing slashes are removed; inner slashes stay.
                    dataVault = this.m_DataVault.Text.Trim('/');
                }

                string path = this.m_SequenceLocationPath.FormulaTextBox.Text.Trim('/');
                // Both parts empty clears the location entirely instead of storing "//".
                if (string.IsNullOrEmpty(dataVault) && string.IsNullOrEmpty(path))
                {
                    this.m_Context.Procedure.SequenceDefinition.SequenceLocation = string.Empty;
                }
                else
                {
                    this.m_Context.Procedure.SequenceDefinition.SequenceLocation = string.Format("/{0}/{1}", dataVault, path);
                }
            }
        }

        /// <summary>
        /// Rebuilds the vault list from scratch with a blank entry and the current-vault entry,
        /// then loads the stored location. forceUpdate is true so the path box is set even when the
        /// stored location has no path part.
        /// </summary>
        private void InitializeLocation()
        {
            this.m_DataVault.Items.Clear();
            // The blank entry lets the user choose no vault at all.
            this.m_DataVault.Items.Add(string.Empty);
            this.m_DataVault.Items.Add(new DataVaultHelper(DefaultDataVault, Resources.CurrentDataVault));
            // Makes the combo show DisplayText for DataVaultHelper items; plain string items show
            // as themselves.
            this.m_DataVault.DisplayMember = DataVaultHelper.DisplayMember;

            this.UpdatePathControls(this.m_Context.Procedure.SequenceDefinition.SequenceLocation, true);
        }

        /// <summary>
        /// Splits a location into a vault (the first non-empty segment) and the remaining path,
        /// then shows them in the combo and the path box. For example, "/Vault1/User/Seq" yields
        /// vault "Vault1" and path "User/Seq". Without a context or procedure nothing changes.
        /// </summary>
        private void UpdatePathControls(string location, bool forceUpdate)
        {
            if (this.m_Context != null && this.m_Context.Procedure != null)
            {
                string dataVault = string.Empty;
                string path = string.Empty;

                if (!string.IsNullOrEmpty(location))
                {
                    string locationToSplit;
                    Uri uri;
                    // Absolute URIs are reduced to their LocalPath, which drops the scheme and
                    // unescapes sequences such as %20; anything else is split as given.
                    if (Uri.TryCreate(location, UriKind.Absolute, out uri))
                    {
                        // locally stored sequences will be transformed into valid uri system references (e.g. ChromeleonLocal/User/My Sequence)
                        locationToSplit = uri.LocalPath;
                    }
                    else
                    {
                        locationToSplit = location;
                    }

                    // locationToSplit will for example look like ChromeleonLocal/User/My%20Sequence
                    string[] locations = locationToSplit.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    // A location made only of slashes gives no segments and leaves both parts
                    // empty.
                    if (locations.Length > 0)
                    {
                        dataVault = locations[0];                       // ChromeleonLocal
                        // The vault is the first segment, so IndexOf finds it right after any
                        // leading slashes and the path is everything after it.
                        path = locationToSplit.Substring(locationToSplit.IndexOf(dataVault, StringComparison.Ordinal) + dataVault.Length);    // /User/My Sequence
                        path = path.Trim('/');                         // User/My Sequence
                    }
                }

                // When the definition uses the default vault, the parsed vault name is ignored and
                // the current-vault entry is selected instead.
                if (this.m_Context.Procedure.SequenceDefinition.UseDefaultDataVault)
                {
                    DataVaultHelper defaultDataVaultHelper = null;
                    foreach (object itemObject in this.m_DataVault.Items)
                    {
                        DataVaultHelper helper = itemObject as DataVaultHelper;

                        if (helper != null && string.Equals(helper.DataVaultName, DefaultDataVault, StringComparison.OrdinalIgnoreCase))
                        {
                            defaultDataVaultHelper = helper;
                            break;
                        }
                    }

                    if (defaultDataVaultHelper != null)
                    {
                        this.m_DataVault.SelectedItem = defaultDataVaultHelper;
                    }
                    else
                    {
                        // Without the current-vault entry in the list, the combo is left blank.
                        this.m_DataVault.Text = string.Empty;
                    }
                }
                else
                {
                    // check whether the datavault is already present in the list
                    int index = this.m_DataVault.FindStringExact(dataVault);
                    // Vault names not yet listed are added so that the combo can display them.
                    if (index == -1)
                    {
                        // if not add datavault
                        this.m_DataVault.Items.Add(dataVault);
                    }

                    // Changing Text can raise the combo's TextChanged handler, which validates
                    // and, outside initialization, calls ApplyPath.
                    this.m_DataVault.Text = dataVault;
                }

                // With forceUpdate false, an empty path leaves the existing path text alone. For
                // example, browsing to a bare vault keeps the previously entered subfolder.
                if (path.Length > 0 || forceUpdate)
                {
                    this.m_SequenceLocationPath.Formula = path;
                }
            }
        }

        /// <summary>
        /// Loads the append flag and, if set, enables and loads the three include boxes; otherwise
        /// ApplyAppendState disables and clears them. Callers run it with m_Initializing set, so
        /// the include handlers do not write these values back.
        /// </summary>
        private void ApplySingleInjectionState(ISingleInjection singleInjection)
        {
            this.m_AppendInjections.Checked = singleInjection.AppendToExistingSequence;
            if (this.m_AppendInjections.Checked)
            {
                this.m_IncludeBracketBlock.Enabled = true;
                this.m_IncludeFooterBlock.Enabled = true;
                this.m_IncludeHeaderBlock.Enabled = true;

                this.m_IncludeBracketBlock.Checked = singleInjection.IncludeBracketBlock;
                this.m_IncludeFooterBlock.Checked = singleInjection.IncludeFooterBlock;
                this.m_IncludeHeaderBlock.Checked = singleInjection.IncludeHeaderBlock;
            }
            else
            {
                this.ApplyAppendState(false);
            }
        }

        /// <summary>
        /// Enables the include boxes only when appending. When not appending it also unchecks them;
        /// outside initialization those unchecks reach the include handlers and write false into
        /// SingleInjection. Turning appending on re-enables the boxes without restoring earlier
        /// values.
        /// </summary>
        private void ApplyAppendState(bool appendInjections)
        {
            this.m_IncludeBracketBlock.Enabled = appendInjections;
            this.m_IncludeFooterBlock.Enabled = appendInjections;
            this.m_IncludeHeaderBlock.Enabled = appendInjections;

            if (appendInjections == false)
            {
                this.m_IncludeBracketBlock.Checked = false;
                this.m_IncludeFooterBlock.Checked = false;
                this.m_IncludeHeaderBlock.Checked = false;
            }
        }

        /// <summary>
        /// A path without a vault is invalid; any other combination, including both empty, passes
        /// and clears the error.
        /// </summary>
        private bool ValidateDataVault()
        {
            if (this.m_SequenceLocationPath.FormulaTextBox.Text.Length > 0)
            {
                if (this.m_DataVault.Text.Length == 0)
                {
                    // The negative padding moves the icon left past the dropdown button, inside
                    // the combo. For example, a 16-pixel icon, the offset of 2 and a 17-pixel
                    // button give a padding of -35.
                    this.m_ErrorProvider.SetIconPadding(
                        this.m_DataVault,
                        -(this.m_ErrorProvider.Icon.Width + ErrorProviderControlOffset + this.m_DataVault.DropDownButton.Bounds.Width));
                    this.m_ErrorProvider.SetError(
                        this.m_DataVault, Resources.PathWithEmptyDataVault);
                    return false;
                }
            }

            // Setting an empty string removes the icon from the combo.
            this.m_ErrorProvider.SetError(this.m_DataVault, string.Empty);
            return true;
        }

        /// <summary>
        /// The error is attached to the inner FormulaTextBox, aligned middle right with negative
        /// padding so it sits inside the box.
        /// </summary>
        private bool ValidateSequenceName()
        {
            if (this.m_SequenceName.FormulaTextBox.Text.Length > MaxSequenceNameLength)
            {
                this.m_ErrorProvider.SetIconAlignment(
                    this.m_SequenceName.FormulaTextBox,
                    ErrorIconAlignment.MiddleRight);
                this.m_ErrorProvider.SetIconPadding(
                    this.m_SequenceName.FormulaTextBox,
                    -(this.m_ErrorProvider.Icon.Width + ErrorProviderControlOffset));

                this.m_ErrorProvider.SetError(
                    this.m_SequenceName.FormulaTextBox,
                    string.Format(
                        Resources.MaxLengthViolation,
                        MaxSequenceNameLength));

                return false;
            }

            this.m_ErrorProvider.SetError(this.m_SequenceName.FormulaTextBox, string.Empty);
            return true;
        }

        /// <summary>
        /// Unlike the name check, the error here is attached to the outer description control, not
        /// its inner text box.
        /// </summary>
        private bool ValidateSequenceDescription()
        {
            if (this.m_SequenceDescription.FormulaTextBox.TextLength > MaxSequenceDescriptionLength)
            {
                this.m_ErrorProvider.SetIconPadding(
                    this.m_SequenceDescription,
                    -(this.m_ErrorProvider.Icon.Width + ErrorProviderControlOffset));

                this.m_ErrorProvider.SetError(
                    this.m_SequenceDescription,
                    string.Format(Resources.MaxLengthViolation, MaxSequenceDescriptionLength));

                return false;
            }

            this.m_ErrorProvider.SetError(this.m_SequenceDescription, string.Empty);
            return true;
        }

        /// <summary>
        /// Configures the custom variables grid as four unbound columns: name, description and
        /// type, which are read-only, and a typed editable value column. Cell values come from
        /// QueryValue and are written by SaveValue. Initialize calls it before assigning the data
        /// source.
        /// </summary>
        private void SetTableStyle()
        {
            GridColumnDescriptor columnDescriptor = null;
            // Registers the cell model under the name the value column refers to as its CellType
            // further down; it receives the editor context.
            this.m_CustomVariables.TableModel.CellModels.Add("CustomFieldTypedCell", new CustomFieldTypedCellModel(this.m_CustomVariables.TableModel, this.m_Context));

            // New rows cannot be typed into the grid; they only arrive through the Add button and
            // the proxy.
            this.m_CustomVariables.TableDescriptor.AllowNew = false;
            this.m_CustomVariables.AutoPopulateRelations = false;
            this.m_CustomVariables.ShowNestedPropertiesFields = false;
            // Columns are kept even when the data source has no rows, so headers still show for an
            // empty list.
            this.m_CustomVariables.TableDescriptor.ForceEmptyColumns = true;
            // Cell range selection is off; list-box style record selection with MultiExtended lets
            // several rows be selected for removal.
            this.m_CustomVariables.TableOptions.AllowSelection = GridSelectionFlags.None;
            this.m_CustomVariables.TableOptions.ListBoxSelectionMode = SelectionMode.MultiExtended;
            this.m_CustomVariables.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.MoveCurrentCellWithMouse;
            this.m_CustomVariables.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.ApplySelectionColor;

            // Columns for each sequence property (Text, number, etc.) + value column
            this.m_CustomVariables.TableDescriptor.Fields.Clear();
            this.m_CustomVariables.TableDescriptor.Fields.Add("ShortName");
            this.m_CustomVariables.TableDescriptor.Fields.Add("LongName");
            this.m_CustomVariables.TableDescriptor.Fields.Add("TypeDefinition");
            this.m_CustomVariables.TableDescriptor.Fields.Add(CustomFieldValueMappingName);

            // every column gets a proper header text
            columnDescriptor = new GridColumnDescriptor("ShortName", "ShortName", Resources.NameHeaderText);

            // Static cells because those values shouldn't be editable
            columnDescriptor.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_CustomVariables.TableDescriptor.Columns.Add(columnDescriptor);
            // Registered as unbound, so the grid asks QueryValue for the value instead of reading
            // a property of the record.
            this.m_CustomVariables.TableDescriptor.UnboundFields.Add(columnDescriptor.Name);

            columnDescriptor = new GridColumnDescriptor("LongName", "LongName", Resources.DescriptionHeaderText);
            columnDescriptor.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_CustomVariables.TableDescriptor.Columns.Add(columnDescriptor);
            this.m_CustomVariables.TableDescriptor.UnboundFields.Add(columnDescriptor.Name);

            columnDescriptor = new GridColumnDescriptor("TypeDefinition", "TypeDefinition", Resources.TypeHeaderText);
            columnDescriptor.Appearance.AnyRecordFieldCell.CellType = "StaticCell";
            this.m_CustomVariables.TableDescriptor.Columns.Add(columnDescriptor);
            this.m_CustomVariables.TableDescriptor.UnboundFields.Add(columnDescriptor.Name);

            columnDescriptor = new GridColumnDescriptor(CustomFieldValueMappingName, CustomFieldValueMappingName, Resources.SequencePropertyValueHeaderText);
            // This column alone uses the typed cell model registered above; the others are static.
            columnDescriptor.Appearance.AnyRecordFieldCell.CellType = "CustomFieldTypedCell";
            this.m_CustomVariables.TableDescriptor.Columns.Add(columnDescriptor);
            this.m_CustomVariables.TableDescriptor.UnboundFields.Add(columnDescriptor.Name);

            // Subscribed here rather than in the constructor, so values only flow once the columns
            // exist.
            this.m_CustomVariables.SaveValue += this.OnCustomVariablesSaveValue;
            this.m_CustomVariables.QueryValue += this.OnCustomFieldsQueryValue;

            // Created after the columns are defined.
            this.m_AutoSizer = new GridLastColumnAutosizer(this.m_CustomVariables);
        }

        /// <summary>
        /// Sets the errors of the current record property collection
        /// </summary>
        /// <param name="errorMsg">
        /// The error message.
        /// </param>
        private void SetErrorText(string errorMsg)
        {
            // Replaces the message of each record property in error with errorMsg while keeping
            // its inner exception, so the grid shows that text; the current cell is then redrawn.
            foreach (CurrentRecordProperty recordProperty in this.m_CustomVariables.Table.CurrentRecordManager.Properties)
            {
                if (recordProperty.IsError)
                {
                    recordProperty.Exception = new Exception(errorMsg, recordProperty.Exception.InnerException);
                }
            }

            this.m_CustomVariables.TableControl.CurrentCell.Refresh();
        }

        /// <summary>
        /// Retrieve all channel names from all available IPs
        /// </summary>
        private void UpdateChannels()
        {
            // Channel collection is always asynchronous; the combo is refilled when the worker
            // completes.
            this.RunChannelWorker();
        }

        /// <summary>
        /// Fills a preferred-method combo with every association name and its icon, with a shortcut
        /// overlay where the item is a shortcut. It then selects preferredMethodName. For example,
        /// list [A (shortcut), B] with preferred "B" selects index 1; a name not in the list leaves
        /// nothing selected.
        /// </summary>
        private static void SetUpPreferredMethod<T>(string preferredMethodName, ComboBoxAdv preferredMethodComboBox, IEnumerable<IAssociatedMethod<T>> methodList) where T : IDataItem
        {
            int index = 0;
            int imageIndex = 0;

            // Selection is cleared before Clear so that no stale index survives the refill.
            preferredMethodComboBox.SelectedIndex = -1;
            preferredMethodComboBox.Items.Clear();

            ImageList imageList = preferredMethodComboBox.ImageList;
            foreach (IAssociatedShortcutItem methodReference in methodList)
            {
                if (methodReference.Shortcut)
                {
                    // IndexOfKey returns -1 for a missing key, which leaves that entry without an
                    // image.
                    imageIndex = imageList.Images.IndexOfKey(methodReference.Type + ShortcutExtension);
                }
                else
                {
                    imageIndex = imageList.Images.IndexOfKey(methodReference.Type.ToString());
                }

                index = preferredMethodComboBox.Items.Add(methodReference.Name);
                preferredMethodComboBox.ImageIndexes[index] = imageIndex;
            }

            if (preferredMethodComboBox.Items.Count > 0)
            {
                // IndexOf returns -1 for an empty or absent name, so nothing ends up selected.
                preferredMethodComboBox.SelectedIndex = preferredMethodComboBox.Items.IndexOf(preferredMethodName);
            }
        }

        /// <summary>
        /// Shows the custom variables wizard and adds each chosen field unless one with the same
        /// ShortName exists already. The comparison is ordinal and case-sensitive, so "temp" is
        /// added beside "Temp" while a second "Temp" is rejected with a message box. Without a
        /// proxy it does nothing.
        /// </summary>
        private void AddCustomVariable()
        {
            if (this.m_CustomFieldsProxy != null)
            {
                using (CustomVariablesWizard cvw = this.CreateCustomVariablesWizard(CustomFieldContext.Sequence, CustomFieldContext.Sequence))
                {
                    if (cvw.ShowDialog() == DialogResult.OK)
                    {
                        string errorMsg;
                        foreach (ICustomField customField in cvw.SelectedCustomFields)
                        {
                            // Create a copy of the custom field
                            if (this.m_CustomFieldsProxy.Any(cf => string.Equals(cf.ShortName, customField.ShortName)))
                            {
                                errorMsg = string.Format(Resources.AddCustomVariableFailed, customField.ShortName);
                                MessageBox.Show(
                                    errorMsg,
                                    Resources.AddCustomVariableFailedCaption,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                            }
                            else
                            {
                                // The clone is what gets added, not the instance the wizard
                                // returned.
                                ICustomField customFieldCopy = customField.Clone() as ICustomField;
                                this.m_CustomFieldsProxy.Add(customFieldCopy);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a report context whose formula source is this sequence definition, then runs the
        /// creation wizard with every known formula source. On OK it stores the formula, records
        /// its name and reloads the list.
        /// </summary>
        private void AddCustomFormula()
        {
            // First create the custom formula context in which the formula test should run
            var context = new CustomFormulaReportContextInitializer();
            context.CustomFormulaSource = this.m_Context.Procedure.SequenceDefinition as ICustomFormulaSource;
            var customFormulaContext = new CustomFormulaReportContext(context);

            // Open custom formula wizard
            using (var customFormulaWizard = new CustomFormulaCreationWizard(customFormulaContext, m_CustomFormulaSources))
            {
                customFormulaWizard.StartPosition = FormStartPosition.CenterParent;
                // The list instance itself is passed, so every name added by earlier wizard runs
                // in this control is rejected too.
                customFormulaWizard.ForbiddenNames = m_AddedFormulaNames;
                if (customFormulaWizard.ShowDialog(this) == DialogResult.OK)
                {
                    this.m_Context.Procedure.SequenceDefinition.CustomFormulas.Add(customFormulaWizard.CustomFormula);
                    m_AddedFormulaNames.Add(customFormulaWizard.CustomFormula.Name);
                    // The list is reloaded so the new formula appears at once.
                    this.m_CustomFormulasList.LoadCustomFormulas();
                }
            }
        }

        /// <summary>
        /// Removes the custom field behind each selected grid record through the proxy. The Remove
        /// button is then re-enabled only if some records are still selected.
        /// </summary>
        private void RemoveCustomVariable()
        {
            if (this.m_CustomFieldsProxy != null)
            {
                ICustomField customField;
                foreach (SelectedRecord record in this.m_CustomVariables.Table.SelectedRecords)
                {
                    customField = record.Record.GetData() as ICustomField;
                    if (customField != null)
                    {
                        this.m_CustomFieldsProxy.Remove(customField);
                    }
                }

                // Fix for work item #11365: As soon as a single selected row is deleted, the delete button gets disabled.
                // Disable the button only if no row is selected
                if (this.m_CustomVariables.Table.SelectedRecords.Count > 0)
                {
                    this.m_RemoveCustomVariable.Enabled = true;
                }
                else
                {
                    this.m_RemoveCustomVariable.Enabled = false;
                }
            }
        }

        private void RemoveCustomFormula()
        {
            this.m_CustomFormulasList.RemoveSelectedCustomFormula();
        }

        /// <summary>
        /// Adds four base icons keyed by ShortcutType name, then for each one a copy with the
        /// shortcut overlay drawn in the bottom-left corner, keyed name plus "_Shortcut". That
        /// gives eight images; for example "ReportDefinition" sits at index 2 and
        /// "ReportDefinition_Shortcut" at index 6.
        /// </summary>
        private void InitializeAssociatedMethodImages()
        {
            this.m_AssociatedMethodImageList.ColorDepth = ColorDepth.Depth32Bit;
            this.m_AssociatedMethodImageList.Images.Add(ShortcutType.InstrumentMethod.ToString(), global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.InstrumentMethod);
            this.m_AssociatedMethodImageList.Images.Add(ShortcutType.ProcessingMethod.ToString(), global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.ProcessingMethod);
            this.m_AssociatedMethodImageList.Images.Add(ShortcutType.ReportDefinition.ToString(), global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.ReportDefinition);
            this.m_AssociatedMethodImageList.Images.Add(ShortcutType.DataPresentationLayout.ToString(), global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Presentation);

            int shortcutTop = 0;
            Graphics g;
            Bitmap bitmap;

            // !!!!!!! Must not use foreach to enumerate all images and then add the shortcut images to the collection, because the collection gets modified while iterating through it.
            int imageCount = this.m_AssociatedMethodImageList.Images.Count;
            // The count is taken beforehand so that the loop only walks the four originals while
            // new images are appended.
            for (int i = 0; i < imageCount; i++)
            {
                // Drawing goes onto a new bitmap so that the original image stays unmarked.
                bitmap = new Bitmap(this.m_AssociatedMethodImageList.Images[i]);
                g = Graphics.FromImage(bitmap);

                // position of the shortcut image
                shortcutTop = bitmap.Height - global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Shortcut.Height;
                g.DrawImage(
                    global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Shortcut,
                    0,
                    shortcutTop,
                    global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Shortcut.Height,
                    global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Shortcut.Width);

                // Keys[i] is the original's key, so each overlay gets the matching key plus the
                // suffix; the image list keeps the bitmap, and only the Graphics is disposed.
                this.m_AssociatedMethodImageList.Images.Add(this.m_AssociatedMethodImageList.Images.Keys[i] + ShortcutExtension, bitmap);
                g.Dispose();
            }

            // Both combos share one list, so the keys resolve the same way in either.
            this.m_PreferredReportDefinition.ImageList = this.m_AssociatedMethodImageList;
            this.m_PreferredDataPresentationLayout.ImageList = this.m_AssociatedMethodImageList;
        }

        /// <summary>
        /// On add, delete or reset of an association list, rebuilds the combo and reselects the
        /// entry named by the combo's current text; other change types are ignored. For example,
        /// with "B" selected, deleting A rebuilds [B] and keeps B, while deleting B leaves nothing
        /// selected.
        /// </summary>
        private static void HandlePreferredMethodListChanged<T>(IEnumerable<IAssociatedMethod<T>> associationList, ComboBoxAdv comboBoxAdv, ListChangedEventArgs args) where T : IDataItem
        {
            if (args.ListChangedType == ListChangedType.ItemAdded || args.ListChangedType == ListChangedType.ItemDeleted || args.ListChangedType == ListChangedType.Reset)
            {
                string preferredMethodName = string.Empty;
                int index = -1;
                int imageIndex = -1;
                ImageList imageList = comboBoxAdv.ImageList;

                // The text is captured before the combo is cleared, because Clear drops the
                // selection.
                if (!string.IsNullOrEmpty(comboBoxAdv.Text))
                {
                    preferredMethodName = comboBoxAdv.Text;
                }

                // Outside initialization, this reset and the reselect below raise
                // SelectedIndexChanged, which first stores an empty preferred name and then the
                // reselected one; if the name is gone, the definition keeps the empty value.
                comboBoxAdv.SelectedIndex = -1;
                comboBoxAdv.Items.Clear();

                foreach (IAssociatedMethod<T> methodReference in associationList)
                {
                    index = comboBoxAdv.Items.Add(methodReference.Name);

                    if (methodReference.Shortcut)
                    {
                        imageIndex = imageList.Images.IndexOfKey(methodReference.Type + ShortcutExtension);
                    }
                    else
                    {
                        imageIndex = imageList.Images.IndexOfKey(methodReference.Type.ToString());
                    }

                    comboBoxAdv.ImageIndexes[index] = imageIndex;
                }

                if (comboBoxAdv.Items.Count > 0)
                {
                    comboBoxAdv.SelectedIndex = comboBoxAdv.Items.IndexOf(preferredMethodName);
                }
            }
        }

        /// <summary>
        /// The save-link box is enabled only when the selected report definition is a shortcut
        /// association. A non-shortcut selection or no selection unchecks it and clears the flag in
        /// the definition. A selected name that matches no association leaves the box disabled but
        /// keeps its checked state.
        /// </summary>
        private void SetSaveLinkToReportDefinitionCheckBoxState()
        {
            this.m_SaveLinkToPreferredReportDefinition.Enabled = false;
            if (this.m_PreferredReportDefinition.SelectedItem != null)
            {
                IExtendedBindingList<IAssociatedMethod<IReportDefinition>> list = this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions;
                // Matched by exact, case-sensitive name against the combo's selected string.
                IAssociatedMethod<IReportDefinition> associatedMethod = list.FirstOrDefault((IAssociatedMethod<IReportDefinition> r) => r.Name.Equals(this.m_PreferredReportDefinition.SelectedItem as string));
                if (associatedMethod != null)
                {
                    this.m_SaveLinkToPreferredReportDefinition.Enabled = associatedMethod.Shortcut;
                    if (associatedMethod.Shortcut == false)
                    {
                        this.m_SaveLinkToPreferredReportDefinition.Checked = false;
                        this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredReportDefinition = false;
                    }
                }
            }
            else
            {
                this.m_SaveLinkToPreferredReportDefinition.Checked = false;
                this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredReportDefinition = false;
            }
        }

        /// <summary>
        /// Applies the same enable and clear rules as the report definition version to the data
        /// presentation layout combo and flag.
        /// </summary>
        private void SetSaveLinkToDataPresentationLayoutCheckBoxState()
        {
            this.m_SaveLinkToPreferredDataPresentationLayout.Enabled = false;
            if (this.m_PreferredDataPresentationLayout.SelectedItem != null)
            {
                IExtendedBindingList<IAssociatedMethod<IDataPresentationLayout>> list = this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts;
                IAssociatedMethod<IDataPresentationLayout> associatedMethod = list.FirstOrDefault((IAssociatedMethod<IDataPresentationLayout> r) => r.Name.Equals(this.m_PreferredDataPresentationLayout.SelectedItem as string));
                if (associatedMethod != null)
                {
                    this.m_SaveLinkToPreferredDataPresentationLayout.Enabled = associatedMethod.Shortcut;
                    if (associatedMethod.Shortcut == false)
                    {
                        this.m_SaveLinkToPreferredDataPresentationLayout.Checked = false;
                        this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredDataPresentationLayout = false;
                    }
                }
            }
            else
            {
                this.m_SaveLinkToPreferredDataPresentationLayout.Checked = false;
                this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredDataPresentationLayout = false;
            }
        }
        
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);

            // Keeps the scroll minimum in step with DPI or font scaling; for example, 400 by 300
            // scaled by 1.5 becomes 600 by 450.
            this.AutoScrollMinSize = new Size(
                (int)(this.AutoScrollMinSize.Width * factor.Width), 
                (int)(this.AutoScrollMinSize.Height * factor.Height));
        }

        /// <summary>
        /// Base processing always runs first. Shift+Tab inside the grid then jumps to the control
        /// before the custom variables group, so focus leaves the grid. Any Ctrl combination while
        /// the vault combo has focus is reported as handled; Ctrl+C and Ctrl+X copy non-empty text
        /// to the clipboard, and X does not clear it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool isShiftPressed = (keyData & Keys.Shift) != 0;

            Keys k = keyData & Keys.KeyCode;
            bool processed = base.ProcessCmdKey(ref msg, keyData);

            if (k == Keys.Tab)
            {
                if (isShiftPressed && this.m_CustomVariables.ContainsFocus)
                {
                    // Searches backwards from the group box among tab stops, including nested
                    // controls, and wraps around at the start.
                    this.SelectNextControl(this.m_SequenceProperties, false, true, true, true);
                    return true;
                }
            }

            bool isControlPressed = (keyData & Keys.Control) != 0;
            if (isControlPressed && this.m_DataVault.ContainsFocus)
            {
                if ((k == Keys.C || k == Keys.X) && !string.IsNullOrEmpty(this.m_DataVault.Text))
                {
                    Clipboard.SetText(this.m_DataVault.Text);
                }

                return true;
            }

            return processed;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Attached at load time, so the grid is only custom-drawn once the control is actually
            // shown.
            this.m_CustomVariables.TableControlDrawCell += this.OnCustomVariablesGridDrawCell;
        }

        #endregion

        #region IEditorContext event handlers
        /// <summary>
        /// Commits a grid edit in progress so that the value being typed is part of the save.
        /// </summary>
        private void OnContextEditorSaving(object sender, SavingEventArgs e)
        {
            this.m_CustomVariables.Table.EndEdit();
        }

        /// <summary>
        /// Detaches from the outgoing procedure's lists before it is replaced;
        /// OnContextProcedureChanged subscribes to the new ones.
        /// </summary>
        private void OnContextProcedureChanging(object sender, EventArgs e)
        {
            this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions.ListChanged -= this.OnAssociatedReportDefinitionsListChanged;
            this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.ListChanged -= this.OnAssociatedDataPresentationLayoutsListChanged;
            this.m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.ListChanged -= this.OnAssociatedInstrumentMethodsListChanged;
            this.m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.ListChanged -= this.OnAssociatedProcessingMethodsListChanged;
        }

        /// <summary>
        /// Reloads the controls for a newly assigned procedure under m_Initializing. It
        /// re-subscribes only the association lists, because the text-box, grid and signature
        /// handlers attached in Initialize stay in place. Signature states, smart startup and the
        /// save-link boxes are not reloaded here.
        /// </summary>
        private void OnContextProcedureChanged(object sender, EventArgs e)
        {
            try
            {
                this.m_Initializing = true;

                // A new report context ties formula evaluation to the new procedure.
                this.m_ReportContext = new ProcedureReportContext(this.m_Context.Procedure);

                this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions.ListChanged += this.OnAssociatedReportDefinitionsListChanged;
                this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.ListChanged += this.OnAssociatedDataPresentationLayoutsListChanged;
                this.m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.ListChanged += this.OnAssociatedInstrumentMethodsListChanged;
                this.m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.ListChanged += this.OnAssociatedProcessingMethodsListChanged;

                SetUpPreferredMethod(this.m_Context.Procedure.SequenceDefinition.PreferredReportDefinition, this.m_PreferredReportDefinition, this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions);

                SetUpPreferredMethod(this.m_Context.Procedure.SequenceDefinition.PreferredDataPresentationLayout, this.m_PreferredDataPresentationLayout, this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts);

                this.m_PreferredChannel.Text = ProcessingMethodUtilities.TryGetChannelLocalizedName(this.m_Context.Procedure.SequenceDefinition.PreferredChannel);

                this.UpdateChannels();

                this.m_SequenceName.Formula = this.m_Context.Procedure.SequenceDefinition.SequenceName;
                this.m_SequenceName.ReportContext = this.m_ReportContext;

                this.InitializeLocation();
                this.m_SequenceLocationPath.ReportContext = this.m_ReportContext;

                this.m_SequenceDescription.ReportContext = this.m_ReportContext;
                // Bindings are cleared before adding so that repeated procedure changes do not
                // stack duplicate Text bindings.
                this.m_SequenceDescription.DataBindings.Clear();
                this.m_SequenceDescription.DataBindings.Add("Text", this.m_Context.Procedure.SequenceDefinition, "Description");

                this.m_CustomFieldsProxy = new CustomFieldCollectionProxy(this.m_Context);
                // A new proxy for the new context replaces the grid's rows.
                this.m_CustomVariables.DataSource = this.m_CustomFieldsProxy;

                this.ApplySingleInjectionState(this.m_Context.Procedure.SequenceDefinition.SingleInjection);

                this.m_EnableNotifications.Checked = this.m_Context.Procedure.SequenceDefinition.NotificationSettings != null &&
                                                   this.m_Context.Procedure.SequenceDefinition.NotificationSettings.NotificationsEnabled;

                this.m_ConfigureNotifications.Enabled = this.m_EnableNotifications.Checked;
            }
            finally
            {
                // Reset in finally so that an exception during reload does not leave every handler
                // suppressed.
                this.m_Initializing = false;
            }
        }

        /// <summary>
        /// The channel worker run worker completed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnChannelWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A result is used only if the run was not cancelled and the control still exists.
            // Otherwise a queued request starts a new run; a run that was cancelled with no
            // request pending is simply dropped.
            if (!e.Cancelled && !this.IsDisposed)
            {
                // This should not happpen, but just to be sure!
                if (e.Error != null)
                {
                    if (this.m_Context != null)
                    {
                        this.m_Context.Logger.Error("Failed to fill channel list asynchronous", e.Error);
                    }
                }
                else
                {
                    // A missing or wrong-typed result is treated as an empty list; non-shortcut
                    // methods are then checked here on the UI thread with the normal item cache.
                    System.Collections.Generic.IList<string> channels = e.Result as System.Collections.Generic.IList<string> ?? new System.Collections.Generic.List<string>();
                    var associatedInstrumentMethods = this.m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.Where(aim => !aim.Shortcut).Select(aim => aim.MethodUrl);
                    var associatedProcessingMethods = this.m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.Where(apm => !apm.Shortcut).Select(apm => apm.MethodUrl);

                    // The order fixes the combo order: worker results come first, then a quan
                    // entry if not present yet, then channels of non-shortcut instrument methods.
                    this.CheckForMsQuantitation(associatedProcessingMethods, channels);
                    this.MergeInstrumentMethodChannels(associatedInstrumentMethods, channels);

                    // The text is kept across the refill, so a preferred channel that is not in
                    // the new list is still shown; the Contains check is exact, adding a second
                    // guard against duplicates.
                    var previousText = this.m_PreferredChannel.Text;
                    this.m_PreferredChannel.SelectedIndex = -1;
                    this.m_PreferredChannel.Items.Clear();
                    foreach (string channel in channels)
                    {
                        if (!this.m_PreferredChannel.Items.Contains(channel))
                        {
                            this.m_PreferredChannel.Items.Add(channel);
                        }
                    }

                    this.m_PreferredChannel.Text = previousText;
                }
            }
            else if (this.m_PendingRequest)
            {
                // Cleared before restarting, so a further cancellation only leads to another run
                // if a new request arrived meanwhile.
                this.m_PendingRequest = false;
                this.RunChannelWorker();
            }
        }

        /// <summary>
        /// The channel worker do work.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnChannelWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Everything goes into a local list that becomes the
            // result, even when empty. In the finally block the result is marked cancelled if
            // cancellation was requested at any time during the run, and the completion handler
            // then ignores it.
            var worker = sender as BackgroundWorker;
            try
            {
                var channels = new System.Collections.Generic.List<string>();
                // A null or unexpected argument yields an empty channel list.
                ChannelWorker channelWorker = e.Argument as ChannelWorker;
                if (channelWorker != null)
                {
                    // create a new item cache for retrieving the information from the method, not to mess up the main data cache
                    using (ItemCache itemCache = new ItemCache())
                    {
                        // The worker thread's lookups run against this separate cache, which is
                        // disposed when the block ends.
                        ItemCache.Current = itemCache;
                        this.CheckForInstrumentMsDevice(channelWorker.AssociatedInstruments, channels);
                        this.CheckForMsQuantitation(channelWorker.AssociatedProcessingMethods, channels);
                        this.MergeInstrumentMethodChannels(channelWorker.AssociatedInstrumentMethods, channels);
                    }
                }

                e.Result = channels;
            }
            finally
            {
                if (worker != null)
                {
                    e.Cancel = worker.CancellationPending;
                }
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the DataVault ComboBoxAdv.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnDataVaultSelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes UseDefaultDataVault only while the control is visible and a procedure exists,
            // so selections made while loading a hidden control are not written back. The flag is
            // true only when the current-vault entry is selected.
            if (this.m_Context != null && this.m_Context.Procedure != null && this.Visible)
            {
                bool bUseDefault = false;

                if (this.m_DataVault.SelectedIndex >= 0)
                {
                    DataVaultHelper dataVaultHelper = this.m_DataVault.SelectedItem as DataVaultHelper;
                    // This comparison is exact and case-sensitive.
                    if (dataVaultHelper != null && string.Equals(dataVaultHelper.DataVaultName, DefaultDataVault))
                    {
                        bUseDefault = true;
                    }
                }

                this.m_Context.Procedure.SequenceDefinition.UseDefaultDataVault = bUseDefault;
            }
        }

        /// <summary>
        /// Called when m_EnableSmartx checked has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnEnableSmartXCheckedChanged(object sender, EventArgs e)
        {
            // This handler does not check m_Initializing, so the assignment in Initialize writes
            // the same value straight back.
            if (this.m_Context != null && this.m_Context.Procedure != null)
            {
                this.m_Context.Procedure.SequenceDefinition.EnableSmartStartup = this.m_EnableSmartStartup.Checked;
            }
        }

        private void OnIncludeHeaderBlockCheckedChanged(object sender, EventArgs e)
        {
            // Writes the header flag only for user changes, including the automatic uncheck from
            // ApplyAppendState.
            if (!this.m_Initializing)
            {
                this.m_Context.Procedure.SequenceDefinition.SingleInjection.IncludeHeaderBlock = this.m_IncludeHeaderBlock.Checked;
            }
        }

        private void OnIncludeBracketBlockCheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the header handler for the bracket block flag.
            if (!this.m_Initializing)
            {
                this.m_Context.Procedure.SequenceDefinition.SingleInjection.IncludeBracketBlock = this.m_IncludeBracketBlock.Checked;
            }
        }

        private void OnIncludeFooterBlockCheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the header handler for the footer block flag.
            if (!this.m_Initializing)
            {
                this.m_Context.Procedure.SequenceDefinition.SingleInjection.IncludeFooterBlock = this.m_IncludeFooterBlock.Checked;
            }
        }

        private void OnAppendInjectionsCheckedChanged(object sender, EventArgs e)
        {
            // Stores the append flag first; ApplyAppendState then enables the include boxes or
            // clears them, and clearing propagates false into each include flag.
            if (!this.m_Initializing)
            {
                this.m_Context.Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence = this.m_AppendInjections.Checked;
                this.ApplyAppendState(this.m_AppendInjections.Checked);
            }
        }

        private void OnSaveLinkToPreferredReportDefinitionCheckChanged(object sender, EventArgs e)
        {
            // User toggles are stored directly; SetSaveLinkToReportDefinitionCheckBoxState may
            // later force the flag back to false.
            if (!this.m_Initializing)
            {
                this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredReportDefinition = this.m_SaveLinkToPreferredReportDefinition.Checked;
            }
        }

        private void OnSaveLinkToPreferredDataPresentationLayoutCheckChanged(object sender, EventArgs e)
        {
            if (!this.m_Initializing)
            {
                this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredDataPresentationLayout = this.m_SaveLinkToPreferredDataPresentationLayout.Checked;
            }
        }

        /// <summary>
        /// Creates notification settings on first use. Only a real change to the enabled flag is
        /// stored, raises NotificationSettingsChanged and updates the Configure button, so
        /// re-asserting the same state does nothing.
        /// </summary>
        private void OnEnableNotificationsCheckChanged(object sender, EventArgs e)
        {
            if (!this.m_Initializing)
            {
                if (this.m_Context.Procedure.SequenceDefinition.NotificationSettings == null)
                {
                    this.m_Context.Procedure.SequenceDefinition.NotificationSettings = new Common.Notifications.NotificationSettings();
                }

                if (this.m_Context.Procedure.SequenceDefinition.NotificationSettings.NotificationsEnabled != this.m_EnableNotifications.Checked)
                {
                    this.m_Context.Procedure.SequenceDefinition.NotificationSettings.NotificationsEnabled = this.m_EnableNotifications.Checked;
                    this.m_Context.Procedure.SequenceDefinition.NotificationSettingsChanged();
                    this.m_ConfigureNotifications.Enabled = this.m_EnableNotifications.Checked;
                }
            }
        }

        /// <summary>
        /// Opens a modal properties form with a single notification page built on the sequence
        /// definition; the dialog result is not examined here.
        /// </summary>
        private void OnConfigureNotificationsClick(object sender, EventArgs e)
        {
            var propertiesForm = new PropertiesForm(m_Context.Procedure.SequenceDefinition);
            propertiesForm.Text = Resources.NotificationSettings;
            propertiesForm.DefaultHelpTopic = HelpTopicId.NotificationSettingsDialog;

            var notificationCtrl = new NotificationProperties(m_Context.Procedure.SequenceDefinition);
            propertiesForm.AddPage(notificationCtrl, Resources.NotificationSettings, HelpTopicId.NotificationSettingsDialog);
            propertiesForm.ShowDialog(this);
        }

        /// <summary>
        /// Restore column width when it is hidden by user.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Syncfusion.Windows.Forms.Grid.GridRowColHidingEventArgs"/> instance containing the event data.</param>
        private void OnTableModelColsHiding(object sender, GridRowColHidingEventArgs e)
        {
            // Values[0] is true when the column is being hidden. For columns whose field index
            // lies between 1 and the visible count minus 1, the width is set to 1 and hiding is
            // cancelled, so the column stays available; index 0 and indexes outside that range are
            // left to hide.
            if (e.Values.Length > 0 && e.Values[0])
            {
                // Find the deleted column.
                int columnIndex = this.m_CustomVariables.TableDescriptor.ColIndexToField(e.From);

                // Do not change width "hidden" value when it is an unbound "hidden" extra column to fix column width control.
                if (columnIndex > 0 && columnIndex < this.m_CustomVariables.TableDescriptor.VisibleColumns.Count)
                {
                    string columnName = this.m_CustomVariables.TableDescriptor.VisibleColumns[columnIndex].Name;
                    GridColumnDescriptor descriptor = this.m_CustomVariables.TableDescriptor.GetColumnDescriptor(columnName);
                    if (descriptor != null)
                    {
                        descriptor.Width = MinimumColWidth;
                        e.Cancel = true;
                    }
                }
            }
        }

        private void OnTableControlGotFocus(object sender, EventArgs e)
        {
            // set focus to a cell in grid in case user sets focus to grid by pressing tab key
            if (!this.m_CustomVariables.TableControl.CurrentCell.HasCurrentCell &&
                this.m_CustomVariables.TableDescriptor.VisibleColumns.Count > 0 &&
                this.m_CustomVariables.Table.Records.Count > 0)
            {
                // Chooses the first visible column and the first record as the starting cell.
                GridVisibleColumnDescriptor visibleColumn = this.m_CustomVariables.TableDescriptor.VisibleColumns[0];
                GridColumnDescriptor column = this.m_CustomVariables.TableDescriptor.Columns[visibleColumn.Name];
                Record record = this.m_CustomVariables.Table.Records[0];

                // The row index comes from the display elements, which include caption and header
                // rows, not from the record position.
                int rowIndex = this.m_CustomVariables.Table.DisplayElements.IndexOf(record);
                // Adds the indent columns before the data columns; for example, relative index 0
                // with one indent column gives grid column 1.
                int colIndex = (column.GetRelativeColumnIndex()) + this.m_CustomVariables.TableDescriptor.GetColumnIndentCount();
                this.m_CustomVariables.TableControl.CurrentCell.MoveTo(rowIndex, colIndex);
            }
        }

        /// <summary>
        /// Keeps the shared Remove button in step with the grid selection while the variables tab
        /// is in use.
        /// </summary>
        private void OnCustomVariablesSelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs e)
        {
            // Enable the button only if at least one row is selected
            if (this.m_CustomVariables.Table.SelectedRecords.Count > 0)
            {
                this.m_RemoveCustomVariable.Enabled = true;
            }
            else
            {
                this.m_RemoveCustomVariable.Enabled = false;
            }
        }

        /// <summary>
        /// The formulas tab may have changed the shared button, so it is recomputed from the grid
        /// selection when the grid becomes visible again.
        /// </summary>
        private void OnCustomVariablesVisibleChanged(object sender, EventArgs eventArgs)
        {
            if (this.m_CustomVariables.Visible)
            {
                // Enable the button only if at least one row is selected
                if (this.m_CustomVariables.Table.SelectedRecords.Count > 0)
                {
                    this.m_RemoveCustomVariable.Enabled = true;
                }
                else
                {
                    this.m_RemoveCustomVariable.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Enables Remove only while the formula list reports a selected record.
        /// </summary>
        private void OnCustomFormulasListSelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs e)
        {
            if (e.SelectedRecord != null)
            {
                this.m_RemoveCustomVariable.Enabled = true;
            }
            else
            {
                this.m_RemoveCustomVariable.Enabled = false;
            }
        }

        private void OnTableControlCurrentCellErrorMessage(object sender, GridTableControlCurrentCellErrorMessageEventArgs e)
        {
            //// swallow exception on current cell
            e.Inner.Cancel = true;
            this.SetErrorText(e.TableControl.CurrentCell.ErrorMessage);
        }

        private void OnExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
            // The exception text becomes the record's error text and the exception is not
            // rethrown.
            this.SetErrorText(e.Exception.Message);

            //// swallow exception
            e.Cancel = true;
        }

        /// <summary>
        /// Only the Value column is written, and only when the definition has a value entry for the
        /// field's mapping name; the value is stored through ToString into the binding value.
        /// </summary>
        private void OnCustomVariablesSaveValue(object sender, FieldValueEventArgs e)
        {
            lock (this.m_LockObject)
            {
                ICustomField customField = e.Record.GetData() as ICustomField;
                if (customField != null && e.Field.Name == CustomFieldValueMappingName && this.m_Context.Procedure.SequenceDefinition.CustomFieldValues.ContainsMappingName(customField.MappingName))
                {
                    ICustomFieldValue customFieldValue = this.m_Context.Procedure.SequenceDefinition.CustomFieldValues.GetByMappingName(customField.MappingName);
                    customFieldValue.Value.BindingValue = e.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Serves the read-only columns from the ICustomField record itself and the Value column
        /// from the definition's CustomFieldValues. If no value entry exists for the mapping name,
        /// e.Value stays untouched.
        /// </summary>
        private void OnCustomFieldsQueryValue(object sender, FieldValueEventArgs e)
        {
            lock (this.m_LockObject)
            {
                ICustomField customField = e.Record.GetData() as ICustomField;
                if (customField != null)
                {
                    if (e.Field.Name == "ShortName")
                    {
                        e.Value = customField.ShortName;
                    }
                    else if (e.Field.Name == "LongName")
                    {
                        // The stored description is unmasked using the mapping name before it is
                        // shown.
                        e.Value = CustomVariableManagerHelper.UnmaskDescription(customField.LongName, customField.MappingName);
                    }
                    else if (e.Field.Name == "TypeDefinition")
                    {
                        e.Value = CustomVariableManagerHelper.GetTypeDefinitionName(customField);
                    }
                    else if (e.Field.Name == CustomFieldValueMappingName && this.m_Context.Procedure.SequenceDefinition.CustomFieldValues.ContainsMappingName(customField.MappingName))
                    {
                        ICustomFieldValue customFieldValue = this.m_Context.Procedure.SequenceDefinition.CustomFieldValues.GetByMappingName(customField.MappingName);
                        e.Value = customFieldValue.Value.BindingValue;
                    }
                }
            }
        }

        /// <summary>
        /// One Add button serves both tabs; the visible formula list decides whether a formula or a
        /// variable is added.
        /// </summary>
        private void OnAddCustomVariableClick(object sender, EventArgs e)
        {
            if (this.m_CustomFormulasList.Visible)
            {
                this.AddCustomFormula();
            }
            else
            {
                this.AddCustomVariable();
            }
        }

        /// <summary>
        /// The Remove button chooses its target the same way as Add.
        /// </summary>
        private void OnRemoveCustomVariableClick(object sender, EventArgs e)
        {
            if (this.m_CustomFormulasList.Visible)
            {
                this.RemoveCustomFormula();
            }
            else
            {
                this.RemoveCustomVariable();
            }
        }

        /// <summary>
        /// Lets the user pick a folder, hiding read-only vaults and locked objects, and loads the
        /// first selected URL into the vault combo and path box.
        /// </summary>
        private void OnSequenceLocationBrowseClick(object sender, EventArgs e)
        {
            if (this.m_Context != null && this.m_Context.Procedure != null)
            {
                using (ObjectPickerDialog objectPickerForm = new ObjectPickerDialog())
                {
                    objectPickerForm.HideReadOnlyDataVaults = true;
                    objectPickerForm.HideLockedObjects = true;
                    objectPickerForm.Title = Resources.DataPickerSelectSequenceLocation;
                    objectPickerForm.PickButtonText = Resources.DataPickerSelect;

                    objectPickerForm.AddFilter(ItemTypeId.Folder);
                    objectPickerForm.DefaultView = ObjectPickerView.AllFolders;
                    objectPickerForm.PickMode = PickMode.Pick;

                    if (DialogResult.OK == objectPickerForm.ShowDialog(this) && objectPickerForm.SelectedUrls.Count > 0)
                    {
                        // Save the flags
                        this.m_Context.Procedure.SequenceDefinition.UseDefaultDataVault = false;

                        // forceUpdate is false, so picking a bare vault keeps the existing path
                        // text.
                        this.UpdatePathControls(objectPickerForm.SelectedUrls[0].ToString(), false);
                        this.m_SequenceLocationPath.Focus();
                    }
                }
            }
        }

        private void OnAssociatedReportDefinitionsListChanged(object sender, ListChangedEventArgs e)
        {
            // The context can suspend rebuilding, so bulk edits to the associations do not refill
            // the combo on each change.
            if (!this.m_Context.SuspendPreferredReportDefinitionUpdate)
            {
                HandlePreferredMethodListChanged(this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions, this.m_PreferredReportDefinition, e);
            }
        }

        private void OnAssociatedDataPresentationLayoutsListChanged(object sender, ListChangedEventArgs e)
        {
            // Same suspension rule as for report definitions, applied to data presentation
            // layouts.
            if (!this.m_Context.SuspendPreferredDataPresentationLayoutUpdate)
            {
                HandlePreferredMethodListChanged(this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts, this.m_PreferredDataPresentationLayout, e);
            }
        }

        private void OnAssociatedInstrumentMethodsListChanged(object sender, ListChangedEventArgs e)
        {
            // Only structural changes can change the channel set; property edits of an item are
            // ignored.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted || e.ListChangedType == ListChangedType.Reset)
            {
                if (!this.m_Context.SuspendChannelListUpdate)
                {
                    this.UpdateChannels();
                }
            }
        }

        private void OnAssociatedProcessingMethodsListChanged(object sender, ListChangedEventArgs e)
        {
            // Same filter and suspension as for instrument methods, since processing methods can
            // add the quan channel.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted || e.ListChangedType == ListChangedType.Reset)
            {
                if (!this.m_Context.SuspendChannelListUpdate)
                {
                    this.UpdateChannels();
                }
            }
        }

        // Handler called when user select a preferred report definition.
        private void OnPreferredReportDefinitionSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_Initializing)
            {
                return;
            }

            // No selection stores an empty preferred name.
            this.m_Context.Procedure.SequenceDefinition.PreferredReportDefinition = this.m_PreferredReportDefinition.SelectedIndex >= 0 ? this.m_PreferredReportDefinition.Text : string.Empty;
            this.SetSaveLinkToReportDefinitionCheckBoxState();
        }

        // Handler called when user type the preferred channel.
        private void OnPreferredChannelTextChanged(object sender, EventArgs e)
        {
            if (this.m_Initializing)
            {
                return;
            }

            // Converted from the localized display text to the invariant name; loading reverses
            // this with TryGetChannelLocalizedName.
            this.m_Context.Procedure.SequenceDefinition.PreferredChannel = ProcessingMethodUtilities.TryGetChannelInvariantName(this.m_PreferredChannel.Text);
        }

        // Handler called when the user select a preferred data presentation layout
        private void OnPreferredDataPresentationLayoutSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_Initializing)
            {
                return;
            }

            // Same rule as for report definitions: no selection stores an empty name, then the
            // save-link box state is recomputed.
            this.m_Context.Procedure.SequenceDefinition.PreferredDataPresentationLayout = this.m_PreferredDataPresentationLayout.SelectedIndex >= 0 ? this.m_PreferredDataPresentationLayout.Text : string.Empty;
            this.SetSaveLinkToDataPresentationLayoutCheckBoxState();
        }

        private void OnDataVaultValidating(object sender, CancelEventArgs e)
        {
            // AutoValidate is EnableAllowFocusChange, so cancelling here shows the error but still
            // lets focus leave.
            e.Cancel = !this.ValidateDataVault();
        }

        /// <summary>
        /// User has text data vault path.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnDataVaultTextChanged(object sender, EventArgs e)
        {

            // The path is only rebuilt while the vault and path combination is valid, so "//path"
            // is never stored.
            if (this.ValidateDataVault())
            {
                this.ApplyPath();
            }
        }

        private void OnSequenceLocationPathTextChanged(object sender, EventArgs e)
        {
            // Path edits use the same vault check before rebuilding the location.
            if (this.ValidateDataVault())
            {
                // Also check datavault
                this.ApplyPath();
            }
        }

        private void OnSequenceDescriptionTextChanged(object sender, EventArgs e)
        {
            // Text over the limit is flagged and not stored, so the definition keeps the last
            // valid description; typing a 256th character leaves the first 255 in place.
            if (this.ValidateSequenceDescription())
            {
                this.m_Context.Procedure.SequenceDefinition.Description =
                    this.m_SequenceDescription.FormulaTextBox.Text;
            }
        }

        private void OnSequenceDescriptionValidating(object sender, CancelEventArgs e)
        {
            e.Cancel = !this.ValidateSequenceDescription();
        }

        private void OnSequenceNameValidating(object sender, CancelEventArgs e)
        {
            // Same AutoValidate behaviour as the vault check: the error shows but focus can still
            // move.
            e.Cancel = !this.ValidateSequenceName();
        }

        private void OnSequenceNameTextChanged(object sender, EventArgs e)
        {
            // The name is trimmed before storing, so "  Run 1 " becomes "Run 1"; names that are
            // too long are not stored.
            if (this.ValidateSequenceName())
            {
                this.m_Context.Procedure.SequenceDefinition.SequenceName =
                    this.m_SequenceName.FormulaTextBox.Text.Trim();
            }
        }

        private void OnSignaturePropertiesStatusChanged(object sender, EventArgs e)
        {
            // Copies the whole status from the signature control whenever it reports a change.
            this.m_Context.Procedure.SequenceDefinition.DesignatedSignatureStates = this.m_SignatureProperties.Status;
        }

        /// <summary>
        /// Called when m_CustomFormulasList visible has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCustomFormulasListVisibleChanged(object sender, EventArgs eventArgs)
        {
            // Sources are refetched each time the tab is shown, so formulas from other parts of
            // the procedure are current; the definition itself is passed as this list's own
            // source.
            if (this.m_CustomFormulasList.Visible == true)
            {
                if (this.m_Context != null && this.m_Context.Procedure != null)
                {
                    this.m_CustomFormulaSources = this.m_Context.Procedure.GetAllCustomFormulaSources().ToList();
                    var me = this.m_Context.Procedure.SequenceDefinition as ICustomFormulaSource;
                    this.m_CustomFormulasList.InitializeList(this.m_CustomFormulaSources, me, m_ReportContext);
                }
            }
        }

        private void OnCustomVariablesGridDrawCell(object sender, GridTableControlDrawCellEventArgs e)
        {
            // Summary and add-new cells lose their top border; all other cells draw as usual.
            GridTableCellStyleInfo style = e.Inner.Style as GridTableCellStyleInfo;
            if (style != null && style.TableCellIdentity != null)
            {
                if (style.TableCellIdentity.TableCellType == GridTableCellType.SummaryFieldCell
                    || style.TableCellIdentity.TableCellType == GridTableCellType.AddNewRecordFieldCell)
                {
                    style.Borders.Top = GridBorder.Empty;
                }
            }
        }

        #endregion

        #region IProcedureControl Members

        /// <summary>
        /// Binds the control to the context and loads every setting under m_Initializing.
        /// Subscriptions come before the loads, and text-box handlers are attached only after each
        /// initial Formula assignment. SetTableStyle runs before the grid data source is set. The
        /// save-link box states are settled last, once the combos and flags are loaded.
        /// </summary>
        public void Initialize(IProcedureEditorContext context)
        {
            try
            {
                this.m_Initializing = true;

                this.m_Context = context;
                this.m_ReportContext = new ProcedureReportContext(this.m_Context.Procedure);

                // ProcedureChanging and ProcedureChanged handle later procedure swaps;
                // ProcedureSaving commits grid edits before a save.
                this.m_Context.ProcedureChanged += this.OnContextProcedureChanged;
                this.m_Context.ProcedureChanging += this.OnContextProcedureChanging;
                this.m_Context.ProcedureSaving += this.OnContextEditorSaving;

                // PreferredCombos
                this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions.ListChanged += this.OnAssociatedReportDefinitionsListChanged;
                this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.ListChanged += this.OnAssociatedDataPresentationLayoutsListChanged;
                this.m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.ListChanged += this.OnAssociatedInstrumentMethodsListChanged;
                this.m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.ListChanged += this.OnAssociatedProcessingMethodsListChanged;

                SetUpPreferredMethod(this.m_Context.Procedure.SequenceDefinition.PreferredReportDefinition, this.m_PreferredReportDefinition, this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions);
                // The stored flag is loaded here; the call at the end may uncheck it again if the
                // preferred item is not a shortcut.
                this.m_SaveLinkToPreferredReportDefinition.Checked = this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredReportDefinition;

                SetUpPreferredMethod(this.m_Context.Procedure.SequenceDefinition.PreferredDataPresentationLayout, this.m_PreferredDataPresentationLayout, this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts);
                this.m_SaveLinkToPreferredDataPresentationLayout.Checked = this.m_Context.Procedure.SequenceDefinition.SaveLinkToPreferredDataPresentationLayout;

                this.m_PreferredChannel.Text = ProcessingMethodUtilities.TryGetChannelLocalizedName(this.m_Context.Procedure.SequenceDefinition.PreferredChannel);

                this.UpdateChannels();

                // Sequence Name
                this.m_SequenceName.Formula = this.m_Context.Procedure.SequenceDefinition.SequenceName;
                this.m_SequenceName.ReportContext = this.m_ReportContext;
                // The name handler does not check m_Initializing; attaching it after the Formula
                // assignment keeps the load from writing a trimmed name back.
                this.m_SequenceName.FormulaTextBox.TextChanged += this.OnSequenceNameTextChanged;

                // Location
                this.InitializeLocation();
                this.m_SequenceLocationPath.ReportContext = this.m_ReportContext;
                this.m_SequenceLocationPath.FormulaTextBox.TextChanged += this.OnSequenceLocationPathTextChanged;

                // Description
                this.m_SequenceDescription.Formula = this.m_Context.Procedure.SequenceDefinition.Description;
                this.m_SequenceDescription.ReportContext = this.m_ReportContext;
                this.m_SequenceDescription.FormulaTextBox.TextChanged += this.OnSequenceDescriptionTextChanged;

                // custom variables
                this.SetTableStyle();
                this.m_CustomFieldsProxy = new CustomFieldCollectionProxy(this.m_Context);
                this.m_CustomVariables.DataSource = this.m_CustomFieldsProxy;

                // Signature Properties
                this.m_SignatureProperties.Status = this.m_Context.Procedure.SequenceDefinition.DesignatedSignatureStates;
                // Attached after setting Status, so the initial load is not echoed back as a
                // change.
                this.m_SignatureProperties.StatusChanged += this.OnSignaturePropertiesStatusChanged;

                // Fix Append settings
                this.ApplySingleInjectionState(this.m_Context.Procedure.SequenceDefinition.SingleInjection);

                // Enable SmartX
                this.m_EnableSmartStartup.Checked = this.m_Context.Procedure.SequenceDefinition.EnableSmartStartup;

                this.m_EnableNotifications.Checked = this.m_Context.Procedure.SequenceDefinition.NotificationSettings != null &&
                                                   this.m_Context.Procedure.SequenceDefinition.NotificationSettings.NotificationsEnabled;
                this.m_ConfigureNotifications.Enabled = this.m_EnableNotifications.Checked;

                // Save association checkboxes state
                this.SetSaveLinkToReportDefinitionCheckBoxState();
                this.SetSaveLinkToDataPresentationLayoutCheckBoxState();
            }
            finally
            {
                // Cleared in finally so that a failed load does not leave every handler
                // suppressed.
                this.m_Initializing = false;
            }
        }

        /// <summary>
        /// Validates the view.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the view is valid to save, otherwise <c>false</c>.
        /// </returns>
        public bool ValidateView()
        {
            // Commits the current cell and table edit first. An exception there becomes the
            // current cell's error message and the view is invalid. Otherwise ValidateChildren
            // runs the Validating handlers for the vault, name and description.
            bool bError = false;
            try
            {
                this.m_CustomVariables.TableControl.CurrentCell.EndEdit();
                this.m_CustomVariables.Table.EndEdit();
            }
            catch (Exception ex)
            {
                this.m_CustomVariables.TableControl.CurrentCell.ErrorMessage = ex.Message;
                bError = true;
                this.m_CustomVariables.Refresh();
            }

            if (bError)
            {
                return false;
            }

            return this.ValidateChildren();
        }

        public HelpTopicId TopicId
        {
            get
            {
                // Fixed help topic for this tab.
                return HelpTopicId.SequenceEditorGeneralTab;
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Builds the wizard context from the procedure's data source and the given field and
        /// container types; the sequence's existing custom fields go in as FilteredFields. The
        /// caller owns and disposes the wizard.
        /// </summary>
        private CustomVariablesWizard CreateCustomVariablesWizard(CustomFieldContext customFieldContext, CustomFieldContext containerType)
        {
            var context = new CustomVariablesContext();
            context.DataSource = this.m_Context.Procedure.DataSource;
            context.CustomFieldType = customFieldContext;
            context.ContainerType = containerType;
            context.FilteredFields = this.m_Context.Procedure.SequenceDefinition.CustomFields;

            CustomVariablesWizard wizard = new CustomVariablesWizard(context);
            return wizard;
        }
        #endregion

        #region dispose

        /// <summary>
        /// Releases the description binding, detaches every context and association list handler,
        /// and clears the proxy. Each step checks for null, so disposing a control that was never
        /// initialized is allowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_SequenceDescription != null)
                {
                    this.m_SequenceDescription.DataBindings.Clear();
                }

                if (this.m_Context != null)
                {
                    this.m_Context.ProcedureSaving -= this.OnContextEditorSaving;
                    this.m_Context.ProcedureChanged -= this.OnContextProcedureChanged;
                    this.m_Context.ProcedureChanging -= this.OnContextProcedureChanging;

                    if (this.m_Context.Procedure != null && this.m_Context.Procedure.SequenceDefinition != null)
                    {
                        this.m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions.ListChanged -= this.OnAssociatedReportDefinitionsListChanged;
                        this.m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.ListChanged -= this.OnAssociatedDataPresentationLayoutsListChanged;
                        this.m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.ListChanged -= this.OnAssociatedInstrumentMethodsListChanged;
                        this.m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.ListChanged -= this.OnAssociatedProcessingMethodsListChanged;
                    }
                }

                if (this.m_CustomFieldsProxy != null)
                {
                    this.m_CustomFieldsProxy.Clear();
                }
            }

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The channel worker.
        /// </summary>
        private class ChannelWorker
        {
            /// <summary>
            /// Each field holds a list that the constructor copies, so later edits to the sequence
            /// do not change a running scan.
            /// </summary>
            private readonly IList<Uri> m_AssociatedInstruments;

            private readonly System.Collections.Generic.List<Uri> m_AssociatedProcessingMethods;

            private readonly System.Collections.Generic.List<Uri> m_AssociatedInstrumentMethods;

            /// <summary>
            /// Copying into new lists forces the lazy queries built in RunChannelWorker to run on
            /// the UI thread, before the worker starts.
            /// </summary>
            public ChannelWorker(IEnumerable<Uri> associatedInstruments, IEnumerable<Uri> associatedProcessingMethods, IEnumerable<Uri> associatedInstrumentMethods)
            {
                this.m_AssociatedInstruments = new System.Collections.Generic.List<Uri>(associatedInstruments);
                this.m_AssociatedProcessingMethods = new System.Collections.Generic.List<Uri>(associatedProcessingMethods);
                this.m_AssociatedInstrumentMethods = new System.Collections.Generic.List<Uri>(associatedInstrumentMethods);
            }

            public IEnumerable<Uri> AssociatedInstruments
            {
                get
                {
                    return this.m_AssociatedInstruments;
                }
            }

            public IEnumerable<Uri> AssociatedProcessingMethods
            {
                get
                {
                    return this.m_AssociatedProcessingMethods;
                }
            }

            public IEnumerable<Uri> AssociatedInstrumentMethods
            {
                get
                {
                    return this.m_AssociatedInstrumentMethods;
                }
            }
        }

        /// <summary>
        /// Combo item pairing a stored vault name with the text the combo displays; DisplayMember
        /// names the property the combo reads for that text.
        /// </summary>
        private class DataVaultHelper
        {
            public const string DisplayMember = "DisplayText";

            public DataVaultHelper(string dataVaultName, string displayText)
            {
                this.DataVaultName = dataVaultName;
                this.DisplayText = displayText;
            }

            public string DataVaultName
            {
                get;
                private set;
            }

            public string DisplayText
            {
                get;
                private set;
            }
        }
    }
}
