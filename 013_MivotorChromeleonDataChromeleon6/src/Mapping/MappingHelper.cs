/*
 * Static helpers that move values read through the CM6 COM SDK into CM7 typed values. Before
 * assigning, they widen the target's type (numeric range, string max length, date range, discrete
 * values, null permission) so that the assignment's validation does not reject the value. They
 * also build deterministic Guids by MD5-hashing identifying text or bytes under a lock on one
 * shared hasher. Other helpers convert spectra, retention time steps, time-only dates and names,
 * and walk CM6 sample, sequence and processing method objects, releasing the COM objects they
 * obtain in finally blocks. SetCustomFieldValue is the main dispatch: it picks a setter by CM6
 * column type, and each setter ends in the same widen-then-assign step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.RawData;
using CM6 = CM6SDKLib;
using DateTimeFormatInfo = Mivotor.Chromeleon.Common.DataTypes.DateTimeFormatInfo;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	internal static class MappingHelper
	{
		/// <summary>
		/// Year, day and month of the fixed base date on which CM6 keeps values that carry only a
		/// time of day; CreateTimeRepresentation places every time-only value on it.
		/// </summary>
		internal const int TimeOnlyBaseYear = 1899;
		internal const int TimeOnlyBaseDay = 30;
		internal const int TimeOnlyBaseMonth = 12;
		/// <summary>
		/// Factors for converting between seconds and minutes; for example, 90 seconds times
		/// SecondsToMinutes is 1.5 minutes.
		/// </summary>
		public const double SecondsToMinutes = 1.0 / 60;
		public const double MinutesToSeconds = 60;
		public const double SecondsEpsilon = 0.001;
		/// <summary>
		/// Longest peak name kept by GetCm7PeakIdentificationName; longer names are cut to this
		/// many characters.
		/// </summary>
		public const int MaxPeakIdentificationNameLength = 128;
		/// <summary>
		/// CM6 marks an invalid number with double.MaxValue, so IsInvalid treats it like NaN and
		/// infinity.
		/// </summary>
		private const double InvalidDouble = double.MaxValue;
		/// <summary>
		/// Span of every time of day from 0:00:00.000 to 23:59:59.999 on the base date, so any
		/// value from ExtractTimeRepresentation lies inside it.
		/// </summary>
		internal static readonly IRange<DateTime> TimeOfDayRange = new Range<DateTime>(CreateTimeRepresentation(0, 0, 0, 0), CreateTimeRepresentation(23, 59, 59, 999));
		/// <summary>
		/// One hasher shared by all Guid helpers; each ComputeHash call holds a Monitor lock on it,
		/// so calls from different threads never run on it at the same time.
		/// </summary>
		private static readonly MD5 s_MD5 = new MD5CryptoServiceProvider();

		public static bool IsInvalid(double value)
		{
			return InvalidDouble == value || double.IsNaN(value) || double.IsInfinity(value);
		}

		/// <summary>
		/// Returns 1/value when inverted, otherwise value, and passes null through. An inverted
		/// zero gives infinity, which ConvertNotFiniteValuesToNull turns into null. For example, 4
		/// inverted gives 0.25 and 0 inverted gives null.
		/// </summary>
		public static double? GetReciprocal(this double? value, bool inverted)
		{
			if (value == null)
				return null;

			if (inverted)
				return ConvertNotFiniteValuesToNull(1 / value.Value);
			return ConvertNotFiniteValuesToNull(value.Value);
		}

		/// <summary>
		/// Maps NaN and both infinities to null and leaves every other value unchanged, including
		/// null and double.MaxValue.
		/// </summary>
		public static double? ConvertNotFiniteValuesToNull(double? value)
		{
			return
				value.HasValue && (double.IsInfinity(value.Value) || double.IsNaN(value.Value))
					? null
					: value;
		}

		/// <summary>
		/// Unlike ConvertNotFiniteValuesToNull, this also maps double.MaxValue to null, through
		/// IsInvalid.
		/// </summary>
		public static double? ConvertCm6InvalidDoubleToNull(this double value)
		{
			return IsInvalid(value) ? null : value;
		}

		public static bool ToBool(this int v)
		{
			return v != 0;
		}

		/// <summary>
		/// A null value leaves the current value in place instead of clearing it.
		/// </summary>
		public static void SetIfNotNull(this INumericValue numericValue, double? value)
		{
			if (value != null)
				numericValue.Value = value;
		}

		/// <summary>
		/// For the concrete StringValue the text is written through UncheckedValue rather than the
		/// Value setter; every other implementation goes through Value.
		/// </summary>
		public static void Set(this IStringValue stringValue, string value)
		{
			StringValue stringValueImpl = stringValue as StringValue;
			if (stringValueImpl != null)
			{
				stringValueImpl.UncheckedValue = value;
			}
			else
			{
				stringValue.Value = value;
			}
		}

		/// <summary>
		/// Raises the MaxLength of a TypeString so a longer value fits, and never lowers it. For
		/// example, a 40-character value on a type with MaxLength 32 sets MaxLength to 40 before
		/// storing. Other type kinds and null values are stored without changing the type.
		/// </summary>
		public static void SetAndAdjustMaxLength(this IStringValue stringValue, string value)
		{
			var stringType = stringValue.ChromeleonType as TypeString;
			if (stringType != null)
			{
				if (value != null)
				{
					if (stringType.MaxLength < value.Length)
					{
						stringType.MaxLength = value.Length;
					}
				}
				Set(stringValue, value);
			}
			else
			{
				Set(stringValue, value);
			}
		}

		/// <summary>
		/// Cuts the value to the type's MaxLength instead of widening the type; with MaxLength 10,
		/// a 15-character value keeps its first 10 characters. Without an ITypeString the value is
		/// stored whole.
		/// </summary>
		public static void SetTruncated(this IStringValue stringValue, string value)
		{
			var stringType = stringValue.ChromeleonType as ITypeString;
			if (stringType != null && value != null && value.Length > stringType.MaxLength)
			{
				value = value.Substring(0, stringType.MaxLength);
			}

			Set(stringValue, value);
		}

		public static void SetAndAdjustRange(this INumericValue numericValue, double? value)
		{
			SetAndAdjustRange(numericValue, value, null);
		}

		/// <summary>
		/// A null or invalid value falls back to defaultValue. A non-null result widens the type's
		/// range to include it before assigning; a null result first sets AllowNullValue. For
		/// example, range 0 to 100 and value 150 give a range of 0 to 150, and then 150 is stored.
		/// </summary>
		public static void SetAndAdjustRange(this INumericValue numericValue, double? value, double? defaultValue)
		{
			if (value == null || IsInvalid(value.Value)) {
				value = defaultValue;
			}

			// Direct cast, so the value's type must be a TypeNumeric or an InvalidCastException is
			// thrown; this holds even when the value ends up null.
			var chromeleonType = (TypeNumeric)numericValue.ChromeleonType;

			if (value != null)
			{
				double doubleValue = (double)value;

				var range = (Range<double>)chromeleonType.Range; // NB avoid interface IRange<> as it prevents Update() being called below

				if (range != null && !range.Contains(doubleValue))
				{
					// Only the bound that the value lies beyond moves; the other bound stays where
					// it was.
					var newRange = new Range<double>(Math.Min(doubleValue, range.Minimum), Math.Max(doubleValue, range.Maximum));
					range.Update(newRange, false);
				}

				numericValue.Value = doubleValue;
			}
			else
			{
				if (!chromeleonType.AllowNullValue)
				{
					// NB order maters, must first allow null for verification of Value to happen
					chromeleonType.AllowNullValue = true;
				}

				numericValue.Value = null;
			}
		}

		/// <summary>
		/// Both ends are inclusive, so a value equal to Minimum or Maximum counts as inside.
		/// </summary>
		public static bool Contains(this IRange<double> range, double value)
		{
			return range.Minimum <= value && value <= range.Maximum;
		}

		/// <summary>
		/// Chooses a setter by CM6 column type and casts value and the current field value to that
		/// setter's types. Value must therefore be null or a DateTime, string or number matching
		/// cm6Type. List columns stored as numbers map the text to a discrete value, and Time
		/// columns keep only the time of day on the base date. Any other column type throws a
		/// mapping exception.
		/// </summary>
		public static void SetCustomFieldValue(ICustomFieldValue customFieldValue, object value, CM6.CmUserDefColType cm6Type)
		{
			var iv = customFieldValue.Value;
			switch (cm6Type)
			{
				case CM6.CmUserDefColType.cmUserDefColTypeDate:
					// Date columns are marked date-only in the format options before the value is
					// set.
					SetFormatInfoOptions(customFieldValue, DateTimeFormatOptions.DateOnly);
					SetAndAdjustType((IDateTimeValue)iv, (DateTime?)value);
					break;
				case CM6.CmUserDefColType.cmUserDefColTypeDateAndTime:
					SetAndAdjustType((IDateTimeValue)iv, (DateTime?)value);
					break;
				case CM6.CmUserDefColType.cmUserDefColTypeList:
					var n = iv as INumericValue;
					if (n != null)
					{
						SetAndAdjustDiscreteValues(n, (string)value);
					}
					else
					{
						SetAndAdjustType((IStringValue)iv, (string)value);
					}
					break;
				case CM6.CmUserDefColType.cmUserDefColTypeFloat:
				case CM6.CmUserDefColType.cmUserDefColTypeInt:
					double? num = null;
					if (value != null)
					{
						// Invariant culture makes string inputs such as 1.5 convert the same way
						// under any thread culture.
						num = Convert.ToDouble(value, CultureInfo.InvariantCulture);
					}
					SetAndAdjustRange((INumericValue)iv, num);
					break;
				case CM6.CmUserDefColType.cmUserDefColTypeString:
					SetAndAdjustType((IStringValue)iv, (string)value);
					break;
				case CM6.CmUserDefColType.cmUserDefColTypeTime:
					DateTime? timeValue = null;
					if (value != null)
					{
						timeValue = ExtractTimeRepresentation((DateTime)value);
					}
					SetFormatInfoOptions(customFieldValue, DateTimeFormatOptions.TimeOnly);
					SetAndAdjustType((IDateTimeValue)iv, timeValue);
					break;
				default:
					throw Chromeleon6MappingException.UnknownEnumerationValue(cm6Type.ToString(), "UserDefinedColumnType");
			}
		}

		/// <summary>
		/// Copies the current format info, changes only its Options, and assigns the copy back, so
		/// all other format settings are kept.
		/// </summary>
		private static void SetFormatInfoOptions(ICustomFieldValue fieldValue, DateTimeFormatOptions options)
		{
			var info = new DateTimeFormatInfo((DateTimeFormatInfo)fieldValue.Value.DefaultFormatInfo);
			info.Options = options;
			fieldValue.Value.DefaultFormatInfo = info;
		}

		/// <summary>
		/// Looks up a discrete value by name; an unknown name gives null.
		/// </summary>
		internal static double? GetValueOrNull(this DiscreteValueCollection<double> values, string name)
		{
			var value = values.FindByName(name);
			return value != null ? value.Value : null;
		}

		internal static void Add(this DiscreteValueCollection<double> values, double value, string name)
		{
			values.Add(new DiscreteValue<double>(value, name));
		}

		/// <summary>
		/// Null or empty text stores null. A known name stores its number; an unknown name is added
		/// as a new discrete value one above the current maximum. For example, if values 1 and 2
		/// exist, unseen text gets 3.
		/// </summary>
		private static void SetAndAdjustDiscreteValues(INumericValue numericValue, string value)
		{
			double? computedValue = null;

			if (!string.IsNullOrEmpty(value))
			{
				var typeNumeric = (ITypeNumeric)numericValue.ChromeleonType;
				var discreteValues = typeNumeric.DiscreteValues;

				computedValue = discreteValues.GetValueOrNull(value);
				if (computedValue == null)
				{
					var availableValue = GetUnusedValue(discreteValues);
					computedValue = availableValue;
					discreteValues.Add(availableValue, value);
				}
			}

			SetAndAdjustRange(numericValue, computedValue);
		}

		private static double GetUnusedValue(IEnumerable<IDiscreteValue<double>> values)
		{
			return values.Max(dv => dv.Value) + 1;
		}

		/// <summary>
		/// Widens the DateTime range on whichever side is needed to include the value before
		/// assigning, as the numeric version does; a null value first allows nulls on the type.
		/// </summary>
		private static void SetAndAdjustType(IDateTimeValue dateTimeValue, DateTime? value)
		{
			var chromeleonType = (TypeDateTime)dateTimeValue.ChromeleonType;
			if (value != null)
			{
				var range = (Range<DateTime>)chromeleonType.Range;
				var actualValue = value.Value;
				if (range != null)
				{
					if (actualValue < range.Minimum)
						range.Minimum = actualValue;
					if (range.Maximum < actualValue)
						range.Maximum = actualValue;
				}
				dateTimeValue.Value = actualValue;
			}
			else
			{
				if (!chromeleonType.AllowNullValue)
				{
					// NB order maters, must first allow null for verification of Value to happen
					chromeleonType.AllowNullValue = true;
				}
				dateTimeValue.Value = null;
			}
		}

		/// <summary>
		/// Raises MaxLength to the value's length when needed, then assigns. Unlike
		/// SetAndAdjustMaxLength, it writes Value directly and requires a TypeString.
		/// </summary>
		private static void SetAndAdjustType(IStringValue stringValue, string value)
		{
			var chromeleonType = (TypeString)stringValue.ChromeleonType;
			if (value != null)
			{
				if (value.Length > chromeleonType.MaxLength)
				{
					chromeleonType.MaxLength = value.Length;
				}
				stringValue.Value = value;
			}
			else
			{
				if (!chromeleonType.AllowNullValue)
				{
					// NB order maters, must first allow null for verification of Value to happen
					chromeleonType.AllowNullValue = true;
				}
				stringValue.Value = null;
			}
		}

		/// <summary>
		/// Sets a numeric min and max pair, swapping them if given in reverse order. When
		/// CheckRange rejects the pair and the type's range is a Range&lt;double&gt;, that range is
		/// first widened to cover both ends. For example, type range 0 to 10 and arguments 12 and 5
		/// give a type range of 0 to 12, then SetRange(5, 12).
		/// </summary>
		public static void SetAndAdjustType(this INumericRange range, double minValue, double maxValue)
		{
			if (range == null)
				throw new ArgumentNullException("range");

			var typeNumericRange = (ITypeNumericRange)range.ChromeleonType;

			var minValueToUse = Math.Min(minValue, maxValue);
			var maxValueToUse = Math.Max(minValue, maxValue);

			bool adjustType;
			string description;
			if (!typeNumericRange.CheckRange(minValueToUse, maxValueToUse, out description))
			{
				// Only a concrete Range<double> offers Update; any other range leaves the type
				// unchanged and SetRange receives the pair as is.
				adjustType = typeNumericRange.Range is Range<double>;
			}
			else
			{
				adjustType = false;
			}

			// NB: first adjust range if necessary. Otherwise the call to SetRange() would
			// raise an exception if the new values are out of range.
			if (adjustType)
			{
				var newRange = new Range<double>(Math.Min(typeNumericRange.Range.Minimum, minValueToUse), Math.Max(typeNumericRange.Range.Maximum, maxValueToUse));
				((Range<double>)typeNumericRange.Range).Update(newRange, false);
			}

			range.SetRange(minValueToUse, maxValueToUse);
		}

		#region Chromeleon 6 bridging
		/// <summary>
		/// Returns the first component of the channel whose name matches exactly and
		/// case-sensitively, or null when none does.
		/// </summary>
		public static IComponent FindComponentByName(IComponentList components, string componentName, string channelName)
		{
			foreach (var c in components.GetComponentsOfChannel(channelName))
			{
				if (c.Name.Value.Equals(componentName))
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Two locations count as equal when their monikers are equal.
		/// </summary>
		public static bool AreEqual(CM6.CmObjLocation a, CM6.CmObjLocation b)
		{
			return ((CM6.ICmObjLocation)a).Moniker.Equals(((CM6.ICmObjLocation)b).Moniker);
		}

		/// <summary>
		/// Creates a deterministic Component Guid based on the concatenation of peak name, peak Guid and channel name.
		/// </summary>
		/// <param name="cm6PeakName">CM6 peak name. Notes: names will be cut off at the maximum string length of C7 item names (128)
		/// or replaced by a dummy value if empty (empty string is not allowed in C7).</param>
		/// <param name="cm6PeakGuid">CM6 peak Guid.</param>
		/// <param name="channelName">Channel name.</param>
		public static Guid CreateDeterministicComponentGuid(string cm6PeakName, string cm6PeakGuid, string channelName)
		{
			// The peak name is normalized by GetCm7PeakIdentificationName, and the peak and
			// channel names are upper-cased, so names differing only in letter case give the same
			// Guid; the peak Guid text is kept as given.
			string cm7PeakName = GetCm7PeakIdentificationName(cm6PeakName);

			var hashedString = cm7PeakName.ToUpperInvariant() + cm6PeakGuid + channelName.ToUpperInvariant();

			return CreateDeterministicGuid(hashedString);
		}

		/// <summary>
		/// Creates a deterministic User Guid based on the concatenation of UserName, FullName, and JobTitle.
		/// </summary>
		/// <returns>A deterministic User Guid.</returns>
		public static Guid CreateDeterministicUserId(string userName, string fullName, string jobTitle)
		{
			if (string.IsNullOrEmpty(userName))
			{
				throw new StringArgumentNullOrEmptyException("arg");
			}

			if (fullName == null)
			{
				throw new ArgumentNullException("fullName");
			}

			if (jobTitle == null)
			{
				throw new ArgumentNullException("jobTitle");
			}

			// The bar separators keep different splits apart; for example, user ab with name c
			// hashes differently from user a with name bc.
			var hashedString = userName + "|" + fullName + "|" + jobTitle;

			return CreateDeterministicGuid(hashedString);
		}

		/// <summary>
		/// Creates a deterministic Transaction Guid based on the concatenation of User Id, StartTime, Comment and DataSourceName.
		/// </summary>
		/// <param name="user">User.</param>
		/// <param name="startTime">StartTime.</param>
		/// <param name="comment">Transaction entry Comment.</param>
		/// <param name="dataSourceName">DataSourceName.</param>
		/// <returns>A deterministic Transaction Guid.</returns>
		public static Guid CreateDeterministicTransactionId(UserData user, DateTimeOffset startTime, string comment, string dataSourceName)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}

			if (comment == null)
			{
				throw new ArgumentNullException("comment");
			}

			if (dataSourceName == null)
			{
				throw new ArgumentNullException("dataSourceName");
			}

			// Serializes the 16 Guid bytes, the tick counts of the start time and its offset, and
			// the two strings, which BinaryWriter writes with a length prefix. The same inputs
			// always give the same bytes and so the same Guid.
			var stream = new MemoryStream();
			var stringWriter = new BinaryWriter(stream);

			stringWriter.Write(user.Id.ToByteArray());
			stringWriter.Write(startTime.Ticks);
			stringWriter.Write(startTime.Offset.Ticks);
			stringWriter.Write(comment);
			stringWriter.Write(dataSourceName);

			// Closing the writer flushes it; ToArray below still reads a closed MemoryStream.
			stringWriter.Close();
			stream.Close();

			byte[] bytes;
			bool lockUsed = false;

			try
			{
				// The ref flag records whether the lock was taken, so the finally block exits only
				// a lock it holds.
				Monitor.Enter(s_MD5, ref lockUsed);
				bytes = s_MD5.ComputeHash(stream.ToArray());
			}
			finally
			{
				if (lockUsed)
				{
					Monitor.Exit(s_MD5);
				}
			}

			// An MD5 hash is 16 bytes, the exact length the Guid constructor needs.
			var guid = new Guid(bytes);
			return guid;
		}

		/// <summary>
		/// Create Guid based on the MD5 hash of a string.
		/// </summary>
		private static Guid CreateDeterministicGuid(string hashedString)
		{
			// The UTF-8 bytes of the string are hashed, so the Guid depends only on the text.
			var hashBytes = Encoding.UTF8.GetBytes(hashedString);

			byte[] bytes;
			bool lockUsed = false;

			try
			{
				Monitor.Enter(s_MD5, ref lockUsed);
				bytes = s_MD5.ComputeHash(hashBytes);
			}
			finally
			{
				if (lockUsed)
				{
					Monitor.Exit(s_MD5);
				}
			}

			var guid = new Guid(bytes);
			return guid;
		}

		/// <summary>
		/// Builds wavelength and signal points, where point i has wavelength min + i*step; for min
		/// 200 and step 2, the third point is at 204. numPoints, not the array length, sets how
		/// many points are read.
		/// </summary>
		public static SpectrumPointList GetSpectrumPointList(double[] signal, int numPoints, double min, double max, double step)
		{
			if (signal == null)
			{
				throw new ArgumentNullException("signal");
			}
			if (min > max)
			{
				throw new ArgumentException("'max' wavelength must be greater than 'min'");
			}
			if (step <= 0)
			{
				throw new ArgumentException("'step' must be greater than 0");
			}

			var result = new SpectrumPointList(signal.Length);

			for (int i = 0; i < numPoints; i++)
			{
				result.Add(new DataPoint(min + i * step, signal[i]));
			}

			return result;
		}

		/// <summary>
		/// Reads the data array, point count, wavelength limits and resolution from the CM6 library
		/// spectrum and passes them to the overload above.
		/// </summary>
		public static SpectrumPointList GetSpectrumPointList(CM6.CmLibSpectrum cm6LibSpectrum)
		{
			var data = ((CM6.ICmLibSpectrum)cm6LibSpectrum).Data();
			return GetSpectrumPointList(data, ((CM6.ICmLibSpectrum)cm6LibSpectrum).NSpectrumPoints, ((CM6.ICmLibSpectrum)cm6LibSpectrum).WavelengthMin, ((CM6.ICmLibSpectrum)cm6LibSpectrum).WavelengthMax, ((CM6.ICmLibSpectrum)cm6LibSpectrum).WavelengthRes);
		}

		/// <summary>
		/// Returns the Concentration Level name of a particular amount column
		/// </summary>
		/// <param name="amountColumnIndex">0-based index which corresponds to concentration level</param>
		public static string GetCm7ConcentrationLevelName(int amountColumnIndex)
		{
			// The index is shown one-based: index 0 gives level 1 in the resource format.
			return string.Format(CultureInfo.InvariantCulture, Properties.Resources.Component_ConcentrationLevel_ShortName, amountColumnIndex + 1);
		}

		/// <summary>
		/// A value whose year and day match the base date is treated as holding no date and returns
		/// null; the month is not compared.
		/// </summary>
		public static DateTime? ToNullable(this DateTime source)
		{
			// Chromeleon 6 stores only time information in this field so the date part is irrelevant
			const int onlyTimeBaseYear = 1899;
			const int onlyTimeBaseDay = 30;

			if (source.Year == onlyTimeBaseYear && source.Day == onlyTimeBaseDay)
			{
				return null;
			}
			return source;
		} 
        #endregion

        #region Navigation helpers
        /// <summary>
        /// Walks up the parents until one is an ISequence. It returns null when the root is reached
        /// without finding one, or when the item has no parent.
        /// </summary>
        public static ISequence GetSequence(this IDataItem item)
        {
            var parent = item.Parent;
            var sequence = parent as ISequence;
            while (parent != null && sequence == null)
            {
                parent = parent.Parent;
                sequence = parent as ISequence;
            }
            return sequence;
        }
        #endregion

        #region COM Interop helpers
        /// <summary>
        /// Releases the specified COM object.
        /// </summary>
        /// <param name="comObject">The COM object to be released.</param>
        public static void SafeReleaseComObject(this object comObject)
		{
			// Null is ignored, and an ArgumentException, which Marshal raises for an object that
			// is not a COM object, is swallowed.
			if (comObject == null)
				return;

			try
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(comObject);
			}
			catch (ArgumentException)
			{
			}
		}
		#endregion

        /// <summary>
        /// Compute the minimum and maximum step sizes of an enumerable of retention times.
        /// </summary>
        public static ValuePair<double> ComputeStepSizes(IEnumerable<double> retentionTimes)
        {
            // Step sizes are differences between consecutive times, and the first difference seeds
            // both min and max. Fewer than two times give 0 for both. For example, 1, 1.5 and 3
            // give steps 0.5 and 1.5, so min 0.5 and max 1.5. Decreasing input yields negative
            // steps.
            var index = 0;
            double minStepSize = 0;
            double maxStepSize = 0;
            double previousValue = 0;

            foreach (var value in retentionTimes)
            {
                if (index > 0)
                {
                    var stepSize = value - previousValue;
                    
                    if (index == 1)
                    {
                        minStepSize = stepSize;
                        maxStepSize = stepSize;
                    }
                    else
                    {
                        minStepSize = Math.Min(stepSize, minStepSize);
                        maxStepSize = Math.Max(stepSize, maxStepSize);
                    }
                }

                ++index;
                previousValue = value;
            }
    
            return new ValuePair<double>(minStepSize, maxStepSize);
        }
        /// <summary>
        /// Returns the time representation of a date.
        /// </summary>
        private static DateTime ExtractTimeRepresentation(DateTime dt)
        {
            // Keeps hour through millisecond of dt and moves them onto the base date, dropping the
            // original date.
            return CreateTimeRepresentation(dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        /// <summary>
        /// Creates a time representation .
        /// </summary>
        private static DateTime CreateTimeRepresentation(int hour, int minute, int second, int millisecond)
        {
            return new DateTime(TimeOnlyBaseYear, TimeOnlyBaseMonth, TimeOnlyBaseDay, hour, minute, second, millisecond);
        }

		/// <summary>
		/// Builds the location of a QNT object named by the sample's method, inside the container
		/// of the sample's directory; returns null when ExistFL reports that it does not exist.
		/// </summary>
		public static CM6.CmObjLocation GetObjLocationOfAssociatedProcessingMethod(this CM6.CmSample sample)
		{
			var qntDir = ((CM6.ICmObjLocation)((CM6.ICmSample)sample).Directory).Container;
			var processingMethod = new CM6.CmObjLocationClass();
			((CM6.ICmObjLocation)processingMethod).CreateInContainer(CM6.CmDirType.cmDirType_QNT, qntDir, ((CM6.ICmSample)sample).Method, null);
			if (((CM6.ICmObjLocation)processingMethod).ExistFL == 0)
			{
				processingMethod = null;
			}
			return processingMethod;
		}

		/// <summary>
		/// Reads the blank run setting of the sample's processing method. A specified injection is
		/// returned directly, while most-recent mode searches the sequence before this sample. Any
		/// other mode, a missing method or no blank run gives null. The QNT file and location are
		/// released in finally.
		/// </summary>
		public static CM6.CmSample GetAssociatedBlankRunInjection(this CM6.CmSample sample)
		{

			var processingMethod = GetObjLocationOfAssociatedProcessingMethod(sample);
			if (processingMethod != null)
			{
				CM6.CmQntFile qntFile = ((CM6.ICmObjLocation)processingMethod).QntFile();
				try
				{
					var subtractionMode = default(CM6.CmBlankRunSubtractMode);
					CM6.CmSample blankRunInjection = ((CM6.ICmQntGeneral)((CM6.ICmQntFile)qntFile).GeneralParam).GetBlankRunSubtraction(ref subtractionMode);
					if (blankRunInjection != null)
					{
						if (subtractionMode == CM6.CmBlankRunSubtractMode.cmSpecifyInjection)
						{
							return blankRunInjection;
						}
						else if (subtractionMode == CM6.CmBlankRunSubtractMode.cmMostRecentInjection)
						{
							return GetMostRecentBlankRun(sample);
						}
					}
				}
				finally
				{
					SafeReleaseComObject(qntFile);
					SafeReleaseComObject(processingMethod);
				}
			}
			return null;
		}

		/// <summary>
		/// Scans the sequence's samples in order up to this sample, keeping the last blank run seen
		/// before it. Non-blank samples are released as they are passed. If the sample is not
		/// found, the whole sequence is scanned.
		/// </summary>
		private static CM6.CmSample GetMostRecentBlankRun(CM6.CmSample sample)
		{
			var seq = ((CM6.ICmObjLocation)((CM6.ICmObjLocation)((CM6.ICmSample)sample).Directory).Container).Sequence();
			var nSamples = ((CM6.ICmSequence)seq).NSamples;
			CM6.CmSample blankRunInjection = null;
			try
			{
				for (int i = 0; i < nSamples; i++)
				{
					var seqSample = ((CM6.ICmSequence)seq).GetSample(i);
					// Reference comparison of the wrapper objects ends the scan.
					if (seqSample == sample)
						break;
					if (((CM6.ICmSample)seqSample).Type == CM6.CmSampleType.cmBlankRun)
					{
						blankRunInjection = seqSample;
					}
					else
					{
						SafeReleaseComObject(seqSample);
					}
				}
			}
			finally
			{
				SafeReleaseComObject(seq);
			}
			return blankRunInjection;
		}

		/// <summary>
		/// Null or empty names become the unnamed-component resource text; names over 128
		/// characters keep their first 128.
		/// </summary>
		public static string GetCm7PeakIdentificationName(this string cm6Name)
		{
			if (string.IsNullOrEmpty(cm6Name)) // MAP_Empty_PeakIdentification_Name
			{
				// CM7 does not allow empty string DataItem name
				cm6Name = Properties.Resources.Component_UnnamedComponentName;
			}
			else if (cm6Name.Length > MaxPeakIdentificationNameLength)  // MAP_Horizontally_Cut_PeakIdentification_Name
			{
				// Cut horizontally because PeakName is longer than CM7 DataItem.Name allows.
				cm6Name = cm6Name.Substring(0, MaxPeakIdentificationNameLength);
			}

			return cm6Name;
		}

		/// <summary>
		/// A non-null DateTime becomes a DateTimeOffset flagged as having an unknown time zone;
		/// null clears the value.
		/// </summary>
		public static void Set(this IDateTimeOffsetValue target, DateTime? source)
		{
			if (source != null)
			{
				target.Value = new DateTimeOffset(source.Value);
				target.UnknownTimeZone = true;
			}
			else
			{
				target.Value = null;
			}
		}

		public static DateTimeOffsetEx ToDateTimeOffsetEx(this DateTime dateTime)
		{
			return new DateTimeOffsetEx(new DateTimeOffset(dateTime), true);
		}

		/// <summary>
		/// Sets immediate read mode on the raw data before returning it.
		/// </summary>
		public static CM6.ICmRawData GetPureRawData(this CM6.ICmObjLocation objLocation)
		{
			var rawData = objLocation.RawData();
			rawData.ReadMode = CM6.CmRawDataReadMode.cmReadImmediately;
			return rawData;
		}

		/// <summary>
		/// Reads a whole embedded resource as text; disposing the reader also disposes the stream.
		/// </summary>
		internal static string GetEmbeddedResourceString(this System.Reflection.Assembly assembly, string resourceName)
		{
			using (var s = assembly.GetManifestResourceStream(resourceName))
			using (var sr = new StreamReader(s))
			{
				return sr.ReadToEnd();
			}
		}

		/// <summary>
		/// Maps each listed CM6 directory type to a display-name resource; any other value falls
		/// back to the enum name.
		/// </summary>
		public static string GetDisplayName(this CM6.CmDirType type)
		{
			switch (type)
			{
				case CM6.CmDirType.cmDirType_DSN:
					return Properties.Resources.CM6_TYPENAME_DSN;
				case CM6.CmDirType.cmDirType_DIR:
					return Properties.Resources.CM6_TYPENAME_DIR;
				case CM6.CmDirType.cmDirType_SEQ:
					return Properties.Resources.CM6_TYPENAME_SEQ;
				case CM6.CmDirType.cmDirType_PGM:
					return Properties.Resources.CM6_TYPENAME_PGM;
				case CM6.CmDirType.cmDirType_QNT:
					return Properties.Resources.CM6_TYPENAME_QNT;
				case CM6.CmDirType.cmDirType_RDF:
					return Properties.Resources.CM6_TYPENAME_RDF;
				case CM6.CmDirType.cmDirType_LSP:
					return Properties.Resources.CM6_TYPENAME_LSP;
				case CM6.CmDirType.cmDirType_LIB:
					return Properties.Resources.CM6_TYPENAME_LIB;
				case CM6.CmDirType.cmDirType_RAW:
					return Properties.Resources.CM6_TYPENAME_RAW;
				case CM6.CmDirType.cmDirType_D3D:
					return Properties.Resources.CM6_TYPENAME_D3D;
				case CM6.CmDirType.cmDirType_SMP:
					return Properties.Resources.CM6_TYPENAME_SMP;
				case CM6.CmDirType.cmDirType_CHM:
					return Properties.Resources.CM6_TYPENAME_CHM;
				case CM6.CmDirType.cmDirType_SLG:
					return Properties.Resources.CM6_TYPENAME_SLG;
				case CM6.CmDirType.cmDirType_PAN:
					return Properties.Resources.CM6_TYPENAME_PAN;
				case CM6.CmDirType.cmDirType_WSP:
					return Properties.Resources.CM6_TYPENAME_WSP;
				case CM6.CmDirType.cmDirType_HST:
					return Properties.Resources.CM6_TYPENAME_HST;
				case CM6.CmDirType.cmDirType_HDF:
					return Properties.Resources.CM6_TYPENAME_HDF;
				case CM6.CmDirType.cmDirType_QRF:
					return Properties.Resources.CM6_TYPENAME_QRF;
				case CM6.CmDirType.cmDirType_DSI:
					return Properties.Resources.CM6_TYPENAME_DSI;
				case CM6.CmDirType.cmDirType_SOR:
					return Properties.Resources.CM6_TYPENAME_SOR;
				case CM6.CmDirType.cmDirType_MET:
					return Properties.Resources.CM6_TYPENAME_MET;
				case CM6.CmDirType.cmDirType_XRW:
					return Properties.Resources.CM6_TYPENAME_XRW;
				case CM6.CmDirType.cmDirType_RTG:
					return Properties.Resources.CM6_TYPENAME_RTG;
				case CM6.CmDirType.cmDirType_A3D:
					return Properties.Resources.CM6_TYPENAME_A3D;
				case CM6.CmDirType.cmDirType_NIL:
					return Properties.Resources.CM6_TYPENAME_NIL;
				default:
					return type.ToString();
			}
		}

		public static string GetValidChildItemName(IParentItem parentItem, ItemTypeId itemType, string cm6Name)
		{
			// Sanitizes the name and, if it changed, logs a warning against the parent item with
			// the type name and the old and new names; the sanitized name is returned either way.
			var cm7Name = SanitizeItemName(itemType, cm6Name);

			if (!string.Equals(cm6Name, cm7Name))
			{
				string typeName = ItemTypeCollection.KnownTypes[itemType].Name;
				ImportLog.Write(new LogEntry(ImportIssue.InvalidItemName, Severity.Warn)
				{
					Item = parentItem,
					Message = string.Format(Properties.Resources.CM6_ERR_InvalidItemName, typeName, cm6Name, cm7Name)
				});
			}

			return cm7Name;
		}

		public static string SanitizeItemName(ItemTypeId itemType, string cm6Name)
		{
			// Keeps only the text before the first line break, so a two-line name keeps its first
			// line. Ordered-item sanitizing follows, and every item type except SysType and
			// SysConn also goes through SanitiseItemName with an underscore passed in.
			int i = cm6Name.IndexOfAny(new[] {'\n', '\r'});
			string s = (i != -1) ? cm6Name.Substring(0, i) : cm6Name;
			var cm7Name = DataItemArgumentTester.SanitiseOrderedItemName(s);

			if (itemType != ItemTypeId.SysType && itemType != ItemTypeId.SysConn)
			{
				cm7Name = DataItemArgumentTester.SanitiseItemName(cm7Name, itemType, "_");
			}

			return cm7Name;
		}
    }
}
