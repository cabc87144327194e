/*
 * Lets the user edit the three header and three footer sections of a page setup in six rich text
 * boxes. Setting PageSetup loads each box through HeaderFooterParser, and each box's Validated
 * handler writes its parsed text back to the matching page setup property. Validating runs a
 * combined length check over all three boxes of the header or of the footer and cancels on a hard
 * error. A warning is shown instead when the text fits in general but not with the current
 * ReportContext. Toolbar buttons insert field codes or formulas at the caret of the box tracked by
 * the Enter and Leave handlers, and PageSetup must be set first or these handlers throw.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class HeaderFooterControl : UserControl, IPageSetupControl
    {
        /// <summary>
        /// Context for the second length check and for the formula editor; the formula button does
        /// nothing while it is null.
        /// </summary>
        private Mivotor.Common.ReportFormula.IReportObject m_ReportContext;
        /// <summary>
        /// Target of all edits; the tool, Validating and Validated handlers throw
        /// NullReferenceException while this is null.
        /// </summary>
        private Mivotor.Common.Controls.IPageSetup m_PageSetup;
        /// <summary>
        /// Box that last raised Enter, or null after Leave; tool buttons act only on this box.
        /// </summary>
        private System.Windows.Forms.RichTextBox m_CurrentTextBox;
        /// <summary>
        /// Starts as true and is handed to the formula editor as its customisation switch.
        /// </summary>
        private bool m_AllowFormulaCustomization = true;

        /// <summary>
        /// Only warningProvider gets a custom icon, so errorProvider keeps its default icon.
        /// </summary>
        public HeaderFooterControl()
        {
            InitializeComponent();
            warningProvider.Icon = Properties.Resources.WarningProvider;
        }

        /// <summary>
        /// Fills the boxes only; no length check runs here, so icons stay as they were until
        /// validation or a new ReportContext.
        /// </summary>
        private void Initialize(Mivotor.Common.Controls.IPageSetup pageSetup)
        {
            Mivotor.Common.Controls.HeaderFooterParser.FormatToRichTextBox(m_HeaderLeft, pageSetup.LeftHeader);
            Mivotor.Common.Controls.HeaderFooterParser.FormatToRichTextBox(m_HeaderCenter, pageSetup.CenterHeader);
            Mivotor.Common.Controls.HeaderFooterParser.FormatToRichTextBox(m_HeaderRight, pageSetup.RightHeader);
            Mivotor.Common.Controls.HeaderFooterParser.FormatToRichTextBox(m_FooterLeft, pageSetup.LeftFooter);
            Mivotor.Common.Controls.HeaderFooterParser.FormatToRichTextBox(m_FooterCenter, pageSetup.CenterFooter);
            Mivotor.Common.Controls.HeaderFooterParser.FormatToRichTextBox(m_FooterRight, pageSetup.RightFooter);
        }
        
        /// <summary>
        /// Checks the three header boxes together and marks separatorLineHeader.
        /// </summary>
        private bool CheckHeaderLength()
        {
            return CheckHeaderOrFooterLength(Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_HeaderLeft),
                Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_HeaderCenter),
                Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_HeaderRight),
                separatorLineHeader, Properties.Resources.PageSetup_PageHeader);
        }

        /// <summary>
        /// Footer counterpart of CheckHeaderLength, marking separatorLineFooter.
        /// </summary>
        private bool CheckFooterLength()
        {
            return CheckHeaderOrFooterLength(Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_FooterLeft),
                Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_FooterCenter),
                Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_FooterRight),
                separatorLineFooter, Properties.Resources.PageSetup_PageFooter);
        }

        /// <summary>
        /// Returns false only for a hard error; a context-specific overflow sets a warning but
        /// still returns true. Each branch clears the other provider, so at most one icon shows on
        /// the separator line at a time.
        /// </summary>
        private bool CheckHeaderOrFooterLength(string leftHeaderOrFooter, string centerHeaderOrFooter, 
                                               string rightHeaderOrFooter, Mivotor.Common.Controls.SeparatorLine headerOrFooterSeparatorLine, 
                                               string headerOrFooterCaption)
        {
            // With a null context the utility is asked for the general limit; failing it is an
            // error that blocks validation.
            if (!VisualComponents.BatchReporting.Utilities.CheckHeaderOrFooterLength(leftHeaderOrFooter, centerHeaderOrFooter, rightHeaderOrFooter, null))
            {
                warningProvider.SetError(headerOrFooterSeparatorLine, string.Empty);
                errorProvider.SetError(headerOrFooterSeparatorLine, string.Format(Properties.Resources.PageSetup_HeaderOrFooterTooLong, headerOrFooterCaption));
                return false;
            }          
            // The same texts checked again with ReportContext may still fail once fields are
            // filled in for this report, which only warns.
            if (!VisualComponents.BatchReporting.Utilities.CheckHeaderOrFooterLength(leftHeaderOrFooter, centerHeaderOrFooter, rightHeaderOrFooter, ReportContext))
            {
                errorProvider.SetError(headerOrFooterSeparatorLine, string.Empty);
                warningProvider.SetError(headerOrFooterSeparatorLine, 
                    string.Format(Properties.Resources.PageSetup_HeaderOrFooterTooLongForCurrentInjection, headerOrFooterCaption));
            }
            else
            {
                warningProvider.SetError(headerOrFooterSeparatorLine, string.Empty);
                errorProvider.SetError(headerOrFooterSeparatorLine, string.Empty);
            }
            
            return true;
        }

        #region IHeaderFooterControl Member

        /// <summary>
        /// The report context
        /// </summary>
        public Mivotor.Common.ReportFormula.IReportObject ReportContext
        {
            // Setting a new context reruns both checks so the icons reflect it; their results are
            // ignored here.
            set
            {
                m_ReportContext = value;
                CheckHeaderLength();
                CheckFooterLength();
            }
            get
            {
                return m_ReportContext;
            }
        }

        public bool AllowFormulaCustomization
        {
            get { return m_AllowFormulaCustomization; }
            // Also sets Enabled, which turns the whole control on or off, not just the formula
            // options.
            set 
            { 
                m_AllowFormulaCustomization = value;
                Enabled = value;
            }
        }

        public IDataPresentationEnvironment Environment { get; set; }

        #region Refactoring Code

        [Browsable(false)]
        public Mivotor.Common.Controls.IPageSetup PageSetup
        {
            // A null value is stored but the boxes keep their old text.
            set 
            {
                m_PageSetup = value;
                if (value != null)
                {
                    Initialize(value);
                }
            }
            get
            {
                return m_PageSetup;
            }
        }

        #endregion

        /// <summary>
        /// Performs validation of user entries in page setup control and displays a message
        /// if validation fails.
        /// </summary>
        /// <returns>True if validation succeeds, false otherwise.</returns>
        public bool ValidateControl()
        {
            // The && short-circuits: if the header fails, the footer is not checked and its icons
            // keep their previous state.
            if (CheckHeaderLength() && CheckFooterLength())
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Maps each button to its two-character code and inserts it at the caret. Example: Text
        /// "Page " with the caret at 5 and the page-number button becomes "Page &amp;P", with the
        /// caret moved to 7.
        /// </summary>
        private void OnFormatToolButtonClick(object sender, EventArgs e)
        {
            // Throws even though only the text box is touched, so PageSetup must be set before
            // buttons are used.
            if (m_PageSetup == null)
            {
                throw new NullReferenceException("PageSetup is a null-reference");
            }
            if (m_CurrentTextBox != null)
            {
                string formatElement = string.Empty;
                if (sender == m_BtPageNumber)
                {
                    formatElement = "&P";
                }
                else if (sender == m_BtNumberOfPages)
                {
                    formatElement = "&N";
                }
                else if (sender == m_BtDate)
                {
                    formatElement = "&D";
                }
                else if (sender == m_BtTime)
                {
                    formatElement = "&T";
                }
                else if (sender == m_BtSheetName)
                {
                    formatElement = "&A";
                }
                else if (sender == m_BtReportDefinitionFileName)
                {
                    formatElement = "&F";
                }
                else if (sender == m_BtAmpersand)
                {
                    // "&&" is the code for a literal ampersand, since a single "&" starts a code.
                    formatElement = "&&";
                }

                // A sender matching no button leaves formatElement empty and nothing is inserted.
                if (!String.IsNullOrEmpty(formatElement))
                {
                    // Insert is used at SelectionStart, so any selected text stays and the code
                    // goes before it.
                    int cursor = m_CurrentTextBox.SelectionStart;
                    // Text is reassigned as a whole, and that resets the caret, so it is restored
                    // afterwards.
                    m_CurrentTextBox.Text = m_CurrentTextBox.Text.Insert(cursor, formatElement);
                    m_CurrentTextBox.SelectionStart = cursor + formatElement.Length;
                }
            }
        }

        /// <summary>
        /// Applies one font to the whole current box, not just the user's selection.
        /// </summary>
        private void OnFormatFontButtonClick(object sender, EventArgs e)
        {
            if (sender == m_BtFont)
            {
                if (m_CurrentTextBox != null)
                {
                    // Selecting everything first makes SelectionFont read and write the font of
                    // the entire text.
                    m_CurrentTextBox.SelectionStart = 0;
                    m_CurrentTextBox.SelectionLength = m_CurrentTextBox.Text.Length;
                    using (FontDialog fd = new FontDialog())
                    {
                        fd.ShowColor = false;
                        fd.ShowEffects = false;
                        fd.Font = m_CurrentTextBox.SelectionFont;
                        if (fd.ShowDialog(this) == DialogResult.OK)
                        {
                            m_CurrentTextBox.SelectionFont = fd.Font;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the formula editor and inserts the resulting format element at the caret. It needs
        /// both a report context and a current box, and dereferences Environment, so Environment
        /// must be set too.
        /// </summary>
        private void OnReportFormulaToolButtonClick(object sender, EventArgs e)
        {
            if(ReferenceEquals(sender, m_BtReportFormulaEditor))
            {
                if ((m_ReportContext != null) && (m_CurrentTextBox != null))
                {
                    var helper = new DataPresentationContextHelper(Environment.Context);

                    using (FormulaEditorDialog dlg = new FormulaEditorDialog(
                        helper.CurrentReportDefinition as Data.ICustomFormulaSource,
                        helper.CurrentCustomFormulaSourceManager))
                    {
                        dlg.Text = Properties.Resources.ReportFormulaEditor_EditFormula;
                        dlg.Editor.Context = m_ReportContext;
                        // Channel and component selection and the header/unit part are switched
                        // off for this use.
                        dlg.Editor.SetHeaderAndUnitEnabled(false);
                        dlg.Editor.PreviewProvider = new FormatPreviewProvider();
                        dlg.Editor.AllowCustomizedFormula = AllowFormulaCustomization;
                        dlg.Editor.ChannelSelectionEnabled = false;
                        dlg.Editor.ComponentSelectionEnabled = false;
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            int cursor = m_CurrentTextBox.SelectionStart;
                            // With an empty default, an editor result that yields no element
                            // inserts nothing and the caret stays where it was.
                            string text = GetEditedFormatElement(dlg.Editor, String.Empty);
                            m_CurrentTextBox.Text = m_CurrentTextBox.Text.Insert(cursor, text);
                            m_CurrentTextBox.SelectionStart = cursor + text.Length;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the element from the editor's invariant formula and format, falling back to
        /// defaultFormatElement when that is null or empty.
        /// </summary>
        private static string GetEditedFormatElement(FormulaEditorControl formulaEditor, string defaultFormatElement)
        {
            string formatElement = FormatPreviewProvider.GetFormatElement(formulaEditor.InvariantFormula, formulaEditor.InvariantFormat);
            if (String.IsNullOrEmpty(formatElement))
            {
                formatElement = defaultFormatElement;
            }
            return formatElement;
        }

        /// <summary>
        /// The limit applies to the three sections together, so any box in a group triggers the
        /// whole group's check. Cancelling stops Validated from firing, so overlong text never
        /// reaches the page setup. AutoValidate is EnableAllowFocusChange, so focus still moves
        /// after a cancel.
        /// </summary>
        private void OnValidating(object sender, CancelEventArgs e)
        {
            if (m_PageSetup == null)
            {
                throw new NullReferenceException("PageSetup is a null-reference");
            }
            if (sender == m_HeaderLeft || sender == m_HeaderCenter || sender == m_HeaderRight)
            {
                e.Cancel = !CheckHeaderLength();
            }
            else if (sender == m_FooterLeft || sender == m_FooterCenter || sender == m_FooterRight)
            {
                e.Cancel = !CheckFooterLength();
            }
        }

        /// <summary>
        /// Runs only after Validating passed and writes back just the box that was validated.
        /// </summary>
        private void OnValidated(object sender, EventArgs e)
        {
            if (m_PageSetup == null)
            {
                throw new NullReferenceException("PageSetup is a null-reference");
            }
            if (sender == m_HeaderLeft)
            {
                m_PageSetup.LeftHeader = Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_HeaderLeft);
            }
            else if (sender == m_HeaderCenter)
            {
                m_PageSetup.CenterHeader = Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_HeaderCenter);
            }
            else if (sender == m_HeaderRight)
            {
                m_PageSetup.RightHeader = Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_HeaderRight);
            }
            else if (sender == m_FooterLeft)
            {
                m_PageSetup.LeftFooter = Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_FooterLeft);
            }
            else if (sender == m_FooterCenter)
            {
                m_PageSetup.CenterFooter = Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_FooterCenter);
            }
            else if (sender == m_FooterRight)
            {
                m_PageSetup.RightFooter = Mivotor.Common.Controls.HeaderFooterParser.FormatFromRichTextBox(m_FooterRight);
            }   
        }
      
        #region TextBoxEvents

        /// <summary>
        /// Both events are raised with this control as sender, not the text box.
        /// </summary>
        public event EventHandler TextBoxEnter;
        public event EventHandler TextBoxLeave;

        private void OnEnter(object sender, EventArgs e)
        {
            // The "as" cast stores null if the sender is not a RichTextBox, which disables the
            // tool buttons.
            m_CurrentTextBox = sender as RichTextBox;
            if (TextBoxEnter != null)
            {
                TextBoxEnter(this, new EventArgs());
            }
        }

        private void OnLeave(object sender, EventArgs e)
        {
            // Cleared on Leave so tool buttons cannot write into a box that no longer has focus.
            m_CurrentTextBox = null;
            if (TextBoxLeave != null)
            {
                TextBoxLeave(this, new EventArgs());
            }
        }

        #endregion
    }
}
