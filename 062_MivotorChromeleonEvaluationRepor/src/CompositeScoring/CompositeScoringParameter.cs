using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring {
    /// <summary>
    /// Factories are only used in this class.
    /// The purpose is too have "private" visible classes with parameters needed to construct report variables.
    /// </summary>
    internal static class CompScoreParameter {
        #region Factory
        private static IReportVariableParameterDescription CreateParameter(Type parameterContainerType) {
            return new ReportVariableParameterDescription(0, 1) {
                ParameterContainerType = parameterContainerType,
                EditorControlType = typeof(AutoDialog.AutoParameterEditorControl)
            };
        }
        #endregion // Factory
        #region Inner classes
        [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring.CompositeScoringResources")]
        internal class Component : ParameterContainer {
            /// <summary>
            /// Enumeration of possible component report scoring result type returned.
            /// </summary>
            [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
            public enum Type {
                /// <summary>
                /// The component scoring status of the processing method.
                /// </summary>
                [ChoiceAttribute("ProcessingMethod", "CompScoringTypeProcessingMethod", typeof(CompositeScoringResources))]
                ProcessingMethod,
                /// <summary>
                /// The confirmation scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("ConfirmIonRatio", "CompScoringTypeConfirmIonRatio", typeof(CompositeScoringResources))]
                ConfirmIonRatio,
                /// <summary>
                /// The isotopic pattern scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("IsoDotProduct", "CompScoringTypeIsoDotProduct", typeof(CompositeScoringResources))]
                IsoDotProduct,
                /// <summary>
                /// The mass accuracyc scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("MassAccuracy", "CompScoringTypeMassAccuracy", typeof(CompositeScoringResources))]
                MassAccuracy,
                /// <summary>
                /// The apex alignment scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("ApexAlignment", "CompScoringTypeApexAlignment", typeof(CompositeScoringResources))]
                ApexAlignment,
                /// <summary>
                /// The amount ratio scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("AmountRatio", "CompScoringTypeAmountRatio", typeof(CompositeScoringResources))]
                AmountRatio,
            }

            /// <summary>
            /// Default is ProcessingMethod, the overall scoring status rather than a single
            /// scoring.
            /// </summary>
            [GlobalizedProperty(DisplayNameId = "CompScoreParameter")]
            [Parameter(0, Default = Type.ProcessingMethod)]
            public Type Value { get; set; }

            /// <summary>
            /// The constructor sets the same default as the Parameter attribute, so a new container
            /// and an omitted argument agree.
            /// </summary>
            public Component() {
                Value = Type.ProcessingMethod;
            }

            public static IReportVariableParameterDescription Create() {
                return CompScoreParameter.CreateParameter(typeof(Component));
            }
        }

        [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring.CompositeScoringResources")]
        internal class Peptide : ParameterContainer {
            /// <summary>
            /// Enumeration of possible component report scoring result type returned.
            /// </summary>
            [System.ComponentModel.TypeConverter(typeof(ChoiceConverter))]
            public enum Type {
                /// <summary>
                /// The component scoring status of the processing method.
                /// </summary>
                [ChoiceAttribute("ProcessingMethod", "CompScoringTypeProcessingMethod", typeof(CompositeScoringResources))]
                ProcessingMethod,
                /// <summary>
                /// The confirmation scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("ConfirmIonRatio", "CompScoringTypeConfirmIonRatio", typeof(CompositeScoringResources))]
                ConfirmIonRatio,
                /// <summary>
                /// The isotopic pattern scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("IsoDotProduct", "CompScoringTypeIsoDotProduct", typeof(CompositeScoringResources))]
                IsoDotProduct,
                /// <summary>
                /// The mass accuracyc scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("MassAccuracy", "CompScoringTypeMassAccuracy", typeof(CompositeScoringResources))]
                MassAccuracy,
                /// <summary>
                /// The apex alignment scoring (only done as per the processing method activation state.
                /// </summary>
                [ChoiceAttribute("ApexAlignment", "CompScoringTypeApexAlignment", typeof(CompositeScoringResources))]
                ApexAlignment,
            }

            [GlobalizedProperty(DisplayNameId = "CompScoreParameter")]
            [Parameter(0, Default = Type.ProcessingMethod)]
            public Type Value { get; set; }

            public Peptide() {
                Value = Type.ProcessingMethod;
            }

            public static IReportVariableParameterDescription Create() {
                return CompScoreParameter.CreateParameter(typeof(Peptide));
            }
        }
        #endregion // Inner classes
    }

    internal static class ConfirmingPeakIndexParameter {
        #region Factory
        private static IReportVariableParameterDescription CreateParameter(Type parameterContainerType, bool isParameterOptional) {
            // An optional parameter maps to 0 and a required one to 1 in the description's first
            // argument.
            var paramUsage = isParameterOptional ? 0 : 1;
            return new ReportVariableParameterDescription(paramUsage, 1) {
                ParameterContainerType = parameterContainerType,
                EditorControlType = typeof(AutoDialog.AutoParameterEditorControl)
            };
        }
        #endregion // Factory
        #region Public  methods
        public static int GetValue(IReportVariableArguments arguments, out ReportValue reportError) {
            reportError = null;
            var number = 0;
            // Exactly one numeric argument of at least 1 is accepted. A fractional value is
            // truncated by the cast, so 2.7 becomes 2 and 0.9 becomes 0, which is then rejected.
            if (arguments.Count != 1) {
                reportError = new ReportValue(Utilities.ReportUtilities.InvalidParameterCountException(1));
            } else if (!arguments[0].IsNumeric) {
                reportError = new ReportValue(Utilities.ReportUtilities.NumericExpectedException(0));
            } else {
                number = (int)arguments[0].NumericValue;
                if (number < 1) {
                    reportError = new ReportValue(Utilities.ReportUtilities.InvalidParameterValueException(number));
                }
            }
            // The number is returned even when reportError is set (0, or the rejected value), so
            // callers must check reportError before using it.
            return number;
        }
        #endregion //Public  methods
        #region Inner classes
        [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring.CompositeScoringResources")]
        internal class Peak : ParameterContainer {
            [GlobalizedProperty(DisplayNameId = "ConfirmingPeakIndexParameter")]
            [Parameter(0, Default = m_DefaultNumber)]
            [Numeric(1.0, 999.0, 0)]
            public int Number { get; set; }

            private const int m_DefaultNumber = 1;
            public Peak() {
                Number = m_DefaultNumber;
            }

            public static IReportVariableParameterDescription Create(bool isParameterOptional=false) {
                return ConfirmingPeakIndexParameter.CreateParameter(typeof(Peak), isParameterOptional);
            }
        }
        [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring.CompositeScoringResources")]
        internal class Isotope : ParameterContainer {
            [Parameter(0, Default = m_DefaultNumber)]
            [Numeric(1.0, 999.0, 0)]
            [GlobalizedProperty(DisplayNameId = "IsotopeNumberParameter")]
            public int Number { get; set; }

            private const int m_DefaultNumber = 1;
            public Isotope() {
                Number = m_DefaultNumber;
            }

            public static IReportVariableParameterDescription Create(bool isParameterOptional=false) {
                return ConfirmingPeakIndexParameter.CreateParameter(typeof(Isotope), isParameterOptional);
            }
        }
        #endregion // Inner classes
    }

    internal static class CompScoreReportVariable {
        public const string CompScoreId = "compScore";

        public static IReportVariableDescription CreateCompScore(bool isPeptide, string name) {
            // Peptides get the parameter without the AmountRatio choice.
            var parametersDescription = isPeptide ? CompScoreParameter.Peptide.Create() : CompScoreParameter.Component.Create();

            // The default formula is an empty string literal, and the value type is string.
            IReportVariableDescription compScoreDesc = new ReportVariableDescription(name, CompositeScoringResources.CompScore, CompositeScoringResources.CompScore_Header, ReportValue.ValueType.String, "\"\"", Utilities.Constants.GeneralFormat, parametersDescription, (int)Mivotor.Chromeleon.Help.HelpTopicId.RepVar_Peak_PurityAndIdentification_compScore);
            return compScoreDesc;
        }

        public static ReportValue Compute(IReportVariableArguments arguments, IChromatogram chromatogram, IComponent component) {
            // The checks run in this order, so a missing component is reported before a missing
            // chromatogram, and both before a missing processing method.
            if (component == null) {
                return Utilities.ReportUtilities.Error(CompositeScoringResources.ErrorNoComponent);
            }
            if (chromatogram == null) {
                return Utilities.ReportUtilities.Error(CompositeScoringResources.ErrorNoChromatogram);
            }

            var pm = component.GetProcessingMethod();
            if (pm == null) {
                return Utilities.ReportUtilities.Error(CompositeScoringResources.ErrorNoProcessingMethod);
            }
            var compositeScoring = pm.CompositeScoring;

            // With no argument, or with "ProcessingMethod", the overall composite score's report
            // text is returned.
            if (arguments.Count > 0) {
                var status = arguments[0].StringValue;
                // The argument is compared by enum name. The Component enum's ProcessingMethod
                // name also serves peptide variables, since both enums spell it the same.
                if (status != CompScoreParameter.Component.Type.ProcessingMethod.ToString()) {
                    ScoringType scoringType;
                    // The argument is parsed into ScoringType, so the parameter enum names must
                    // match ScoringType member names. Enum.TryParse is case-sensitive here and
                    // also accepts numeric strings.
                    if (!Enum.TryParse(status, out scoringType)) {
                        return Utilities.ReportUtilities.Error(string.Format(System.Globalization.CultureInfo.CurrentCulture, CompositeScoringResources.ErrorInvalidCompScoreParameter, status));
                    }

                    var scoring = compositeScoring[scoringType];
                    var result = scoring.Score(chromatogram, component);
                    // A single scoring reports only its localized status, not the overall report
                    // text.
                    return new ReportValue(result.Status.ToLocalizedString());
                }
            }
            var parameterScoring = compositeScoring.Score(chromatogram, component);
            return new ReportValue(parameterScoring.ReportText);
        }
    }
}
