using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// Mediates between the edit lines of a table column's formulas (value, header, unit, the
    /// additional injection, channel and component headers) and its format. A value set or a line
    /// the user commits is told by PropertyChanged under the name of the value ("Formula", "Header",
    /// ...). A committed formula that names a single variable takes that variable's header, unit and
    /// format (and the default additional headers) at once: the values are set while
    /// IsReplacingWithSingleVariableFormula is true, and its change back to false tells them.
    /// </summary>
    public class FormulaColumnViewModel : INotifyPropertyChanged
    {
        private static readonly string[] s_LineNames = { "Formula", "Header", "Unit", "InjectionHeader", "ChannelHeader", "ComponentHeader" };

        private readonly Dictionary<string, FormulaLineViewModel> m_Lines = new Dictionary<string, FormulaLineViewModel>();
        private string m_Format = string.Empty;
        private IReportObject m_Context;
        private IParserLocalization m_ParserLocalization = ReportFormula.InvariantParserLocalization;
        private bool m_AllowFormulaCustomization = true;
        private bool m_IsReplacingWithSingleVariableFormula;

        public FormulaColumnViewModel(IDefaultHeaderProvider defaultHeaderProvider)
        {
            DefaultHeaderProvider = defaultHeaderProvider;
            foreach (string name in s_LineNames)
            {
                var line = new FormulaLineViewModel();
                string lineName = name;
                line.FormulaCommitted += (sender, e) => OnLineCommitted(lineName);
                m_Lines.Add(name, line);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gives the default additional headers of a formula (null: none given).</summary>
        public IDefaultHeaderProvider DefaultHeaderProvider { get; private set; }

        public FormulaLineViewModel FormulaViewModel { get { return m_Lines["Formula"]; } }

        public FormulaLineViewModel HeaderViewModel { get { return m_Lines["Header"]; } }

        public FormulaLineViewModel UnitViewModel { get { return m_Lines["Unit"]; } }

        public FormulaLineViewModel InjectionHeaderViewModel { get { return m_Lines["InjectionHeader"]; } }

        public FormulaLineViewModel ChannelHeaderViewModel { get { return m_Lines["ChannelHeader"]; } }

        public FormulaLineViewModel ComponentHeaderViewModel { get { return m_Lines["ComponentHeader"]; } }

        /// <summary>The form the lines are shown in.</summary>
        public IParserLocalization ParserLocalization
        {
            get { return m_ParserLocalization; }
            set
            {
                m_ParserLocalization = value ?? ReportFormula.InvariantParserLocalization;
                foreach (FormulaLineViewModel line in m_Lines.Values)
                    line.ParserLocalization = m_ParserLocalization;
            }
        }

        /// <summary>The report object the column's formulas are computed for.</summary>
        public IReportObject Context
        {
            get { return m_Context; }
            set
            {
                m_Context = value;
                foreach (FormulaLineViewModel line in m_Lines.Values)
                    line.Context = value;
            }
        }

        /// <summary>Whether the user may change the column's formula (the formula line is read-only otherwise).</summary>
        public bool AllowFormulaCustomization
        {
            get { return m_AllowFormulaCustomization; }
            set
            {
                m_AllowFormulaCustomization = value;
                FormulaViewModel.IsReadOnly = !value;
            }
        }

        /// <summary>True while a committed single-variable formula replaces the column's settings.</summary>
        public bool IsReplacingWithSingleVariableFormula
        {
            get { return m_IsReplacingWithSingleVariableFormula; }
            private set
            {
                m_IsReplacingWithSingleVariableFormula = value;
                OnPropertyChanged("IsReplacingWithSingleVariableFormula");
            }
        }

        /// <summary>The formula as shown.</summary>
        public string Formula
        {
            get { return FormulaViewModel.Text; }
        }

        public string CultureInvariantFormula
        {
            get { return GetLine("Formula"); }
            set { SetLine("Formula", value); }
        }

        public string CultureInvariantHeader
        {
            get { return GetLine("Header"); }
            set { SetLine("Header", value); }
        }

        public string CultureInvariantUnit
        {
            get { return GetLine("Unit"); }
            set { SetLine("Unit", value); }
        }

        public string CultureInvariantInjectionHeader
        {
            get { return GetLine("InjectionHeader"); }
            set { SetLine("InjectionHeader", value); }
        }

        public string CultureInvariantChannelHeader
        {
            get { return GetLine("ChannelHeader"); }
            set { SetLine("ChannelHeader", value); }
        }

        public string CultureInvariantComponentHeader
        {
            get { return GetLine("ComponentHeader"); }
            set { SetLine("ComponentHeader", value); }
        }

        /// <summary>The format as shown; formats are .NET format texts, the same in every culture.</summary>
        public string Format
        {
            get { return m_Format; }
            set
            {
                m_Format = value ?? string.Empty;
                OnPropertyChanged("Format");
            }
        }

        public string CultureInvariantFormat
        {
            get { return Format; }
            set { Format = value; }
        }

        /// <summary>
        /// The formats a column offers: the value as it comes, numbers with 0 to 5 decimals, the
        /// scientific and percent forms; with <paramref name="allowLocaleFormats"/> also the time in
        /// the form of the culture.
        /// </summary>
        public static IEnumerable<string> GetStandardFormats(bool allowLocaleFormats)
        {
            var formats = new List<string> { FormatUtilities.GeneralFormat };
            formats.AddRange(Enumerable.Range(0, 6).Select(FormatUtilities.GetFormat));
            formats.Add("0.000E+00");
            formats.Add("0.00%");
            if (allowLocaleFormats)
                formats.Add(FormatUtilities.DateTimeFormat);
            return formats;
        }

        private string GetLine(string name)
        {
            return m_Lines[name].CultureInvariantText;
        }

        private void SetLine(string name, string invariantText)
        {
            m_Lines[name].CultureInvariantText = invariantText;
            OnPropertyChanged(name);
        }

        private void OnLineCommitted(string name)
        {
            if (!m_Lines[name].IsTextChanged)
                return;
            m_Lines[name].IsTextChanged = false;
            IReportVariableDescription variable = name == "Formula" ? GetSingleVariable() : null;
            if (variable == null)
            {
                OnPropertyChanged(name);
                return;
            }

            // The column takes the variable's defaults: all values change in one step.
            m_IsReplacingWithSingleVariableFormula = true;
            try
            {
                var formula = new ReportFormula(CultureInvariantFormula);
                m_Lines["Header"].CultureInvariantText = variable.Header;
                m_Lines["Unit"].CultureInvariantText = variable.Unit;
                m_Format = string.IsNullOrEmpty(variable.DefaultFormat) ? m_Format : variable.DefaultFormat;
                if (DefaultHeaderProvider != null)
                {
                    m_Lines["InjectionHeader"].CultureInvariantText = DefaultHeaderProvider.GetDefaultInjectionHeader(formula);
                    m_Lines["ChannelHeader"].CultureInvariantText = DefaultHeaderProvider.GetDefaultChannelHeader(formula);
                    m_Lines["ComponentHeader"].CultureInvariantText = DefaultHeaderProvider.GetDefaultComponentHeader(formula);
                }
            }
            finally
            {
                IsReplacingWithSingleVariableFormula = false;
            }
        }

        /// <summary>The variable a formula of a single path names (e.g. peak.area), looked up along the path from the context; null otherwise.</summary>
        private IReportVariableDescription GetSingleVariable()
        {
            if (m_Context == null)
                return null;
            var formula = new ReportFormula(CultureInvariantFormula);
            IFormulaTreeNode root = formula.FormulaRootNode;
            if (root == null || (root.Type != FormulaNodeType.Identifier && root.Type != FormulaNodeType.QualifiedIdentifier))
                return null;
            IList<IReportVariableDescription> path = FormulaHelper.GetVariableDescriptionsOnPath(root, m_Context.Description);
            int length = 1;
            for (IFormulaTreeNode node = root; node.Type == FormulaNodeType.QualifiedIdentifier; node = node.LeftNode)
                length++;
            return path != null && path.Count == length ? path[length - 1] : null;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
