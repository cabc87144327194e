/*
 * Backs an editor that lets the user pick one string-typed custom variable from four object
 * categories (sequence, injection, component, unidentified peak group) and turns that choice into
 * or out of a formula text. Each category is built once at construction from the variables it is
 * given, and it keeps only those with string type. Selection runs through CurrentCategory and
 * CurrentVariable: changing the category clears the variable, and a variable is accepted only if
 * it belongs to the current category. Setting Formula parses the text and selects the matching
 * category and variable, falling back to defaults. Reading Formula rebuilds the text from the
 * current selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    class EvaluateParameterEditorViewModel : INotifyPropertyChanged
    {
        public const string PropertyCurrentCategory = "CurrentCategory";
        public const string PropertyCurrentVariable = "CurrentVariable";
        /// <summary>
        /// The change notification for HasValidFormula is raised under the name "CanCommit", so
        /// bindings must listen for that name rather than the property's own.
        /// </summary>
        public const string PropertyHasValidFormula = "CanCommit";

        /// <summary>
        /// Fixed in the order sequence, injection, component, unidentified peak group;
        /// DefaultCategory and formula parsing both search in this order.
        /// </summary>
        Category[] m_Categories;

        Category m_CurrentCategory;
        CustomVariable m_CurrentVariable;
        bool m_HasValidFormula;

        public Category SequenceCategory { get; private set; }
        public Category InjectionCategory { get; private set; }
        public Category ComponentCategory { get; private set; }
        public Category UnidentifiedPeakGroupCategory { get; private set; }

        public Category CurrentCategory
        {
            get
            {
                return m_CurrentCategory;
            }
            set
            {
                // Clearing the variable below runs the CurrentVariable setter, which also resets
                // HasValidFormula to false.
                if (m_CurrentCategory != value)
                {
                    m_CurrentCategory = value;
                    OnPropertyChanged(PropertyCurrentCategory);
                    CurrentVariable = null; // unselect variable
                }
            }
        }

        public Category DefaultCategory
        {
            get
            {
                // Returns the first category in m_Categories that has at least one variable, or
                // null when all four are empty.
                return m_Categories.FirstOrDefault(g => g.HasVariables);
            }
        }

        public CustomVariable CurrentVariable
        {
            get
            {
                return m_CurrentVariable;
            }
            set
            {
                // A value that is not in the current category's list, including any value while no
                // category is selected, is stored as null.
                CustomVariable variable = null;

                if (CurrentCategory != null && CurrentCategory.Variables.Contains(value))
                {
                    variable = value;
                }

                if (m_CurrentVariable != variable)
                {
                    m_CurrentVariable = variable;
                    OnPropertyChanged(PropertyCurrentVariable);
                }

                // Recomputed on every assignment, so "valid" simply means a variable from the
                // current category is selected.
                HasValidFormula = m_CurrentVariable != null;
            }
        }

        public string Formula
        {
            get
            {
                // For example, component category with a variable whose ShortName is abc gives
                // component.customVar("abc"); with only a category it gives "component"; with
                // neither it gives an empty string.
                return ComposeFormula();
            }
            set
            {
                // The parsed text only drives selection; it is not stored, so the getter
                // afterwards returns the normalized form built from what was selected.
                ParseFormula(value);
            }
        }

        public bool HasValidFormula
        {
            get
            {
                return m_HasValidFormula;
            }
            private set
            {
                if (m_HasValidFormula != value)
                {
                    m_HasValidFormula = value;
                    OnPropertyChanged(PropertyHasValidFormula);
                }
            }
        }

        /// <summary>
        /// Collects the custom variables that the report context exposes for each of the four
        /// object types.
        /// </summary>
        public EvaluateParameterEditorViewModel(IReportObject context)
        {
            // Get variables from context and use them to create the view model
            var injectionVariables = ParameterEditorControlUtilities.GetCustomVariables(context, typeof(IInjection));
            var componentVariables = ParameterEditorControlUtilities.GetCustomVariables(context, typeof(Data.IComponent));
            var sequenceVariables = ParameterEditorControlUtilities.GetCustomVariables(context, typeof(ISequence));
            var uiPeakGroupVariables = ParameterEditorControlUtilities.GetCustomVariables(context, typeof(IUnidentifiedPeakGroup));

            Initialize(sequenceVariables, injectionVariables, componentVariables, uiPeakGroupVariables);
        }

        internal EvaluateParameterEditorViewModel(
            IEnumerable<CustomVariable> sequenceVariables,
            IEnumerable<CustomVariable> injectionVariables,
            IEnumerable<CustomVariable> componentVariables,
            IEnumerable<CustomVariable> uiPeakGroupVariables)
        {
            Initialize(sequenceVariables, injectionVariables, componentVariables, uiPeakGroupVariables);
        }

        private void Initialize(IEnumerable<CustomVariable> sequenceVariables, IEnumerable<CustomVariable> injectionVariables, IEnumerable<CustomVariable> componentVariables, IEnumerable<CustomVariable> uiPeakGroupVariables)
        {
            // The first id of each category is the one written into composed formulas; any further
            // ids are aliases that are accepted only when parsing.
            SequenceCategory = new Category(this, sequenceVariables, "seq");
            InjectionCategory = new Category(this, injectionVariables, "injection", "smp");
            ComponentCategory = new Category(this, componentVariables, "component", "peaktab");
            UnidentifiedPeakGroupCategory = new Category(this, uiPeakGroupVariables, "uiPeakGroup");

            m_Categories = new[] { SequenceCategory, InjectionCategory, ComponentCategory, UnidentifiedPeakGroupCategory };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first keeps a subscriber that unsubscribes between
            // the null check and the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        string ComposeFormula()
        {
            if (CurrentVariable != null)
            {
                return string.Format("{0}.customVar(\"{1}\")", CurrentCategory.Ids[0], CurrentVariable.ShortName);
            }
            else if (CurrentCategory != null)
            {
                return CurrentCategory.Ids[0];
            }
            return string.Empty;
        }

        void ParseFormula(string text)
        {
            string categoryName, variableName;
            // The success result is ignored; whatever names come back are matched, and anything
            // unmatched ends in the default selection.
            CustomVariable.TryParseFormula(text, out categoryName, out variableName);

            SelectCategoryAndVariable(categoryName, variableName);
        }

        void SelectCategoryAndVariable(string categoryName, string variableName)
        {
            // Matches the name case-insensitively against every id, so "peaktab" finds the
            // component category and "smp" finds the injection category.
            var category = m_Categories.FirstOrDefault(p => p.IsMatch(categoryName));
            CustomVariable variable = null;
            if (category != null)
            {
                variable = category.FindVariable(variableName);

                // if "peaktab" with "user_xyz" matches nothing,
                // then look also for "xyz"
                if (variable == null &&
                    (string.Equals(categoryName, "peaktab", StringComparison.OrdinalIgnoreCase) &&
                    variableName.StartsWith("user_", StringComparison.OrdinalIgnoreCase)))
                {
                    // Substring(5) drops the five-character "user_" prefix, so "user_xyz" is
                    // retried as "xyz".
                    variable = category.FindVariable(variableName.Substring(5));
                }
            }

            // The category must be selected first, because the CurrentCategory setter clears the
            // variable and the variable setter checks membership in the current category.
            SelectCategoryOrDefault(category);
            SelectVariableOrDefault(variable);
        }

        public void SelectCategoryOrDefault(Category category)
        {
            // A category with no variables is never selected here, because no variable could then
            // be chosen; DefaultCategory is used instead.
            if (category != null && category.HasVariables)
            {
                CurrentCategory = category;
            }
            else
            {
                CurrentCategory = DefaultCategory;
            }
        }

        void SelectVariableOrDefault(CustomVariable variable)
        {
            if (variable != null)
            {
                CurrentVariable = variable;
            }
            else
            {
                SelectDefaultVariableOfCurrentCategory();
            }
        }

        /// <summary>
        /// Does nothing when the category is unchanged, so the user's current variable is kept when
        /// the same category is picked again.
        /// </summary>
        public void SelectCategoryAndDefaultVariable(Category newCategory)
        {
            if (CurrentCategory != newCategory)
            {
                CurrentCategory = newCategory;
                SelectDefaultVariableOfCurrentCategory();
            }
        }

        void SelectDefaultVariableOfCurrentCategory()
        {
            if (CurrentCategory != null)
            {
                CurrentVariable = CurrentCategory.DefaultVariable;
            }
        }

        public class Category
        {
            #region properties

            public List<CustomVariable> Variables { get; private set; }
            public string[] Ids { get; private set; }
            public EvaluateParameterEditorViewModel Model { get; private set; }

            public bool HasVariables
            {
                get
                {
                    return Variables.Count > 0;
                }
            }

            public CustomVariable DefaultVariable
            {
                get
                {
                    // The alphabetically first variable by ShortName, compared in upper case, so
                    // "alpha" comes before "Beta"; null when the list is empty.
                    var variable = Variables.OrderBy(cv => cv.ShortName.ToUpperInvariant()).FirstOrDefault();
                    return variable;
                }
            }

            #endregion

            public Category(EvaluateParameterEditorViewModel model, IEnumerable<CustomVariable> source, params string[] ids)
            {
                Ids = ids;
                Model = model;
                Variables = EvaluatableVariables(source);
            }

            /// <summary>
            /// A null source gives an empty list, which makes HasVariables false rather than
            /// failing.
            /// </summary>
            private static List<CustomVariable> EvaluatableVariables(IEnumerable<CustomVariable> source)
            {
                var variables = new List<CustomVariable>();

                if (source != null)
                {
                    variables.AddRange(source.Where(f => HasStringType(f)));
                }

                return variables;
            }

            private static bool HasStringType(CustomVariable variable)
            {
                return variable.TypeId == ValueTypeId.String;
            }

            public bool IsMatch(string trimmedFormula)
            {
                // Compares ignoring case against every id of the category, including its aliases.
                return Ids.Any(s => trimmedFormula.Equals(s, StringComparison.InvariantCultureIgnoreCase));
            }

            public CustomVariable FindVariable(string shortName)
            {
                return Variables.FirstOrDefault(f => f.HasShortName(shortName));
            }

            public override string ToString()
            {
                // Shows the same canonical id that ComposeFormula writes into the formula.
                return Ids[0];
            }
        }
    }
}
