using System;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>A variable of a category, as the formula editor and the report tables show it.</summary>
    public interface IReportVariableDescription
    {
        /// <summary>The name formulas use.</summary>
        string Id { get; }

        /// <summary>The name shown to the user.</summary>
        string Name { get; }

        /// <summary>The formula of the default column header (a quoted text or a formula).</summary>
        string Header { get; }

        /// <summary>The kind of value the variable gives; <see cref="ReportValue.ValueType.ReportObject"/> for an object of a category.</summary>
        ReportValue.ValueType ReturnType { get; }

        /// <summary>The category of the object the variable gives; null for a plain value.</summary>
        IReportObjectDescription ReturnObjectDescription { get; }

        /// <summary>The formula of the default unit.</summary>
        string Unit { get; }

        /// <summary>The default format of the value.</summary>
        string DefaultFormat { get; }

        /// <summary>How the parameters of the variable are given.</summary>
        IReportVariableParameterDescription ParameterDescription { get; }

        int HelpTopic { get; }
    }

    public class ReportVariableDescription : IReportVariableDescription
    {
        public ReportVariableDescription(string id, string name, string header, ReportValue.ValueType returnType,
            string unit, string defaultFormat, IReportVariableParameterDescription parameters, int helpTopicId)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            Id = id;
            Name = name;
            Header = header;
            ReturnType = returnType;
            Unit = unit;
            DefaultFormat = defaultFormat;
            ParameterDescription = parameters ?? ReportVariableParameterDescription.NoParameters;
            HelpTopic = helpTopicId;
        }

        public ReportVariableDescription(string id, string name, string header, IReportObjectDescription returnObjectDescription,
            string unit, string defaultFormat, IReportVariableParameterDescription parameters, int helpTopicId)
            : this(id, name, header, ReportValue.ValueType.ReportObject, unit, defaultFormat, parameters, helpTopicId)
        {
            ReturnObjectDescription = returnObjectDescription;
        }

        /// <summary>A variable that gives an object of the category, named like the category.</summary>
        public ReportVariableDescription(string id, IReportObjectDescription category, IReportVariableParameterDescription parameters, int helpTopicId)
            : this(id, category != null ? category.ObjectName : id, "\"\"", category, "\"\"", string.Empty, parameters, helpTopicId)
        {
        }

        public ReportVariableDescription(string id, string name, IReportObjectDescription category, IReportVariableParameterDescription parameters, int helpTopicId)
            : this(id, name, "\"\"", category, "\"\"", string.Empty, parameters, helpTopicId)
        {
        }

        public ReportVariableDescription(string id, IReportObjectDescription category, int helpTopicId)
            : this(id, category, ReportVariableParameterDescription.NoParameters, helpTopicId)
        {
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Header { get; private set; }

        public ReportValue.ValueType ReturnType { get; private set; }

        public IReportObjectDescription ReturnObjectDescription { get; private set; }

        public string Unit { get; private set; }

        public string DefaultFormat { get; private set; }

        public IReportVariableParameterDescription ParameterDescription { get; private set; }

        public int HelpTopic { get; private set; }

        public override string ToString()
        {
            return Id;
        }
    }
}
