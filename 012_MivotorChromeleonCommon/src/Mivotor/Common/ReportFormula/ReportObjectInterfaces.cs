using System.Collections.Generic;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>A report object whose value is a plain value of a kind (e.g. a time) with variables of its own.</summary>
    public interface IValueTypeExtensionReportObject : IReportObject
    {
    }

    /// <summary>The description of such an object: the kind of value it extends.</summary>
    public interface IValueTypeExtensionReportObjectDescription : IReportObjectDescription
    {
        ReportValue.ValueType ExtendedType { get; }
    }

    /// <summary>A report object that a formula giving it stands for by its default value.</summary>
    public interface IAutoDefaultValue
    {
    }

    /// <summary>A context whose description changes with what it holds: the description is built again when asked next.</summary>
    public interface IDynamicReportObject
    {
        void UpdateDescription();
    }

    /// <summary>A context that gives the macros its texts may hold, by name.</summary>
    public interface IMacroProvider
    {
        IDictionary<string, string> Macros { get; }
    }
}
