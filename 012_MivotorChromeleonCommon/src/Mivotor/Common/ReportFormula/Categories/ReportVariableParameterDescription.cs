using System;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>
    /// How the parameters of a variable are given: how many, the container that reads and
    /// writes them, and the control that edits them.
    /// </summary>
    public interface IReportVariableParameterDescription
    {
        int MinParamCount { get; }

        int MaxParamCount { get; }

        /// <summary>The <see cref="IParameterContainer"/> type of the parameters; null when there is none.</summary>
        Type ParameterContainerType { get; }

        /// <summary>The editor control type; null when the parameters have no editor.</summary>
        Type EditorControlType { get; }

        /// <summary>
        /// A new container of the parameters with their defaults, initialized for the call;
        /// null when the variable has no container.
        /// </summary>
        IParameterContainer GetDefaults(VariableCall call);
    }

    public class ReportVariableParameterDescription : IReportVariableParameterDescription
    {
        private static readonly ReportVariableParameterDescription s_NoParameters = new ReportVariableParameterDescription(0, 0);

        /// <summary>Kinds of parameters that are described by their kind alone.</summary>
        public enum ParameterKind
        {
            /// <summary>An optional retention time.</summary>
            RetentionTime
        }

        public ReportVariableParameterDescription(ParameterKind kind)
            : this(0, 1)
        {
            Kind = kind;
        }

        /// <summary>Parameters whose count the container decides.</summary>
        public ReportVariableParameterDescription()
            : this(0, int.MaxValue)
        {
        }

        /// <summary>From <paramref name="minOptional"/> to <paramref name="maxOptional"/> parameters.</summary>
        public ReportVariableParameterDescription(int minOptional, int maxOptional)
        {
            MinParamCount = minOptional;
            MaxParamCount = maxOptional;
        }

        /// <summary>The description of a variable without parameters.</summary>
        public static IReportVariableParameterDescription NoParameters
        {
            get { return s_NoParameters; }
        }

        public int MinParamCount { get; private set; }

        public int MaxParamCount { get; private set; }

        /// <summary>The kind the parameters were described by; null for a description by counts.</summary>
        public ParameterKind? Kind { get; private set; }

        public Type ParameterContainerType { get; set; }

        public Type EditorControlType { get; set; }

        public IParameterContainer GetDefaults(VariableCall call)
        {
            if (ParameterContainerType == null)
                return null;
            var container = (IParameterContainer)Activator.CreateInstance(ParameterContainerType, true);
            var initializable = container as IInitializableForVariableCall;
            if (initializable != null && call != null)
                initializable.Initialize(call);
            return container;
        }
    }
}
