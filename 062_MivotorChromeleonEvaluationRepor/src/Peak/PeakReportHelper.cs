using Mivotor.Chromeleon.Data;
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Common.Plotting;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	/// <summary>
	/// A class to help out peak calibration-related report variables.
	/// </summary>
	public static class PeakReportHelper
	{
		#region Concentration Tolerance

		/// <summary>
		/// Gets the tolerance percent and validates them.
		/// </summary>
		/// <param name="peak">The peak.</param>
		/// <param name="amountTolerancePercent">The outputted amount tolerance percent.</param>
		/// <param name="errText">The display error if the tolerance was invalid.</param>
		/// <returns>Whether the level tolerance was succesfully and validly gotten.</returns>
		internal static bool TryGetLevelTolerance(IPeak peak, out double amountTolerancePercent, out string errText)
		{
			// Zero is the value seen by callers on every false return, so a failed lookup never
			// leaves a stale tolerance behind.
			amountTolerancePercent = 0;
			if (peak == null) { errText = PeakVariableResources.ERR_NO_PEAK; return false; }

			var component = peak.AssignedComponent;

			//check if peak was identified
			if (component == null) { errText = PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED; return false; }

			//check if the injection has a level
			var injection = peak.Chromatogram.Injection;
			// The peak's own injection supplies the level name; a null injection surfaces as
			// ERR_NO_INJECTION from the overload below.
			return TryGetLevelTolerance(injection, component, out amountTolerancePercent, out errText);
		}

		private static bool TryGetLevelTolerance(IInjection injection, IComponent component, out double amountTolerancePercent, out string errText)
		{
			amountTolerancePercent = 0;
			if (injection == null) { errText = PeakVariableResources.ERR_NO_INJECTION; return false; }

			// A level name that is null or empty counts as "not assigned" and stops the lookup
			// before the component is consulted.
			var levelName = injection.ConcentrationLevel.Value;
			if (String.IsNullOrEmpty(levelName)) { errText = PeakVariableResources.ERR_INJECTION_LEVEL_IS_NOT_ASSIGNED; return false; }

			return TryGetLevelTolerance(component, levelName, out amountTolerancePercent, out errText);
		}

		/// <summary>
		/// Given a component and a levelName, it checks if the levelName is a valid level for the component.
		/// If so the level's tolerance is assigned to amountTolerancePercent and true is returned
		/// If not false is returned and errText holds the specific error.
		/// </summary>
		/// <param name="component">The component to get the tolerance for.</param>
		/// <param name="levelName">The level to get the tolerance for.</param>
		/// <param name="amountTolerancePercent">Tolerance percent</param>
		/// <param name="errText">The error text if tolerance was not returned.</param>
		internal static bool TryGetLevelTolerance(IComponent component, string levelName, out double amountTolerancePercent, out string errText)
		{
			amountTolerancePercent = 0;
			errText = String.Empty;

			if (component == null) { errText = PeakVariableResources.ERR_NO_COMPONENT; return false; }

			if (String.IsNullOrEmpty(levelName)) { errText = PeakVariableResources.ERR_NO_LEVEL_NAME; return false; }

			//see if component has concentration tolerance
			ICustomFieldValue toleranceField;
			// A component without a tolerance for this level returns false with an empty errText,
			// which the public response-range method turns into a null result rather than an
			// exception.
			if (!(component.ConcentrationTolerances.TryGetByShortName(levelName, out toleranceField))) { return false; }

			//view to numeric object and then get value
			var numericToleranceField = toleranceField.Value as INumericValue;
			// A tolerance field whose value is empty also returns false with an empty errText, so
			// it is treated the same as having no tolerance.
			if (numericToleranceField.Value == null) { return false; }
			amountTolerancePercent = (double)numericToleranceField.Value;
			return true;
		}

		/// <summary>
		/// Given the component with tolerance and the specific level, calculates the expected amount range.
		/// </summary>
		/// <param name="component">The component with tolerance.</param>
		/// <param name="amountTolerancePercent">The tolerance percent.</param>
		/// <param name="levelName">The level to get the expected amount range for.</param>
		/// <returns>The expected amount range.</returns>
		internal static Range GetLevelToleranceExpectedAmountRange(IComponent component, double amountTolerancePercent, string levelName)
		{
			var amount = PeakReportObject.GetExpectedAmount(component, levelName);
			return GetLevelToleranceExpectedAmountRange(amount, amountTolerancePercent);
		}

		/// <summary>
		/// Given an amount and the tolerance, gets the expected amount range.
		/// </summary>
		/// <param name="amount">The amount.</param>
		/// <param name="amountTolerancePercent">The tolerance percent.</param>
		/// <returns>The expected amount range.</returns>
		internal static Range GetLevelToleranceExpectedAmountRange(double amount, double amountTolerancePercent)
		{
			// The tolerance is symmetric around the amount, e.g. amount 50 at 10 % gives 5, so the
			// range is 45 to 55.
			var toleranceAmount = amount * amountTolerancePercent / 100;
			var expectedFrom = amount - toleranceAmount;
			var expectedTo = amount + toleranceAmount;
			return new Range(expectedFrom, expectedTo);
		}

		/// <summary>
		/// Gets the expected response range.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">calibration</exception>
		/// <exception cref="System.InvalidOperationException"></exception>
		/// <param name="calibration">The calibration.</param>
		/// <param name="expectedAmount">The expected amount.</param>
		/// <returns>The expected response.</returns>
		internal static Range GetLevelToleranceExpectedResponseRange(CalibrationResult calibration,
			Range expectedAmount)
		{
			if (calibration == null) { throw new ArgumentNullException(nameof(calibration)); }
			if (!calibration.IsSuccess)
			{
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
					PeakVariableResources.ERR_FAILED_CALIBRATION, calibration.ErrorMessage));
			}

			var expectedResponseFrom = calibration.EvaluateResponse(expectedAmount.Minimum);
			// Only the lower bound is cleared: a NaN response at the low amount becomes 0, while a
			// NaN at the upper amount is passed through unchanged.
			if (Double.IsNaN(expectedResponseFrom)) { expectedResponseFrom = 0; }
			var expectedResponseTo = calibration.EvaluateResponse(expectedAmount.Maximum);
			var expectedResponse = new Range(expectedResponseFrom, expectedResponseTo);
			return expectedResponse;
		}

		/// <summary>
		/// Given a calibrationPointInjection, a component with concentration tolerance, and a calibration, gets the expected response range.
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// calibrationPointInjection
		/// or
		/// component
		/// or
		/// calibration
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// </exception>
		/// <param name="calibrationPointInjection">The calibration point injection.</param>
		/// <param name="component">The component.</param>
		/// <param name="calibration">The calibration.</param>
		/// <returns>The response range.</returns>
		public static Range? GetLevelToleranceExpectedResponseRange(IInjection calibrationPointInjection,
			IComponent component, CalibrationResult calibration)
		{
			if (calibrationPointInjection == null) { throw new ArgumentNullException(nameof(calibrationPointInjection)); }
			if (component == null) { throw new ArgumentNullException(nameof(component)); }
			if (calibration == null) { throw new ArgumentNullException(nameof(calibration)); }
			if (!calibration.IsSuccess)
			{
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
					PeakVariableResources.ERR_FAILED_CALIBRATION, calibration.ErrorMessage));
			}

			double amountTolerancePercent;
			string errText;
			// An empty errText here means only that no tolerance is defined for this level, which
			// yields null; any named error becomes an exception.
			if (!TryGetLevelTolerance(calibrationPointInjection, component, out amountTolerancePercent, out errText))
			{
				if (!String.IsNullOrEmpty(errText)) { throw new InvalidOperationException(errText); }
				return null;
			}

			// The level name is read again because the tolerance lookup does not hand it back.
			var levelName = calibrationPointInjection.ConcentrationLevel.Value;
			if (String.IsNullOrEmpty(levelName))
			{
				throw new InvalidOperationException(PeakVariableResources.ERR_INJECTION_LEVEL_IS_NOT_ASSIGNED);
			}

			var expectedAmount = GetLevelToleranceExpectedAmountRange(component, amountTolerancePercent, levelName);
			return GetLevelToleranceExpectedResponseRange(calibration, expectedAmount);
		}

		#endregion Concentration Tolerance

		#region Calibration Point

		/// <summary>
		/// Gets the calibration point that represents the specific injection.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <param name="calibration">The calibration.</param>
		/// <returns>The calibration point that represents the injection.</returns>
		internal static ICalibrationPoint GetCalibrationPoint(IInjection injection, CalibrationResult calibration)
		{
			if (injection == null) { throw new ArgumentNullException(nameof(injection)); }
			if (calibration == null) { throw new ArgumentNullException(nameof(calibration)); }

			if (!calibration.IsSuccess)
			{
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
					PeakVariableResources.ERR_FAILED_CALIBRATION, calibration.ErrorMessage));
			}

			var calibratedComponent = calibration.CalibratedComponent;
			if (calibratedComponent == null)
			{
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_CALIBRATED_COMPONENT);
			}

			// Points that validation actually used are searched first, so an injection that took
			// part in the fit maps to the point that was used.
			var validation = calibration.GetValidation(injection.Sequence.Injections);
			var calibrationPoint = GetCalibrationPoint(injection, validation.UsedPoints);

			if (calibrationPoint != null)
			{
				return calibrationPoint;
			}

			// In level mode the group points marked UseAlways are searched next, so the injection
			// maps to a direct point and not to an averaged level point.
			if (calibration.UsedPointSet == CalibrationPointSet.Levels)
			{
				//do not use Average Repetitions Across Levels points, but rather only search for matching direct points
				var searchCalibrationPoints = calibration.GroupPoints
					.Where(point => point.State == CalibrationPointState.UseAlways).ToList();

				calibrationPoint = GetCalibrationPoint(injection, searchCalibrationPoints);
				if (calibrationPoint != null)
				{
					return calibrationPoint;
				}
			}

			// The calibration's used points are the last resort; null is returned when no point's
			// source is this injection.
			calibrationPoint = GetCalibrationPoint(injection, calibration.UsedPoints);

			return calibrationPoint;
		}

		private static ICalibrationPoint GetCalibrationPoint(IInjection injection, IList<ICalibrationPoint> points)
		{
			if (injection == null) { throw new ArgumentNullException(nameof(injection)); }

			if (points == null) { throw new ArgumentNullException(nameof(points)); }

			ICalibrationPoint calibrationPoint = null;
			foreach (var point in points)
			{
				var pointSource = GetCalibrationSourcePoint(point);
				// Reference equality: only the same injection object matches, not an equal copy.
				if (pointSource != null && pointSource.Injection == injection)
				{
					calibrationPoint = point;
					// The first match wins, so the order of the list decides between duplicates.
					break;
				}
			}
			return calibrationPoint;
		}

		/// <summary>
		/// Gets the calibration source point of a calibration point.
		/// </summary>
		/// <param name="calibrationPoint">The calibration point.</param>
		/// <returns>
		/// The calibration source point of a calibration point or
		/// <c>null</c> if it can't be retrieved.
		/// </returns>
		[CanBeNull]
		public static CalibrationSourcePoint GetCalibrationSourcePoint(ICalibrationPoint calibrationPoint)
		{
			var directPoint = calibrationPoint as DirectCalibrationPoint;

			if (directPoint == null)
			{
				var groupPoint = calibrationPoint as GroupCalibrationPoint;

				if (groupPoint != null)
				{
					// A group point is represented by its first member's source, so it matches
					// only the injection of that first member.
					directPoint = groupPoint.Points[0];
				}
				else
				{
					var levelPoint = calibrationPoint as LevelCalibrationPoint;
					if (levelPoint != null)
					{
						// A level point is expected to hold group points; its first group's first
						// direct point gives the source.
						groupPoint = levelPoint.Points[0] as GroupCalibrationPoint;
						directPoint = groupPoint.Points[0];
					}
				}
			}

			if (directPoint == null)
			{
				return null;
			}

			return directPoint.Source;
		}

		#endregion Calibration Point
	}
}
