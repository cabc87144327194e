/*
 * Edits the general page of a procedure supplied by an IProcedureEditorContext: its description,
 * launch flag, tags, lifecycle state, type, and the lists of associated methods, files and
 * instruments. Initialize binds to the context and fills every control. OnContextProcedureChanged
 * repeats that fill when the context switches procedure, so the two paths must be kept in step.
 * Each list holds wrapper rows over the SequenceDefinition collections, and every add or remove
 * changes model and view together. Methods open in their own frame as shortcuts, or as edited
 * copies saved back through SaveStudioMethod; embedded files open from temp copies that are
 * written back on change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Common;
using Mivotor.Common.Controls;
using log4net;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Almost every handler reads m_Context, so Initialize must have run before the user can act on
    /// the page. ValidateView and TopicId serve the IProcedureControl contract; the rest is private
    /// event handling.
    /// </summary>
    internal class ProcedureGeneralCtrl : UserControl, IProcedureControl
    {
        /// <summary>
        /// Upper bound for the description text. ValidateProcedureDescription accepts 255
        /// characters and flags 256 or more.
        /// </summary>
        private const int MaxProcedureDescriptionLength = 255;
        /// <summary>
        /// Image list keys for the connected and not-connected instrument icons. InstrumentInfo
        /// looks them up with IndexOfKey, so they must match the keys registered in
        /// InitializeAssociatedInstrumentImages.
        /// </summary>
        private const string InstrumentOnline = "InstrumentOnline";
        private const string InstrumentOffline = "InstrumentOffline";
        /// <summary>
        /// Suffix added to an image key for the variant with the shortcut overlay; for example
        /// InstrumentMethod becomes InstrumentMethod_Shortcut. MethodInfo and AttachementInfo build
        /// their keys the same way.
        /// </summary>
        private const string ShortcutExtension = "_Shortcut";

        private IProcedureEditorContext m_Context;
        /// <summary>
        /// Stays null until the ProcedureStateConverter property first creates it. Read it through
        /// that property unless the property has already been called.
        /// </summary>
        private TypeConverter m_ProcedureStateConverter;
        /// <summary>
        /// Parent folder of the last successful Save As. The Save As picker starts here before
        /// falling back to the procedure's own parent.
        /// </summary>
        private Uri m_InitialSaveAsMethodUri;
        /// <summary>
        /// Parent folder chosen in the last Add Method picker, reused as the start location of the
        /// next Add.
        /// </summary>
        private Uri m_InitialAddMethodUri;
        /// <summary>
        /// Set while the no-tags hint is up, so OnMouseMove does not show it again on every move
        /// over the disabled tag box.
        /// </summary>
        private bool m_TagsToolTipIsShown;

        /// <summary>
        /// The three remove buttons start disabled; the SelectedIndexChanged handlers enable them
        /// once rows are selected. The highlight colours set here replace the designer values with
        /// a semi-transparent blue (alpha 64 of 255) and black text, so the selected row's text
        /// stays readable.
        /// </summary>
        public ProcedureGeneralCtrl()
        {
            InitializeComponent();

            m_AssociatedMethodRemove.Enabled = false;
            m_AssociatedInstrumentRemove.Enabled = false;
            m_AssociatedFileRemove.Enabled = false;
            m_AssociatedFiles.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            m_AssociatedInstruments.HighlightColor = Color.FromArgb(64, 51, 153, 255);
            m_AssociatedInstruments.HighlightTextColor = Color.Black;
            m_AssociatedFiles.HighlightColor = Color.FromArgb(64, 51, 153, 255);
            m_AssociatedFiles.HighlightTextColor = Color.Black;
            m_AssociatedMethods.HighlightColor = Color.FromArgb(64, 51, 153, 255);
            m_AssociatedMethods.HighlightTextColor = Color.Black;
        }

        public void Initialize(IProcedureEditorContext context)
        {
            m_Context = context;
            // The instrument list only exists after access finishes initializing, so the
            // ListChanged hook is made in OnInstrumentAccessInitializationComplete and not here.
            m_InstrumentAccess.InitializationComplete += OnInstrumentAccessInitializationComplete;
            m_InstrumentAccess.Initialize();

            // ProcedureChanged triggers a full reload of every control. EditorClosing lets open
            // embedded method frames refuse the close.
            m_Context.ProcedureChanging += OnContextProcedureChanging;
            m_Context.ProcedureChanged += OnContextProcedureChanged;
            m_Context.EditorClosing += OnContextEditorClosing;

            // The lists are filled before the description binding. InitializeAssociatedMethods
            // also registers method names as choices for the sample fields and clears sample
            // references to methods that are no longer associated.
            InitializeAssociatedMethods();
            InitializeAssociatedFiles();
            InitializeAssociatedInstruments();

            // Two-way binding with formatting on. With OnPropertyChanged, every keystroke is
            // written to Procedure.Description at once, not only when focus leaves.
            m_ProcedureDescription.DataBindings.Add("Text", m_Context.Procedure, "Description", true, DataSourceUpdateMode.OnPropertyChanged);

            // The launch check box is not bound. OnShowDescriptionAtLaunchCheckStateChanged copies
            // user changes back to the procedure.
            m_ShowDescriptionAtLaunch.Checked = m_Context.Procedure.ShowDescriptionAtLaunch;

            SetupTagsFromContext();

            // The state strip is filled only here; OnContextProcedureChanged only reselects. The
            // label order follows GetStandardValues, and the Next and Previous buttons step
            // through that order by index.
            foreach (ProcedureState state in ProcedureStateConverter.GetStandardValues())
            {
                // Only the lifecycle stages (those before UnknownEnumValue) are offered here; Obsolete and
                // the run states of the eWorkflow list are not.
                if (state < ProcedureState.UnknownEnumValue)
                {
                    m_ProcedureStates.Labels.Add(m_ProcedureStateConverter.ConvertToString(state));
                }
            }

            // The selected label is the converter's string for the current state. If the state is
            // not among the offered labels, IndexOf gives -1 and neither end check below changes
            // the buttons.
            m_ProcedureStates.SelectedItem = ProcedureStateConverter.ConvertTo(m_Context.Procedure.State, typeof(string)) as string;

            // The buttons are adjusted only at the ends of the strip. With four labels, index 3
            // disables Next and index 0 disables Previous; a middle index leaves both buttons as
            // the designer set them.
            if (m_ProcedureStates.Labels.IndexOf(m_ProcedureStates.SelectedItem) == m_ProcedureStates.Labels.Count - 1)
            {
                m_NextState.Enabled = false;
                m_PreviousState.Enabled = true;
            }

            if (m_ProcedureStates.Labels.IndexOf(m_ProcedureStates.SelectedItem) == 0)
            {
                m_PreviousState.Enabled = false;
                m_NextState.Enabled = true;
            }

            // The choice list is built with culture-specific formatting (CultureInvariant false).
            // The current type is then looked up in it by the string from ToString(new
            // FormatInfo(false)).
            var formatInfo = new FormatInfo(FormatInfo.DefaultFormat) { CultureInvariant = false };
            var identifiers = m_Context.Procedure.Type.ChromeleonType.UserInterfaceHelper.GetChoiceList(formatInfo).ToList();
            foreach (var identifier in identifiers)
            {
                m_ProcedureTypes.Items.Add(identifier);
            }

            // If the current type is not in the choice list, its raw BindingValue is shown as the
            // box's text when non-empty. With an empty BindingValue, the box is left without a
            // selection.
            var selectionIndex = identifiers.IndexOf(m_Context.Procedure.Type.ToString(new FormatInfo(false)));
            if (selectionIndex >= 0)
            {
                m_ProcedureTypes.SelectedIndex = selectionIndex;
            }
            else if (m_Context.Procedure.Type.BindingValue.Length > 0)
            {
                m_ProcedureTypes.Text = m_Context.Procedure.Type.BindingValue;
            }
        }

        /// <summary>
        /// Runs Validating on all child controls. Returns false when the description is over the
        /// limit, because OnProcedureDescriptionValidating cancels in that case.
        /// </summary>
        public bool ValidateView()
        {
            return ValidateChildren();
        }

        public HelpTopicId TopicId
        {
            get
            {
                return HelpTopicId.ProcedureGeneral;
            }
        }

        /// <summary>
        /// Asks each embedded frame to close as if its owner were closing. The first refusal
        /// cancels the editor close, and the remaining frames are not asked. The values are copied
        /// to a list first, so the loop is not disturbed if a close removes its entry through
        /// OnEmbeddedFrameInfoWindowClosed.
        /// </summary>
        private void OnContextEditorClosing(object sender, CancelEventArgs e)
        {
            var embeddedFrameInfos = m_EmbeddedFrameInfos.Values.ToList();
            foreach (var embeddedFrameInfo in embeddedFrameInfos)
            {
                if (!embeddedFrameInfo.Close(CloseReason.FormOwnerClosing))
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the tag box with every tag the admin service returns for the given category and
        /// checks those already on the procedure. With no tags the box is disabled, and a MouseMove
        /// handler on its parent panel explains why, because a disabled control raises no mouse
        /// events of its own.
        /// </summary>
        private void SetupTagsFromContext()
        {
            m_TagsComboBox.ClearItems();
            var adminService = AdminConsoleServices.GetService<CmUserAccess>();
            List<string> tags = adminService.GetUserTags("eWorkflow").ToList();
            IList<string> procTags = m_Context.Procedure.Tags;
            if (tags.Count > 0)
            {
                m_TagsComboBox.Enabled = true;
                foreach (var tag in tags)
                {
                    // The check state is set right after each Add, using the index Add returns, so
                    // items and check marks stay aligned.
                    var index = m_TagsComboBox.Items.Add(tag);
                    m_TagsComboBox.SetItemChecked(index, procTags.Contains(tag));
                }
            }
            else
            {
                m_TagsComboBox.Enabled = false;
                customTableLayoutPanel3.MouseMove += OnMouseMove;
            }

        }

        /// <summary>
        /// Shows the no-tags hint once when the pointer is over the tag box's area of the panel,
        /// and hides it when the pointer leaves. GetChildAtPoint with no skip flags also returns
        /// disabled children, so the disabled box is still found.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_TagsComboBox == customTableLayoutPanel3.GetChildAtPoint(e.Location))
            {
                if (!m_TagsToolTipIsShown)
                {
                    m_TagsToolTip.Show(Resources.eWorkflowEditorNoTagsAvailable, customTableLayoutPanel3, e.Location);
                    m_TagsToolTipIsShown = true;
                }
            }
            else
            {
                m_TagsToolTip.Hide(m_TagsComboBox);
                m_TagsToolTipIsShown = false;
            }
        }

        /// <summary>
        /// Reloads every control for the new procedure as Initialize does, with two differences.
        /// The state labels are kept. The description binding and the type list are cleared first,
        /// so neither points at or lists values from the previous procedure.
        /// </summary>
        private void OnContextProcedureChanged(object sender, EventArgs e)
        {
            InitializeAssociatedMethods();
            InitializeAssociatedFiles();
            InitializeAssociatedInstruments();

            m_ProcedureDescription.DataBindings.Clear();
            m_ProcedureDescription.DataBindings.Add("Text", m_Context.Procedure, "Description", true, DataSourceUpdateMode.OnPropertyChanged);

            m_ShowDescriptionAtLaunch.Checked = m_Context.Procedure.ShowDescriptionAtLaunch;

            SetupTagsFromContext();

            m_ProcedureStates.SelectedItem = ProcedureStateConverter.ConvertTo(m_Context.Procedure.State, typeof(string)) as string;

            if (m_ProcedureStates.Labels.IndexOf(m_ProcedureStates.SelectedItem) == m_ProcedureStates.Labels.Count - 1)
            {
                m_NextState.Enabled = false;
                m_PreviousState.Enabled = true;
            }

            if (m_ProcedureStates.Labels.IndexOf(m_ProcedureStates.SelectedItem) == 0)
            {
                m_PreviousState.Enabled = false;
                m_NextState.Enabled = true;
            }

            // Cleared before refilling, so types of the previous procedure do not remain in the
            // list.
            m_ProcedureTypes.Items.Clear();

            FormatInfo formatInfo = new FormatInfo(FormatInfo.DefaultFormat);
            formatInfo.CultureInvariant = false;
            var identifiers = m_Context.Procedure.Type.ChromeleonType.UserInterfaceHelper.GetChoiceList(formatInfo).ToList();
            foreach (var ct in identifiers)
            {
                m_ProcedureTypes.Items.Add(ct);
            }

            var selectionIndex = identifiers.IndexOf(m_Context.Procedure.Type.ToString(new FormatInfo(false)));
            if (selectionIndex >= 0)
            {
                m_ProcedureTypes.SelectedIndex = selectionIndex;
            }
            else if ((m_Context.Procedure.Type.BindingValue.Length > 0))
            {
                m_ProcedureTypes.Text = m_Context.Procedure.Type.BindingValue;
            }
        }

        private void OnContextProcedureChanging(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Menu entries depend on the row at SelectedIndex. Remove is enabled for any method row.
        /// Open and Save As are enabled only when at most one row is selected (singleSelected is
        /// true for more than one). A layout opens only if CanOpenViewSettings passes, other
        /// shortcuts only if their target exists, and embedded methods always; Save As is offered
        /// only for embedded methods.
        /// </summary>
        private void OnMethodsContextMenuOpening(object sender, CancelEventArgs e)
        {
            IAssociatedShortcutItem shortcutItem = null;
            var singleSelected = m_AssociatedMethods.SelectedIndices.Count > 1;
            if (m_AssociatedMethods.SelectedIndex >= 0)
            {
                var methodInfo = m_AssociatedMethods.Items[m_AssociatedMethods.SelectedIndex] as MethodInfo;
                if (methodInfo != null)
                {
                    shortcutItem = methodInfo.ShortcutItem;
                }
            }

            m_MethodOpenToolStripMenuItem.Enabled = false;
            m_MethodRemoveToolStripMenuItem.Enabled = false;
            m_MethodSaveAsToolStripMenuItem.Enabled = false;
            if (shortcutItem != null)
            {
                m_MethodRemoveToolStripMenuItem.Enabled = true;
                if (!singleSelected)
                {
                    if (shortcutItem.Type == ShortcutType.DataPresentationLayout)
                    {
                        var assLayout = shortcutItem as IAssociatedMethod<IDataPresentationLayout>;
                        m_MethodOpenToolStripMenuItem.Enabled = CanOpenViewSettings(assLayout);
                    }
                    else if (shortcutItem.Shortcut)
                    {
                        if (shortcutItem.Exists)
                        {
                            m_MethodOpenToolStripMenuItem.Enabled = true;
                        }
                    }
                    else
                    {
                        m_MethodOpenToolStripMenuItem.Enabled = true;
                    }

                    if (!shortcutItem.Shortcut)
                    {
                        m_MethodSaveAsToolStripMenuItem.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches the three menu entries by sender. Open and Save As act on the row at
        /// SelectedIndex, while Remove takes every selected row through RemoveAssociatedMethods.
        /// </summary>
        private void OnMethodToolStripMenuItemClick(object sender, EventArgs e)
        {
            IAssociatedShortcutItem shortcutItem = null;
            if (m_AssociatedMethods.SelectedIndex >= 0)
            {
                var methodInfo = m_AssociatedMethods.Items[m_AssociatedMethods.SelectedIndex] as MethodInfo;
                if (methodInfo != null && methodInfo.ShortcutItem != null)
                {
                    shortcutItem = methodInfo.ShortcutItem;
                }
            }

            if (shortcutItem != null)
            {
                if (sender == m_MethodOpenToolStripMenuItem)
                {
                    OpenMethod(shortcutItem);
                }
                if (sender == m_MethodRemoveToolStripMenuItem)
                {
                    RemoveAssociatedMethods();
                }
                if (sender == m_MethodSaveAsToolStripMenuItem)
                {
                    // Repaints the list before the Save As picker opens, so the area left by the
                    // closed menu is drawn.
                    Update();
                    MethodSaveAs(shortcutItem);
                }
            }
        }

        /// <summary>
        /// Remove needs an instrument row at SelectedIndex. Open also requires that no more than
        /// one row is selected.
        /// </summary>
        private void OnInstrumentsContextMenuOpening(object sender, CancelEventArgs e)
        {
            IAssociatedInstrument asscInstrument = null;
            var singleSelected = m_AssociatedInstruments.SelectedIndices.Count > 1;
            if (m_AssociatedInstruments.SelectedIndex >= 0)
            {
                var instInfo = m_AssociatedInstruments.Items[m_AssociatedInstruments.SelectedIndex] as InstrumentInfo;
                if (instInfo != null)
                {
                    asscInstrument = instInfo.AssociatedInstrument;
                }
            }

            m_InstrumentOpenToolStripMenuItem.Enabled = false;
            m_InstrumentRemoveToolStripMenuItem.Enabled = false;
            if (asscInstrument != null)
            {
                m_InstrumentRemoveToolStripMenuItem.Enabled = true;
                if (!singleSelected)
                {
                    m_InstrumentOpenToolStripMenuItem.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Open acts on the row at SelectedIndex; Remove handles all selected rows.
        /// </summary>
        private void OnInstrumentToolStripMenuItemClick(object sender, EventArgs e)
        {
            IAssociatedInstrument associatedInstrument = null;
            if (m_AssociatedInstruments.SelectedIndex >= 0)
            {
                var instInfo = m_AssociatedInstruments.Items[m_AssociatedInstruments.SelectedIndex] as InstrumentInfo;
                if (instInfo != null && instInfo.AssociatedInstrument != null)
                {
                    associatedInstrument = instInfo.AssociatedInstrument;
                }
            }

            if (associatedInstrument != null)
            {
                if (sender == m_InstrumentOpenToolStripMenuItem)
                {
                    OpenInstrument(associatedInstrument);
                }
                if (sender == m_InstrumentRemoveToolStripMenuItem)
                {
                    RemoveAssociatedInstruments();
                }
            }
        }

        /// <summary>
        /// Open and Remove are enabled for any file row. Save As is enabled only for an embedded
        /// file, not a shortcut, and only with at most one row selected.
        /// </summary>
        private void OnAttachementContextMenuOpening(object sender, CancelEventArgs e)
        {
            IAssociatedFile associatedFile = null;
            var singleSelected = m_AssociatedFiles.SelectedIndices.Count > 1;
            if (m_AssociatedFiles.SelectedIndex >= 0)
            {
                var attInfo = m_AssociatedFiles.Items[m_AssociatedFiles.SelectedIndex] as AttachementInfo;
                if (attInfo != null)
                {
                    associatedFile = attInfo.AssociatedFile;
                }
            }
            m_AttachementSaveAsToolStripMenuItem.Enabled = false;
            m_AttachementOpenToolStripMenuItem.Enabled = false;
            m_AttachementRemoveToolStripMenuItem.Enabled = false;
            if (associatedFile != null)
            {
                m_AttachementRemoveToolStripMenuItem.Enabled = true;
                m_AttachementOpenToolStripMenuItem.Enabled = true;
                if (!singleSelected && !associatedFile.Shortcut)
                {
                    m_AttachementSaveAsToolStripMenuItem.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Open and Save As use the row at SelectedIndex; Remove handles every selected row.
        /// </summary>
        private void OnAttachementToolStripMenuItemClick(object sender, EventArgs e)
        {
            IAssociatedFile associatedFile = null;
            if (m_AssociatedFiles.SelectedIndex >= 0)
            {
                var attInfo = m_AssociatedFiles.Items[m_AssociatedFiles.SelectedIndex] as AttachementInfo;
                if (attInfo != null && attInfo.AssociatedFile != null)
                {
                    associatedFile = attInfo.AssociatedFile;
                }
            }

            if (associatedFile != null)
            {
                if (sender == m_AttachementOpenToolStripMenuItem)
                {
                    OpenFile(associatedFile);
                }
                if (sender == m_AttachementRemoveToolStripMenuItem)
                {
                    RemoveAssociatedFiles();
                }
                if (sender == m_AttachementSaveAsToolStripMenuItem)
                {
                    FileSaveAs(associatedFile);
                }
            }
        }

        /// <summary>
        /// Syncs the checked tags with the procedure in both directions. A checked tag missing from
        /// Procedure.Tags is added, an unchecked tag present there is removed, and others are
        /// untouched. Example: tags A, B and C, with A and C checked and procedure tags B and C,
        /// gives AddTag(A) and RemoveTag(B).
        /// </summary>
        private void OnTagsChanged(object sender, EventArgs e)
        {
            foreach (object item in m_TagsComboBox.Items)
            {
                string tag = item as string;
                if (tag != null)
                {
                    bool checkedTag = m_TagsComboBox.CheckedItems.Contains(tag);
                    bool procTags = m_Context.Procedure.Tags.Contains(tag);
                    if (checkedTag && !procTags)
                    {
                        m_Context.Procedure.AddTag(tag);
                    }
                    if ((!checkedTag) && (procTags))
                    {
                        m_Context.Procedure.RemoveTag(tag);
                    }
                }
            }
        }

        private void OnAssociatedFilesSelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove is enabled exactly when at least one file row is selected; the other two
            // lists follow the same rule.
            m_AssociatedFileRemove.Enabled = m_AssociatedFiles.SelectedIndices.Any();
        }

        private void OnAssociatedFilesSelectedItemDoubleClicked(object sender, EventArgs e)
        {
            OpenFile();
        }

        private void OnAssociatedMethodsSelectedIndexChanged(object sender, EventArgs e)
        {
            m_AssociatedMethodRemove.Enabled = m_AssociatedMethods.SelectedIndices.Any();
        }

        private void OnAssociatedMethodsSelectedItemDoubleClicked(object sender, EventArgs e)
        {
            OpenMethod();
        }

        private void OnAssociatedInstrumentsSelectedItemDoubleClicked(object sender, EventArgs e)
        {
            OpenInstrument();
        }

        private void OnAssociatedInstrumentsSelectedIndexChanged(object sender, EventArgs e)
        {
            m_AssociatedInstrumentRemove.Enabled = m_AssociatedInstruments.SelectedIndices.Any();
        }

        /// <summary>
        /// Shared by all three lists. On focus with no selection, the first row is selected, so
        /// Delete and Return from the keyboard act on a visible row. Empty lists are left alone.
        /// </summary>
        private void OnAssociatedItemsGotFocus(object sender, EventArgs e)
        {
            var listBox = sender as CustomListBox;
            if (listBox == null) { return; }
            if (listBox.SelectedIndex < 0 && listBox.Items.Count > 0)
            {
                listBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Delete removes all selected instruments; Return opens the one at SelectedIndex. The
        /// method and file lists use the same keys.
        /// </summary>
        private void OnAssociatedInstrumentsKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveAssociatedInstruments();
            }
            else if (e.KeyCode == Keys.Return)
            {
                OpenInstrument();
            }
        }

        private void OnAssociatedMethodsKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveAssociatedMethods();
            }
            else if (e.KeyCode == Keys.Return)
            {
                OpenMethod();
            }
        }

        private void OnAssociatedFilesKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveAssociatedFiles();
            }
            else if (e.KeyCode == Keys.Return)
            {
                OpenFile();
            }
        }

        /// <summary>
        /// One-shot handler: it removes itself, then listens for changes to the instrument list,
        /// which exists only once access is initialized. Dispose removes the ListChanged hook
        /// again.
        /// </summary>
        private void OnInstrumentAccessInitializationComplete(object sender, EventArgs e)
        {
            m_InstrumentAccess.InitializationComplete -= OnInstrumentAccessInitializationComplete;
            m_InstrumentAccess.Instruments.ListChanged += OnInstrumentsListChanged;
        }

        /// <summary>
        /// Only repaints, so rows show their current icon and text. Rows are not rebuilt from the
        /// changed list.
        /// </summary>
        private void OnInstrumentsListChanged(object sender, ListChangedEventArgs e)
        {
            m_AssociatedInstruments.Refresh();
        }

        /// <summary>
        /// Moves one label forward and writes the converted state to the procedure. Example with
        /// labels A, B, C and B selected: index 1 becomes 2, C is selected and set, Previous is
        /// enabled, and because 2 is the last index, Next is disabled. On the last label the index
        /// stays and only the buttons are set. An empty selection does nothing.
        /// </summary>
        private void OnNextStateClick(object sender, EventArgs e)
        {
            var selectedItem = m_ProcedureStates.SelectedItem;
            if (!string.IsNullOrEmpty(selectedItem))
            {
                var index = m_ProcedureStates.Labels.IndexOf(selectedItem);
                if (index < m_ProcedureStates.Labels.Count - 1)
                {
                    index++;
                    m_ProcedureStates.SelectedItem = m_ProcedureStates.Labels[index];
                    m_Context.Procedure.State = (ProcedureState)ProcedureStateConverter.ConvertFrom(m_ProcedureStates.SelectedItem);
                    m_PreviousState.Enabled = true;
                }
                if (index == m_ProcedureStates.Labels.Count - 1)
                {
                    m_NextState.Enabled = false;
                    m_PreviousState.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Mirror of OnNextStateClick. With B selected in A, B, C, index 1 becomes 0, A is selected
        /// and set, Next is enabled, and Previous is disabled because index 0 is the first label.
        /// </summary>
        private void OnPreviousStateClick(object sender, EventArgs e)
        {
            var selectedItem = m_ProcedureStates.SelectedItem;
            if (!string.IsNullOrEmpty(selectedItem))
            {
                var index = m_ProcedureStates.Labels.IndexOf(selectedItem);
                if (index > 0)
                {
                    index--;
                    m_ProcedureStates.SelectedItem = m_ProcedureStates.Labels[index];
                    m_Context.Procedure.State = (ProcedureState)ProcedureStateConverter.ConvertFrom(m_ProcedureStates.SelectedItem);
                    m_NextState.Enabled = true;
                }
                if (index == 0)
                {
                    m_PreviousState.Enabled = false;
                    m_NextState.Enabled = true;
                }
            }
        }

        private void OnAssociatedFileRemoveClick(object sender, EventArgs e)
        {
            RemoveAssociatedFiles();
        }

        /// <summary>
        /// Adds the files chosen in a multi-select dialog, all stored as ShortcutDialog.AsLink
        /// says: a link, or the file itself when false. Add and Remove are disabled while this
        /// runs. Finally restores the cursor and Add, and enables Remove only if rows are still
        /// selected.
        /// </summary>
        private void OnAssociatedFileAddClick(object sender, EventArgs e)
        {
            var cursor = Cursor;
            try
            {
                m_AssociatedFileAdd.Enabled = false;
                m_AssociatedFileRemove.Enabled = false;

                var openFileDialog = new OpenFileDialog { Multiselect = true };
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    ShortcutDialog shortcutDialog = new ShortcutDialog();
                    if (shortcutDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Update();
                        var asLink = shortcutDialog.AsLink;
                        Cursor = Cursors.WaitCursor;

                        for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                        {
                            // A duplicate is found by the name without folder (SafeFileNames[i]),
                            // compared exactly against the model names. Its view row is searched
                            // for separately, ignoring case.
                            var foundFile = m_Context.Procedure.SequenceDefinition.AssociatedFiles.FirstOrDefault(
                                    assFile => assFile.Name.Equals(openFileDialog.SafeFileNames[i]));
                            if (foundFile != null)
                            {
                                var foundItem = m_AssociatedFiles.Items.Cast<AttachementInfo>().FirstOrDefault(
                                    ai => string.Equals(ai.AssociatedFile.Name, foundFile.Name, StringComparison.OrdinalIgnoreCase));

                                var messageText = string.Format(Resources.ItemReplaceText, foundFile.Name);
                                var messageCaption = string.Format(Resources.ItemReplaceCaption, Resources.ItemTypeFile);

                                // On Yes the model entry is swapped and the view row is replaced
                                // at its old position, so the list order is kept. On No the file
                                // is skipped and the loop moves on to the next one.
                                if (MessageBox.Show(messageText, messageCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    var associatedFile = new AssociatedFile(openFileDialog.FileNames[i], asLink, string.Empty);
                                    var newItem = new AttachementInfo(m_AssociatedFiles, associatedFile);

                                    m_Context.Procedure.SequenceDefinition.AssociatedFiles.Remove(foundFile);
                                    m_Context.Procedure.SequenceDefinition.AssociatedFiles.Add(associatedFile);

                                    // If no view row matched the replaced model entry, the new row
                                    // is appended at the end instead of sorted in.
                                    if (foundItem != null)
                                    {
                                        var index = m_AssociatedFiles.Items.IndexOf(foundItem);
                                        m_AssociatedFiles.Items.Remove(foundItem);
                                        m_AssociatedFiles.Items.Insert(index, newItem);
                                    }
                                    else
                                    {
                                        m_AssociatedFiles.Items.Add(newItem);
                                    }
                                }
                            }
                            else
                            {
                                // A new name is added to the model and inserted into the view,
                                // sorted among files with the same extension.
                                var associatedFile = new AssociatedFile(openFileDialog.FileNames[i], asLink, string.Empty);
                                m_Context.Procedure.SequenceDefinition.AssociatedFiles.Add(associatedFile);
                                AddFileOrderedToView(associatedFile);
                            }
                        }
                    }
                }
            }
            finally
            {
                Cursor = cursor;
                m_AssociatedFileAdd.Enabled = true;
                m_AssociatedFileRemove.Enabled = m_AssociatedFiles.SelectedIndices.Any();
            }
        }

        /// <summary>
        /// Adds instrument methods, processing methods, report definitions, spectral libraries and
        /// layouts picked in the object picker, as links or embedded copies per ShortcutDialog. Any
        /// exception is logged and reported in a message box. Finally restores the cursor,
        /// re-enables Add, and enables Remove only when rows are selected.
        /// </summary>
        private void OnAssociatedMethodAddClick(object sender, EventArgs e)
        {
            var cursor = Cursor;
            try
            {
                m_AssociatedMethodAdd.Enabled = false;
                m_AssociatedMethodRemove.Enabled = false;

                Cursor = Cursors.WaitCursor;
                var objectPicker = new ObjectPickerDialog();
                // Start location: the parent of the last pick, else the procedure's parent folder,
                // else the picker's default.
                if (m_InitialAddMethodUri != null)
                {
                    objectPicker.InitialUrl = m_InitialAddMethodUri;
                }
                else if (m_Context.Procedure.Parent != null)
                {
                    objectPicker.InitialUrl = m_Context.Procedure.Parent.Url;
                }
                objectPicker.HideLegacyDataVaults = true;
                objectPicker.Title = Resources.DataPickerAddMethodTitle;
                objectPicker.PickButtonText = Resources.DataPickerAddMethodButton;
                objectPicker.AddFilter(ItemTypeId.InstrumentMethod, ItemTypeId.ProcessingMethod, ItemTypeId.ReportDefinition, ItemTypeId.SpectraLibrary, ItemTypeId.DataPresentationLayout);
                objectPicker.DefaultView = ObjectPickerView.Tiles;
                if (objectPicker.ShowDialog(this) == DialogResult.OK)
                {
                    Update();
                    var shortcutDialog = new ShortcutDialog();
                    if (shortcutDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Update();
                        Cursor = Cursors.WaitCursor;

                        var asLink = shortcutDialog.AsLink;
                        // Spectral libraries are added in a pass of their own before the other
                        // types, which is why the switch below skips SpectraLibrary. Each
                        // AddMethod call may prompt to replace a same-named entry.
                        var spectraLibraryUrls = objectPicker.SelectedUrls.Where(item => ItemCache.GetItemTypeFromUri(item).ItemTypeId == ItemTypeId.SpectraLibrary);
                        foreach (var url in spectraLibraryUrls)
                        {
                            AddMethod<ISpectraLibrary>(url, m_Context.Procedure.SequenceDefinition.AssociatedSpectralLibraries, asLink);
                        }

                        ItemTypeId itemTypeId;
                        foreach (var methodUrl in objectPicker.SelectedUrls)
                        {
                            itemTypeId = ItemCache.GetItemTypeFromUri(methodUrl).ItemTypeId;
                            switch (itemTypeId)
                            {
                                case ItemTypeId.InstrumentMethod:
                                    // Instrument and processing method names are offered as
                                    // sample-field choices only when AddMethod reports that the
                                    // entry was added or replaced.
                                    if (AddMethod<IInstrumentMethod>(methodUrl, m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods, asLink))
                                    {
                                        AddMethodToDiscreteValues(methodUrl, itemTypeId);
                                    }
                                    break;
                                case ItemTypeId.ProcessingMethod:
                                    if (AddMethod<IProcessingMethod>(methodUrl, m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods, asLink))
                                    {
                                        // A processing method also brings in the spectral
                                        // libraries it references, looked up in its own folder.
                                        ApplySpectralLibraryReferences(methodUrl, asLink);
                                        AddMethodToDiscreteValues(methodUrl, itemTypeId);
                                    }
                                    break;
                                case ItemTypeId.ReportDefinition:
                                    AddMethod<IReportDefinition>(methodUrl, m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions, asLink);
                                    break;
                                case ItemTypeId.DataPresentationLayout:
                                    AddMethod<IDataPresentationLayout>(methodUrl, m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts, asLink);
                                    break;
                                // These two types get no handling here; spectral libraries were
                                // added in the pass above.
                                case ItemTypeId.EluotropicSeries:
                                    break;
                                case ItemTypeId.SpectraLibrary:
                                    break;
                            }
                        }
                        m_AssociatedMethods.Refresh();
                        // Remembered so that the next Add opens the picker where the user last
                        // picked.
                        m_InitialAddMethodUri = objectPicker.SelectedParentUrl;
                    }
                }
            }
            catch (Exception ex)
            {
                m_Context.Logger.Error("Unknown exception during add method operation", ex);
                MessageBox.Show(Resources.AddMethodFailed, Resources.AddMethodFailedCaption);
            }
            finally
            {
                Cursor = cursor;
                m_AssociatedMethodAdd.Enabled = true;
                m_AssociatedMethodRemove.Enabled = m_AssociatedMethods.SelectedIndices.Any();
            }
        }

        /// <summary>
        /// Adds the libraries a processing method references. Only relative references are
        /// resolved: the reference's file name without extension is matched against the names of
        /// spectral libraries in the method's parent folder. Example: a relative reference ending
        /// in Lib1 plus an extension matches a sibling named Lib1. Absolute references, and methods
        /// without a parent, add nothing. Errors are only logged, so the processing method itself
        /// stays added.
        /// </summary>
        private void ApplySpectralLibraryReferences(Uri method, bool asLink)
        {
            try
            {
                if (ItemCache.Exists(method))
                {
                    var item = ItemCache.GetItem(method);
                    var processingMethod = item as IProcessingMethod;
                    if (processingMethod != null)
                    {
                        var libraryReferences = processingMethod.SpectraLibraryScreening.LibraryReferences;
                        foreach (var libraryReference in libraryReferences.Where(reference => !reference.Url.IsAbsoluteUri))
                        {
                            ISpectraLibrary spectraLibrary;
                            if (processingMethod.Parent != null)
                            {
                                var specralLibraries = processingMethod.Parent.Children.SpectraLibraries;
                                spectraLibrary = specralLibraries.FirstOrDefault(lib => lib.Name.Equals(Path.GetFileNameWithoutExtension(libraryReference.Url.ToString())));
                            }
                            else
                            {
                                spectraLibrary = null;
                            }
                            if (spectraLibrary != null)
                            {
                                // Uses the URL overload, so a library with the same name that is
                                // already associated triggers a replace prompt.
                                AddMethod(spectraLibrary.Url, m_Context.Procedure.SequenceDefinition.AssociatedSpectralLibraries, asLink);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                m_Context.Logger.Error("Failed to add the spectral libraries associated with the corresponding processing method", ex);
            }
        }

        private void OnAssociatedMethodRemoveClick(object sender, EventArgs e)
        {
            RemoveAssociatedMethods();
        }

        /// <summary>
        /// Adds the instruments chosen in the selector. A pick whose name and server name both
        /// match an associated instrument, ignoring case, prompts for replacement. Otherwise it is
        /// added to the model and inserted sorted into the view. Finally restores the buttons and
        /// the cursor.
        /// </summary>
        private void OnAssociatedInstrumentAddClick(object sender, EventArgs e)
        {
            var cursor = Cursor;
            try
            {
                m_AssociatedInstrumentAdd.Enabled = false;
                m_AssociatedInstrumentRemove.Enabled = false;
                using (var instSelector = new InstrumentSelectorForm())
                {
                    instSelector.MultiSelect = true;
                    if (instSelector.ShowDialog() == DialogResult.OK)
                    {
                        Update();
                        Cursor = Cursors.WaitCursor;
                        foreach (var instrument in instSelector.SelectedInstruments)
                        {
                            var newAssInstrument = new AssociatedInstrument(instrument.Name, instrument.ServerName);

                            var foundInst = m_Context.Procedure.SequenceDefinition.AssociatedInstruments.
                                FirstOrDefault(assInst => string.Equals(assInst.InstrumentName, newAssInstrument.InstrumentName, StringComparison.OrdinalIgnoreCase) && string.Equals(assInst.InstrumentServerName, newAssInstrument.InstrumentServerName, StringComparison.OrdinalIgnoreCase));

                            if (foundInst == null)
                            {
                                m_Context.Procedure.SequenceDefinition.AssociatedInstruments.Add(newAssInstrument);
                                AddInstrumentOrderedToView(newAssInstrument);
                            }
                            else
                            {
                                // Built before the prompt because its Text is what finds the old
                                // row in the view.
                                var newInstrumentInfo = new InstrumentInfo(m_AssociatedInstruments, InstrumentAccess, newAssInstrument);

                                var messageText = string.Format(Resources.ItemReplaceText, foundInst.InstrumentName);
                                var messageCaption = string.Format(Resources.ItemReplaceCaption, Resources.ItemTypeInstrument);
                                if (MessageBox.Show(messageText, messageCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                                {
                                    try
                                    {
                                        // SuspendInstrumentTypeUpdate is true only while the old
                                        // instrument is removed and the new one added. Finally
                                        // resets it even if the swap throws.
                                        m_Context.SuspendInstrumentTypeUpdate = true;
                                        m_Context.Procedure.SequenceDefinition.AssociatedInstruments.Remove(foundInst);
                                        m_Context.Procedure.SequenceDefinition.AssociatedInstruments.Add(newAssInstrument);

                                        var instrInfo = m_AssociatedInstruments.Items.Cast<InstrumentInfo>().FirstOrDefault(info => string.Equals(info.Text, newInstrumentInfo.Text, StringComparison.OrdinalIgnoreCase));
                                        if (instrInfo != null)
                                        {
                                            var index = m_AssociatedInstruments.Items.IndexOf(instrInfo);
                                            m_AssociatedInstruments.Items.Remove(instrInfo);
                                            // Unsubscribe on the replaced row detaches its
                                            // handler, and disconnects the instrument if that row
                                            // opened the connection.
                                            instrInfo.Unsubscribe();
                                            m_AssociatedInstruments.Items.Insert(index, newInstrumentInfo);
                                        }
                                    }
                                    finally
                                    {
                                        m_Context.SuspendInstrumentTypeUpdate = false;
                                    }
                                }
                            }
                        }
                        m_AssociatedInstruments.Refresh();
                    }
                }
            }
            finally
            {
                m_AssociatedInstrumentAdd.Enabled = true;
                m_AssociatedInstrumentRemove.Enabled = m_AssociatedInstruments.SelectedIndices.Any();
                Cursor = cursor;
            }
        }

        private void OnAssociatedInstrumentRemoveClick(object sender, EventArgs e)
        {
            RemoveAssociatedInstruments();
        }

        /// <summary>
        /// Parses the combo's text back into Procedure.Type with FormatInfo(false), the same format
        /// used to look up the type when the list was filled.
        /// </summary>
        private void OnProcedureTypesSelectedIndexChanged(object sender, EventArgs e)
        {
            FormatInfo formatInfo = new FormatInfo(false);
            m_Context.Procedure.Type.Parse(m_ProcedureTypes.Text, formatInfo);
        }

        /// <summary>
        /// Writes only on a real difference, so setting Checked from the procedure in Initialize
        /// does not write the same value back.
        /// </summary>
        private void OnShowDescriptionAtLaunchCheckStateChanged(object sender, EventArgs e)
        {
            if (m_ShowDescriptionAtLaunch.Checked != m_Context.Procedure.ShowDescriptionAtLaunch)
            {
                m_Context.Procedure.ShowDescriptionAtLaunch = m_ShowDescriptionAtLaunch.Checked;
            }
        }

        /// <summary>
        /// Re-checks on every keystroke, so the error icon appears as soon as the limit is passed.
        /// </summary>
        private void OnProcedureDescriptionTextChanged(object sender, EventArgs e)
        {
            ValidateProcedureDescription();
        }

        private void OnProcedureDescriptionValidating(object sender, CancelEventArgs e)
        {
            e.Cancel = !ValidateProcedureDescription();
        }

        /// <summary>
        /// Sets or clears the error icon and reports whether the text fits. 255 characters pass;
        /// 256 show the MaxLengthViolation message and return false.
        /// </summary>
        private bool ValidateProcedureDescription()
        {
            if (m_ProcedureDescription.Text.Length > MaxProcedureDescriptionLength)
            {
                m_ErrorProvider.SetError(m_ProcedureDescription, string.Format(Resources.MaxLengthViolation, MaxProcedureDescriptionLength));
                return false;
            }
            m_ErrorProvider.SetError(m_ProcedureDescription, string.Empty);
            return true;
        }

        /// <summary>
        /// Drops a shortcut frame from tracking when its window closes and detaches this handler,
        /// so a later OpenMethod registers the frame again.
        /// </summary>
        private void OnShortcutFrameInfoWindowClosed(object sender, FrameInfoEventArgs e)
        {
            var index = m_ShortcutFrameInfos.IndexOf(e.FrameInfo);
            if (index >= 0)
            {
                var frameInfo = m_ShortcutFrameInfos[index];
                frameInfo.WindowClosed -= OnShortcutFrameInfoWindowClosed;
                m_ShortcutFrameInfos.Remove(frameInfo);
            }
        }

        /// <summary>
        /// Finds the dictionary key by reference to the closed FrameInfo, removes the entry and
        /// detaches the handler. A later OpenMethod then makes a fresh copy of the method.
        /// </summary>
        private void OnEmbeddedFrameInfoWindowClosed(object sender, FrameInfoEventArgs e)
        {
            FrameIdentifier frameIdentifier = null;
            foreach (var pair in m_EmbeddedFrameInfos)
            {
                if (ReferenceEquals(pair.Value, e.FrameInfo))
                {
                    frameIdentifier = pair.Key;
                    break;
                }
            }

            if (frameIdentifier != null)
            {
                FrameInfo frameInfo;
                frameInfo = m_EmbeddedFrameInfos[frameIdentifier];
                m_EmbeddedFrameInfos.Remove(frameIdentifier);
                frameInfo.WindowClosed -= OnEmbeddedFrameInfoWindowClosed;
            }
        }

        /// <summary>
        /// Save callback handed to embedded frames through SaveItemHandler; item is the edited
        /// copy. In Closing mode with a tracked frame, the user chooses: Cancel returns
        /// UserCancelled, No returns Reverted, Yes saves. Other modes save without asking. Saving
        /// silently replaces the same-named associated entry as an embedded method with
        /// forceUpdateTransactionLog set. The result is Saved only when AddMethod returns true,
        /// otherwise Aborted.
        /// </summary>
        private SaveItemsResult SaveStudioMethod(FrameIdentifier ident, IDataItem item, SaveItemsMode mode)
        {
            SaveItemsResult result = SaveItemsResult.Aborted;

            bool saveItem = true;

            FrameInfo frameInfo;
            m_EmbeddedFrameInfos.TryGetValue(ident, out frameInfo);

            if (mode == SaveItemsMode.Closing && frameInfo != null)
            {
                var text = string.Format(Resources.StudioItemModified, ident.Type.ToDisplayString(), item.Name);
                var dialogResult = MessageBox.Show(frameInfo.Window, text, Resources.StudioModifiedCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dialogResult == DialogResult.Cancel)
                {
                    saveItem = false;
                    result = SaveItemsResult.UserCancelled;
                }
                else if (dialogResult == DialogResult.No)
                {
                    saveItem = false;
                    result = SaveItemsResult.Reverted;
                }
            }

            if (saveItem)
            {
                if (frameInfo != null)
                {
                    // Other views in the editor window are told that the item is about to be saved, so
                    // they store their pending changes before it is copied back into the template.
                    frameInfo.Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.SavingItem, frameInfo.Environment.ActiveObject, item));
                }
                bool methodSaved;
                switch (ident.Type)
                {
                    case ShortcutType.DataPresentationLayout:
                        var layout = item as IDataPresentationLayout;
                        methodSaved = AddMethod<IDataPresentationLayout>(layout, m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts, false, true, true);
                        break;
                    case ShortcutType.InstrumentMethod:
                        var instrMethod = item as IInstrumentMethod;
                        methodSaved = AddMethod<IInstrumentMethod>(instrMethod, m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods, false, true, true);
                        break;
                    case ShortcutType.ProcessingMethod:
                        var procMethod = item as IProcessingMethod;
                        methodSaved = AddMethod<IProcessingMethod>(procMethod, m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods, false, true, true);
                        break;
                    case ShortcutType.ReportDefinition:
                        var repMethod = item as IReportDefinition;
                        methodSaved = AddMethod<IReportDefinition>(repMethod, m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions, false, true, true);
                        break;
                    case ShortcutType.SpectralLibrary:
                        var slibMethod = item as ISpectraLibrary;
                        methodSaved = AddMethod<ISpectraLibrary>(slibMethod, m_Context.Procedure.SequenceDefinition.AssociatedSpectralLibraries, false, true, true);
                        break;
                    default:
                        // Types without an associated list here raise NotSupportedException, and
                        // nothing is saved.
                        throw new NotSupportedException(ident.Type.ToDisplayString());
                }

                if (methodSaved)
                {
                    result = SaveItemsResult.Saved;
                }
            }

            return result;
        }

        /// <summary>
        /// Saves an embedded method as a standalone item. The picker works in location mode, is
        /// filtered to the method's type, hides read-only vaults and locked objects, and asks
        /// before overwriting. It starts at the last Save As folder, or else at the procedure's
        /// parent.
        /// </summary>
        private void MethodSaveAs(IAssociatedShortcutItem shortcutItem)
        {
            var cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                var objectPicker = new ObjectPickerDialog { HideReadOnlyDataVaults = true, HideLockedObjects = true, Title = Resources.SaveMethodAsTitle, PickButtonText = Resources.SaveButtonText, OverwritePrompt = true, PickMode = PickMode.PickLocation };


                IDataItem dataItem = null;
                switch (shortcutItem.Type)
                {
                    case ShortcutType.DataPresentationLayout:
                        var layouItem = shortcutItem as IAssociatedMethod<IDataPresentationLayout>;
                        dataItem = layouItem.Method;
                        objectPicker.AddFilter(ItemTypeId.DataPresentationLayout);
                        break;
                    case ShortcutType.InstrumentMethod:
                        var instrItem = shortcutItem as IAssociatedMethod<IInstrumentMethod>;
                        dataItem = instrItem.Method;
                        objectPicker.AddFilter(ItemTypeId.InstrumentMethod);
                        break;
                    case ShortcutType.ProcessingMethod:
                        var procItem = shortcutItem as IAssociatedMethod<IProcessingMethod>;
                        dataItem = procItem.Method;
                        objectPicker.AddFilter(ItemTypeId.ProcessingMethod);
                        break;
                    case ShortcutType.ReportDefinition:
                        var repItem = shortcutItem as IAssociatedMethod<IReportDefinition>;
                        dataItem = repItem.Method;
                        objectPicker.AddFilter(ItemTypeId.ReportDefinition);
                        break;
                    case ShortcutType.SpectralLibrary:
                        var slibItem = shortcutItem as IAssociatedMethod<ISpectraLibrary>;
                        dataItem = slibItem.Method;
                        objectPicker.AddFilter(ItemTypeId.SpectraLibrary);
                        break;
                }
                objectPicker.DefaultView = ObjectPickerView.Tiles;
                objectPicker.InitialName = dataItem.Name;

                if (m_InitialSaveAsMethodUri != null)
                {
                    objectPicker.InitialUrl = m_InitialSaveAsMethodUri;
                }
                else if (m_Context.Procedure.Parent != null)
                {
                    objectPicker.InitialUrl = m_Context.Procedure.Parent.Url;
                }

                if (objectPicker.ShowDialog(this) == DialogResult.OK)
                {
                    // Lets pending paint messages run, so the closed picker's area is redrawn
                    // before the copy starts.
                    Application.DoEvents();
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        var parent = ItemCache.GetItem(objectPicker.SelectedParentUrl) as IParentItem;
                        var url = objectPicker.SelectedUrls.First();
                        if ((parent != null) && url != null)
                        {
                            // A new transaction with unlimited timeout groups two steps: deleting
                            // any existing item at the target, and copying the method there.
                            // Complete is reached, and the folder remembered, only after CopyTo
                            // returns.
                            using (var ts = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                            {
                                // The name is the last path part of the picked URL without
                                // extension, unescaped before copying. For example, a path ending
                                // in My%20Method plus an extension gives My Method.
                                var name = Path.GetFileNameWithoutExtension(url.AbsolutePath);
                                if (ItemCache.Exists(url))
                                {
                                    var foundItem = ItemCache.GetItem(url);
                                    foundItem.Delete();
                                }
                                dataItem.CopyTo(parent, Uri.UnescapeDataString(name), CopyOptions.DontCopyAuditTrail);
                                ts.Complete();
                                m_InitialSaveAsMethodUri = parent.Url;
                            }
                        }
                    }
                    catch (DataException ex)
                    {
                        // Data errors are reported to the user here; other exceptions leave this
                        // method after the cursor is restored.
                        ChromeleonExceptionHandler.ReportError(ex);
                    }
                }
            }
            finally
            {
                Cursor = cursor;
            }
        }

        /// <summary>
        /// Opens an associated method. A shortcut opens the stored item in its own frame, tracked
        /// in m_ShortcutFrameInfos. An embedded method is opened once per FrameIdentifier, as a
        /// copy in a workflow frame whose saves go through SaveStudioMethod; a second open
        /// reactivates that frame. Methods whose Exists is false do nothing, and DataException is
        /// logged as a warning.
        /// </summary>
        private void OpenMethod(IAssociatedShortcutItem method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            var cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                if (method.Exists)
                {
                    IDataItem item = null;
                    switch (method.Type)
                    {
                        case ShortcutType.DataPresentationLayout:
                            var layouItem = method as IAssociatedMethod<IDataPresentationLayout>;
                            // A layout opens only if CanOpenViewSettings passes, that is as a
                            // shortcut with a loaded method that has a Sequence. Otherwise an
                            // error is shown and nothing opens.
                            if (!CanOpenViewSettings(layouItem))
                            {
                                MessageBox.Show(Resources.OpenViewSettingError, Resources.OpenMethodFailedCaption, MessageBoxButtons.OK);
                                return;
                            }
                            item = layouItem.Method;
                            break;
                        case ShortcutType.InstrumentMethod:
                            var instrItem = method as IAssociatedMethod<IInstrumentMethod>;
                            item = instrItem.Method;
                            break;
                        case ShortcutType.ProcessingMethod:
                            var procItem = method as IAssociatedMethod<IProcessingMethod>;
                            item = procItem.Method;
                            break;
                        case ShortcutType.ReportDefinition:
                            var repItem = method as IAssociatedMethod<IReportDefinition>;
                            item = repItem.Method;
                            break;
                        case ShortcutType.SpectralLibrary:
                            var slibItem = method as IAssociatedMethod<ISpectraLibrary>;
                            item = slibItem.Method;
                            break;
                    }

                    FrameInfo frameInfo;
                    if (method.Shortcut)
                    {
                        // Each shortcut frame is tracked once, with one WindowClosed handler, even
                        // when the same frame is returned again.
                        frameInfo = FrameManager.OpenFrame(item);
                        if (!m_ShortcutFrameInfos.Contains(frameInfo))
                        {
                            frameInfo.WindowClosed += OnShortcutFrameInfoWindowClosed;
                            m_ShortcutFrameInfos.Add(frameInfo);
                        }
                    }
                    else
                    {
                        var frameIdentifier = new FrameIdentifier(method);
                        if (!m_EmbeddedFrameInfos.ContainsKey(frameIdentifier))
                        {
                            // The frame edits a copy (CopyTo with no parent), so changes reach the
                            // procedure only when SaveStudioMethod writes them back.
                            var copyItem = item.CopyTo(null);
                            frameInfo = FrameManager.OpenWorkflowFrame(m_Context.Procedure.SequenceDefinition, copyItem);
                            var saveItemHandler = new SaveItemHandler(frameIdentifier, copyItem, SaveStudioMethod);

                            frameInfo.WindowClosed += OnEmbeddedFrameInfoWindowClosed;
                            frameInfo.SaveItemHandler = saveItemHandler;
                            m_EmbeddedFrameInfos.Add(frameIdentifier, frameInfo);
                        }
                        else
                        {
                            frameInfo = m_EmbeddedFrameInfos[frameIdentifier];
                        }
                    }

                    if (frameInfo != null)
                    {
                        frameInfo.ActivateFrame();
                    }
                }
            }
            catch (DataException ex)
            {
                m_Context.Logger.Warn(ex);
            }
            finally
            {
                Cursor = cursor;
            }
        }

        /// <summary>
        /// Opens the row at SelectedIndex; used by double-click and by the Return key.
        /// </summary>
        private void OpenMethod()
        {
            int index = m_AssociatedMethods.SelectedIndex;
            if (index >= 0 && index < m_AssociatedMethods.Items.Count)
            {
                var methodInfo = m_AssociatedMethods.Items[index] as MethodInfo;
                if (methodInfo != null && methodInfo.ShortcutItem != null)
                {
                    OpenMethod(methodInfo.ShortcutItem);
                }
            }
        }

        /// <summary>
        /// Opens an associated file with the shell after the user confirms. A shortcut whose target
        /// is missing gets a message and stops. A shortcut launches ShortcutPath directly. An
        /// embedded file is written to a temp file, which is opened instead and watched for
        /// changes. Any failure is logged and shown as FileOpenFailed.
        /// </summary>
        private void OpenFile(IAssociatedFile file)
        {
            if (file != null)
            {
                if (file.Shortcut && !file.Exists)
                {
                    MessageBox.Show(Resources.FileNotAvailable, Resources.FileNotAvailableCaption);
                    return;
                }

                var messageText = string.Format(Resources.RunProcess, file.Name);
                var result = MessageBox.Show(messageText, Resources.RunProcessCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    var cursor = Cursor;
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        // UseShellExecute starts the file through the shell, so the program comes
                        // from the file type. ErrorDialog shows the system's own message if the
                        // launch fails.
                        var processStartInfo = new ProcessStartInfo { UseShellExecute = true, ErrorDialog = true };
                        if (file.Shortcut)
                        {
                            processStartInfo.FileName = file.ShortcutPath;
                        }
                        else
                        {
                            ProcessContext context = null;
                            // One ProcessContext per file Id. It is rebuilt when missing, or when
                            // the stored file was written after the context's recorded time. With
                            // recorded time T1 and file write time T2 later than T1, the old entry
                            // is removed and a fresh temp copy written. Otherwise the existing
                            // temp file is reopened unchanged, so edits already made in it are
                            // kept.
                            if (!m_ProcessContextDict.TryGetValue(file.Id, out context) || context.LastUpdatedDateTime < file.FileProperties.LastWriteTimeUtc)
                            {
                                if (context != null && context.LastUpdatedDateTime < file.FileProperties.LastWriteTimeUtc)
                                {
                                    m_ProcessContextDict.Remove(file.Id);
                                }

                                // ProcessContext receives a random path under the system temp
                                // folder and the file's name; the TempFile and TempFolder used
                                // next come from it.
                                var tempFile = Path.GetRandomFileName();
                                var tmpPth = Path.GetTempPath();
                                context = new ProcessContext(System.IO.Path.Combine(tmpPth, tempFile), file.Name);
                                m_ProcessContextDict.Add(file.Id, context);

                                if (File.Exists(context.TempFile))
                                {
                                    File.Delete(context.TempFile);
                                }
                                if (!Directory.Exists(context.TempFolder))
                                {
                                    Directory.CreateDirectory(context.TempFolder);
                                }
                                // Writes the stored content to the temp file and records the
                                // stored write time used by the freshness check above. RequireSave
                                // is the hook that writes changes back.
                                file.Create(context.TempFile);
                                context.LastUpdatedDateTime = file.FileProperties.LastWriteTimeUtc;
                                context.RequireSave += OnProcessContextRequireSave;
                            }
                            // The watcher is started once per context, including a reused one.
                            if (!context.FileWatcherActivated)
                            {
                                context.ActivateFileWatcher();
                            }
                            processStartInfo.FileName = context.TempFile;
                        }
                        Process.Start(processStartInfo);
                    }
                    catch (Exception ex)
                    {
                        if (m_Context != null)
                        {
                            m_Context.Logger.Error(ex.Message, ex);
                        }
                        MessageBox.Show(Resources.FileOpenFailed, Resources.FileOpenFailedCaption);
                    }
                    finally
                    {
                        Cursor = cursor;
                    }
                }
            }
        }


        /// <summary>
        /// RequireSave may arrive off the UI thread. In that case the write-back is queued with
        /// BeginInvoke; otherwise it runs at once.
        /// </summary>
        private void OnProcessContextRequireSave(object sender, EventArgs e)
        {
            MethodInvoker methodInvoker = null;
            var ctxData = sender as ProcessContext;

            if (ctxData != null)
            {
                if (InvokeRequired)
                {
                    if (methodInvoker == null)
                    {
                        methodInvoker = () =>
                        {
                            UpdateAssociatedFile(ctxData);
                        };
                    }
                    BeginInvoke(methodInvoker);
                }
                else
                {
                    UpdateAssociatedFile(ctxData);
                }
            }
        }

        /// <summary>
        /// Matches the temp context to the model entry by exact name and replaces that entry's data
        /// with the temp file's content. With no match, nothing changes.
        /// </summary>
        private void UpdateAssociatedFile(ProcessContext ctxData)
        {
            var foundFile = m_Context.Procedure.SequenceDefinition.AssociatedFiles.FirstOrDefault(assFile => assFile.Name.Equals(ctxData.TempFileName));
            if (foundFile != null)
            {
                foundFile.SetData(ctxData.TempFile);
            }
        }

        /// <summary>
        /// Exports an associated file. The filter lists the file's own extension first: report.pdf
        /// gives *.pdf|*.pdf|AllFiles|*.*, and a name without extension gives only the all-files
        /// entry. Content goes to a random temp file first. The target is deleted only after that
        /// write succeeds, and the temp file is then moved over it. Errors are reported, not
        /// thrown.
        /// </summary>
        private static void FileSaveAs(IAssociatedFile file)
        {
            var saveFileDialog = new SaveFileDialog
            {
                OverwritePrompt = true,
                Title = Resources.SaveFileAsTitle,
                FileName = file.Name
            };

            string ext = Path.GetExtension(file.Name);
            string filter = string.IsNullOrEmpty(ext) ?
                string.Format("{0}|*.*", Resources.AllFiles) :
                string.Format("*{0}|*{0}|{1}|*.*", ext, Resources.AllFiles);
            saveFileDialog.Filter = filter;

            try
            {
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    var tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
                    file.Create(tempFile);

                    if (File.Exists(saveFileDialog.FileName))
                    {
                        File.Delete(saveFileDialog.FileName);
                    }
                    File.Move(tempFile, saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        private void OpenFile()
        {
            int index = m_AssociatedFiles.SelectedIndex;
            if (index >= 0 && index < m_AssociatedFiles.Items.Count)
            {
                var attInfo = m_AssociatedFiles.Items[index] as AttachementInfo;
                if (attInfo != null && attInfo.AssociatedFile != null)
                {
                    OpenFile(attInfo.AssociatedFile);
                }
            }
        }

        /// <summary>
        /// Opens the instrument row at SelectedIndex; used by double-click and by Return.
        /// </summary>
        private void OpenInstrument()
        {
            int index = m_AssociatedInstruments.SelectedIndex;
            if (index >= 0 && index < m_AssociatedInstruments.Items.Count)
            {
                var instInfo = m_AssociatedInstruments.Items[index] as InstrumentInfo;
                if (instInfo != null && instInfo.AssociatedInstrument != null)
                {
                    OpenInstrument(instInfo.AssociatedInstrument);
                }
            }
        }

        /// <summary>
        /// Looks up the instrument by address in the page's own instrument access. If it is found
        /// and a viewer service is registered, its view is shown. Unknown addresses do nothing
        /// beyond the wait cursor.
        /// </summary>
        private void OpenInstrument(IAssociatedInstrument assInstrument)
        {
            var cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                IInstrument instrument;
                if (m_InstrumentAccess.TryFindInstrument(assInstrument.Address, out instrument))
                {
                    var instView = Mivotor.Chromeleon.Common.ServiceLocator.GetService<IInstrumentViewer>();
                    if (instView != null)
                    {
                        instView.ShowInstrumentView(instrument, string.Empty);
                    }
                }
            }
            finally
            {
                Cursor = cursor;
            }
        }

        /// <summary>
        /// Removes every selected method row from the view and from its typed model list. The
        /// selection is copied first, because removing rows changes SelectedItems during the loop.
        /// </summary>
        private void RemoveAssociatedMethods()
        {
            var cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                m_AssociatedMethodAdd.Enabled = false;
                m_AssociatedMethodRemove.Enabled = false;

                var selectedItems = new List<MethodInfo>();
                MethodInfo methodInfo;
                foreach (var item in m_AssociatedMethods.SelectedItems)
                {
                    methodInfo = item as MethodInfo;
                    if (methodInfo != null)
                    {
                        selectedItems.Add(methodInfo);
                    }
                }

                foreach (var item in selectedItems)
                {
                    m_AssociatedMethods.Items.Remove(item);
                    if (item.ShortcutItem != null)
                    {
                        // The typed lists are removed from through the non-generic IList, because
                        // ShortcutItem is only an IAssociatedShortcutItem. Instrument and
                        // processing methods also clear sample references to the method and its
                        // field choice.
                        switch (item.ShortcutItem.Type)
                        {
                            case ShortcutType.InstrumentMethod:
                                ((System.Collections.IList)m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods).Remove(item.ShortcutItem);
                                RemoveMethodFromDiscreteValues(item.ShortcutItem.Name, item.ShortcutItem.Type);
                                break;
                            case ShortcutType.ProcessingMethod:
                                ((System.Collections.IList)m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods).Remove(item.ShortcutItem);
                                RemoveMethodFromDiscreteValues(item.ShortcutItem.Name, item.ShortcutItem.Type);
                                break;
                            case ShortcutType.ReportDefinition:
                                ((System.Collections.IList)m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions).Remove(item.ShortcutItem);
                                break;
                            case ShortcutType.DataPresentationLayout:
                                ((System.Collections.IList)m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts).Remove(item.ShortcutItem);
                                break;
                            case ShortcutType.SpectralLibrary:
                                ((System.Collections.IList)m_Context.Procedure.SequenceDefinition.AssociatedSpectralLibraries).Remove(item.ShortcutItem);
                                break;
                            default:
                                // An unknown type throws; rows already removed stay removed.
                                // Finally still restores the buttons and selects the first
                                // remaining row.
                                throw new InvalidOperationException();
                        }
                    }
                }
                m_AssociatedMethods.Refresh();
            }
            finally
            {
                Cursor = cursor;
                m_AssociatedMethodAdd.Enabled = true;
                m_AssociatedMethodRemove.Enabled = m_AssociatedMethods.SelectedIndices.Any();
                if (m_AssociatedMethods.SelectedIndex < 0 && m_AssociatedMethods.Items.Count > 0)
                {
                    m_AssociatedMethods.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Removes the selected instruments from model and view. Unsubscribe on each row detaches
        /// its property handler and disconnects the instrument when that row opened the connection.
        /// </summary>
        private void RemoveAssociatedInstruments()
        {
            var cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                m_AssociatedInstrumentAdd.Enabled = false;
                m_AssociatedInstrumentRemove.Enabled = false;

                var selectedItems = new List<InstrumentInfo>();
                InstrumentInfo instrumentInfo;
                foreach (var item in m_AssociatedInstruments.SelectedItems)
                {
                    instrumentInfo = item as InstrumentInfo;
                    if (instrumentInfo != null)
                    {
                        selectedItems.Add(instrumentInfo);
                    }
                }

                foreach (var item in selectedItems)
                {
                    if (item.AssociatedInstrument != null)
                    {
                        m_Context.Procedure.SequenceDefinition.AssociatedInstruments.Remove(item.AssociatedInstrument);
                    }
                    item.Unsubscribe();
                    m_AssociatedInstruments.Items.Remove(item);
                }
                m_AssociatedInstruments.Refresh();
            }
            finally
            {
                Cursor = cursor;
                m_AssociatedInstrumentAdd.Enabled = true;
                m_AssociatedInstrumentRemove.Enabled = m_AssociatedInstruments.SelectedIndices.Any();
                if (m_AssociatedInstruments.SelectedIndex < 0 && m_AssociatedInstruments.Items.Count > 0)
                {
                    m_AssociatedInstruments.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Removes the selected file rows and their model entries. Temp copies held in
        /// m_ProcessContextDict stay until Dispose.
        /// </summary>
        private void RemoveAssociatedFiles()
        {
            var cursor = Cursor;
            try
            {
                Cursor = Cursors.WaitCursor;
                var selectedItems = new List<AttachementInfo>();
                m_AssociatedFileAdd.Enabled = false;
                m_AssociatedFileRemove.Enabled = false;

                AttachementInfo attachementInfo;
                foreach (var item in m_AssociatedFiles.SelectedItems)
                {
                    attachementInfo = item as AttachementInfo;
                    if (attachementInfo != null)
                    {
                        selectedItems.Add(attachementInfo);
                    }
                }

                foreach (var item in selectedItems)
                {
                    if (item.AssociatedFile != null)
                    {
                        m_Context.Procedure.SequenceDefinition.AssociatedFiles.Remove(item.AssociatedFile);
                    }
                    m_AssociatedFiles.Items.Remove(item);
                }
                m_AssociatedFiles.Refresh();
            }
            finally
            {
                Cursor = cursor;
                m_AssociatedFileAdd.Enabled = true;
                m_AssociatedFileRemove.Enabled = m_AssociatedFiles.SelectedIndices.Any();
                if (m_AssociatedFiles.SelectedIndex < 0 && m_AssociatedFiles.Items.Count > 0)
                {
                    m_AssociatedFiles.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Keeps samples consistent with the associated instrument methods; it does nothing without
        /// a context or in Modification mode. With no methods left, every sample's method and name
        /// are cleared and the field's choice list is emptied. Otherwise, choices whose Name
        /// matches no method name exactly are dropped, and samples naming a method not in the list,
        /// ignoring case, are cleared. Example: with methods A and B, a sample naming a is kept,
        /// one naming C is cleared, and a blank one is skipped.
        /// </summary>
        private void CleanUpInstrumentMethodSampleRelations(IExtendedBindingList<IAssociatedMethod<IInstrumentMethod>> methodList)
        {
            if (m_Context == null || m_Context.Mode == ProcedureEditorMode.Modification)
            {
                return;
            }
            // The choice list of the samples' InstrumentMethodName field. The casts to
            // DiscreteValueCollection below are what allow removing from it.
            var typeString = m_Context.Procedure.SequenceDefinition.Layout.Fields["InstrumentMethodName"].TypeDefinitionCollection["InstrumentMethodName"] as ITypeString;
            if (methodList.Count == 0)
            {
                foreach (IProcedureSample sample in m_Context.Procedure.SequenceDefinition.Layout.Samples)
                {
                    if (!string.IsNullOrEmpty(sample.InstrumentMethodName.Value))
                    {
                        sample.InstrumentMethod = null;
                        sample.InstrumentMethodName.Value = string.Empty;
                    }
                }
                if (typeString.DiscreteValues.Count > 0)
                {
                    ((DiscreteValueCollection<string>)typeString.DiscreteValues).Clear();
                }
            }
            else
            {
                var discreteValuesToRemove = new List<IDiscreteValue<string>>();
                foreach (var item in typeString.DiscreteValues)
                {
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        // Choice names are compared exactly here, while sample names below are
                        // compared ignoring case.
                        if (methodList.FirstOrDefault(method => method.Name.Equals(item.Name)) == null)
                        {
                            discreteValuesToRemove.Add(item);
                        }
                    }
                }
                if (discreteValuesToRemove.Count > 0)
                {
                    foreach (var item in discreteValuesToRemove)
                    {
                        ((DiscreteValueCollection<string>)typeString.DiscreteValues).Remove(item);
                    }
                }

                foreach (var sample in m_Context.Procedure.SequenceDefinition.Layout.Samples)
                {
                    if (!string.IsNullOrEmpty(sample.InstrumentMethodName.Value))
                    {
                        var instrMethod = methodList.FirstOrDefault(method => method.Name.Equals((string)sample.InstrumentMethodName, StringComparison.InvariantCultureIgnoreCase));
                        if ((instrMethod == null) && !string.IsNullOrEmpty(sample.InstrumentMethodName.Value))
                        {
                            sample.InstrumentMethod = null;
                            sample.InstrumentMethodName.Value = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as the instrument method clean-up, for processing methods, plus concentration
        /// levels. A sample's level is cleared when its processing method is cleared, when it has
        /// no processing method, or when the level's short name is not in that method's
        /// ConcentrationLevelCollection.
        /// </summary>
        private void CleanUpProcessingMethodSampleRelations(IExtendedBindingList<IAssociatedMethod<IProcessingMethod>> methodList)
        {
            if (m_Context == null || m_Context.Mode == ProcedureEditorMode.Modification)
            {
                return;
            }
            var typeString = m_Context.Procedure.SequenceDefinition.Layout.Fields["ProcessingMethodName"].TypeDefinitionCollection["ProcessingMethodName"] as ITypeString;
            if (methodList.Count == 0)
            {
                foreach (IProcedureSample sample in m_Context.Procedure.SequenceDefinition.Layout.Samples)
                {
                    if (!string.IsNullOrEmpty(sample.ProcessingMethodName.Value))
                    {
                        sample.ProcessingMethod = null;
                        sample.ProcessingMethodName.Value = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(sample.ConcentrationLevel.Value))
                    {
                        sample.ConcentrationLevel.Value = string.Empty;
                    }
                }
                if (typeString.DiscreteValues.Count > 0)
                {
                    ((DiscreteValueCollection<string>)typeString.DiscreteValues).Clear();
                }
            }
            else
            {
                var discreteValuesToRemove = new List<IDiscreteValue<string>>();
                foreach (var item in typeString.DiscreteValues)
                {
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        if (methodList.FirstOrDefault(method => method.Name.Equals(item.Name)) == null)
                        {
                            discreteValuesToRemove.Add(item);
                        }
                    }
                }
                if (discreteValuesToRemove.Count > 0)
                {
                    foreach (var item in discreteValuesToRemove)
                    {
                        ((DiscreteValueCollection<string>)typeString.DiscreteValues).Remove(item);
                    }
                }

                foreach (var sample in m_Context.Procedure.SequenceDefinition.Layout.Samples)
                {
                    if (!string.IsNullOrEmpty(sample.ProcessingMethodName.Value))
                    {
                        var procMethod = methodList.FirstOrDefault(method => method.Name.Equals((string)sample.ProcessingMethodName, StringComparison.InvariantCultureIgnoreCase));
                        if (procMethod == null)
                        {
                            if (!string.IsNullOrEmpty(sample.ProcessingMethodName.Value))
                            {
                                sample.ProcessingMethod = null;
                                sample.ProcessingMethodName.Value = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(sample.ConcentrationLevel.Value))
                            {
                                sample.ConcentrationLevel.Value = string.Empty;
                            }
                        }
                        else if (!string.IsNullOrEmpty(sample.ConcentrationLevel.Value) && procMethod.Method != null) // Check if concentration level is valid for current processing method
                        {
                            // An unknown short name yields null and clears the level; a known one
                            // is left as it is.
                            var field = procMethod.Method.Components.ConcentrationLevelCollection.GetByShortName(sample.ConcentrationLevel.Value);
                            if (field == null)
                            {
                                sample.ConcentrationLevel.Value = string.Empty;
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(sample.ConcentrationLevel.Value))
                    {
                        sample.ConcentrationLevel.Value = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Offers a method as a choice for the matching sample field. The name is the URL's last
        /// segment, unescaped and without extension; for example, a URL ending in Blank%20Run plus
        /// an extension gives Blank Run, used as both name and value. Only processing and
        /// instrument methods are handled, and a value that is already present is not added again.
        /// </summary>
        private void AddMethodToDiscreteValues(Uri method, ItemTypeId typeId)
        {
            ITypeString discreteValuesItem = null;
            var name = Uri.UnescapeDataString(method.Segments.Last());
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(name);
            switch (typeId)
            {
                case ItemTypeId.ProcessingMethod:
                    discreteValuesItem = m_Context.Procedure.SequenceDefinition.Layout.Fields["ProcessingMethodName"].TypeDefinitionCollection["ProcessingMethodName"] as ITypeString;
                    break;
                case ItemTypeId.InstrumentMethod:
                    discreteValuesItem = m_Context.Procedure.SequenceDefinition.Layout.Fields["InstrumentMethodName"].TypeDefinitionCollection["InstrumentMethodName"] as ITypeString;
                    break;
            }
            if (discreteValuesItem != null)
            {
                var foundDiscreteValue = discreteValuesItem.DiscreteValues.SingleOrDefault(discreateValue => discreateValue.Value.Equals(nameWithoutExtension));
                if (foundDiscreteValue == null)
                {
                    (discreteValuesItem.DiscreteValues as DiscreteValueCollection<string>).Add(new DiscreteValue<string>(nameWithoutExtension, nameWithoutExtension));
                }
            }
        }

        /// <summary>
        /// True only for a layout stored as a shortcut whose method is loaded and has a Sequence.
        /// Embedded layouts and null input give false.
        /// </summary>
        private static bool CanOpenViewSettings(IAssociatedMethod<IDataPresentationLayout> assLayout)
        {
            if (assLayout == null)
            {
                return false;
            }

            if (!assLayout.Shortcut)
            {
                return false;
            }

            var method = assLayout.Method;
            if (method == null)
            {
                return false;
            }

            if (method.Sequence == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reverses AddMethodToDiscreteValues for one name. Samples whose method name equals it
        /// exactly are cleared; processing method samples also lose their concentration level. The
        /// matching choice is then removed. Other types change nothing.
        /// </summary>
        private void RemoveMethodFromDiscreteValues(string methodName, ShortcutType typeId)
        {
            IEnumerable<IProcedureSample> samples;
            ITypeString discreteValuesItem = null;
            switch (typeId)
            {
                case ShortcutType.ProcessingMethod:
                    discreteValuesItem = m_Context.Procedure.SequenceDefinition.Layout.Fields["ProcessingMethodName"].TypeDefinitionCollection["ProcessingMethodName"] as ITypeString;
                    samples = m_Context.Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.ProcessingMethodName.Value.Equals(methodName));
                    foreach (var sample in samples)
                    {
                        if (!string.IsNullOrEmpty(sample.ProcessingMethodName.Value))
                        {
                            sample.ProcessingMethod = null;
                            sample.ProcessingMethodName.Value = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(sample.ConcentrationLevel.Value))
                        {
                            sample.ConcentrationLevel.Value = string.Empty;
                        }
                    }
                    break;
                case ShortcutType.InstrumentMethod:
                    discreteValuesItem = m_Context.Procedure.SequenceDefinition.Layout.Fields["InstrumentMethodName"].TypeDefinitionCollection["InstrumentMethodName"] as ITypeString;
                    samples = m_Context.Procedure.SequenceDefinition.Layout.Samples.Where<IProcedureSample>(smp => smp.InstrumentMethodName.Value.Equals(methodName));
                    foreach (var sample in samples)
                    {
                        sample.InstrumentMethodName.Value = string.Empty;
                        sample.InstrumentMethod = null;
                    }
                    break;
            }

            if (discreteValuesItem != null)
            {
                var foundDiscreateValue = discreteValuesItem.DiscreteValues.SingleOrDefault(discreteValue => discreteValue.Value.Equals(methodName));
                if (foundDiscreateValue != null)
                {
                    (discreteValuesItem.DiscreteValues as DiscreteValueCollection<string>).Remove(foundDiscreateValue);
                }
            }
        }

        /// <summary>
        /// Rebuilds the method list in a fixed group order: processing methods, instrument methods,
        /// report definitions, layouts, then spectral libraries, each sorted by name.
        /// AddMethodToDiscreteValues runs before each clean-up, so the clean-up keeps the choices
        /// of associated methods and removes the rest.
        /// </summary>
        private void InitializeAssociatedMethods()
        {
            m_AssociatedMethods.Items.Clear();
            MethodInfo methodInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.OrderBy(assProcMeth => assProcMeth.Name))
            {
                methodInfo = new MethodInfo(m_AssociatedMethods, item);
                AddMethodToDiscreteValues(item.MethodUrl, ItemTypeId.ProcessingMethod);
                m_AssociatedMethods.Items.Add(methodInfo);
            }
            CleanUpProcessingMethodSampleRelations(m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods);

            MethodInfo instrumentMethodInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.OrderBy(assInstMeth => assInstMeth.Name))
            {
                instrumentMethodInfo = new MethodInfo(m_AssociatedMethods, item);
                AddMethodToDiscreteValues(item.MethodUrl, ItemTypeId.InstrumentMethod);
                m_AssociatedMethods.Items.Add(instrumentMethodInfo);
            }
            CleanUpInstrumentMethodSampleRelations(m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods);

            MethodInfo reportDefinitionInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions.OrderBy(assRepDef => assRepDef.Name))
            {
                reportDefinitionInfo = new MethodInfo(m_AssociatedMethods, item);
                m_AssociatedMethods.Items.Add(reportDefinitionInfo);
            }


            MethodInfo layoutInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.OrderBy(assPres => assPres.Name))
            {
                layoutInfo = new MethodInfo(m_AssociatedMethods, item);
                m_AssociatedMethods.Items.Add(layoutInfo);
            }

            MethodInfo spectraLibraryInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedSpectralLibraries.OrderBy(assSpecLib => assSpecLib.Name))
            {
                spectraLibraryInfo = new MethodInfo(m_AssociatedMethods, item);
                m_AssociatedMethods.Items.Add(spectraLibraryInfo);
            }
        }

        /// <summary>
        /// Rows are sorted by Name, with the extension as a tie-break.
        /// </summary>
        private void InitializeAssociatedFiles()
        {
            m_AssociatedFiles.Items.Clear();
            AttachementInfo attachementInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedFiles.OrderBy<IAssociatedFile, string>(assFile => assFile.Name).ThenBy(assFile => Path.GetExtension(assFile.Name)))
            {
                attachementInfo = new AttachementInfo(m_AssociatedFiles, item);
                m_AssociatedFiles.Items.Add(attachementInfo);
            }
        }

        /// <summary>
        /// Rebuilds instrument rows sorted by instrument name. Each new row subscribes to its
        /// instrument as it is constructed.
        /// </summary>
        private void InitializeAssociatedInstruments()
        {
            m_AssociatedInstruments.Items.Clear();
            InstrumentInfo instrumentInfo;
            foreach (var item in m_Context.Procedure.SequenceDefinition.AssociatedInstruments.OrderBy(assInst => assInst.InstrumentName))
            {
                instrumentInfo = new InstrumentInfo(m_AssociatedInstruments, m_InstrumentAccess, item);
                m_AssociatedInstruments.Items.Add(instrumentInfo);
            }
        }

        /// <summary>
        /// Focus handlers are attached at load time and shared by all three lists.
        /// </summary>
        private void HookUpEvents()
        {
            m_AssociatedFiles.GotFocus += OnAssociatedItemsGotFocus;
            m_AssociatedMethods.GotFocus += OnAssociatedItemsGotFocus;
            m_AssociatedInstruments.GotFocus += OnAssociatedItemsGotFocus;
        }

        /// <summary>
        /// Scales the minimum scroll area together with the control. For example, 600x400 at factor
        /// 1.5 becomes 900x600, so scroll bars appear at the scaled size.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            AutoScrollMinSize = new Size((int)(AutoScrollMinSize.Width * factor.Width), (int)(AutoScrollMinSize.Height * factor.Height));
        }

        /// <summary>
        /// Registers the instrument and method icons at load and attaches the focus handlers. Rows
        /// look up their icons by key, so these keys must exist when a row is built.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitializeAssociatedInstrumentImages();
            InitializeAssociatedMethodImages();
            HookUpEvents();
        }

        /// <summary>
        /// Lazily created TypeConverter for ProcedureState. It converts between states and the
        /// labels shown in the state strip, in both directions.
        /// </summary>
        protected System.ComponentModel.TypeConverter ProcedureStateConverter
        {
            get
            {
                if (m_ProcedureStateConverter == null)
                {
                    m_ProcedureStateConverter = TypeDescriptor.GetConverter(typeof(ProcedureState));
                }

                return m_ProcedureStateConverter;
            }
        }

        /// <summary>
        /// Keys match the InstrumentOnline and InstrumentOffline constants that InstrumentInfo
        /// looks up.
        /// </summary>
        private void InitializeAssociatedInstrumentImages()
        {
            m_AssociatedInstruments.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            m_AssociatedInstruments.ImageList.Images.Add(InstrumentOnline, Resources.InstrumentOnline);
            m_AssociatedInstruments.ImageList.Images.Add(InstrumentOffline, Resources.InstrumentOffline);
        }

        /// <summary>
        /// Registers one icon per method type, keyed by the ShortcutType name, then a second set
        /// with the shortcut overlay, keyed with ShortcutExtension added. count is read before the
        /// loop, so only images present beforehand get an overlay copy, not the ones the loop adds.
        /// The overlay sits at the left edge, bottom-aligned: top is icon height minus overlay
        /// height, so a 16-pixel icon with an 8-pixel overlay gives 8.
        /// </summary>
        private void InitializeAssociatedMethodImages()
        {
            m_AssociatedMethods.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            m_AssociatedMethods.ImageList.Images.Add(ShortcutType.InstrumentMethod.ToString(), Resources.InstrumentMethod);
            m_AssociatedMethods.ImageList.Images.Add(ShortcutType.ProcessingMethod.ToString(), Resources.ProcessingMethod);
            m_AssociatedMethods.ImageList.Images.Add(ShortcutType.ReportDefinition.ToString(), Resources.ReportDefinition);
            m_AssociatedMethods.ImageList.Images.Add(ShortcutType.DataPresentationLayout.ToString(), Resources.Presentation);
            m_AssociatedMethods.ImageList.Images.Add(ShortcutType.SpectralLibrary.ToString(), Resources.SpectralLibrary);
            var count = m_AssociatedMethods.ImageList.Images.Count;
            for (var i = 0; i < count; i++)
            {
                var bitmap = new Bitmap(m_AssociatedMethods.ImageList.Images[i]);
                var graphics = Graphics.FromImage(bitmap);
                var top = bitmap.Height - Resources.Shortcut.Height;
                graphics.DrawImage(Resources.Shortcut, 0, top, Resources.Shortcut.Height,
                    Resources.Shortcut.Width);
                m_AssociatedMethods.ImageList.Images.Add(
                    m_AssociatedMethods.ImageList.Images.Keys[i] + ShortcutExtension, bitmap);
                graphics.Dispose();
            }
        }

        /// <summary>
        /// Adds by URL with the replace prompt enabled.
        /// </summary>
        private bool AddMethod<T>(Uri methodUrl, IExtendedBindingList<IAssociatedMethod<T>> list, bool asLink) where T : class, IDataItem
        {
            return AddMethod(methodUrl, list, asLink, false);
        }

        /// <summary>
        /// Resolves the URL through ItemCache. Returns false if nothing is cached there or the item
        /// is not a T; otherwise it defers to the item overload with forceUpdateTransactionLog off.
        /// </summary>
        private bool AddMethod<T>(Uri methodUrl, IExtendedBindingList<IAssociatedMethod<T>> list, bool asLink, bool silent) where T : class, IDataItem
        {
            T item = null;
            IDataItem itm;

            if (ItemCache.TryGetItem(methodUrl, out itm))
            {
                item = itm as T;
            }

            return item != null && AddMethod(item, list, asLink, silent, false);
        }

        /// <summary>
        /// Adds a method to a typed list and to the view, or replaces an entry whose Name equals
        /// the method's exactly. A replacement asks the user unless silent. On Yes, the view row
        /// keeps its position, the model entry is removed and re-added, and the method returns
        /// true. On No, it logs and returns false. A new name is added and inserted sorted,
        /// returning true.
        /// </summary>
        private bool AddMethod<T>(T method, IExtendedBindingList<IAssociatedMethod<T>> list, bool asLink,
            bool silent, bool forceUpdateTransactionLog) where T : class, IDataItem
        {
            var foundItem = list.FirstOrDefault(item => string.Equals(item.Name, method.Name));
            if (foundItem != null)
            {
                var foundMethodInfo = m_AssociatedMethods.Items.Cast<MethodInfo>().FirstOrDefault(mi => mi.ShortcutItem.Type == foundItem.Type && string.Equals(mi.ShortcutItem.Name, foundItem.Name, StringComparison.OrdinalIgnoreCase));
                var associatedMethod = new AssociatedMethod<T>(method, asLink);
                var newItem = new MethodInfo(m_AssociatedMethods, associatedMethod);

                var dataItem = associatedMethod.Method as DataItem;
                // For an embedded replacement with forceUpdateTransactionLog, the item is marked
                // as changed. Only SaveStudioMethod passes true.
                if (!asLink && forceUpdateTransactionLog && dataItem != null)
                {
                    dataItem.SetChanged();
                }

                var messageCaption = string.Format(Resources.ItemReplaceCaption, associatedMethod.Type.ToDisplayString());
                var messageText = string.Format(Resources.ItemReplaceText, method.Name);

                if (silent || MessageBox.Show(messageText, messageCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Update();

                    try
                    {
                        // The context update matching the method type is suspended during the swap
                        // and always released in finally. Processing methods and spectral
                        // libraries suspend nothing.
                        if (associatedMethod.Type == ShortcutType.InstrumentMethod)
                        {
                            m_Context.SuspendChannelListUpdate = true;
                        }
                        else if (associatedMethod.Type == ShortcutType.ReportDefinition)
                        {
                            m_Context.SuspendPreferredReportDefinitionUpdate = true;
                        }
                        else if (associatedMethod.Type == ShortcutType.DataPresentationLayout)
                        {
                            m_Context.SuspendPreferredDataPresentationLayoutUpdate = true;
                        }

                        var index = m_AssociatedMethods.Items.IndexOf(foundMethodInfo);
                        m_AssociatedMethods.Items.Remove(foundMethodInfo);
                        m_AssociatedMethods.Items.Insert(index, newItem);

                        list.Remove(foundItem);
                        list.Add(associatedMethod);
                    }
                    finally
                    {
                        if (associatedMethod.Type == ShortcutType.InstrumentMethod)
                        {
                            m_Context.SuspendChannelListUpdate = false;
                        }
                        else if (associatedMethod.Type == ShortcutType.ReportDefinition)
                        {
                            m_Context.SuspendPreferredReportDefinitionUpdate = false;
                        }
                        else if (associatedMethod.Type == ShortcutType.DataPresentationLayout)
                        {
                            m_Context.SuspendPreferredDataPresentationLayoutUpdate = false;
                        }
                    }
                    return true;
                }

                m_Context.Logger.ErrorFormat("Failed to add a method ({0}) to the eWorkflow", associatedMethod.Type.ToDisplayString());
                return false;
            }
            else
            {
                var associatedMethod = new AssociatedMethod<T>(method, asLink);
                list.Add(associatedMethod);
                AddMethodOrderedToView(associatedMethod);
                return true;
            }
        }

        /// <summary>
        /// Inserts a row sorted within its type group. Example: for a group Alpha, Gamma and a new
        /// Beta, the first row comparing at or after Beta, ignoring case, is Gamma, so Beta goes at
        /// Gamma's index. A new Zeta finds no such row and goes right after Gamma. A type with no
        /// rows yet is appended at the end.
        /// </summary>
        private void AddMethodOrderedToView(IAssociatedShortcutItem newItem)
        {
            var newMethodInfo = new MethodInfo(m_AssociatedMethods, newItem);
            var typeSortedItemsEnumerator = m_AssociatedMethods.Items.Cast<MethodInfo>().Where(info => info.ShortcutItem.Type == newItem.Type).OrderBy(foundItem => foundItem.Text);
            if (!typeSortedItemsEnumerator.Any())
            {
                m_AssociatedMethods.Items.Add(newMethodInfo);
            }
            else
            {
                MethodInfo biggerNameItem = null;
                foreach (var item in typeSortedItemsEnumerator)
                {
                    if (string.Compare(item.Text, newMethodInfo.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        biggerNameItem = item;
                        break;
                    }
                }

                if (biggerNameItem != null)
                {
                    var index = m_AssociatedMethods.Items.IndexOf(biggerNameItem);
                    m_AssociatedMethods.Items.Insert(index, newMethodInfo);
                }
                else
                {
                    // Last re-runs the query, which still excludes the new row because it has not
                    // been inserted yet.
                    biggerNameItem = typeSortedItemsEnumerator.Last();
                    var index = m_AssociatedMethods.Items.IndexOf(biggerNameItem) + 1;
                    m_AssociatedMethods.Items.Insert(index, newMethodInfo);
                }
            }
        }

        /// <summary>
        /// Same placement rule as AddMethodOrderedToView, but grouped by file extension, ignoring
        /// case. For example, b.txt goes after a.txt and before c.txt, while the first .csv file is
        /// appended at the end.
        /// </summary>
        private void AddFileOrderedToView(IAssociatedFile newItem)
        {
            var newAttachementInfo = new AttachementInfo(m_AssociatedFiles, newItem);
            var fileExtOrderedItemsEnumerator = m_AssociatedFiles.Items.Cast<AttachementInfo>().Where(
                    assItem => string.Equals(Path.GetExtension(assItem.Text), Path.GetExtension(newAttachementInfo.Text), StringComparison.OrdinalIgnoreCase)
                                                            ).OrderBy(foundItem => foundItem.Text);
            if (!fileExtOrderedItemsEnumerator.Any())
            {
                m_AssociatedFiles.Items.Add(newAttachementInfo);
            }
            else
            {
                AttachementInfo biggerNameItem = null;
                foreach (var item in fileExtOrderedItemsEnumerator)
                {
                    if (string.Compare(item.Text, newAttachementInfo.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        biggerNameItem = item;
                        break;
                    }
                }

                if (biggerNameItem != null)
                {
                    var index = m_AssociatedFiles.Items.IndexOf(biggerNameItem);
                    m_AssociatedFiles.Items.Insert(index, newAttachementInfo);
                }
                else
                {
                    biggerNameItem = fileExtOrderedItemsEnumerator.Last();
                    var index = m_AssociatedFiles.Items.IndexOf(biggerNameItem) + 1;
                    m_AssociatedFiles.Items.Insert(index, newAttachementInfo);
                }
            }
        }

        /// <summary>
        /// Sorted insertion across all instrument rows by Text, compared with the invariant culture
        /// ignoring case. The new row goes before the first row at or after its text, or else after
        /// the last row.
        /// </summary>
        private void AddInstrumentOrderedToView(IAssociatedInstrument newItem)
        {
            var newInstrumentInfo = new InstrumentInfo(m_AssociatedInstruments, InstrumentAccess, newItem);
            var ordered = m_AssociatedInstruments.Items.Cast<InstrumentInfo>().OrderBy(foundItem => foundItem.Text);
            if (!ordered.Any())
            {
                m_AssociatedInstruments.Items.Add(newInstrumentInfo);
            }
            else
            {
                InstrumentInfo biggerNameItem = null;
                foreach (var item in ordered)
                {
                    if (string.Compare(item.Text, newInstrumentInfo.Text, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        biggerNameItem = item;
                        break;
                    }
                }

                if (biggerNameItem != null)
                {
                    var index = m_AssociatedInstruments.Items.IndexOf(biggerNameItem);
                    m_AssociatedInstruments.Items.Insert(index, newInstrumentInfo);
                }
                else
                {
                    biggerNameItem = ordered.Last();
                    var index = m_AssociatedInstruments.Items.IndexOf(biggerNameItem) + 1;
                    m_AssociatedInstruments.Items.Insert(index, newInstrumentInfo);
                }
            }
        }

        /// <summary>
        /// The page's own instrument access, passed to InstrumentInfo rows for lookups and
        /// connections.
        /// </summary>
        protected Mivotor.Chromeleon.Instruments.Client.IInstrumentAccess InstrumentAccess
        {
            get
            {
                return m_InstrumentAccess;
            }
        }

        /// <summary>
        /// Disposes the temp file contexts after detaching RequireSave. Then detaches the frame,
        /// instrument access and context handlers, and clears the description binding before the
        /// designer components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_ProcessContextDict != null)
                {
                    foreach (var context in m_ProcessContextDict.Values)
                    {
                        context.RequireSave -= OnProcessContextRequireSave;
                        context.Dispose();
                    }
                    m_ProcessContextDict.Clear();
                }

                if (m_EmbeddedFrameInfos != null)
                {
                    foreach (var pair in m_EmbeddedFrameInfos)
                    {
                        pair.Value.WindowClosed -= OnEmbeddedFrameInfoWindowClosed;
                    }
                }
                m_EmbeddedFrameInfos.Clear();

                if (m_ShortcutFrameInfos != null)
                {
                    foreach (var frameInfo in m_ShortcutFrameInfos)
                    {
                        frameInfo.WindowClosed -= OnShortcutFrameInfoWindowClosed;
                    }
                }
                m_ShortcutFrameInfos.Clear();

                if (m_InstrumentAccess != null)
                {
                    m_InstrumentAccess.InitializationComplete -= OnInstrumentAccessInitializationComplete;
                    if (m_InstrumentAccess.Instruments != null)
                    {
                        m_InstrumentAccess.Instruments.ListChanged -= OnInstrumentsListChanged;
                    }
                }

                if (m_Context != null)
                {
                    m_Context.ProcedureChanged -= OnContextProcedureChanged;
                    m_Context.EditorClosing -= OnContextEditorClosing;
                }

                if (m_ProcedureDescription != null)
                {
                    m_ProcedureDescription.DataBindings.Clear();
                }
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: three list panels, each with Add and Remove buttons and a context menu,
        /// the state strip with Previous and Next, and the type, tags, description and launch
        /// controls. It also wires the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureGeneralCtrl));
            this.m_PreviousState = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.customTableLayoutPanel2 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.m_NextState = new System.Windows.Forms.Button();
            this.m_ProcedureStates = new StatesCtrl();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.customTableLayoutPanel3 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.labelType = new System.Windows.Forms.Label();
            this.m_ProcedureDescription = new System.Windows.Forms.RichTextBox();
            this.m_ProcedureTypes = new CustomComboBox();
            this.labelTags = new System.Windows.Forms.Label();
            this.m_ShowDescriptionAtLaunch = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_TagsComboBox = new Mivotor.Common.Controls.CheckedComboBox();
            this.m_AssociatedMethods = new Mivotor.Common.Controls.CustomListBox();
            this.m_MethodsContextMenu = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_MethodsContextMenu);
            this.m_MethodOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MethodRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MethodSaveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AssociatedFiles = new Mivotor.Common.Controls.CustomListBox();
            this.m_AttachementsContextMenu = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_AttachementsContextMenu);
            this.m_AttachementOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AttachementRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AttachementSaveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_AssociatedInstrumentAdd = new System.Windows.Forms.Button();
            this.m_AssociatedInstrumentRemove = new System.Windows.Forms.Button();
            this.m_AssociatedFileAdd = new System.Windows.Forms.Button();
            this.m_AssociatedMethodAdd = new System.Windows.Forms.Button();
            this.m_AssociatedMethodRemove = new System.Windows.Forms.Button();
            this.m_AssociatedFileRemove = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_AssociatedInstruments = new Mivotor.Common.Controls.CustomListBox();
            this.m_InstrumentsContextMenu = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.m_InstrumentsContextMenu);
            this.m_InstrumentOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_InstrumentRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.panel3 = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.customTableLayoutPanel6 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.panel2 = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.customTableLayoutPanel5 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.panel1 = new Mivotor.Common.Controls.DoubleBufferedPanel();
            this.customTableLayoutPanel4 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.groupBox3.SuspendLayout();
            this.customTableLayoutPanel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.customTableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ProcedureTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ShowDescriptionAtLaunch)).BeginInit();
            this.m_MethodsContextMenu.SuspendLayout();
            this.m_AttachementsContextMenu.SuspendLayout();
            this.m_InstrumentsContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.groupBox4.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.customTableLayoutPanel6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.customTableLayoutPanel5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.customTableLayoutPanel4.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PreviousState
            // 
            resources.ApplyResources(this.m_PreviousState, "m_PreviousState");
            this.m_PreviousState.Name = "m_PreviousState";
            this.m_PreviousState.UseVisualStyleBackColor = true;
            this.m_PreviousState.Click += new System.EventHandler(this.OnPreviousStateClick);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.BackColor = System.Drawing.Color.Transparent;
            this.groupBox3.Controls.Add(this.customTableLayoutPanel2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // customTableLayoutPanel2
            // 
            resources.ApplyResources(this.customTableLayoutPanel2, "customTableLayoutPanel2");
            this.customTableLayoutPanel2.Controls.Add(this.m_NextState, 2, 1);
            this.customTableLayoutPanel2.Controls.Add(this.m_PreviousState, 1, 1);
            this.customTableLayoutPanel2.Controls.Add(this.m_ProcedureStates, 0, 0);
            this.customTableLayoutPanel2.Name = "customTableLayoutPanel2";
            // 
            // m_NextState
            // 
            resources.ApplyResources(this.m_NextState, "m_NextState");
            this.m_NextState.Name = "m_NextState";
            this.m_NextState.UseVisualStyleBackColor = true;
            this.m_NextState.Click += new System.EventHandler(this.OnNextStateClick);
            // 
            // m_ProcedureStates
            // 
            resources.ApplyResources(this.m_ProcedureStates, "m_ProcedureStates");
            this.customTableLayoutPanel2.SetColumnSpan(this.m_ProcedureStates, 3);
            this.m_ProcedureStates.EndsColor = System.Drawing.Color.Black;
            this.m_ProcedureStates.ItemColor = System.Drawing.Color.Black;
            this.m_ProcedureStates.LineColor = System.Drawing.Color.Black;
            this.m_ProcedureStates.LineWidth = 1;
            this.m_ProcedureStates.Name = "m_ProcedureStates";
            this.m_ProcedureStates.SelectedItem = "";
            this.m_ProcedureStates.SelectedItemColor = System.Drawing.Color.Blue;
            this.m_ProcedureStates.SelectedItemStyle = System.Drawing.FontStyle.Bold;
            this.m_ProcedureStates.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.customTableLayoutPanel3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // customTableLayoutPanel3
            // 
            resources.ApplyResources(this.customTableLayoutPanel3, "customTableLayoutPanel3");
            this.customTableLayoutPanel3.Controls.Add(this.labelType, 0, 0);
            this.customTableLayoutPanel3.Controls.Add(this.m_ProcedureDescription, 2, 1);
            this.customTableLayoutPanel3.Controls.Add(this.label4, 2, 0);
            this.customTableLayoutPanel3.Controls.Add(this.m_ProcedureTypes, 0, 1);
            this.customTableLayoutPanel3.Controls.Add(this.labelTags, 0, 2);
            this.customTableLayoutPanel3.Controls.Add(this.m_ShowDescriptionAtLaunch, 0, 4);
            this.customTableLayoutPanel3.Controls.Add(this.m_TagsComboBox, 0, 3);
            this.customTableLayoutPanel3.Name = "customTableLayoutPanel3";
            // 
            // labelType
            // 
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            // 
            // m_ProcedureDescription
            // 
            resources.ApplyResources(this.m_ProcedureDescription, "m_ProcedureDescription");
            this.m_ErrorProvider.SetIconAlignment(this.m_ProcedureDescription, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_ProcedureDescription.IconAlignment"))));
            this.m_ProcedureDescription.Name = "m_ProcedureDescription";
            this.customTableLayoutPanel3.SetRowSpan(this.m_ProcedureDescription, 4);
            this.m_ProcedureDescription.TextChanged += new System.EventHandler(this.OnProcedureDescriptionTextChanged);
            this.m_ProcedureDescription.Validating += new System.ComponentModel.CancelEventHandler(this.OnProcedureDescriptionValidating);
            // 
            // m_ProcedureTypes
            // 
            this.m_ProcedureTypes.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ProcedureTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_ProcedureTypes, "m_ProcedureTypes");
            this.m_ProcedureTypes.Name = "m_ProcedureTypes";
            this.m_ProcedureTypes.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ProcedureTypes.SelectedIndexChanged += new System.EventHandler(this.OnProcedureTypesSelectedIndexChanged);
            // 
            // labelTags
            // 
            resources.ApplyResources(this.labelTags, "labelTags");
            this.labelTags.Name = "labelTags";
            // 
            // m_ShowDescriptionAtLaunch
            // 
            resources.ApplyResources(this.m_ShowDescriptionAtLaunch, "m_ShowDescriptionAtLaunch");
            this.m_ShowDescriptionAtLaunch.AutoHeight = true;
            this.customTableLayoutPanel3.SetColumnSpan(this.m_ShowDescriptionAtLaunch, 2);
            this.m_ShowDescriptionAtLaunch.MetroColor = System.Drawing.Color.Empty;
            this.m_ShowDescriptionAtLaunch.Name = "m_ShowDescriptionAtLaunch";
            this.m_ShowDescriptionAtLaunch.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_ShowDescriptionAtLaunch.ThemesEnabled = false;
            this.m_ShowDescriptionAtLaunch.CheckStateChanged += new System.EventHandler(this.OnShowDescriptionAtLaunchCheckStateChanged);
            // 
            // m_TagsComboBox
            // 
            resources.ApplyResources(this.m_TagsComboBox, "m_TagsComboBox");
            this.m_TagsComboBox.DropDownHeight = 144;
            this.m_TagsComboBox.FormattingEnabled = true;
            this.m_TagsComboBox.Name = "m_TagsComboBox";
            this.m_TagsComboBox.ItemCheckChanged += new System.EventHandler(this.OnTagsChanged);
            // 
            // m_AssociatedMethods
            // 
            resources.ApplyResources(this.m_AssociatedMethods, "m_AssociatedMethods");
            this.m_AssociatedMethods.BackColor = System.Drawing.Color.White;
            this.m_AssociatedMethods.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.customTableLayoutPanel5.SetColumnSpan(this.m_AssociatedMethods, 3);
            this.m_AssociatedMethods.ContextMenuStrip = this.m_MethodsContextMenu;
            this.m_AssociatedMethods.HighlightColor = System.Drawing.SystemColors.Highlight;
            this.m_AssociatedMethods.HighlightTextColor = System.Drawing.Color.White;
            this.m_AssociatedMethods.ItemHeight = 17;
            this.m_AssociatedMethods.Name = "m_AssociatedMethods";
            this.m_AssociatedMethods.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_AssociatedMethods.ToolTipOnSelectedIndexOnly = false;
            this.m_AssociatedMethods.SelectedIndexChanged += new System.EventHandler(this.OnAssociatedMethodsSelectedIndexChanged);
            this.m_AssociatedMethods.SelectedItemDoubleClicked += new System.EventHandler(this.OnAssociatedMethodsSelectedItemDoubleClicked);
            this.m_AssociatedMethods.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAssociatedMethodsKeyDown);
            // 
            // m_MethodsContextMenu
            // 
            this.m_MethodsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MethodOpenToolStripMenuItem,
            this.m_MethodRemoveToolStripMenuItem,
            this.m_MethodSaveAsToolStripMenuItem});
            this.m_MethodsContextMenu.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_MethodsContextMenu.Name = "m_MethodsContextMenu";
            resources.ApplyResources(this.m_MethodsContextMenu, "m_MethodsContextMenu");
            this.m_MethodsContextMenu.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
            this.m_MethodsContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnMethodsContextMenuOpening);
            // 
            // m_MethodOpenToolStripMenuItem
            // 
            this.m_MethodOpenToolStripMenuItem.Name = "m_MethodOpenToolStripMenuItem";
            resources.ApplyResources(this.m_MethodOpenToolStripMenuItem, "m_MethodOpenToolStripMenuItem");
            this.m_MethodOpenToolStripMenuItem.Click += new System.EventHandler(this.OnMethodToolStripMenuItemClick);
            // 
            // m_MethodRemoveToolStripMenuItem
            // 
            this.m_MethodRemoveToolStripMenuItem.Name = "m_MethodRemoveToolStripMenuItem";
            resources.ApplyResources(this.m_MethodRemoveToolStripMenuItem, "m_MethodRemoveToolStripMenuItem");
            this.m_MethodRemoveToolStripMenuItem.Click += new System.EventHandler(this.OnMethodToolStripMenuItemClick);
            // 
            // m_MethodSaveAsToolStripMenuItem
            // 
            this.m_MethodSaveAsToolStripMenuItem.Name = "m_MethodSaveAsToolStripMenuItem";
            resources.ApplyResources(this.m_MethodSaveAsToolStripMenuItem, "m_MethodSaveAsToolStripMenuItem");
            this.m_MethodSaveAsToolStripMenuItem.Click += new System.EventHandler(this.OnMethodToolStripMenuItemClick);
            // 
            // m_AssociatedFiles
            // 
            resources.ApplyResources(this.m_AssociatedFiles, "m_AssociatedFiles");
            this.m_AssociatedFiles.BackColor = System.Drawing.Color.White;
            this.m_AssociatedFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.customTableLayoutPanel6.SetColumnSpan(this.m_AssociatedFiles, 3);
            this.m_AssociatedFiles.ContextMenuStrip = this.m_AttachementsContextMenu;
            this.m_AssociatedFiles.HighlightColor = System.Drawing.SystemColors.Highlight;
            this.m_AssociatedFiles.HighlightTextColor = System.Drawing.Color.White;
            this.m_AssociatedFiles.ItemHeight = 17;
            this.m_AssociatedFiles.Name = "m_AssociatedFiles";
            this.m_AssociatedFiles.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_AssociatedFiles.ToolTipOnSelectedIndexOnly = false;
            this.m_AssociatedFiles.SelectedIndexChanged += new System.EventHandler(this.OnAssociatedFilesSelectedIndexChanged);
            this.m_AssociatedFiles.SelectedItemDoubleClicked += new System.EventHandler(this.OnAssociatedFilesSelectedItemDoubleClicked);
            this.m_AssociatedFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAssociatedFilesKeyDown);
            // 
            // m_AttachementsContextMenu
            // 
            this.m_AttachementsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_AttachementOpenToolStripMenuItem,
            this.m_AttachementRemoveToolStripMenuItem,
            this.m_AttachementSaveAsToolStripMenuItem});
            this.m_AttachementsContextMenu.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_AttachementsContextMenu.Name = "m_MethodsContextMenu";
            resources.ApplyResources(this.m_AttachementsContextMenu, "m_AttachementsContextMenu");
            this.m_AttachementsContextMenu.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
            this.m_AttachementsContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnAttachementContextMenuOpening);
            // 
            // m_AttachementOpenToolStripMenuItem
            // 
            this.m_AttachementOpenToolStripMenuItem.Name = "m_AttachementOpenToolStripMenuItem";
            resources.ApplyResources(this.m_AttachementOpenToolStripMenuItem, "m_AttachementOpenToolStripMenuItem");
            this.m_AttachementOpenToolStripMenuItem.Click += new System.EventHandler(this.OnAttachementToolStripMenuItemClick);
            // 
            // m_AttachementRemoveToolStripMenuItem
            // 
            this.m_AttachementRemoveToolStripMenuItem.Name = "m_AttachementRemoveToolStripMenuItem";
            resources.ApplyResources(this.m_AttachementRemoveToolStripMenuItem, "m_AttachementRemoveToolStripMenuItem");
            this.m_AttachementRemoveToolStripMenuItem.Click += new System.EventHandler(this.OnAttachementToolStripMenuItemClick);
            // 
            // m_AttachementSaveAsToolStripMenuItem
            // 
            this.m_AttachementSaveAsToolStripMenuItem.Name = "m_AttachementSaveAsToolStripMenuItem";
            resources.ApplyResources(this.m_AttachementSaveAsToolStripMenuItem, "m_AttachementSaveAsToolStripMenuItem");
            this.m_AttachementSaveAsToolStripMenuItem.Click += new System.EventHandler(this.OnAttachementToolStripMenuItemClick);
            // 
            // m_AssociatedInstrumentAdd
            // 
            resources.ApplyResources(this.m_AssociatedInstrumentAdd, "m_AssociatedInstrumentAdd");
            this.m_AssociatedInstrumentAdd.Name = "m_AssociatedInstrumentAdd";
            this.m_AssociatedInstrumentAdd.UseVisualStyleBackColor = true;
            this.m_AssociatedInstrumentAdd.Click += new System.EventHandler(this.OnAssociatedInstrumentAddClick);
            // 
            // m_AssociatedInstrumentRemove
            // 
            resources.ApplyResources(this.m_AssociatedInstrumentRemove, "m_AssociatedInstrumentRemove");
            this.m_AssociatedInstrumentRemove.Name = "m_AssociatedInstrumentRemove";
            this.m_AssociatedInstrumentRemove.UseVisualStyleBackColor = true;
            this.m_AssociatedInstrumentRemove.Click += new System.EventHandler(this.OnAssociatedInstrumentRemoveClick);
            // 
            // m_AssociatedFileAdd
            // 
            resources.ApplyResources(this.m_AssociatedFileAdd, "m_AssociatedFileAdd");
            this.m_AssociatedFileAdd.Name = "m_AssociatedFileAdd";
            this.m_AssociatedFileAdd.UseVisualStyleBackColor = true;
            this.m_AssociatedFileAdd.Click += new System.EventHandler(this.OnAssociatedFileAddClick);
            // 
            // m_AssociatedMethodAdd
            // 
            resources.ApplyResources(this.m_AssociatedMethodAdd, "m_AssociatedMethodAdd");
            this.m_AssociatedMethodAdd.Name = "m_AssociatedMethodAdd";
            this.m_AssociatedMethodAdd.UseVisualStyleBackColor = true;
            this.m_AssociatedMethodAdd.Click += new System.EventHandler(this.OnAssociatedMethodAddClick);
            // 
            // m_AssociatedMethodRemove
            // 
            resources.ApplyResources(this.m_AssociatedMethodRemove, "m_AssociatedMethodRemove");
            this.m_AssociatedMethodRemove.Name = "m_AssociatedMethodRemove";
            this.m_AssociatedMethodRemove.UseVisualStyleBackColor = true;
            this.m_AssociatedMethodRemove.Click += new System.EventHandler(this.OnAssociatedMethodRemoveClick);
            // 
            // m_AssociatedFileRemove
            // 
            resources.ApplyResources(this.m_AssociatedFileRemove, "m_AssociatedFileRemove");
            this.m_AssociatedFileRemove.Name = "m_AssociatedFileRemove";
            this.m_AssociatedFileRemove.UseVisualStyleBackColor = true;
            this.m_AssociatedFileRemove.Click += new System.EventHandler(this.OnAssociatedFileRemoveClick);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.customTableLayoutPanel6.SetColumnSpan(this.label7, 3);
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.customTableLayoutPanel5.SetColumnSpan(this.label6, 3);
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.customTableLayoutPanel4.SetColumnSpan(this.label5, 3);
            this.label5.Name = "label5";
            // 
            // m_AssociatedInstruments
            // 
            resources.ApplyResources(this.m_AssociatedInstruments, "m_AssociatedInstruments");
            this.m_AssociatedInstruments.BackColor = System.Drawing.Color.White;
            this.m_AssociatedInstruments.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.customTableLayoutPanel4.SetColumnSpan(this.m_AssociatedInstruments, 3);
            this.m_AssociatedInstruments.ContextMenuStrip = this.m_InstrumentsContextMenu;
            this.m_AssociatedInstruments.HighlightColor = System.Drawing.SystemColors.Highlight;
            this.m_AssociatedInstruments.HighlightTextColor = System.Drawing.Color.White;
            this.m_AssociatedInstruments.ItemHeight = 17;
            this.m_AssociatedInstruments.Name = "m_AssociatedInstruments";
            this.m_AssociatedInstruments.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_AssociatedInstruments.ToolTipOnSelectedIndexOnly = false;
            this.m_AssociatedInstruments.SelectedIndexChanged += new System.EventHandler(this.OnAssociatedInstrumentsSelectedIndexChanged);
            this.m_AssociatedInstruments.SelectedItemDoubleClicked += new System.EventHandler(this.OnAssociatedInstrumentsSelectedItemDoubleClicked);
            this.m_AssociatedInstruments.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAssociatedInstrumentsKeyDown);
            // 
            // m_InstrumentsContextMenu
            // 
            this.m_InstrumentsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_InstrumentOpenToolStripMenuItem,
            this.m_InstrumentRemoveToolStripMenuItem});
            this.m_InstrumentsContextMenu.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_InstrumentsContextMenu.Name = "m_MethodsContextMenu";
            resources.ApplyResources(this.m_InstrumentsContextMenu, "m_InstrumentsContextMenu");
            this.m_InstrumentsContextMenu.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Default;
            this.m_InstrumentsContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnInstrumentsContextMenuOpening);
            // 
            // m_InstrumentOpenToolStripMenuItem
            // 
            this.m_InstrumentOpenToolStripMenuItem.Name = "m_InstrumentOpenToolStripMenuItem";
            resources.ApplyResources(this.m_InstrumentOpenToolStripMenuItem, "m_InstrumentOpenToolStripMenuItem");
            this.m_InstrumentOpenToolStripMenuItem.Click += new System.EventHandler(this.OnInstrumentToolStripMenuItemClick);
            // 
            // m_InstrumentRemoveToolStripMenuItem
            // 
            this.m_InstrumentRemoveToolStripMenuItem.Name = "m_InstrumentRemoveToolStripMenuItem";
            resources.ApplyResources(this.m_InstrumentRemoveToolStripMenuItem, "m_InstrumentRemoveToolStripMenuItem");
            this.m_InstrumentRemoveToolStripMenuItem.Click += new System.EventHandler(this.OnInstrumentToolStripMenuItemClick);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.tableLayoutPanel1);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.customTableLayoutPanel6);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // customTableLayoutPanel6
            // 
            resources.ApplyResources(this.customTableLayoutPanel6, "customTableLayoutPanel6");
            this.customTableLayoutPanel6.Controls.Add(this.label7, 0, 0);
            this.customTableLayoutPanel6.Controls.Add(this.m_AssociatedFileRemove, 2, 2);
            this.customTableLayoutPanel6.Controls.Add(this.m_AssociatedFileAdd, 1, 2);
            this.customTableLayoutPanel6.Controls.Add(this.m_AssociatedFiles, 0, 1);
            this.customTableLayoutPanel6.Name = "customTableLayoutPanel6";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.customTableLayoutPanel5);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // customTableLayoutPanel5
            // 
            resources.ApplyResources(this.customTableLayoutPanel5, "customTableLayoutPanel5");
            this.customTableLayoutPanel5.Controls.Add(this.label6, 0, 0);
            this.customTableLayoutPanel5.Controls.Add(this.m_AssociatedMethodRemove, 2, 2);
            this.customTableLayoutPanel5.Controls.Add(this.m_AssociatedMethodAdd, 1, 2);
            this.customTableLayoutPanel5.Controls.Add(this.m_AssociatedMethods, 0, 1);
            this.customTableLayoutPanel5.Name = "customTableLayoutPanel5";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.customTableLayoutPanel4);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // customTableLayoutPanel4
            // 
            resources.ApplyResources(this.customTableLayoutPanel4, "customTableLayoutPanel4");
            this.customTableLayoutPanel4.Controls.Add(this.label5, 0, 0);
            this.customTableLayoutPanel4.Controls.Add(this.m_AssociatedInstrumentRemove, 2, 2);
            this.customTableLayoutPanel4.Controls.Add(this.m_AssociatedInstrumentAdd, 1, 2);
            this.customTableLayoutPanel4.Controls.Add(this.m_AssociatedInstruments, 0, 1);
            this.customTableLayoutPanel4.Name = "customTableLayoutPanel4";
            // 
            // customTableLayoutPanel1
            // 
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel1.Controls.Add(this.groupBox4, 0, 2);
            this.customTableLayoutPanel1.Controls.Add(this.groupBox3, 0, 0);
            this.customTableLayoutPanel1.Controls.Add(this.groupBox1, 0, 1);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // ProcedureGeneralCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.customTableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "ProcedureGeneralCtrl";
            this.groupBox3.ResumeLayout(false);
            this.customTableLayoutPanel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.customTableLayoutPanel3.ResumeLayout(false);
            this.customTableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ProcedureTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ShowDescriptionAtLaunch)).EndInit();
            this.m_MethodsContextMenu.ResumeLayout(false);
            this.m_AttachementsContextMenu.ResumeLayout(false);
            this.m_InstrumentsContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.customTableLayoutPanel6.ResumeLayout(false);
            this.customTableLayoutPanel6.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.customTableLayoutPanel5.ResumeLayout(false);
            this.customTableLayoutPanel5.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.customTableLayoutPanel4.ResumeLayout(false);
            this.customTableLayoutPanel4.PerformLayout();
            this.customTableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_PreviousState;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button m_NextState;
        private StatesCtrl m_ProcedureStates;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RichTextBox m_ProcedureDescription;
        private System.Windows.Forms.Label labelType;
        private Mivotor.Common.Controls.CustomListBox m_AssociatedMethods;
        private Mivotor.Common.Controls.CustomListBox m_AssociatedFiles;
        private System.Windows.Forms.Button m_AssociatedInstrumentAdd;
        private System.Windows.Forms.Button m_AssociatedInstrumentRemove;
        private System.Windows.Forms.Button m_AssociatedFileAdd;
        private System.Windows.Forms.Button m_AssociatedMethodAdd;
        private System.Windows.Forms.Button m_AssociatedMethodRemove;
        private System.Windows.Forms.Button m_AssociatedFileRemove;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private Mivotor.Common.Controls.CustomListBox m_AssociatedInstruments;
        private CustomComboBox m_ProcedureTypes;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.GroupBox groupBox4;
        private Mivotor.Common.Controls.CustomTableLayoutPanel tableLayoutPanel1;
        private Mivotor.Common.Controls.DoubleBufferedPanel panel3;
        private Mivotor.Common.Controls.DoubleBufferedPanel panel2;
        private Mivotor.Common.Controls.DoubleBufferedPanel panel1;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_MethodsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_MethodSaveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_MethodRemoveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_MethodOpenToolStripMenuItem;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_InstrumentsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_InstrumentOpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InstrumentRemoveToolStripMenuItem;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx m_AttachementsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_AttachementOpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_AttachementRemoveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_AttachementSaveAsToolStripMenuItem;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel2;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel3;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel4;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel5;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel6;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_ShowDescriptionAtLaunch;
        private System.Windows.Forms.Label labelTags;
        private Mivotor.Common.Controls.CheckedComboBox m_TagsComboBox;

        /// <summary>
        /// Owned by this page; Initialize starts it, and Dispose detaches from it.
        /// </summary>
        private readonly Mivotor.Chromeleon.Instruments.Client.InstrumentAccess m_InstrumentAccess = new Mivotor.Chromeleon.Instruments.Client.InstrumentAccess();
        /// <summary>
        /// Embedded method frames keyed by FrameIdentifier, so each embedded method has at most one
        /// open copy. Entries leave on WindowClosed.
        /// </summary>
        private readonly Dictionary<FrameIdentifier, FrameInfo> m_EmbeddedFrameInfos = new Dictionary<FrameIdentifier, FrameInfo>();
        /// <summary>
        /// Frames opened for shortcut methods, each held once with a WindowClosed handler.
        /// </summary>
        private readonly IList<FrameInfo> m_ShortcutFrameInfos = new List<FrameInfo>();
        /// <summary>
        /// Temp file contexts of opened embedded files, keyed by file Id and disposed with the
        /// page.
        /// </summary>
        private readonly Dictionary<Guid, ProcessContext> m_ProcessContextDict = new Dictionary<Guid, ProcessContext>();
        /// <summary>
        /// Shows the no-tags hint over the disabled tag box.
        /// </summary>
        private readonly ToolTip m_TagsToolTip = new ToolTip();

        /// <summary>
        /// List row for an associated instrument. It resolves the instrument through the page's
        /// access, shows its unique name with the description or unescaped address as tooltip, and
        /// tracks connection state in its icon. If the instrument had no connection in progress,
        /// the row starts one, and Unsubscribe later disconnects only a connection the row started.
        /// </summary>
        private class InstrumentInfo : IListBoxItem
        {
            public InstrumentInfo(CustomListBox listBox, IInstrumentAccess instrumentAccess, IAssociatedInstrument associatedInstrument)
            {
                if (listBox == null)
                {
                    throw new ArgumentNullException("listBox");
                }
                if (associatedInstrument == null)
                {
                    throw new ArgumentNullException("associatedInstrument");
                }
                if (instrumentAccess == null)
                {
                    throw new ArgumentNullException("instrumentAccess");
                }

                var instrumentUri = new InstrumentUri(associatedInstrument.InstrumentServerName,
                    associatedInstrument.InstrumentName);
                AssociatedInstrument = associatedInstrument;
                ListBox = listBox;
                Instrument = instrumentAccess.GetInstrument(instrumentUri.ApplicationUri);

                Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                if (ImageList != null)
                {
                    // Progress.None starts an async connect owned by this row. Ready shows the
                    // online icon; any other progress shows offline until PropertyChanged reports
                    // Ready.
                    if (Instrument.Connection == Progress.None)
                    {
                        Instrument.ConnectAsync(this);
                        SelfConnect = true;
                        ImageIndex = ImageList.Images.IndexOfKey(InstrumentOffline);
                    }
                    else if (Instrument.Connection == Progress.Ready)
                    {
                        ImageIndex = ImageList.Images.IndexOfKey(InstrumentOnline);
                    }
                    else
                    {
                        ImageIndex = ImageList.Images.IndexOfKey(InstrumentOffline);
                    }
                }
                Text = Instrument.UniqueName;
                ToolTipText = !string.IsNullOrEmpty(Instrument.Description) ? Instrument.Description : Uri.UnescapeDataString(Instrument.ApplicationUri.AbsoluteUri);
            }

            private bool SelfConnect { get; set; }
            private CustomListBox ListBox { get; set; }
            public IAssociatedInstrument AssociatedInstrument { get; set; }
            private IInstrument Instrument { get; set; }
            private ImageList ImageList
            {
                get
                {
                    if (this.ListBox != null)
                    {
                        return this.ListBox.ImageList;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Called whenever a row is dropped, so the instrument no longer holds this row's
            /// handler.
            /// </summary>
            public void Unsubscribe()
            {
                if (this.Instrument != null)
                {
                    this.Instrument.PropertyChanged -= this.OnInstrumentPropertyChanged;
                    if (SelfConnect)
                    {
                        this.Instrument.DisconnectAsync(this);
                    }
                }
            }

            public int ImageIndex { get; private set; }
            public string Text { get; private set; }
            public string ToolTipText { get; private set; }

            /// <summary>
            /// Only Connection changes matter: Ready selects the online icon, any other value the
            /// offline icon, and the list is repainted.
            /// </summary>
            private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (Instrument != null && ImageList != null && e.PropertyName == InstrumentPropertyNames.Connection)
                {
                    var key = Instrument.Connection == Progress.Ready ? InstrumentOnline : InstrumentOffline;
                    ImageIndex = ImageList.Images.IndexOfKey(key);
                    if (ListBox != null)
                    {
                        ListBox.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// List row for an associated method of any type, showing its name with a type icon.
        /// Shortcut rows get the overlay icon, a tooltip with their URL, and red text when the
        /// target is missing.
        /// </summary>
        private class MethodInfo : IListBoxItem, ISupportListBoxItemColors
        {
            public MethodInfo(CustomListBox listBox, IAssociatedShortcutItem shortCutItem)
            {
                if (listBox == null)
                {
                    throw new ArgumentNullException("listBox");
                }
                if (shortCutItem == null)
                {
                    throw new ArgumentNullException("shortCutItem");
                }

                ListBox = listBox;
                ShortcutItem = shortCutItem;
                Text = shortCutItem.Name;
                ToolTipText = string.Empty;
                TextColor = listBox.ForeColor;
                HighlightTextColor = listBox.HighlightTextColor;
                Initialize();
            }

            private CustomListBox ListBox { get; set; }
            public IAssociatedShortcutItem ShortcutItem { get; private set; }

            private ImageList ImageList
            {
                get
                {
                    if (ListBox != null)
                    {
                        return ListBox.ImageList;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Key example: an instrument method shortcut uses InstrumentMethod_Shortcut. A missing
            /// target is drawn red both normally and when selected. Without an image list, the row
            /// keeps ImageIndex 0.
            /// </summary>
            private void Initialize()
            {
                if ((ImageList != null) && (ShortcutItem != null))
                {
                    var imageKey = ShortcutItem.Type.ToString();
                    if (ShortcutItem.Shortcut)
                    {
                        var exists = ShortcutItem.Exists;
                        if (!exists)
                        {
                            TextColor = Color.Red;
                            HighlightTextColor = Color.Red;
                        }
                        imageKey += ShortcutExtension;

                        switch (ShortcutItem.Type)
                        {
                            case ShortcutType.ProcessingMethod:
                                HandleShortcutToolTip<IProcessingMethod>(exists);
                                break;
                            case ShortcutType.InstrumentMethod:
                                HandleShortcutToolTip<IInstrumentMethod>(exists);
                                break;
                            case ShortcutType.ReportDefinition:
                                HandleShortcutToolTip<IReportDefinition>(exists);
                                break;
                            case ShortcutType.DataPresentationLayout:
                                HandleShortcutToolTip<IDataPresentationLayout>(exists);
                                break;
                            case ShortcutType.SpectralLibrary:
                                HandleShortcutToolTip<ISpectraLibrary>(exists);
                                break;
                            default:
                                ToolTipText = string.Empty;
                                break;
                        }
                    }
                    ImageIndex = ImageList.Images.IndexOfKey(imageKey);
                }
            }

            /// <summary>
            /// The tooltip is the method URL, preceded by a not-available line when the target is
            /// missing. It is left unchanged if the item is not an IAssociatedMethod of T.
            /// </summary>
            private void HandleShortcutToolTip<T>(bool exists) where T : IDataItem
            {
                if (ShortcutItem != null)
                {
                    var method = ShortcutItem as IAssociatedMethod<T>;
                    if (method != null)
                    {
                        var text = new StringBuilder();
                        if (!exists)
                        {
                            text.AppendLine(Resources.ShortcutMethodNotAvailable);
                        }
                        text.Append(method.MethodUrl);
                        ToolTipText = text.ToString();
                    }
                }
            }


            public int ImageIndex { get; private set; }
            public string Text { get; private set; }
            public string ToolTipText { get; private set; }
            public Color HighlightTextColor { get; private set; }
            public Color TextColor { get; private set; }
        }

        /// <summary>
        /// List row for an associated file. The icon is chosen by extension, and shortcut rows get
        /// a tooltip and red text as for methods.
        /// </summary>
        private class AttachementInfo : IListBoxItem, ISupportListBoxItemColors
        {
            public AttachementInfo(CustomListBox listBox, IAssociatedFile associatedFile)
            {
                if (listBox == null)
                {
                    throw new ArgumentNullException("listBox");
                }
                if (associatedFile == null)
                {
                    throw new ArgumentNullException("associatedFile");
                }

                AssociatedFile = associatedFile;
                ListBox = listBox;
                Text = associatedFile.Name;
                ToolTipText = string.Empty;
                TextColor = listBox.ForeColor;
                HighlightTextColor = listBox.HighlightTextColor;
                Initialize();
            }

            private void Initialize()
            {
                if ((ImageList != null) && (AssociatedFile != null))
                {
                    var extension = Path.GetExtension(AssociatedFile.Name);

                    if (extension != null)
                    {
                        // Key example: report.pdf gives File_PDF, or File_PDF_Shortcut for a link;
                        // a name without extension gives File_.
                        var imageKey = "File_" + extension.ToUpper().Trim('.');
                        if (AssociatedFile.Shortcut)
                        {
                            var ttText = new StringBuilder();

                            imageKey += ShortcutExtension;

                            if (!AssociatedFile.Exists)
                            {
                                TextColor = Color.Red;
                                HighlightTextColor = Color.Red;
                                ttText.AppendLine(Resources.ShortcutFileNotAvailable);
                            }

                            ttText.Append(AssociatedFile.ShortcutPath);
                            ToolTipText = ttText.ToString();
                        }
                        // Icons are fetched from the system once per key and kept in the image
                        // list shared by all file rows.
                        if (!ImageList.Images.Keys.Contains(imageKey))
                        {
                            var icon = NativeMethods.GetIconFromExtension(Path.GetExtension(AssociatedFile.Name),
                                    AssociatedFile.Shortcut, false);
                            ImageList.Images.Add(imageKey, icon);
                        }
                        ImageIndex = ImageList.Images.IndexOfKey(imageKey);
                    }
                }
            }

            private CustomListBox ListBox { get; set; }
            public IAssociatedFile AssociatedFile { get; private set; }
            private ImageList ImageList
            {
                get
                {
                    if (ListBox != null)
                    {
                        return ListBox.ImageList;
                    }
                    return null;
                }
            }

            public int ImageIndex { get; private set; }
            public string Text { get; private set; }
            public string ToolTipText { get; private set; }
            public Color HighlightTextColor { get; private set; }
            public Color TextColor { get; private set; }
        }
    }
}
