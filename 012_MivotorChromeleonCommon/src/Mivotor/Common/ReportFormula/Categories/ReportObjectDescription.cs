using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// A category of report variables: the variables it describes, found by their ids ignoring
    /// case. A category may describe its variables on first use (<see cref="CreateVariableDescriptions"/>).
    /// </summary>
    public class ReportObjectDescription : IReportObjectDescription
    {
        private readonly List<IReportVariableDescription> m_Variables = new List<IReportVariableDescription>();
        private readonly Dictionary<string, IReportVariableDescription> m_VariablesById =
            new Dictionary<string, IReportVariableDescription>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> m_KnownIdentifiers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool m_Initialized;
        private bool m_Initializing;

        public ReportObjectDescription()
            : this(string.Empty, 0)
        {
        }

        public ReportObjectDescription(string objectName, int helpTopic)
        {
            ObjectName = objectName;
            HelpTopic = helpTopic;
        }

        public string ObjectName { get; protected set; }

        public int HelpTopic { get; protected set; }

        public IEnumerable<IReportVariableDescription> Variables
        {
            get
            {
                EnsureInitialized();
                return m_Variables.AsReadOnly();
            }
        }

        /// <summary>Adds a variable; a later variable with the same id replaces the earlier one.</summary>
        public void AddVariableDescription(IReportVariableDescription variable)
        {
            if (variable == null)
                throw new ArgumentNullException(nameof(variable));
            IReportVariableDescription existing;
            if (m_VariablesById.TryGetValue(variable.Id, out existing))
                m_Variables.Remove(existing);
            m_Variables.Add(variable);
            m_VariablesById[variable.Id] = variable;
        }

        public void AddVariableDescriptions(IEnumerable<IReportVariableDescription> variables)
        {
            foreach (IReportVariableDescription variable in variables)
                AddVariableDescription(variable);
        }

        /// <summary>Adds a variable whose value is an object of the category, named like the category.</summary>
        public void AddVariable(string id, IReportObjectDescription category, HelpTopicId helpTopic)
        {
            AddVariable(id, category, (int)helpTopic);
        }

        public void AddVariable(string id, IReportObjectDescription category, int helpTopic)
        {
            AddVariableDescription(new ReportVariableDescription(id, category, ReportVariableParameterDescription.NoParameters, helpTopic));
        }

        /// <summary>A name formulas may use that has no description (e.g. a name of old formulas).</summary>
        public void AddKnownVariableIdentifier(string id)
        {
            m_KnownIdentifiers.Add(id);
        }

        public IReportVariableDescription FindVariable(string id)
        {
            if (id == null)
                return null;
            EnsureInitialized();
            IReportVariableDescription variable;
            return m_VariablesById.TryGetValue(id, out variable) ? variable : null;
        }

        public bool IsKnownIdentifier(string id)
        {
            return FindVariable(id) != null || (id != null && m_KnownIdentifiers.Contains(id));
        }

        /// <summary>The id of the variable as the category writes it; an unknown name throws.</summary>
        public string GetIdCaseInsensitively(string identifier)
        {
            string id = TryGetIdCaseInsensitively(identifier);
            if (id == null)
                throw new UnknownReportVariableException(identifier);
            return id;
        }

        /// <summary>The id of the variable as the category writes it; null for an unknown name.</summary>
        public string TryGetIdCaseInsensitively(string identifier)
        {
            IReportVariableDescription variable = FindVariable(identifier);
            return variable != null ? variable.Id : null;
        }

        /// <summary>Describes the variables of a category that does so on first use.</summary>
        protected virtual void CreateVariableDescriptions()
        {
        }

        private void EnsureInitialized()
        {
            if (m_Initialized || m_Initializing)
                return;
            m_Initializing = true;
            try
            {
                CreateVariableDescriptions();
                m_Initialized = true;
            }
            finally
            {
                m_Initializing = false;
            }
        }

        public override string ToString()
        {
            return ObjectName;
        }
    }
}
