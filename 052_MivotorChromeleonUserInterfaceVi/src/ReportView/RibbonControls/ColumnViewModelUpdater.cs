/*
 * Copies edits from a FormulaColumnViewModel onto an IColumnViewModel, one property per change
 * notification, or all settings in one call when a single-variable replacement finishes. Empty
 * formula, header and unit texts are written as the NoValue placeholder.
 */
using System;
using System.ComponentModel;

using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    public class ColumnViewModelUpdater
    {
        /// <summary>
        /// Two double-quote characters, written in place of a null or empty formula, header or
        /// unit.
        /// </summary>
        private const string NoValue = @"""""";

        private UndoRedoCommandScope m_FormulaCommittingCommandScope;

        /// <summary>
        /// Throws ArgumentNullException for a null mediator or null event args. A null model, or a
        /// mediator whose IsReplacingWithSingleVariableFormula is true, makes the call do nothing,
        /// and unknown property names are ignored.
        /// </summary>
        public void HandlePropertyChangedEvent(FormulaColumnViewModel formulaLinesMediator,
            PropertyChangedEventArgs eventArgs, IColumnViewModel model)
        {
            if (formulaLinesMediator == null)
                throw new ArgumentNullException(nameof(formulaLinesMediator));

            if (eventArgs == null)
                throw new ArgumentNullException(nameof(eventArgs));

            // Per-property events raised during a replacement are dropped, so the settings reach
            // the model only through the replacement case below.
            if (model != null && !formulaLinesMediator.IsReplacingWithSingleVariableFormula)
            {
                switch (eventArgs.PropertyName)
                {
                    case "Formula":
                        model.Formula = GetFormulaOrNoValue(formulaLinesMediator.CultureInvariantFormula);
                        break;

                    case "Header":
                        model.HeaderFormula = GetFormulaOrNoValue(formulaLinesMediator.CultureInvariantHeader);
                        break;

                    case "Unit":
                        model.UnitFormula = GetFormulaOrNoValue(formulaLinesMediator.CultureInvariantUnit);
                        break;

                    // Format and the three header texts are copied as they are, with no NoValue
                    // substitution.
                    case "Format":
                        model.Format = formulaLinesMediator.CultureInvariantFormat;
                        break;

                    case "InjectionHeader":
                        model.InjectionHeader = formulaLinesMediator.CultureInvariantInjectionHeader;
                        break;

                    case "ChannelHeader":
                        model.ChannelHeader = formulaLinesMediator.CultureInvariantChannelHeader;
                        break;

                    case "ComponentHeader":
                        model.ComponentHeader = formulaLinesMediator.CultureInvariantComponentHeader;
                        break;

                    // Reached only when the flag has turned back to false, because the check above
                    // skips the true case.
                    case "IsReplacingWithSingleVariableFormula":
                        // Formula, header and unit are written as on the single-property path, with
                        // empty values turned into NoValue.
                        model.ReplaceColumnSettingsWith(GetFormulaOrNoValue(formulaLinesMediator.CultureInvariantFormula),
                            GetFormulaOrNoValue(formulaLinesMediator.CultureInvariantHeader),
                            GetFormulaOrNoValue(formulaLinesMediator.CultureInvariantUnit),
                            formulaLinesMediator.CultureInvariantFormat,
                            formulaLinesMediator.CultureInvariantInjectionHeader,
                            formulaLinesMediator.CultureInvariantChannelHeader,
                            formulaLinesMediator.CultureInvariantComponentHeader);
                        break;
                }
            }
        }

        /// <summary>
        /// For example, null or an empty string returns NoValue, while any other text, even
        /// whitespace, is returned unchanged.
        /// </summary>
        private static string GetFormulaOrNoValue(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return NoValue;
            }
            return text;
        }
    }
}
