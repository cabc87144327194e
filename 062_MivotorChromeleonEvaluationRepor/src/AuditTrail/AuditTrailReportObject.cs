using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Common.Utilities.Memoization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
	#region AuditTrailReportObject
	/// <summary>
	/// Audit Trail class that can be used with chromatographic peaks.
	/// </summary>
	public class AuditTrailReportObject : PreconditionReportObject
	{
		#region Member fields

		/// <summary>
		/// Name of the property holding the gradient curve type.
		/// </summary>
		private const string PropertyCurve = "Curve";

		/// <summary>
		/// Name of the flow property.
		/// </summary>
		private const string PropertyFlow = "Flow";

		/// <summary>
		/// Curve value for a linear gradient.
		/// </summary>
		private const double LinearCurveValue = 5.0;

		/// <summary>
		/// Small time offset used to search after a given retention time.
		/// </summary>
		private const double RetTimeEpsilon = 0.000001;

		/// <summary>
		/// Retention time of the peak. This is used for retrieving information from the
		/// audit trail to put this peak into its environment.
		/// </summary>
		private readonly double? m_RetentionTime;

		/// <summary>
		/// Arguments for all variable functions.
		/// </summary>
		private readonly IReportVariableArguments m_Arguments;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new report object.
		/// </summary>
		/// <param name="peak">The peak.</param>
		public AuditTrailReportObject(IPeak peak)
			: base(peak?.Chromatogram)
		{
			// Without a peak the retention time stays null, and lookups later fall back to time
			// 0.0.
			if (peak != null)
			{
				// The peak's apex X value is used as its retention time, so audit trail searches
				// start at the apex.
				m_RetentionTime = peak.ApexPoint.X;
			}
		}

		/// <summary>
		/// Initializes a new report object.
		/// </summary>
		/// <param name="chromatogram">The chromatogram. <br/>
		/// Can be null.</param>
		/// <param name="retentionTime">The retention time. <br/>
		/// Can be null.</param>
		public AuditTrailReportObject(IChromatogram chromatogram, double? retentionTime)
			: base(chromatogram)
		{
			m_RetentionTime = retentionTime;
		}

        /// <summary>
        /// Initializes a new report object for a specified injection and retention time.
        /// </summary>
        /// <param name="injection">The injection to set up the report object.</param>
        /// <param name="retentionTime">The retention time.</param>
        /// <exception cref="ArgumentNullException"><paramref name="injection"/> must not be null.</exception>
        public AuditTrailReportObject(IInjection injection, double? retentionTime)
            : base(injection)
        {
            // The injection overload leaves the chromatogram to the base class, and the retention
            // time may still be null.
            m_RetentionTime = retentionTime;
        }

		/// <summary>
		/// Initializes a new report object.
		/// </summary>
		/// <param name="chromatogram">The chromatogram. <br/>
		/// Can be null.</param>
		/// <param name="auditTrail">The audit trail.</param>
		/// <param name="retentionTime">The retention time. <br/>
		/// Can be null.</param>
		/// <param name="auditTrailMessageCandidates">An audit trail message list.</param>
		/// <param name="subPath">A path to the sub device/property in query.</param>
		/// <param name="arguments">Function arguments.</param>
		private AuditTrailReportObject(IChromatogram chromatogram, IAuditTrail auditTrail,
			double? retentionTime,
			List<AuditTrailMessageCandidate> auditTrailMessageCandidates, string subPath,
			IReportVariableArguments arguments)
			: base(chromatogram, auditTrail, auditTrailMessageCandidates, subPath)
		{
			// This constructor builds the narrowed child object that GetValue returns for each
			// further path segment; the arguments are kept so GetDefaultValue can use them later.
			m_RetentionTime = retentionTime;
			m_Arguments = arguments;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the peak retention time.
		/// </summary>
		public double? RetentionTime => m_RetentionTime;

        /// <summary>
        /// Returns an object description.
        /// </summary>
        public override IReportObjectDescription Description => AuditTrailReportCategory.NeutralInstance;

		#endregion

		#region IReportObject impl
		/// <summary>
		/// See base class implementation.
		/// </summary>
		public override ReportValue GetDefaultValue()
		{
			// Check whether first part is parameter of audit trail script function
			if (AuditTrailMessageCandidates == null || string.IsNullOrEmpty(SubPath))
			{
				// With no candidates or no sub path yet, this object is only a category root, so
				// it reports either a missing audit trail or that it has no default value.
				return ReportObjectBase.GetNoObjectOrNoDefaultValueError(AuditTrail == null,
					AuditTrailVariableResources.ERR_NO_AUDITTRAIL);
			}

			// If there is only one matching property, choose that one.
			if (AuditTrailMessageCandidates.Count == 1)
			{
				return GetValue(AuditTrailMessageCandidates[0], m_Arguments);
			}

			// Try to reduce number of candidates using the channel name as input
			List<AuditTrailMessageCandidate> pathCandidates;
			string reducedPath;

			// The channel name is tried before the exact-suffix and preference-rule steps. If it
			// narrows the candidates to more than one, SubPath and the candidate list are
			// replaced, so the later steps only search the reduced set.
			if (TryReduceAuditTrailMessageCandidatesUsingChannelNameInformation(out reducedPath, out pathCandidates))
			{
				if (pathCandidates.Count == 1)
				{
					return GetValue(pathCandidates[0], m_Arguments);
				}

				SubPath = reducedPath;
				AuditTrailMessageCandidates = pathCandidates;
			}

			// Look for an exact match first.
			pathCandidates = AuditTrailMessageCandidates.FindAll(
				delegate(AuditTrailMessageCandidate v) { return v.FullPath.EndsWithSubName(SubPath); });

			// An exact match means the full path ends with SubPath on a segment boundary. For
			// example, "Pump.Flow" matches "Flow", but "Pump.MaxFlow" does not.
			if (pathCandidates.Count == 1)
			{
				return GetValue(pathCandidates[0], m_Arguments);
			}

			// Otherwise look for a match in the preferred list.
			foreach (SubPropertiesChoiceRule rule in SubPropertiesChoiceRuleList)
			{
				// The rules are tried in list order, and the first rule that yields a candidate
				// wins. Reordering SubPropertiesChoiceRuleList therefore changes which property an
				// ambiguous name resolves to.
				AuditTrailMessageCandidate item = rule.FirstOrDefaultMatchingCandidate(AuditTrailMessageCandidates);
				if (item != null)
				{
					return GetValue(item, m_Arguments);
				}
			}

			// This is reached only when several candidates remain and no rule picks one.
			string message =
				string.Format(AuditTrailVariableResources.ERR_AMBIGUOUS_VARIABLE, SubPath);
			var exception = new FormulaParameterException(message);
			return new ReportValue(exception);
		}

		/// <summary>
		/// See base class implementation.
		/// </summary>
		public override ReportValue GetValue(string rawIdentifier, IReportVariableArguments arguments)
		{
			// Check whether first part is parameter of audit trail script function
			if (AuditTrail == null)
			{
				return ReportUtilities.Error(AuditTrailVariableResources.ERR_NO_AUDITTRAIL);
			}
			// Prepare device/properties in audit trail. (Pretty much the same as the existing assets, but
			// grouping and sorting will be based on the AuditTrail class.)
			if (AuditTrailMessageCandidates == null)
			{
				// Building the distinct candidate list walks every message, so the result is
				// cached per audit trail and computed only once.
				AuditTrailMessageCandidates = EvaluationCache.Get(AuditTrail, GetDistinctCandidatesFromAuditTrail);
			}
			// Replace the macro, i.e. ##UV/VIS##
			string fullPath = AuditTrailUtilities.ResolveMacro(AuditTrail, rawIdentifier);
			// Nested member access builds up a dotted path. For example, a SubPath of "Pump"
			// followed by an identifier of "Flow" gives the joined name "Pump.Flow".
			string joinedName = string.IsNullOrEmpty(SubPath)
				? fullPath
				: string.Format(CultureInfo.InvariantCulture, PathFormatter, SubPath, fullPath);

			List<AuditTrailMessageCandidate> subMessageCandidates;
			// A true result with an empty list means the name was understood but matched nothing,
			// so it is reported as unknown. A false result is also reported as unknown, using the
			// unjoined path.
			if (TryReduceAuditTrailMessageCandidates(joinedName, out subMessageCandidates))
			{
				return subMessageCandidates.Any()
					? new ReportValue(new AuditTrailReportObject(Chromatogram, AuditTrail, RetentionTime,
						subMessageCandidates, joinedName, arguments))
					: ReportObjectBase.UnknownVariableError(AuditTrailVariableResources.NAME_AUDIT_TRAIL_CATEGORY, joinedName);
			}

			// Not found (TryReduceTrailCandidates returned false).
			return ReportObjectBase.UnknownVariableError(AuditTrailVariableResources.NAME_AUDIT_TRAIL_CATEGORY, fullPath);
		}

        // It is important to evaluate the AT message candidates only once and cache this expensive evaluation.
        private static List<AuditTrailMessageCandidate> GetDistinctCandidatesFromAuditTrail(IAuditTrail auditTrail)
        {
            // A null audit trail yields an empty list rather than null, so callers never have to
            // test for null.
            List<AuditTrailMessageCandidate> list = new List<AuditTrailMessageCandidate>();
						
            if (auditTrail == null)
            {
                return list;
            }

            // Device/property pairs are deduplicated case-insensitively, and the first occurrence
            // keeps its position in message order.
            HashSet<string> set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            
            foreach (AuditTrailMessage item in auditTrail.Messages)
            {
                if (item.Category.IsAnyCommandOrLog() && item.Device != null && item.PropertyName != null)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, PathFormatter, item.Device, item.PropertyName);
                    if (set.Add(str))
                    {
                        // The device length is stored with the path so the candidate can later
                        // split the full path back into device and property name.
                        list.Add(new AuditTrailMessageCandidate(str, item.Device.Length));
                    }
                }
            }

            return list;
        }
		#endregion

		#region Variable evaluation
		/// <summary>
		/// Gets the variable value for the selected entry.
		/// </summary>
		/// <param name="auditTrailMessageSpecifier">The selected AT message specifier.</param>
		/// <param name="arguments">The function arguments.</param>
		/// <returns>The variable value.</returns>
		private ReportValue GetValue(AuditTrailMessageCandidate auditTrailMessageSpecifier, IReportVariableArguments arguments)
		{
			string device = auditTrailMessageSpecifier.Device;
			string property = auditTrailMessageSpecifier.PropertyName;

			// Evaluate the variable.
			AuditTrailSearchDirection direction = AuditTrailSearchDirection.Backward;
			// With no retention time and no time argument, the search runs from time 0.0.
			double time = m_RetentionTime ?? 0.0;
			if (arguments.Count > 0)
			{
				try
				{
					// Invalid arguments are returned as an error value instead of being thrown to
					// the formula engine.
					EvaluateVariableArguments(arguments, ref time, ref direction);
				}
				catch (FormulaParameterException e)
				{
					return new ReportValue(e);
				}
			}

			// Find the variable value for the specific time and the search direction.
			AuditTrailMessage auditTrailMessage = null;

			switch (direction)
			{
				case AuditTrailSearchDirection.Backward:
					auditTrailMessage = GetLastMessagePriorTime(device, property, time);
					break;
				case AuditTrailSearchDirection.Forward:
					auditTrailMessage = GetFirstMessageAfterTime(device, property, time);
					break;
			}

			if (auditTrailMessage != null)
			{
				// A gradient message carries a start value, an end value and a duration. The value
				// at the requested time comes from the curve rather than from the message's stored
				// value.
				if (IsGradientMessage(auditTrailMessage))
				{
					// Interpolate the gradient
					double curveParameter = GetCurveParameter(auditTrailMessage);
					double? interpolatedValue = GetInterpolatedValue(auditTrailMessage, time, curveParameter);

					if (interpolatedValue != null)
					{
						return new ReportValue(interpolatedValue.Value);
					}

					return new ReportValue(
						new FormulaEvaluationException(string.Format(
							AuditTrailVariableResources.ERR_CANT_INTERPOLATE_GRADIENT_VARIABLE,
							auditTrailMessageSpecifier.FullPath)));
				}
				
                // Return the result
                return AuditTrailMessageHelpers.EvaluateValue(auditTrailMessage);
			}

			return new ReportValue(
				new FormulaEvaluationException(
					string.Format(AuditTrailVariableResources.ERR_VARIABLE_NOT_FOUND_FOR_SPECIFIED_TIME_AND_SEARCH_DIRECTION,
					auditTrailMessageSpecifier.FullPath)));
		}

		/// <summary>
		/// Returns true, if this is a gradient message.
		/// </summary>
		/// <param name="auditTrailMessage">The audit trail message.</param>
		/// <returns>True, if it is a gradient message, otherwise false.</returns>
		static private bool IsGradientMessage(AuditTrailMessage auditTrailMessage)
		{
			// A message counts as a gradient only if it has both a duration and a non-empty end
			// value.
			return auditTrailMessage.GradientDuration.HasValue && string.IsNullOrEmpty(auditTrailMessage.GradientEndValue) == false;
		}

		/// <summary>
		/// Interpolates the value for the specified position.
		/// </summary>
		/// <param name="auditTrailMessage">The gradient message.</param>
		/// <param name="retentionTime">The retention time.</param>
		/// <param name="curveParameter">Curve type parameter for interpolation.</param>
		/// <returns>The interpolated value.</returns>
		static private double? GetInterpolatedValue(AuditTrailMessage auditTrailMessage, double retentionTime, double curveParameter)
		{
			if (auditTrailMessage != null)
			{
				if (auditTrailMessage.RetentionTime != null && auditTrailMessage.GradientDuration != null)
				{
					double time1 = auditTrailMessage.RetentionTime.Value;
					// The gradient runs from its start time to its start time plus its duration.
					// For example, a start of 2.0 with a duration of 3.0 spans 2.0 to 5.0.
					double time2 = auditTrailMessage.RetentionTime.Value + auditTrailMessage.GradientDuration.Value;
					double endValue, startValue;

					// Both the start value and the end value must parse with the invariant
					// culture, otherwise the result is null and the caller reports an
					// interpolation error.
					if (AuditTrailMessageHelpers.TryParseNumericValue(auditTrailMessage.GradientEndValue, out endValue))
					{
						if (AuditTrailMessageHelpers.TryParseNumericValue(auditTrailMessage.PropertyValue, out startValue))
						{
							var mivotorCurveInterpolation = new MivotorCurveInterpolation();
							return mivotorCurveInterpolation.Interpolate(curveParameter, time1, time2, retentionTime, startValue, endValue);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Determines the curve parameter value. The curve value is defined at the end of a
		/// gradient with the value "Curve". The last message before the next occurance is taken.
		/// </summary>
		/// <param name="auditTrailMessage">The gradient audit trail message.</param>
		/// <returns>The curve parameter value.</returns>
		private double GetCurveParameter(AuditTrailMessage auditTrailMessage)
		{
			string device = auditTrailMessage.Device;
			string property = auditTrailMessage.PropertyName;
			double? retentionTime = auditTrailMessage.RetentionTime;
			double? gradientDuration = auditTrailMessage.GradientDuration;

			// Without timing information there is nothing to look up, so a linear curve is
			// assumed.
			if ((retentionTime == null) || (gradientDuration == null))
			{
				return LinearCurveValue;
			}

			// Workaround - Phoenix allows to store a gradient with flow segment only. In this case the curve is not in the audit trail
			if (property.ContainsSubName(PropertyFlow))
			{
				return LinearCurveValue;
			}

			// get first message after the retention time of the gradient start message, i.e. the curve type
			AuditTrailMessage firstMessageAfterTime = GetFirstMessageAfterTime(device, PropertyCurve, retentionTime.Value + RetTimeEpsilon);

			// The Curve message is used only if it is itself a gradient message whose value parses
			// as a number. Otherwise the curve is linear.
			if ((firstMessageAfterTime != null) && IsGradientMessage(firstMessageAfterTime))
			{
				// change type to a number between 0 and 10 to control the curve shape. 5 is linear.
				double numericValue;
				if (AuditTrailMessageHelpers.TryParseNumericValue(firstMessageAfterTime.PropertyValue, out numericValue))
				{
					return numericValue;
				}
			}

			return LinearCurveValue;
		}

		/// <summary>
		/// Evaluate the variable arguments, if provided.
		/// </summary>
		/// <param name="arguments">The report function arguments.</param>
		/// <param name="retentionTime">Output: The retention time to be used.</param>
		/// <param name="searchDirection">The search direction to find a matching property. Backward by default.</param>
		private void EvaluateVariableArguments(IReportVariableArguments arguments, ref double retentionTime,
			ref AuditTrailSearchDirection searchDirection)
		{
			// First parameter is optional retention time.
			if (arguments.Count >= 1 && arguments[0].IsNumeric)
			{
				retentionTime = arguments[0].NumericValue;
			}

			// An empty argument means the direction keeps its default of Backward.
			string argument = string.Empty;

			// Can be a string parameter for default, "backward" or "forward" only
			if (arguments.Count == 1 && arguments[0].IsString)
				argument = arguments[0].StringValue.ToLower();
			// In case there are more parameter, the second one contains the string with search direction
			else if (arguments.Count == 2)
			{
				// With two arguments the second one must be the direction string, and the error
				// refers to argument index 1.
				if (!arguments[1].IsString)
				{
					throw ReportUtilities.StringExpectedException(1);
				}

				argument = arguments[1].StringValue.ToLower();
			}
			else if (arguments.Count > 2)
			{
				// More than two arguments are rejected before the direction is parsed.
				throw new FormulaParameterException(AuditTrailVariableResources.ERR_INVALID_AUDIT_PARAMETER_COUNT);
			}

			if (!string.IsNullOrEmpty(argument) && ChoiceHelper.TryParse(argument, out searchDirection) == false)
			{
				throw ReportUtilities.InvalidParameterValueException(argument);
			}
		}

		/// <summary>
		/// Gets the last audit trail message prior the specified time for the specified device and property.
		/// </summary>
		/// <param name="device">The requested device.</param>
		/// <param name="property">The requested property.</param>
		/// <param name="time">The specified time.</param>
		/// <returns>The matching audit trail message.</returns>
		private AuditTrailMessage GetLastMessagePriorTime(string device, string property, double time)
		{
			AuditTrailMessage value = null;

			// Messages are assumed to be in time order: the scan stops at the first timed message
			// later than the requested time. Messages without a time never stop the scan and can
			// still match.
			foreach (AuditTrailMessage auditTrailMessage in AuditTrail.Messages)
			{
				if (auditTrailMessage.Category.IsAnyCommandOrLog() && auditTrailMessage.Device != null &&
					auditTrailMessage.PropertyName != null && !auditTrailMessage.IsOverlapped)
				{
					if (auditTrailMessage.RetentionTime != null)
					{
						if (auditTrailMessage.RetentionTime.Value > time)
						{
							break;
						}
					}

					if (auditTrailMessage.Device.Equals(device, StringComparison.InvariantCultureIgnoreCase) &&
						auditTrailMessage.PropertyName.Equals(property, StringComparison.InvariantCultureIgnoreCase))
					{
						// Each later match overwrites the previous one, so the last matching
						// message at or before the time wins.
						value = auditTrailMessage;
					}
				}
			}

			return value;
		}


		/// <summary>
		/// Gets the first audit trail message after the specified time for the specified device and property.
		/// </summary>
		/// <param name="device">The requested device.</param>
		/// <param name="property">The requested property.</param>
		/// <param name="time">The specified time.</param>
		/// <returns>The matching audit trail message.</returns>
		private AuditTrailMessage GetFirstMessageAfterTime(string device, string property, double time)
		{
			AuditTrailMessage value = null;

			// The list is scanned from its end, and the scan stops at the first timed message
			// earlier than the requested time. The last assignment is therefore the earliest
			// matching message at or after the time.
			for (int index = AuditTrail.Messages.Count - 1; index >= 0; index--)
			{
				AuditTrailMessage auditTrailMessage = AuditTrail.Messages[index];
				// This search accepts a different set of categories from the backward search:
				// repeated commands and event-triggered commands count here as well.
				if (auditTrailMessage.Category.IsAnyCommand() ||
					auditTrailMessage.Category == AuditTrailMessageCategory.RepeatedDeviceCommand ||
					auditTrailMessage.Category == AuditTrailMessageCategory.DeviceCommandToApplyIfEventOccurs)
				{
					if (!auditTrailMessage.IsOverlapped && auditTrailMessage.Device != null && auditTrailMessage.PropertyName != null)
					{
						if (auditTrailMessage.RetentionTime != null)
						{
							if (auditTrailMessage.RetentionTime.Value < time)
							{
								break;
							}
						}

						if (auditTrailMessage.Device.Equals(device, StringComparison.InvariantCultureIgnoreCase) &&
							auditTrailMessage.PropertyName.Equals(property, StringComparison.InvariantCultureIgnoreCase))
						{
							value = auditTrailMessage;
						}
					}
				}
			}

			return value;
		}
		#endregion
	}
	#endregion
}
