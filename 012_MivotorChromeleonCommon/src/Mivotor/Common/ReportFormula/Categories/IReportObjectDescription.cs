using System.Collections.Generic;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// Describes a report object (a category): its name and the variables it offers, for the
    /// formula editor and for messages.
    /// </summary>
    public interface IReportObjectDescription
    {
        /// <summary>
        /// The name of the object, e.g. the sequence a context stands for.
        /// </summary>
        string ObjectName { get; }

        /// <summary>The help topic of the category (a number of the help's topics).</summary>
        int HelpTopic { get; }

        /// <summary>The variables of the category.</summary>
        IEnumerable<IReportVariableDescription> Variables { get; }

        /// <summary>The variable with the id, compared ignoring case; null when there is none.</summary>
        IReportVariableDescription FindVariable(string id);

        /// <summary>True for the id of a variable and for a name the category knows without describing it.</summary>
        bool IsKnownIdentifier(string id);

        /// <summary>The id of the variable as the category writes it; an unknown name throws.</summary>
        string GetIdCaseInsensitively(string identifier);

        /// <summary>The id of the variable as the category writes it; null for an unknown name.</summary>
        string TryGetIdCaseInsensitively(string identifier);
    }
}
