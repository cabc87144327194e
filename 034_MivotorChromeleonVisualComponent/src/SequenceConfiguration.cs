/*
 * Runs the wizard page where the user sets a sequence's name, comment, storage location and
 * whether to run it after creation, and passes the accepted values into the procedure run context.
 * Initialize must be called first: it stores the context and locks any field that the procedure's
 * sequence definition already fills. Each text box uses the same cycle. TextChanged shows live
 * error icons, Validating rejects bad input, and Validated copies the value into the context. Page
 * validation runs these checks for all child controls before the wizard can move on. The location
 * is kept as a Uri in m_SequenceLocationUri, while the text box shows its unescaped form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public partial class SequenceConfiguration : WizardControlBase, IProcedureWizardControl
    {
        /// <summary>
        /// Comment length limit. A 255-character comment passes, while a 256-character one gets an
        /// error in both the TextChanged and Validating handlers.
        /// </summary>
        private const int SequenceCommentMaxLength = 255;

        /// <summary>
        /// Null until Initialize runs. The name and location handlers use it without a null check,
        /// so they depend on Initialize having run.
        /// </summary>
        private IProcedureRunContext m_Context;
        /// <summary>
        /// Set to true by SetStates when the procedure defines the location. Once it is true, an
        /// instrument change re-reads the location and the privilege check in
        /// OnSequenceLocationValidating is skipped.
        /// </summary>
        private bool m_LocationPredefined;
        /// <summary>
        /// Location that page validation checks and that is written to the context. It is null if
        /// nothing was picked or the predefined string did not parse as an absolute Uri, and then
        /// OnSequenceLocationValidated writes nothing.
        /// </summary>
        private Uri m_SequenceLocationUri;

        public SequenceConfiguration()
        {
            this.InitializeComponent();
        }

        public override string Title
        {
            get { return Resources.SequenceConfigurationTitle; }
        }

        public override string Description
        {
            get { return Resources.SequenceConfigurationDescription; }
        }

        /// <summary>
        /// Does nothing unless the location is predefined. It resolves the location string for the
        /// currently selected instrument, parses it into m_SequenceLocationUri, and shows the
        /// unescaped text both in the box and in the tooltip footer.
        /// </summary>
        private void UpdateLocationControl()
        {
            if (m_LocationPredefined)
            {
                var toolTip = new ToolTipInfo();
                toolTip.Header.Text = Resources.PredefinedItem;
                toolTip.Header.Font = new Font(toolTip.Header.Font, FontStyle.Bold);
                toolTip.Header.TextAlign = ContentAlignment.MiddleLeft;
                toolTip.Body.Image = Resources.ReadOnly;
                toolTip.Body.Text = Resources.ItemDeterminedByTheProcedure;
                toolTip.Body.TextMargin = new Padding(10, 0, 0, 0);

                string locationUriString;
                // The result flag is ignored, so the out string may stay null. Uri.TryCreate then
                // yields null, and the ?? below shows an empty box.
                m_Context.Procedure.TryGetLocationUriString(m_Context.SelectedInstrument, out locationUriString, null);
                Uri.TryCreate(locationUriString, UriKind.Absolute, out m_SequenceLocationUri);
                this.m_SequenceLocation.Text = Uri.UnescapeDataString(locationUriString ?? String.Empty);
                this.m_SequenceLocationLabel.Text = Resources.PredefinedSequenceLocationLabel;
                toolTip.Separator = true;
                toolTip.Footer.Text = this.m_SequenceLocation.Text;
                this.m_SuperToolTip.SetToolTip(this.m_SequenceLocation, toolTip);
            }
        }

        /// <summary>
        /// For each of name, location and description that the procedure's sequence definition
        /// fills, the field is taken from the procedure for the selected instrument, made
        /// read-only, relabelled and given the predefined tooltip. Fields the definition leaves
        /// empty stay editable.
        /// </summary>
        private void SetStates()
        {
            if (m_Context != null && m_Context.Procedure != null)
            {
                var toolTip = new ToolTipInfo();
                toolTip.Header.Text = Resources.PredefinedItem;
                toolTip.Header.Font = new Font(toolTip.Header.Font, FontStyle.Bold);
                toolTip.Header.TextAlign = ContentAlignment.MiddleCenter;
                toolTip.Body.Image = Resources.ReadOnly;
                toolTip.Body.Text = Resources.ItemDeterminedByTheProcedure;
                toolTip.Body.TextMargin = new Padding(10, 0, 0, 0);

                // The emptiness test uses the raw definition, but the text shown is what the
                // procedure resolves for the selected instrument.
                if (!String.IsNullOrEmpty(m_Context.Procedure.SequenceDefinition.SequenceName))
                {
                    this.m_SequenceName.ReadOnly = true;
                    string sequenceName;
                    m_Context.Procedure.TryGetSequenceName(m_Context.SelectedInstrument, out sequenceName, null);
                    this.m_SequenceName.Text = sequenceName;
                    toolTip.Footer.Text = String.Empty;
                    this.m_SuperToolTip.SetToolTip(this.m_SequenceName, toolTip);
                    this.m_SequenceNameLabel.Text = Resources.PredefinedSequenceNameLabel;
                }

                if (!String.IsNullOrEmpty(m_Context.Procedure.SequenceDefinition.SequenceLocation))
                {
                    // The picker is disabled so that the location can only come from the
                    // procedure.
                    this.m_BrowseLocation.Enabled = false;
                    m_LocationPredefined = true;
                    UpdateLocationControl();
                }
                if (!String.IsNullOrEmpty(m_Context.Procedure.SequenceDefinition.Description))
                {
                    this.m_SequenceComment.Text = m_Context.Procedure.GetSequenceDescription(m_Context.SelectedInstrument);
                    this.m_SequenceCommentLabel.Text = Resources.PredefinedSequenceCommentLabel;
                    toolTip.Separator = true;
                    toolTip.Footer.Text = String.Empty;
                    this.m_SuperToolTip.SetToolTip(this.m_SequenceComment, toolTip);
                    this.m_SequenceComment.ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Hooks the control to the run context and the wizard page. It is expected to run before
        /// the user interacts with the page.
        /// </summary>
        void IProcedureWizardControl.Initialize(IProcedureRunContext context)
        {
            m_Context = context;
            // Lets a predefined location follow instrument changes. Dispose removes this
            // subscription.
            m_Context.InstrumentChanged += OnContextInstrumentChanged;

            // Must come after m_Context is assigned, because setting m_SequenceName.Text here
            // raises TextChanged, whose handler calls m_Context.ValidateSequenceName.
            SetStates();

            if (WizardPage != null)
            {
                WizardPage.ValidatePage += OnWizardPageValidate;

                // The run-after-creation option is offered only when this is the last page, that
                // is, when NextPage is null.
                if (WizardPage.NextPage == null)
                {
                    this.m_RunSequenceAfterCreation.Visible = true;
                }
                else
                {
                    this.m_RunSequenceAfterCreation.Visible = false;
                }
            }
        }

        Chromeleon.Help.HelpTopicId IProcedureWizardControl.HelpId
        {
            get { return Help.HelpTopicId.ProcedureWizard_SequenceConfiguration; }
        }

        /// <summary>
        /// Only the location is re-resolved here. A predefined name and comment keep the values
        /// read in SetStates.
        /// </summary>
        private void OnContextInstrumentChanged(object sender, EventArgs e)
        {
            UpdateLocationControl();
        }

        /// <summary>
        /// Gives live feedback only: it sets or clears the error icon but never blocks input.
        /// </summary>
        private void OnSequenceNameTextChanged(object sender, EventArgs e)
        {
            string validationError;
            if (m_Context.ValidateSequenceName(this.m_SequenceName.Text, out validationError))
                this.m_ErrorProvider.SetError(this.m_SequenceName, String.Empty);
            else
                this.m_ErrorProvider.SetError(this.m_SequenceName, validationError);
        }

        /// <summary>
        /// Acts only while this page is the selected one. ValidateChildren raises Validating on
        /// every child, and if any handler cancels, e.Cancel stops the wizard from leaving the
        /// page. The finally block restores the cursor even if validation throws.
        /// </summary>
        private void OnWizardPageValidate(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_Context != null && m_Context.WizardControl.SelectedPage == WizardPage)
            {
                var origCursor = this.Cursor;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (!this.ValidateChildren())
                        e.Cancel = true;
                }
                finally
                {
                    this.Cursor = origCursor;
                }
            }
        }

        /// <summary>
        /// Lets the user pick a single folder, and uses the first selected URL as the location.
        /// </summary>
        private void OnBrowseLocationClick(object sender, EventArgs e)
        {
            if (m_Context != null && m_Context.Procedure != null)
            {
                using (var picker = new ObjectPickerDialog())
                {
                    picker.Title = Resources.PickerSelectSequenceLocationTitle;
                    picker.PickButtonText = Resources.PickerSelectPickButtonText;
                    picker.PickMode = PickMode.FolderOnly;
                    picker.DefaultView = ObjectPickerView.List;
                    picker.AddFilter(ItemTypeId.Folder);

                    if (picker.ShowDialog(this) == DialogResult.OK)
                    {
                        // The text shows the unescaped path, and the picked Uri is stored in
                        // m_SequenceLocationUri even when rejected, so page validation checks the
                        // location that is displayed.
                        this.m_SequenceLocation.Text = Uri.UnescapeDataString(picker.SelectedUrls[0].ToString());
                        m_SequenceLocationUri = picker.SelectedUrls[0];
                        string validationError;
                        // The error icon set here is only immediate feedback. The location is
                        // checked again in OnSequenceLocationValidating when the page is
                        // validated.
                        if (m_Context.ValidateSequenceLocation(picker.SelectedUrls[0].ToString(), out validationError))
                        {
                            this.m_ErrorProvider.SetError(this.m_SequenceLocation, String.Empty);
                        }
                        else
                        {
                            this.m_ErrorProvider.SetError(this.m_SequenceLocation, validationError);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only after OnSequenceNameValidating did not cancel, so only an accepted name
        /// reaches the context.
        /// </summary>
        private void OnSequenceNameValidated(object sender, EventArgs e)
        {
            if (m_Context != null)
            {
                m_Context.SequenceName = this.m_SequenceName.Text;
                this.m_ErrorProvider.SetError(this.m_SequenceName, String.Empty);
            }
        }

        private void OnSequenceCommentValidated(object sender, EventArgs e)
        {
            if (m_Context != null)
            {
                this.m_ErrorProvider.SetError(this.m_SequenceComment, String.Empty);
                m_Context.SequenceComment = this.m_SequenceComment.Text;
            }
        }

        /// <summary>
        /// Stores the escaped Uri string in the context, while the text box keeps the unescaped
        /// form.
        /// </summary>
        private void OnSequenceLocationValidated(object sender, EventArgs e)
        {
            if (m_Context != null && m_SequenceLocationUri != null)
            {
                m_Context.SequenceLocation = m_SequenceLocationUri.ToString();
                this.m_ErrorProvider.SetError(this.m_SequenceLocation, String.Empty);
            }
        }

        /// <summary>
        /// A missing Uri is validated as an empty string. If the context accepts the location and
        /// the user chose it, the target item is looked up and the CreateSequenceViaEWorkflow
        /// privilege is checked. Each failure type maps to its own message and cancels. At the end
        /// the icon shows validatoinError, which is null after full success and so clears it.
        /// </summary>
        private void OnSequenceLocationValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string validatoinError = null;
            string location = m_SequenceLocationUri == null ? String.Empty : Uri.UnescapeDataString(m_SequenceLocationUri.ToString());
            if (m_Context.ValidateSequenceLocation(location, out validatoinError))
            {
                // A location predefined by the procedure is not checked for the privilege.
                if (!m_LocationPredefined)
                {
                    try
                    {
                        var uri = m_SequenceLocationUri;
                        var item = ItemCache.GetItem(uri);
                        AccessCheck.CheckPrivilege(item, "CreateSequenceViaEWorkflow");
                    }
                    catch (MissingPrivilegeException)
                    {
                        validatoinError = string.Format(Resources.SequenceCreationMissingPrivilege, m_SequenceLocation.Text);
                        e.Cancel = true;
                    }
                    catch (DataException)
                    {
                        validatoinError = Resources.SequenceLocationInaccessible;
                        e.Cancel = true;
                    }
                    catch (ArgumentException)
                    {
                        validatoinError = Resources.SequenceLocationUriInvalid;
                        e.Cancel = true;
                    }
                    catch (Exception)
                    {
                        validatoinError = Resources.SequenceLocationInaccessible;
                        e.Cancel = true;
                    }
                }
            }
            else
                e.Cancel = true;

            this.m_ErrorProvider.SetError(this.m_SequenceLocation, validatoinError);
        }

        /// <summary>
        /// Cancelling here means OnSequenceNameValidated is not raised, so a rejected name is never
        /// written to the context.
        /// </summary>
        private void OnSequenceNameValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string validationError;
            if (m_Context.ValidateSequenceName(this.m_SequenceName.Text, out validationError))
            {
                this.m_ErrorProvider.SetError(this.m_SequenceName, String.Empty);
            }
            else
            {
                this.m_ErrorProvider.SetError(this.m_SequenceName, validationError);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The checkbox value goes to the context as soon as it changes, without passing through
        /// validation.
        /// </summary>
        private void OnRunSequenceAfterCreationCheckedChanged(object sender, EventArgs e)
        {
            if (m_Context != null)
                m_Context.RunSequenceAfterCreation = m_RunSequenceAfterCreation.Checked;
        }

        /// <summary>
        /// Checks only the length. For example, 300 characters gives the MaxLengthViolation message
        /// formatted with 255 and cancels. A valid comment has its icon cleared in
        /// OnSequenceCommentValidated.
        /// </summary>
        private void OnSequenceCommentValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.m_SequenceComment.Text.Length > SequenceCommentMaxLength)
            {
                this.m_ErrorProvider.SetError(this.m_SequenceComment, String.Format(Resources.MaxLengthViolation, SequenceCommentMaxLength));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Live version of the length check. It clears the icon as soon as the text is back to 255
        /// characters or fewer.
        /// </summary>
        private void OnSequenceCommentTextChanged(object sender, EventArgs e)
        {
            if (this.m_SequenceComment.Text.Length > SequenceCommentMaxLength)
                this.m_ErrorProvider.SetError(this.m_SequenceComment, String.Format(Resources.MaxLengthViolation, SequenceCommentMaxLength));
            else
                this.m_ErrorProvider.SetError(this.m_SequenceComment, String.Empty);
        }

        /// <summary>
        /// Unsubscribes from InstrumentChanged whether or not disposing is true, so the context's
        /// event no longer calls into this disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_Context != null)
                m_Context.InstrumentChanged -= OnContextInstrumentChanged;

            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }
    }
}
