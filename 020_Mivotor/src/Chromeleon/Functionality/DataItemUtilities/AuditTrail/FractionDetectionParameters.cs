/*
 * Builds a fixed set of fraction-detection settings for one detection channel from a sequence of
 * audit trail messages. The constructor keeps only the messages whose Device ends with the given
 * channel. It passes each of them to ParseMessageAndSetValue, which matches the message's
 * PropertyName against the constant names and stores the parsed value in the matching property.
 * All setters are private, so nothing changes once the constructor returns. Properties typed
 * double? stay null when no usable message was seen, and the plain double ones stay 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
	public class FractionDetectionParameters
	{
		#region Const Propertynames

		/// <summary>
		/// This is NOT the True/Diode-Array instrument  channel Name as coded in AuditTrail. This is the display (plot)
		/// name, changeable by user thru static plot edit dialog under "Channel name". System issuing the AT
		/// record is FracCol, using the passed (External)PlotAuxData.
		/// </summary>
		private const string PropertyName = "Name";

		/// <summary>
		/// Each name is compared case-insensitively with AuditTrailMessage.PropertyName in
		/// ParseMessageAndSetValue. A message whose property name is not listed here is ignored.
		/// </summary>
		private const string PropertyPeakStartThreshold = "PeakStartThreshold";
		private const string PropertyPeakStartSlope = "PeakStartSlope";
		private const string PropertyPeakStartTrueTime = "PeakStartTrueTime";
		private const string PropertyPeakEndThreshold = "PeakEndThreshold";
		private const string PropertyPeakEndSlope = "PeakEndSlope";
		private const string PropertyPeakEndTrueTime = "PeakEndTrueTime";
		private const string PropertyDerivStep = "DerivStep";
		private const string PropertyThresholdNoPeakEnd = "ThresholdNoPeakEnd";
		private const string PropertyThresholdDoNotResolve = "ThresholdDoNotResolve";
		private const string PropertyPeakMaxSlope = "PeakMaxSlope";
		private const string PropertyPeakMaxTrueTime = "PeakMaxTrueTime";
		private const string PropertyPeakStartCurve = "PeakStartCurve";
		private const string PropertyPeakEndCurve = "PeakEndCurve";
		private const string PropertyBaselineDrift = "BaselineDrift";
		private const string PropertyBaselineOffset = "BaselineOffset";

		#endregion

		/// <summary>
		/// messages and detectionChannel must not be null, and every message needs a non-null
		/// Device, otherwise the Where or EndsWith call throws.
		/// </summary>
		public FractionDetectionParameters(string detectionChannel, IEnumerable<AuditTrailMessage> messages)
		{
			DetectionChannel = detectionChannel;

			// Suffix match that ignores case. A Device "Det.CH1" matches detectionChannel "ch1".
			// For detectionChannel "1", both "Det.CH1" and "Det.CH11" match, since only the end of
			// the string is checked.
			foreach(var message in messages.Where(item => item.Device.EndsWith(detectionChannel, StringComparison.InvariantCultureIgnoreCase)))
			{
				ParseMessageAndSetValue(message);
			}
		}

		/// <summary>
		/// Handles one message. Messages are applied in sequence order, so when several set the
		/// same property, the last one whose value parses wins. A value that fails to parse keeps
		/// the earlier value (or null or 0) in place.
		/// </summary>
		private void ParseMessageAndSetValue(AuditTrailMessage message)
		{
			// The plot name is copied as text without parsing, so any later Name message replaces
			// it.
			if(string.Equals(message.PropertyName, PropertyName, StringComparison.InvariantCultureIgnoreCase))
			{
				ChannelName = message.PropertyValue;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakStartThreshold, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakStartThreshold;
				// Every numeric branch parses the same way, with the invariant culture and
				// NumberStyles.Any. "." is the decimal separator and "," a group separator, so
				// "1,000.5" gives 1000.5, "1.5e-3" gives 0.0015 and "(2)" gives -2 whatever the
				// user's locale.
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakStartThreshold))
					PeakStartThreshold = peakStartThreshold;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakStartSlope, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakStartSlope;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakStartSlope))
					PeakStartSlope = peakStartSlope;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakStartTrueTime, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakStartTrueTime;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakStartTrueTime))
					PeakStartTrueTime = peakStartTrueTime;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakEndThreshold, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakEndThreshold;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakEndThreshold))
					PeakEndThreshold = peakEndThreshold;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakEndSlope, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakEndSlope;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakEndSlope))
					PeakEndSlope = peakEndSlope;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakEndTrueTime, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakEndTrueTime;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakEndTrueTime))
					PeakEndTrueTime = peakEndTrueTime;
			}
			else if(string.Equals(message.PropertyName, PropertyDerivStep, StringComparison.InvariantCultureIgnoreCase))
			{
				double derivStep;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out derivStep))
					DerivStep = derivStep;
			}
			else if(string.Equals(message.PropertyName, PropertyThresholdNoPeakEnd, StringComparison.InvariantCultureIgnoreCase))
			{
				double thresholdNoPeakEnd;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out thresholdNoPeakEnd))
					ThresholdNoPeakEnd = thresholdNoPeakEnd;
			}
			else if(string.Equals(message.PropertyName, PropertyThresholdDoNotResolve, StringComparison.InvariantCultureIgnoreCase))
			{
				double thresholdDoNotResolve;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out thresholdDoNotResolve))
					ThresholdDoNotResolve = thresholdDoNotResolve;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakMaxSlope, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakMaxSlope;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakMaxSlope))
					PeakMaxSlope = peakMaxSlope;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakMaxTrueTime, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakMaxTrueTime;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakMaxTrueTime))
					PeakMaxTrueTime = peakMaxTrueTime;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakStartCurve, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakStartCurve;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakStartCurve))
					PeakStartCurve = peakStartCurve;
			}
			else if(string.Equals(message.PropertyName, PropertyPeakEndCurve, StringComparison.InvariantCultureIgnoreCase))
			{
				double peakEndCurve;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out peakEndCurve))
					PeakEndCurve = peakEndCurve;
			}
			else if(string.Equals(message.PropertyName, PropertyBaselineDrift, StringComparison.InvariantCultureIgnoreCase))
			{
				double baselineDrift;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out baselineDrift))
					BaselineDrift = baselineDrift;
			}
			else if(string.Equals(message.PropertyName, PropertyBaselineOffset, StringComparison.InvariantCultureIgnoreCase))
			{
				double baselineOffset;
				if(double.TryParse(message.PropertyValue, NumberStyles.Any, CultureInfo.InvariantCulture, out baselineOffset))
					BaselineOffset = baselineOffset;
			}
		}

		/// <summary>
		/// The suffix used for filtering, kept exactly as passed, even when no message matched it.
		/// </summary>
		public string DetectionChannel { get; private set; }

		/// <summary>
		/// This is the plot name currently set in Chromeleon eWorkflow.
		/// </summary>
		public string ChannelName { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakStartSlope { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakStartCurve { get; private set; }

		/// <summary>
		/// Unlike the nullable properties, this stays 0 when no message sets it or its value fails
		/// to parse, so a missing value looks the same as a real 0.
		/// </summary>
		public double PeakStartTrueTime { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakStartThreshold { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakMaxSlope { get; private set; }

		/// <summary>
		/// Defaults to 0 when missing or unparsable, the same as PeakStartTrueTime.
		/// </summary>
		public double PeakMaxTrueTime { get; private set; }
		
		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakEndSlope { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakEndThreshold { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? PeakEndCurve { get; private set; }

		/// <summary>
		/// Also 0 when missing or unparsable.
		/// </summary>
		public double PeakEndTrueTime { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? ThresholdNoPeakEnd { get; private set; }

		/// <summary>
		/// A plain double, so a drift that was never reported reads as 0 rather than null.
		/// </summary>
		public double BaselineDrift { get; private set; }

		/// <summary>
		/// Same 0 default as BaselineDrift when missing or unparsable.
		/// </summary>
		public double BaselineOffset { get; private set; }

		/// <summary>
		/// MWJobFrac treats "nan" (value wasn't availabe) as "matches all".
		/// </summary>
		public double? ThresholdDoNotResolve { get; private set; }

		/// <summary>
		/// Defaults to 0 when no DerivStep message parses, so callers cannot tell a missing step
		/// from a step of 0.
		/// </summary>
		public double DerivStep { get; private set; }
	}
}
