/*
 * Helper functions for chromatograms resolve the blank-run injection and signal from a processing
 * method's subtraction mode, format retention times, signal values and slopes with units taken
 * from a serialization target's conditions, shift data points in time, read the delay time and
 * build Channel objects from signal metadata. The GetBlankRunSignal overloads chain together. The
 * processing-method overload picks the blank injection. The injection overload then compares
 * inject times and fetches the signal on the chromatogram's channel through the private
 * GetChannel. The three condition id constants are shared by the formatting methods, and the time
 * unit id is read by both the retention-time and the slope formatter.
 */
#region Using directives
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
#endregion

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	public static class ChromatogramHelper
	{
		/// <summary>
		/// Condition ids looked up in a target's Conditions; values are read with 'as string', so a
		/// missing or non-string value counts as absent.
		/// </summary>
		internal const string RetentionTimeFormatConditionId = "Chm_RT_Format";
		internal const string RetentionTimeUnitConditionId = "Chm_RT_Unit";
		internal const string SignalUnitConditionId = "Chm_Signal_Unit";

		/// <summary>
		/// Returns the first element that is an IInjection with an inject time equal to
		/// searchedInjectTime; a null enumerable, elements of other types and injections without an
		/// inject time never match, and null is returned.
		/// </summary>
		internal static IInjection GetInjectionWithInjectTime(IEnumerable injections, DateTimeOffset searchedInjectTime)
		{
			if (injections != null)
			{
				foreach (IInjection injection in injections.OfType<IInjection>())
				{
					DateTimeOffset? injectTime = injection.InjectTime.Value;
					if (injectTime.HasValue && injectTime.Value == searchedInjectTime)
					{
						return injection;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the injection that is a blank run injection or null if it does not exist.
		/// </summary>
		public static IInjection GetBlankRunInjection(this IChromatogram chromatogram, IProcessingMethod processingMethod)
		{
			var injection = default(IInjection);
			// A null processing method counts as mode None, so nothing is resolved and null is
			// returned without reading the chromatogram at all.
			BlankRunSubtractionMode subtractionMode = processingMethod?.BlankRunSubtraction.SubtractionMode ?? BlankRunSubtractionMode.None;
			if (subtractionMode != BlankRunSubtractionMode.None)
			{
				// Blank-run subtraction is refused for a chromatogram with frozen results before
				// any injection is looked up.
				if (chromatogram.HasFrozenResults)
				{
					throw new InvalidOperationException(Resources.ErrorFrozenChromatogramNotAllowed);
				}

				switch (subtractionMode)
				{
					case BlankRunSubtractionMode.SubtractFixedInjection:
						injection = processingMethod.BlankRunSubtraction.FixedInjection;
						break;
					case BlankRunSubtractionMode.SubtractRecentInjection:
						// Either branch may yield null, which is returned as is here, whereas the
						// GetBlankRunSignal overloads throw for a null blank injection.
						injection = chromatogram.Injection.GetRecentBlankRunInjection();
						break;
					default:
						throw EnumHelper.NotSupportedEnumerationValueException(subtractionMode);
					}
			}

			return injection;
		}

		/// <summary>
		/// Gets the signal for the blank run or null if no blank run subtraction will be performed by the processing method.
		/// </summary>
		public static ISignal GetBlankRunSignal(
			IChromatogram chromatogram,
			IProcessingMethod processingMethod)
		{
			// Unlike GetBlankRunInjection, a null chromatogram is rejected here even when no
			// subtraction applies.
			if(chromatogram == null)
			{
				throw new ArgumentNullException(nameof(chromatogram));
			}
			var subtractionMode = processingMethod?.BlankRunSubtraction.SubtractionMode ?? BlankRunSubtractionMode.None;
			var signal = default(ISignal);
			if (subtractionMode != BlankRunSubtractionMode.None)
			{
				if (chromatogram.HasFrozenResults)
				{
					throw new InvalidOperationException(Resources.ErrorFrozenChromatogramNotAllowed);
				}

				IInjection blankRunInjection;
				switch (subtractionMode)
				{
					case BlankRunSubtractionMode.SubtractFixedInjection:
						blankRunInjection = processingMethod.BlankRunSubtraction.FixedInjection;
						break;
					case BlankRunSubtractionMode.SubtractRecentInjection:
						blankRunInjection = chromatogram.Injection.GetRecentBlankRunInjection();
						break;
					default:
						throw EnumHelper.NotSupportedEnumerationValueException(subtractionMode);
					}

				// The chosen injection, possibly null, is passed on; that overload throws if it is
				// null or if it yields no signal.
				signal = GetBlankRunSignal(chromatogram, blankRunInjection);
			}

			return signal;
		}

		/// <summary>
		/// Gets the signal for the blank run.
		/// </summary>
		public static ISignal GetBlankRunSignal(IChromatogram chromatogram, IInjection blankRunInjection)
		{
			var signal = default(ISignal);
			if (blankRunInjection == null)
			{
				throw new InvalidOperationException(Resources.ErrorMissingBlankRunInjection);
			}

			var injection = chromatogram.Injection;
			// When the blank injection has the same inject time as the chromatogram's own
			// injection, nothing is subtracted and null is returned without error.
			if (!blankRunInjection.InjectTime.Value.Equals(injection.InjectTime.Value))
			{
				DateTimeOffset? timeOfSingleInjection = injection.GetTimeOfSingleInjectionLockOrNull();

				// The blank run only counts if it was injected before the single-injection lock
				// time, which may be null; otherwise signal stays null and the check below throws.
				if (blankRunInjection.IsInjectedBefore(timeOfSingleInjection))
				{
					IChannel channel = GetChannel(chromatogram);
					// The signal is read from the blank injection on the channel of the
					// chromatogram being evaluated, so both refer to the same channel.
					signal = InjectionExtensions.TryGetSignal(blankRunInjection, channel);
				}

				if (signal == null)
				{
					throw new InvalidOperationException(Resources.ErrorMissingSignalOfBlankRunInjection);
				}
			}

			return signal;
		}

		/// <summary>
		/// Gets the channel of the chromatogram.
		/// </summary>
		private static IChannel GetChannel(IChromatogram chromatogram)
		{
			IChannel channel;

			// An evaluation Chromatogram already holds its channel on its model; any other
			// IChromatogram is resolved through ChannelHelpers.
			var evaluationChromatogram = chromatogram as Chromatogram;
			if (evaluationChromatogram == null)
			{
				channel = ChannelHelpers.GetChannel(chromatogram);
			}
			else
			{
				channel = evaluationChromatogram.Model.Channel;
			}
			return channel;
		}

		#region Diagnostics

		/// <summary>
		/// Compiled only in DEBUG builds; in other builds the call and the evaluation of its
		/// arguments are removed.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal static void DebugAssertSignalXCoordinate(this IDataPointList points, double x)
		{
			points.IndexAtOrBefore(x);
		}

		#endregion

		#region Formatting

		internal static void Write(this ICmFormattedSerializationTarget target, string displayName, string description, double value)
		{
			// The value uses the current culture's default number format and is written with an
			// empty string as the third argument.
			string valueString = value.ToString(CultureInfo.CurrentCulture);
			target.WriteProperty(displayName, description, string.Empty, valueString);
		}

		internal static string ToRetentionTimeString(this ICmFormattedSerializationTarget target, double time)
		{
			// Falls back to five decimals when no format is set; e.g. time 2.5 with unit 'min'
			// gives '2.50000 min', with the current culture's decimal separator.
			string format = (target.Conditions.GetDefinedValue(RetentionTimeFormatConditionId) as string) ?? "F5";
			string unit = target.Conditions.GetDefinedValue(RetentionTimeUnitConditionId) as string;
			string formattedTime = time.ToString(format, CultureInfo.CurrentCulture);
			if (!string.IsNullOrEmpty(unit))
			{
				return string.Format(CultureInfo.CurrentCulture, "{0} {1}", formattedTime, unit);
				}
			return formattedTime;
		}

		public static string ToSignalValueString(this ICmFormattedSerializationTarget target, double value)
		{
			string signalUnit = target.Conditions.GetDefinedValue(SignalUnitConditionId) as string;
			if (!string.IsNullOrEmpty(signalUnit))
			{
				// The value uses the default numeric format of the current culture, not the
				// retention-time format.
				return string.Format(CultureInfo.CurrentCulture, "{0} {1}", value, signalUnit);
			}
			return value.ToString(CultureInfo.CurrentCulture);
		}

		public static string ToSlopeValueString(this ICmFormattedSerializationTarget target, double value)
		{
			string signalUnit = target.Conditions.GetDefinedValue(SignalUnitConditionId) as string;
			string timeUnit = target.Conditions.GetDefinedValue(RetentionTimeUnitConditionId) as string;
			// Both units must be set; with only one the bare number is returned. E.g. 0.25 with
			// signal unit 'mV' and time unit 'min' gives '0.25 mV/min'.
			if (!string.IsNullOrEmpty(signalUnit) && !string.IsNullOrEmpty(timeUnit))
			{
				return string.Format(CultureInfo.CurrentCulture, "{0} {1}/{2}", value, signalUnit, timeUnit);
			}
			return value.ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Gets retention time format string with a 'F{0}' pattern, e.g. "F4".
		/// </summary>
		internal static string GetPreferredRetentionTimeFormat(this double stepMin)
		{
			// Decimals needed to resolve one step, clamped to 3 through 10: stepMin 0.0005 gives
			// 3.3, ceiling 4, 'F4'; stepMin 0.1 gives 1, raised to 3, 'F3'; stepMin 0 gives
			// infinity, capped at 10, 'F10'.
			var num = Math.Ceiling(-Math.Log10(stepMin));
			var decimalPlaces = (int)Math.Min(Math.Max(3, num), 10);
			return string.Format("F{0}", decimalPlaces);
		}

		#endregion

		#region Object functionality

		public static DataPoint? AddTimeOffset(DataPoint? dp, double offset)
		{
			if (dp.HasValue)
			{
				DataPoint dp1 = dp.Value;
				// Only X, the time, is shifted and Y is copied; a null input stays null.
				return new DataPoint(dp1.X + offset, dp.Value.Y);
			}
			else
			{
				return null;
			}
		}

		public static DataPoint AddTimeOffset(DataPoint dp, double offset)
		{
			return new DataPoint(dp.X + offset, dp.Y);
		}

		#endregion

		public static double GetDelayTime(this IChromatogram chromatogram)
		{
			double delayTime = 0;
			if (chromatogram != null)
			{
				// The delay time is 0 for a null chromatogram or when its signal reader is not a
				// ChromatogramSignalReader.
				if (chromatogram.SignalReader is ChromatogramSignalReader reader)
				{
					delayTime = reader.DelayTime;
				}
			}
			return delayTime;
		}

		[System.Diagnostics.Conditional("DEBUG")]
		internal static void DebugAssertValid(Action validationAction)
		{
			try
			{
				validationAction();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes an enumerable of data as a serialized list with the given id to the given target.
		/// </summary>
		/// <remarks>
		/// This includes the copying of all data from the enumerable which may impact performance or memory consumption.
		/// Because of those potential side effects, this method may be misleading.
		/// Please use a proper mechanism to write an object that implements IEnumerable.
		/// </remarks>
		internal static void WriteEnumerable<T>(this ICmSerializationTarget target, string id, IEnumerable<T> enumerable)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}
			if (string.IsNullOrEmpty(id))
			{
				throw new ArgumentException("id must not be null or empty");
			}
			if (enumerable == null)
			{
				throw new ArgumentNullException(nameof(enumerable));
			}
			// ToList runs the sequence once here, so a deferred sequence is evaluated and any
			// exception from it surfaces from this call.
			target.WriteObject(id, enumerable.ToList());
		}

		/// <summary>
		/// Determines whether the channel is current relative to its traces used for export with given processing method and injection.
		/// </summary>
		internal static bool IsCurrentChannel(IProcessingMethod processingMethod, IInjection injection, IChannel channel)
		{
			var componentCopiedId = channel.ComponentCopiedId;
			if (componentCopiedId == null)
			{
				//The channel is not associated with a component, nothing can be traced.
				return true;
			}
			if (injection.IsFixedCalibrationInjection())
			{
				//The calibration part of report injections is always up to date.
				return true;
			}
			// A missing component, a channel without TraceId, or a TraceId absent from the
			// component's recomputed mass traces all fall through to false.
			IComponent component = processingMethod.Components.FirstOrDefault(c => c.CopiedId == componentCopiedId.Value);
			if (component != null)
			{
				var traceId = channel.TraceId;
				if (traceId != null)
				{
					var traceChannel = ComponentTraces.CreateComponentMassTraces(component).Channels.FirstOrDefault(c => c.TraceId == traceId.Value);
					if(traceChannel != null)
					{
						//Same traces are present in the processing method.
						//This includes the case that the channel used m/z = NaN traces which never are version controlled
						return (MSSignalParametersMatcher.IsEqual(traceChannel.MSSignalExtractionParameters, channel.MSSignalExtractionParameters) &&  MSSignalParametersMatcher.SmoothEquals(traceChannel.SmoothingParameters, channel.SmoothingParameters));
					}
				}
			}
			//channel is not a current channel
			return false;
		}

		internal static Channel GetChannel(this ISignal signal, IDataItem nameProvider)
		{
			// A null signal is treated like missing metadata, so the name provider or a default
			// Channel is used.
			ISignalMetadata metadata = null;
			if (signal != null)
			{
				metadata = signal.Metadata;
			}
			return GetChannel(metadata, nameProvider);
		}

		internal static Channel GetChannel(ISignalMetadata metadata, IDataItem nameProvider)
		{
			if (metadata != null)
			{
				SignalExtractionParameters signalParameters = null;
				var msSignalExtractionParameters = metadata.MSSignalExtractionParameters;
				var smoothingParameters = metadata.SmoothingParameters;
				// SignalExtractionParameters stays null unless at least one of the two parameter
				// sets is present.
				if (msSignalExtractionParameters != null || smoothingParameters != null)
				{
					signalParameters = new SignalExtractionParameters
					{
						MSSignalExtractionParameters = msSignalExtractionParameters,
						SmoothingParameters = smoothingParameters,
					};
				}
				var channel = new Channel
				{
					ChannelName = metadata.ChannelName,
					ComponentCopiedId = metadata.ComponentCopiedId,
					TraceId = metadata.TraceId,
					SignalExtractionParameters = signalParameters,
				};
				return channel;
			}

			// Without metadata only a name is available: the channel is named after nameProvider,
			// or is a default Channel when that is null too.
			if (nameProvider != null)
			{
				return new Channel(nameProvider.Name);
			}

			return new Channel();
		}

	}
}
