using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// The editor of a report formula and its format inside <see cref="FormulaEditorDialog"/>: the formula
    /// (checked as <see cref="ReducedFormulaEditor"/> checks it), its format, and a preview of the result
    /// on the context that <see cref="PreviewProvider"/> gives.
    /// </summary>
    public class FormulaEditorControl : ReducedFormulaEditor
    {
        private readonly TextBox m_Format;
        private readonly Label m_FormatLabel;
        private readonly Label m_Preview;
        private IFormulaPreviewProvider m_PreviewProvider;

        public FormulaEditorControl(params ICustomFormulaSource[] customFormulaSources)
            : base(customFormulaSources)
        {
            // The formula's box (the base's only text box) updates the preview as it changes.
            foreach (TextBox formulaBox in Controls.OfType<TextBox>())
                formulaBox.TextChanged += (sender, e) => UpdatePreview();
            m_Preview = new Label { Dock = DockStyle.Bottom, Height = 40, AutoEllipsis = true };
            m_Format = new TextBox { Dock = DockStyle.Bottom };
            m_FormatLabel = new Label { Dock = DockStyle.Bottom, Text = "Format:", AutoSize = true };
            Controls.Add(m_FormatLabel);
            Controls.Add(m_Format);
            Controls.Add(m_Preview);
            m_Format.TextChanged += (sender, e) => UpdatePreview();
            ChannelSelectionEnabled = true;
            ComponentSelectionEnabled = true;
        }

        /// <summary>The format of the result in the invariant notation.</summary>
        public string InvariantFormat
        {
            get { return m_Format.Text; }
            set { m_Format.Text = value ?? string.Empty; }
        }

        /// <summary>Shows the result of the formula on <see cref="ReducedFormulaEditor.Context"/> (none: no preview).</summary>
        public IFormulaPreviewProvider PreviewProvider
        {
            get { return m_PreviewProvider; }
            set
            {
                m_PreviewProvider = value;
                UpdatePreview();
            }
        }

        /// <summary>Whether a channel may be chosen for the formula.</summary>
        public bool ChannelSelectionEnabled { get; set; }

        /// <summary>Whether a component may be chosen for the formula.</summary>
        public bool ComponentSelectionEnabled { get; set; }

        /// <summary>Whether the format (the header and unit of the result) may be edited.</summary>
        public void SetHeaderAndUnitEnabled(bool enabled)
        {
            m_Format.Enabled = enabled;
            m_FormatLabel.Enabled = enabled;
        }

        public void SetChannelAndComponentSelectionEnabled(bool enabled)
        {
            ChannelSelectionEnabled = enabled;
            ComponentSelectionEnabled = enabled;
        }

        private void UpdatePreview()
        {
            m_Preview.Text = m_PreviewProvider == null ? string.Empty
                : m_PreviewProvider.GetPreview(Context, InvariantFormula, InvariantFormat) ?? string.Empty;
        }
    }

    /// <summary>Gives the preview of a formula's result that the formula editor shows.</summary>
    public interface IFormulaPreviewProvider
    {
        string GetPreview(IReportObject context, string invariantFormula, string invariantFormat);
    }

    /// <summary>Previews the value the formula gives on the context (the error text where it fails).</summary>
    public class ResultPreviewProvider : IFormulaPreviewProvider
    {
        public string GetPreview(IReportObject context, string invariantFormula, string invariantFormat)
        {
            if (string.IsNullOrEmpty(invariantFormula) || context == null)
                return string.Empty;
            ReportValue value;
            try
            {
                using (new FormulaValidationScope())
                {
                    value = new ReportFormula(invariantFormula).ComputeResult(context);
                }
            }
            catch (FormulaEvaluationException exception)
            {
                return exception.Message;
            }
            return value.IsError ? value.Error.Message : value.ToString();
        }
    }
}
