using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The state of one formula edit line: its text (in the form of the parser localization), the
    /// caret and what the formula names there, looked up in the categories of the context.
    /// </summary>
    public class FormulaLineViewModel : INotifyPropertyChanged
    {
        private string m_Text = string.Empty;
        private int m_CaretPosition;
        private IReportObject m_Context;
        private IParserLocalization m_ParserLocalization = ReportFormula.InvariantParserLocalization;
        private IReportVariableDescription m_CurrentVariableDescription;
        private bool m_IsReadOnly;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the user commits the line (Enter, or leaving a changed line).</summary>
        public event EventHandler FormulaCommitted;

        /// <summary>Raised when help is requested for the variable at the caret, with its help topic.</summary>
        public event EventHandler<HelpTopicEventArgs> HelpRequested;

        /// <summary>Raised when the caret comes to another known variable of the line (the variable the user is at).</summary>
        public event EventHandler VariableSelected;

        /// <summary>Whether the user may customize formulas (parameter editors offer it only then).</summary>
        public bool AllowFormulaCustomization
        {
            get { return m_AllowFormulaCustomization; }
            set
            {
                if (m_AllowFormulaCustomization == value)
                    return;
                m_AllowFormulaCustomization = value;
                OnPropertyChanged("AllowFormulaCustomization");
            }
        }

        private bool m_AllowFormulaCustomization;

        /// <summary>The text as shown, in the form of <see cref="ParserLocalization"/>.</summary>
        public string Text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (value == m_Text)
                    return;
                m_Text = value;
                IsTextChanged = true;
                m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
                OnPropertyChanged("Text");
                UpdateCurrentVariable();
            }
        }

        /// <summary>The text in the invariant form formulas are stored in.</summary>
        public string CultureInvariantText
        {
            get { return new ReportFormula(m_ParserLocalization, m_Text).InvariantFormula; }
            set { Text = new ReportFormula(value ?? string.Empty) { ParserLocalization = m_ParserLocalization }.Formula; }
        }

        /// <summary>The form the text is shown in; the text keeps its invariant form when it changes.</summary>
        public IParserLocalization ParserLocalization
        {
            get { return m_ParserLocalization; }
            set
            {
                string invariant = CultureInvariantText;
                m_ParserLocalization = value ?? ReportFormula.InvariantParserLocalization;
                bool changed = IsTextChanged;
                CultureInvariantText = invariant;
                IsTextChanged = changed;
            }
        }

        /// <summary>The report object the formula is computed for; its categories name the variables.</summary>
        public IReportObject Context
        {
            get { return m_Context; }
            set
            {
                m_Context = value;
                OnPropertyChanged("Context");
                UpdateCurrentVariable();
            }
        }

        /// <summary>Whether the user changed the text since the flag was last cleared.</summary>
        public bool IsTextChanged { get; set; }

        /// <summary>Whether the line may not be edited.</summary>
        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            set
            {
                m_IsReadOnly = value;
                OnPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>The position of the caret in the text.</summary>
        public int CaretPosition
        {
            get { return m_CaretPosition; }
            set
            {
                m_CaretPosition = Math.Max(0, Math.Min(value, m_Text.Length));
                UpdateCurrentVariable();
            }
        }

        /// <summary>The description of the variable at the caret; null when the caret is at no known variable.</summary>
        public IReportVariableDescription CurrentVariableDescription
        {
            get { return m_CurrentVariableDescription; }
            private set
            {
                if (m_CurrentVariableDescription == value)
                    return;
                m_CurrentVariableDescription = value;
                OnPropertyChanged("CurrentVariableDescription");
                OnPropertyChanged("CurrentHelpTopic");
                if (value != null)
                    VariableSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The help topic of the variable at the caret (0 when none).</summary>
        public int CurrentHelpTopic
        {
            get { return m_CurrentVariableDescription == null ? 0 : m_CurrentVariableDescription.HelpTopic; }
        }

        public bool CanRequestHelp
        {
            get { return CurrentHelpTopic > 0; }
        }

        /// <summary>Tells that the user committed the line.</summary>
        public void CommitFormula()
        {
            FormulaCommitted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The identifiers of the path at the caret.</summary>
        public DotSeparatedIdentifierList GetIdentifierAtTextPosition()
        {
            return DotSeparatedIdentifierList.Create(m_Text, m_CaretPosition, m_ParserLocalization);
        }

        /// <summary>The call of the variable at the caret: the category that gives it, the variable and the path's text; null when none.</summary>
        public VariableCall GetVariableCall()
        {
            DotSeparatedIdentifierList identifiers = GetIdentifierAtTextPosition();
            IList<IReportVariableDescription> path = GetDescriptionsOnPath(identifiers);
            if (path == null || path.Count <= identifiers.CurrentIndex || identifiers.CurrentIndex < 0)
                return null;
            int index = identifiers.CurrentIndex;
            IReportVariableDescription category = index > 0 ? path[index - 1] : null;
            return new VariableCall(m_Context, category, path[index], identifiers.GetMatchedString(index));
        }

        /// <summary>Puts the arguments (in the form of the localization) in place of those of the variable at the caret.</summary>
        public void ReplaceArgumentsOfCurrentVariable(string arguments)
        {
            DotSeparatedIdentifierList identifiers = GetIdentifierAtTextPosition();
            if (identifiers.CurrentIndex < 0)
                return;
            DotSeparatedIdentifierList.Identifier identifier = identifiers[identifiers.CurrentIndex];
            int nameEnd = identifier.Start + identifier.Name.Length;
            string list = string.IsNullOrEmpty(arguments) ? string.Empty : "(" + arguments + ")";
            Text = m_Text.Substring(0, nameEnd) + list + m_Text.Substring(identifier.End);
            CaretPosition = nameEnd + list.Length;
        }

        /// <summary>Asks for the help topic of the variable at the caret.</summary>
        public void RequestHelpForCurrentVariable()
        {
            if (CanRequestHelp)
                HelpRequested?.Invoke(this, new HelpTopicEventArgs(CurrentHelpTopic));
        }

        private IList<IReportVariableDescription> GetDescriptionsOnPath(DotSeparatedIdentifierList identifiers)
        {
            if (m_Context == null || m_Context.Description == null || identifiers.Count == 0)
                return null;
            var path = new List<IReportVariableDescription>();
            IReportObjectDescription description = m_Context.Description;
            foreach (DotSeparatedIdentifierList.Identifier identifier in identifiers)
            {
                IReportVariableDescription variable = description == null ? null : description.FindVariable(identifier.Name);
                if (variable == null)
                    break;
                path.Add(variable);
                description = variable.ReturnObjectDescription;
            }
            return path;
        }

        private void UpdateCurrentVariable()
        {
            DotSeparatedIdentifierList identifiers = GetIdentifierAtTextPosition();
            IList<IReportVariableDescription> path = GetDescriptionsOnPath(identifiers);
            int index = identifiers.CurrentIndex;
            CurrentVariableDescription = path != null && index >= 0 && index < path.Count ? path[index] : null;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The help topic help is asked for.</summary>
    public class HelpTopicEventArgs : EventArgs
    {
        public HelpTopicEventArgs(int helpTopic)
        {
            HelpTopic = helpTopic;
        }

        public int HelpTopic { get; private set; }
    }
}
