/*
 * Parameter container for report variables that name a custom variable, with the generic subclass
 * fixing which data type supplies the variables. Initialize loads the variables available in the
 * call's context and picks the first one as the default name. The header formula is the quoted
 * name, and the unit formula is the quoted default unit of the matching variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    internal class CustomVariableParameters<T> : CustomVariableParameters {
        public override Type CustomVariableProviderType
        {
            get { return typeof (T); }
        }
    }

    public abstract class CustomVariableParameters: ParameterContainer, IInitializableForVariableCall {
        public CustomVariableParameters()
        {
            Name = ReportUtilityResources.ERR_NO_DEFAULT_CUSTOM_VARIABLE;
        }

        public abstract Type CustomVariableProviderType { get; }

        [ParameterAttribute(0)]
        public string Name{ get; set;}

        private List<CustomVariable> CustomVariables { get; set; }

        #region IInitializableForVariableCall Members
        public void Initialize(VariableCall call)
        {
            var context = call.Context;
            CustomVariables = ParameterEditorControlUtilities.GetCustomVariables(context, CustomVariableProviderType);
            // With no variables in the context, Name keeps a resource text instead of a variable
            // name.
            if (CustomVariables != null && CustomVariables.Count > 0)
                Name = CustomVariables.First().ShortName;
            else
                Name = ReportUtilityResources.ERR_NO_DEFAULT_CUSTOM_VARIABLE;
        }
        #endregion

        public override string GetHeaderFormula(VariableCall call)
        {
            // An empty name falls back to the base header.
            if (!string.IsNullOrEmpty(Name))
                return StringHelper.Quote(Name);
            return base.GetHeaderFormula(call);
        }

        public override string GetUnitFormula(VariableCall call)
        {
            // Before Initialize runs the list is null, so the base unit formula is used.
            if (CustomVariables != null)
            {
                var info = CustomVariables.FirstOrDefault(info1 => info1.HasShortName(Name));
                if (info != null)
                {
                    string unit = info.DefaultUnit;
                    if (!string.IsNullOrEmpty(unit))
                        return StringHelper.Quote(unit);
                }
            }
            return base.GetUnitFormula(call);
        }
    }
}
