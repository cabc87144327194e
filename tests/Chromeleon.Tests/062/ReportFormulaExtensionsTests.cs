/*
 * Checks that ReportFormula.RequiresComponent expands custom formula references by their whole
 * names. Formulas is a minimal in-memory formula source: it looks names up exactly in a
 * dictionary, refuses every edit by returning false, and its change event keeps no handlers.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Xunit;

namespace Chromeleon.Tests.ReportCategories
{
    public class ReportFormulaExtensionsTests
    {
        /// <summary>
        /// A custom formula whose name starts with another one's is substituted whole, so the
        /// peak it reads still makes the formula require a component.
        /// </summary>
        [Fact]
        public void ACustomFormulaWhoseNameStartsWithAnothers_IsSubstitutedWhole()
        {
            // If "cf.ab" were taken as "cf.a" followed by "b", the reference to ab, whose body
            // reads peak.area, would be lost and no component would be required.
            var source = new Formulas(new CustomFormula("a", "1"), new CustomFormula("ab", "peak.area"));

            Assert.True(new ReportFormula("cf.a + cf.ab").RequiresComponent(source));
        }

        private class Formulas : ICustomFormulaSource
        {
            private readonly Dictionary<string, ICustomFormula> m_Formulas = new Dictionary<string, ICustomFormula>();

            public Formulas(params ICustomFormula[] formulas)
            {
                // Dictionary.Add throws on a repeated name, so each name in the source is unique.
                foreach (var formula in formulas)
                    m_Formulas.Add(formula.Name, formula);
            }

            public string SourceName => "test";
            public string SourceExtension => string.Empty;
            public bool AddCustomFormula(ICustomFormula formula) => false;
            public bool RemoveCustomFormula(string name) => false;
            public bool UpdateCustomFormula(ICustomFormula formula) => false;

            public ICustomFormula GetCustomFormula(string name)
            {
                ICustomFormula formula;
                // An unknown name gives null instead of throwing.
                return m_Formulas.TryGetValue(name, out formula) ? formula : null;
            }

            public IEnumerable<ICustomFormula> GetCustomFormulas() => m_Formulas.Values;

            /// <summary>
            /// The empty accessors store no handlers, so the event can never be raised.
            /// </summary>
            public event CustomFormulaSourceChangedEventHandler SourceChanged { add { } remove { } }
        }
    }
}
