/*
 * Defines the string ids that FormulaChangeCommandTarget compares with string.Equals, and builds
 * the two ChangeCommand instances that target executes. FormulaRepairValue pairs a location with
 * formula text, so one repair command can carry both the new and the previous formula.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    /// <summary>
    /// Factory for IChangeCommands related to formulas.
    /// </summary>
    internal class FormulaCommands
    {
        public const string CommandId_SelectFormula = "SelectFormula";

        public const string CommandId_RepairFormula = "RepairFormula";

        public const string QueryStatusId_IncorrectFormulas = "IncorrectFormulas";

        public const string QueryStatusId_SelectedFormulas = "SelectedFormulas";

        public const string QueryStatusId_CurrentReportContext = "CurrentReportContext";

        /// <summary>
        /// The constant's value differs from its name. Callers must pass this constant, not its
        /// name as a literal, for QueryStatus to match.
        /// </summary>
        public const string QueryStatusId_IsFormulaCustomizationAllowed = "AllowFormulaCustomization";

        public const string StatusId_SelectionChanged = "SelectionChanged";

        public const string StatusId_FormulaCheckObjectChanged = "FormulaCheckObjectChanged";

        public const string StatusId_FormulasChanged = "FormulasChanged";

        public const string StatusId_FormulasDeleted = "FormulasDeleted";

        internal static ChangeCommand<IFormulaLocation> CreateSelectFormulaCommand(IFormulaLocation formulaLocation)
        {
            // The select command uses its id for all four string arguments and passes the same
            // location as both values. The repair command instead takes its text from resources.
            return new ChangeCommand<IFormulaLocation>(CommandId_SelectFormula, CommandId_SelectFormula, CommandId_SelectFormula, CommandId_SelectFormula, formulaLocation, formulaLocation);
        }

        internal static ChangeCommand<FormulaRepairValue> CreateRepairFormulaCommand(IFormulaLocation formulaLocation, string oldFormula, string newFormula)
        {
            // The first value carries the new formula and the second the old one, and both share
            // the same location.
            return new ChangeCommand<FormulaRepairValue>(CommandId_RepairFormula, CommandId_RepairFormula, Properties.Resources.RepairFormula, Properties.Resources.RepairFormula,
                new FormulaRepairValue(formulaLocation, newFormula),
                new FormulaRepairValue(formulaLocation, oldFormula));
        }
    }

    /// <summary>
    /// Both properties are set only in the constructor, so an instance does not change once it is
    /// built.
    /// </summary>
    public class FormulaRepairValue
    {
        public IFormulaLocation FormulaLocation
        {
            get;
            private set;
        }

        public string Formula
        {
            get;
            private set;
        }

        public FormulaRepairValue(IFormulaLocation formulaLocation, string formula)
        {
            FormulaLocation = formulaLocation;
            Formula = formula;
        }
    }
}
