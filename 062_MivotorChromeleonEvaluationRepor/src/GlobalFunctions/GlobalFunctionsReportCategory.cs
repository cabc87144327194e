/*
 * Registers the built-in formula functions as variables of one report category: conditionals, text
 * slicing, search, time construction and math. Each entry carries a value kind, a default text, a
 * display format and a parameter description. The parameter description gives the allowed argument
 * count and the type that holds the arguments. Most parameter descriptions come from
 * CreateAutoParameterDescription with a minimum and maximum count. The time function builds its
 * own description so it can attach a dedicated editor control. True and false are added only as
 * known identifiers, and one cached instance is served through NeutralInstance.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions {
    public class GlobalFunctionsReportCategory : ReportCategory {
        public const string IfId = "if";
        public const string IsErrorId = "iserror";
        public const string TextId = "text";
        public const string MidId = "mid";
        public const string LeftId = "left";
        public const string RightId = "right";
        public const string FindId = "find";
        public const string TimeId = "time";
        public const string AbsId = "abs";
        public const string RoundId = "round";
        public const string ExpId = "exp";
        public const string LogId = "log";
        public const string LnId = "ln";
        /// <summary>
        /// Browsable(false) hides these two constants from component-model browsing. They are still
        /// registered by the constructor.
        /// </summary>
        [Browsable(false)]
        public const string TrueId = "true";
        [Browsable(false)]
        public const string FalseId = "false";

        /// <summary>
        /// Every function here uses a pair of double quotes as its default text.
        /// </summary>
        GlobalFunctionsReportCategory() : base(GlobalFunctionsResources.NAME_GLOBAL_FUNCTIONS_CATEGORY, HelpTopicId.RepVar_GlobalFunctions) {
            // If takes exactly three arguments and is declared Dynamic rather than with a fixed
            // value kind.
            AddVariableDescription(IfId, GlobalFunctionsResources.IF, GlobalFunctionsResources.IF_HEADER, ReportValue.ValueType.Dynamic, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(3, 3, typeof(IfParameters)), HelpTopicId.RepVar_GlobalFunctions_if);
            // IsError also takes exactly three arguments and is declared as Bool.
            AddVariableDescription(IsErrorId, GlobalFunctionsResources.IS_ERROR, GlobalFunctionsResources.IS_ERROR_HEADER, ReportValue.ValueType.Bool, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(3, 3, typeof(IsErrorParameters)), HelpTopicId.RepVar_GlobalFunctions_iserror);

            // The four text functions each take exactly three arguments and return strings.
            AddStringVariableDescription(TextId, GlobalFunctionsResources.TEXT, GlobalFunctionsResources.TEXT_HEADER, CreateAutoParameterDescription(3, 3, typeof(TextParameters)), HelpTopicId.RepVar_GlobalFunctions_text);
            AddStringVariableDescription(MidId, GlobalFunctionsResources.MID, GlobalFunctionsResources.MID_HEADER, CreateAutoParameterDescription(3, 3, typeof(MidParameters)), HelpTopicId.RepVar_GlobalFunctions_mid);
            AddStringVariableDescription(LeftId, GlobalFunctionsResources.LEFT, GlobalFunctionsResources.LEFT_HEADER, CreateAutoParameterDescription(3, 3, typeof(LeftParameters)), HelpTopicId.RepVar_GlobalFunctions_left);
            AddStringVariableDescription(RightId, GlobalFunctionsResources.RIGHT, GlobalFunctionsResources.RIGHT_HEADER, CreateAutoParameterDescription(3, 3, typeof(RightParameters)), HelpTopicId.RepVar_GlobalFunctions_right);
            // Find returns a Double, shown in the general format.
            AddVariableDescription(FindId, GlobalFunctionsResources.FIND, GlobalFunctionsResources.FIND_HEADER, ReportValue.ValueType.Double, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(3, 3, typeof(FindParameters)), HelpTopicId.RepVar_GlobalFunctions_find);

            // Time accepts six or seven arguments. The description is built by hand to set
            // TimeParameterEditorControl as the editor alongside the TimeParameters container.
            ReportVariableParameterDescription timeParameters = new ReportVariableParameterDescription(6, 7) {
                ParameterContainerType = typeof(TimeParameters),
                EditorControlType = typeof(TimeParameterEditorControl)
            };
            // The result is described by TimeReportCategory.NeutralInstance instead of a plain
            // value kind, and shown in the date-time format.
            AddVariableDescription(TimeId, GlobalFunctionsResources.TIME, GlobalFunctionsResources.TIME_HEADER, TimeReportCategory.NeutralInstance, "\"\"", Constants.DateTimeFormat, timeParameters, HelpTopicId.RepVar_GlobalFunctions_time);

            // Abs takes one argument and uses format "0", so 2.6 would display with no decimals.
            AddVariableDescription(AbsId, GlobalFunctionsResources.ABS, GlobalFunctionsResources.ABS_HEADER, ReportValue.ValueType.Double, "\"\"", "0", CreateAutoParameterDescription(1, 1, typeof(AbsParameter)), HelpTopicId.RepVar_GlobalFunctions_abs);
            // Round accepts one to three arguments.
            AddVariableDescription(RoundId, GlobalFunctionsResources.ROUND, GlobalFunctionsResources.ROUND_HEADER, ReportValue.ValueType.Double, "\"\"", Constants.GeneralFormat, CreateAutoParameterDescription(1, 3, typeof(RoundParameter)), HelpTopicId.RepVar_GlobalFunctions_round);
            // Exp, log and ln use format "0.000", three decimals. Log accepts one or two
            // arguments, the others exactly one.
            AddVariableDescription(ExpId, GlobalFunctionsResources.EXP, GlobalFunctionsResources.EXP_HEADER, ReportValue.ValueType.Double, "\"\"", "0.000", CreateAutoParameterDescription(1, 1, typeof(ExpParameter)), HelpTopicId.RepVar_GlobalFunctions_exp);
            AddVariableDescription(LogId, GlobalFunctionsResources.LOG, GlobalFunctionsResources.LOG_HEADER, ReportValue.ValueType.Double, "\"\"", "0.000", CreateAutoParameterDescription(1, 2, typeof(LogParameter)), HelpTopicId.RepVar_GlobalFunctions_log);
            AddVariableDescription(LnId, GlobalFunctionsResources.LN, GlobalFunctionsResources.LN_HEADER, ReportValue.ValueType.Double, "\"\"", "0.000", CreateAutoParameterDescription(1, 1, typeof(LnParameter)), HelpTopicId.RepVar_GlobalFunctions_ln);

            // True and false are recognised identifiers with no display text, help topic or
            // parameters.
            AddKnownVariableIdentifier(TrueId);
            AddKnownVariableIdentifier(FalseId);
        }

        static IReportObjectDescription s_NeutralInstance;
        /// <summary>
        /// The instance is created on first access and then reused, including by any code that
        /// needs this category's descriptions.
        /// </summary>
        public static IReportObjectDescription NeutralInstance => s_NeutralInstance ?? (s_NeutralInstance = new GlobalFunctionsReportCategory());
    }
}
