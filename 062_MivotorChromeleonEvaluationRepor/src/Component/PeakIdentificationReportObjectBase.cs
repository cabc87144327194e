/*
 * Exposes the settings of one peak identification, such as calibration coefficients, channel,
 * comment, name and calibration amounts, as report variable values. When a peak identification is
 * present, TryComputePeakIdentificationVariable maps an id from PeakIdentificationConstants to a
 * value and returns null for ids it does not know. Amount lookups climb from the peak
 * identification to its parent list, then to the processing method and its sequence, to resolve
 * concentration levels and injections. GetAmountByShortName finally reads the value for a level
 * short name from the concentration values. Static helpers decide whether an amount applies; when
 * it does not, an empty string is returned.
 */
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// Base class for <see cref="PeakIdentification"/> types, such as <see cref="ComponentReportObject"/> and <see cref="InternalStandardReportObject"/>.
    /// </summary>
    public abstract class PeakIdentificationReportObjectBase : ReportObjectBase
    {
        #region Public Properties

        /// <summary>
        /// Gets the peak identification for this report object.
        /// </summary>
        public IPeakIdentification PeakIdentification
        {
            get { return m_PeakIdentification; }
            private set { m_PeakIdentification = value; }
        }

        /// <summary>
        /// Gets the underlying injection or null, if none.
        /// </summary>
        public IInjection Injection
        {
            get
            {
                return m_Injection;
            }
            private set { m_Injection = value; }
        }

        /// <summary>
        /// Gets the underlying processing method.
        /// </summary>
        protected IProcessingMethod ProcessingMethod
        {
            // Walks PeakIdentification, its Parent list and that list's Parent; a null at any step
            // yields null.
            get
            {
                if (PeakIdentification != null)
                {
                    var peakIdentificationList = PeakIdentification.Parent;
                    if (peakIdentificationList != null)
                    {
                        return peakIdentificationList.Parent;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the underlying sequence.
        /// </summary>
        protected ISequence Sequence
        {
            // Null whenever ProcessingMethod is null, so injection lookups in TryGetInjection then
            // find nothing.
            get
            {
                if (ProcessingMethod != null)
                {
                    return ProcessingMethod.Sequence;
                }

                return null;
            }
        }

        #endregion

        #region Private Fields

        private IPeakIdentification m_PeakIdentification;
        private IInjection m_Injection;
        #endregion

        #region Initialization

        /// <summary>
        /// Creates the report object.
        /// </summary>
        /// <param name="peakIdentification">The peak identification.</param>
        /// <param name="injection">The injection.</param>
        protected PeakIdentificationReportObjectBase(IPeakIdentification peakIdentification, IInjection injection)
        {
            PeakIdentification = peakIdentification;
            Injection = injection;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Computes a standard peak identification variable.
        /// </summary>
        /// <param name="id">The variable identifier.</param>
        /// <param name="arguments">The variable arguments.</param>
        /// <returns>A value, or null, if the variable is unknown.</returns>
        protected ReportValue TryComputePeakIdentificationVariable(string id, IReportVariableArguments arguments)
        {
            // Without a peak identification every id, known or not, yields an error value rather
            // than null.
            if (PeakIdentification == null)
            {
                return new ReportValue(new FormulaEvaluationException(PeakIdentificationVariableResources.ERR_NO_PEAK_IDENTIFICATION));
            }

            // Ids are matched by a case-sensitive string switch; the CM6 integration_type id and
            // evaluation_type both read the Integration setting.
            switch (id)
            {
                case PeakIdentificationConstants.AmountId: return ComputeAmount(arguments);
                case PeakIdentificationConstants.C0ValueId: return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC0);
                case PeakIdentificationConstants.C1ValueId: return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC1);
                case PeakIdentificationConstants.C2ValueId: return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC2);
                case PeakIdentificationConstants.C3ValueId: return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC3);
                case PeakIdentificationConstants.CalibrationTypeId:return new ReportValue(PeakIdentification.CalibrationType.ToString());
                case PeakIdentificationConstants.ChannelId: return new ReportValue(PeakIdentification.Channel.ToString(FormatInfo.DefaultFormat));
                case PeakIdentificationConstants.CommentId: return new ReportValue(PeakIdentification.Comment.ToString(FormatInfo.DefaultFormat));
                case PeakIdentificationConstants.GroupId: return new ReportValue(PeakIdentification.ReferencedPeakGroups.ToString());
				case PeakIdentificationConstants.CustomVarId: return ComputeCustomVar(PeakIdentification.CustomFieldValues, arguments);
                case PeakIdentificationConstants.Cm6EvaluationTypeId: return new ReportValue(PeakIdentification.Integration.ToString());
                case PeakIdentificationConstants.EvaluationTypeId: return new ReportValue(PeakIdentification.Integration.ToString());
                case PeakIdentificationConstants.NameId: return new ReportValue(PeakIdentification.Name);
                case PeakIdentificationConstants.ResponseFactorId: return ReportUtilities.ToReportValue(PeakIdentification.Factor);
                case PeakIdentificationConstants.StandardMethodId: return new ReportValue(PeakIdentification.StandardMethod.ToString());

                default: break;
            }
            // Null tells the caller the id is not a peak identification variable, unlike an error
            // value, which means the id was known but could not be computed.
            return null;
        }
        
        #endregion

        #region Calibration amount

        /// <summary>
        /// Selects the concentration level from the first argument: none means this object's
        /// injection; a number is a 1-based position in the sorted levels; Min or Max aggregate
        /// over all levels; InjectionName, SampleName or Position pick an injection from the
        /// sequence by a second argument; by LevelName or ColumnName take the level short name from
        /// the second argument; any other string is itself used as the level short name. Keywords
        /// are compared ordinally, ignoring case.
        /// </summary>
        private ReportValue ComputeAmount(IReportVariableArguments arguments)
        {
            if (arguments.Count == 0)
            {
                // With no arguments and no injection, the result is the no-injection error because
                // parameterValue is null.
                return GetAmountForInjection(Injection, null);
            }

            if (arguments[0].IsNumeric)
            {
                // On this path the argument count is at least one, so the level is resolved from
                // the peak identification's parent list and the null injection is never read; e.g.
                // a first argument of 2 selects the second sorted level.
                var result = GetConcentrationLevelName(arguments, null, PeakIdentification);
                if (result.HasError)
                {
                    return result.ToReportValue();
                }
                var shortName = result.Value;

                return GetAmountByShortName(shortName);
            }
            else
            {
                var parameter = ReportUtilities.GetStringEnumArgument(arguments, 0, String.Empty);

                if (String.Compare(parameter, "Min", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return GetExtremalAmount(Double.PositiveInfinity, Math.Min);
                }
                else if (String.Compare(parameter, "Max", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return GetExtremalAmount(Double.NegativeInfinity, Math.Max);
                }
                else if (String.Compare(parameter, "InjectionName", StringComparison.OrdinalIgnoreCase) == 0
                    || String.Compare(parameter, "SampleName", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The second argument is required; with only the keyword, a parameter count
                    // error for 2 is returned.
                    if (arguments.Count < 2)
                    {
                        return InvalidParameterCountError(2);
                    }

                    var injectionName = ReportUtilities.GetStringArgument(arguments, 1, 2);
                    // Injection names are matched case-insensitively under the current culture and
                    // the first match in sequence order wins; no match, or no sequence, gives an
                    // invalid-value error naming the requested name.
                    var injection = TryGetInjection(i => String.Compare(i.Name, injectionName, StringComparison.CurrentCultureIgnoreCase) == 0);
                    return GetAmountForInjection(injection, injectionName);
                }
                else if (String.Compare(parameter, "Position", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (arguments.Count < 2)
                    {
                        return InvalidParameterCountError(2);
                    }

                    var position = ReportUtilities.GetStringArgument(arguments, 1, 2);
                    // Positions are matched with Equals rather than the case-insensitive
                    // comparison used for names.
                    var injection = TryGetInjection(i => i.Position.Value.Equals(position));
                    return GetAmountForInjection(injection, position);
                }
                else
                {
                    string levelName;
                    if (String.Compare(parameter, "by LevelName", StringComparison.OrdinalIgnoreCase) == 0
                        || String.Compare(parameter, "ColumnName", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (arguments.Count < 2)
                        {
                            return InvalidParameterCountError(2);
                        }

                        levelName = ReportUtilities.GetStringArgument(arguments, 1, 2);
                    }
                    else
                    {
                        // An unrecognized keyword is taken as the level short name itself, so a
                        // first argument naming a level returns that level's amount.
                        levelName = arguments[0].StringValue;
                    }

                    var method = ProcessingMethod;
                    if (method == null)
                    {
                        return ReportUtilities.Error(ProcessingMethodVariableResources.ERR_NO_PROCESSING_METHOD);
                    }

                    // The level must exist in the method's concentration level collection,
                    // otherwise the name is reported as an invalid parameter value before the peak
                    // identification's own values are consulted.
                    var customField = method.Components.ConcentrationLevelCollection.GetByShortName(levelName);
                    if (customField == null)
                    {
                        return InvalidParameterValueError(levelName);
                    }

                    return GetAmountByShortName(levelName);
                }
            }
        }

        /// <summary>
        /// Folds the concentration values with selector, starting from init; Min starts from
        /// positive infinity and Max from negative infinity, so the first set value always replaces
        /// the start.
        /// </summary>
        protected virtual ReportValue GetExtremalAmount(double init, Func<double, double, double> selector)
        {
            return Aggregate(PeakIdentification.ConcentrationValues.Select(s => (INumericValue)s.Value), init, selector);
        }


        protected static ReportValue Aggregate(System.Collections.Generic.IEnumerable<INumericValue> values, double init, Func<double, double, double> f)
        {
            // Stays NaN unless at least one value is set, so an empty or all-unset list gives NaN
            // rather than the infinite start. E.g. values 3, unset, 1 with Math.Min give 3, then
            // 1, result 1.
            double result = Double.NaN;
            double intermediate = init;
            foreach (var value in values)
            {
                if (value.Value != null)
                {
                    intermediate = f(intermediate, value.Value.Value);
                    result = intermediate;
                }
            }
            return new ReportValue(result);
        }


        private IInjection TryGetInjection(Func<IInjection, bool> predicate)
        {
            var sequence = Sequence;
            if (sequence != null)
            {
                return sequence.Injections.FirstOrDefault(predicate);
            }
            return null;
        }

        /// <summary>
        /// Gets the amount for an injection.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="parameterValue">The individual parameter value for the case of an error, or null if not available.</param>
        /// <returns>A report value of the amount.</returns>
        protected virtual ReportValue GetAmountForInjection(IInjection injection, string parameterValue)
        {
            // A missing injection with a lookup value reports that value as invalid; without one,
            // as in the no-argument case, it reports that there is no injection.
            if (injection == null)
            {
                if (!String.IsNullOrEmpty(parameterValue))
                {
                    return InvalidParameterValueError(parameterValue);
                }
                return ReportUtilities.Error(PeakIdentificationVariableResources.ERR_NO_INJECTION);
            }

            // The injection's concentration level value is used as the level short name.
            return GetAmountByShortName(injection.ConcentrationLevel.Value);
        }


        private ReportValue GetAmountByShortName(string name)
        {
            // When amounts do not apply, an empty string value is returned instead of an error.
            if (!IsPeakIdentificationAmountUsed(PeakIdentification))
            {
                return new ReportValue(String.Empty);
            }

            // A short name absent from the concentration values gives an error naming it.
            var reportValue = ReportUtilities.TryGetReportValue(PeakIdentification.ConcentrationValues, name);
            if (reportValue == null)
            {
                reportValue = ReportUtilities.Error(PeakIdentificationVariableResources.ERR_NO_CUSTOM_FIELD_FOR_NAME, name);
            }

            return reportValue;
        }




        /// <summary>
        /// Gets the level name for a report value call.
        /// </summary>
        /// <param name="arguments">The variable arguments.</param>
        /// <param name="injection">The injection or null.</param>
        /// <param name="peakIdentification">The peak identification, or null.</param>
        internal static Errorable<string> GetConcentrationLevelName(IReportVariableArguments arguments, IInjection injection, IPeakIdentification peakIdentification)
        {
            // The injection is only read when there are no arguments; with arguments,
            // peakIdentification is dereferenced and must not be null.
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            string name;
            if (arguments.Count < 1)
            {
                if (injection == null)
                {
                    return Errorable<string>.CreateError(PeakIdentificationVariableResources.ERR_NO_INJECTION);
                }

                name = injection.ConcentrationLevel.Value;
            }
            else
            {
                var pidList = peakIdentification.Parent;
                if (pidList == null || peakIdentification.Parent == null)
                {
                    return Errorable<string>.CreateError(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
                }

                var levelCollection = pidList.ConcentrationLevelCollection;
                IField customField;
                if (arguments[0].IsNumeric)
                {
                    // The numeric argument is rounded (Math.Round rounds halves to even) and must
                    // lie within 1 to the level count; e.g. with 3 levels, 2.4 selects the second
                    // sorted level, while 0 or 4 is an error quoting the unrounded value.
                    var number = (int)Math.Round(arguments[0].NumericValue);
                    if (number < 1 || number > levelCollection.Count)
                    {
                        return Errorable<string>.CreateError(String.Format(ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, arguments[0].NumericValue));
                    }

                    var levels = levelCollection.GetSortedLevels().ToList();
                    customField = levels[number - 1];
                }
                else
                {
                    // An empty or missing string argument is an invalid value; otherwise the level
                    // is looked up by short name, and an unknown name ends in the value-not-set
                    // error below.
                    var levelName = ReportUtilities.GetStringEnumArgument(arguments, 0, String.Empty);
                    if (String.IsNullOrEmpty(levelName))
                    {
                        return Errorable<string>.CreateError(String.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, levelName));
                    }

                    customField = levelCollection.GetByShortName(levelName);
                }

                if (customField == null)
                {
                    return Errorable<string>.CreateError(ReportUtilityResources.ERR_VALUE_NOTSET);
                }

                // The returned short name is taken from the resolved level field.
                name = customField.ShortName;
            }

            return new Errorable<string>(name);
        }
        #endregion
        #region Calibration amount

        /// <summary>
        /// Checks whether a peak identification amount (using C0, C1, ... or an amount vector) is used.
        /// </summary>
        public static bool IsPeakIdentificationAmountUsed(IPeakIdentification peakIdentification)
        {
            if (peakIdentification == null)
            {
                return false;
            }

            // In RF_AVERGAGE_RATIO mode with no referenced peak groups there is no amount.
            if (peakIdentification.CalibrationType.Mode == CalibrationComputeMode.RF_AVERGAGE_RATIO
                && !peakIdentification.ReferencedPeakGroups.Value.Any())
            {
                return false;
            }

            // For a component that is a variable internal standard, amounts apply only when the
            // sequence's injections carry the CM7:IntStd_Level custom field.
            if (IsVariableInternalStandard(peakIdentification as IComponent))
            {
                if (!UsesVariableInternalStandardLevels(peakIdentification as IComponent))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Checks whether variable internal standard levels are used.
        /// </summary>
        protected static bool UsesVariableInternalStandardLevels(IComponent component)
        {
            // False when the component has no processing method or sequence.
            var sequence = GetSequence(component);
            return sequence != null && sequence.Injections.CustomFields.Contains("CM7:IntStd_Level");
        }


        /// <summary>
        /// Gets the sequence of an IComponent.
        /// </summary>
        private static ISequence GetSequence(IComponent component)
        {
            if (component == null)
            {
                return null;
            }

            // The processing method is resolved through ComponentHelper rather than the Parent
            // chain used by the instance properties.
            var method = ComponentHelper.GetProcessingMethod(component);
            return method == null ? null : method.Sequence;
        }


        /// <summary>
        /// True only for an internal standard component whose type is relative to area or relative
        /// to height; null gives false.
        /// </summary>
        protected static bool IsVariableInternalStandard(IComponent component)
        {
            return component != null
                && component.StandardMethod.IsISTDComponent
                && (component.StandardMethod.InternalStandardType == InternalStandardType.RelativeToArea
                    || component.StandardMethod.InternalStandardType == InternalStandardType.RelativeToHeight);
        }
        #endregion
    }
}
