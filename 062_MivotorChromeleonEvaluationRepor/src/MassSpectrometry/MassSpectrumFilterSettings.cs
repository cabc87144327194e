/*
 * Holds the filter choices for mass spectra (filter mode, acquisition mode, polarity, voltage
 * range and exact filter text) and converts them to and from comma-separated formula text.
 * ToFormula writes a quoted identifier naming the filter mode, then either the quoted exact filter
 * or the quoted acquisition mode, the quoted polarity and one or two voltage numbers. FromFormula
 * splits such text on commas and scans for that identifier to rebuild an instance. The nested
 * FormulaHelper supplies the quoting, splitting and number parsing that both directions share, so
 * tokens written by one side must stay acceptable to the other.
 */
using System;
using System.ComponentModel;
using System.Text;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Plotting;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
	/// <summary>
	/// Contains the settings used by the mass spectral dialogs, which allows
	/// printing of mass spectral results by matching the spectral filter.
	/// </summary>
	internal class MassSpectrumFilterSettings
	{
		/// <summary>
		/// Prefix of the identifier argument; FromFormula only treats an argument as the start of a
		/// filter when it begins with this text.
		/// </summary>
		static readonly string s_FormulaIdentifierPrefix = "Filter";
		/// <summary>
		/// Written for, and read back as, a null acquisition mode or polarity, meaning the filter
		/// does not restrict that value.
		/// </summary>
		static readonly string s_AnyText = "Any";

		public MassSpectrumFilterSettings()
		{
		}

		/// <summary>
		/// Copies every setting of the given instance, so the new one formats to the same formula.
		/// </summary>
		public MassSpectrumFilterSettings(MassSpectrumFilterSettings settings)
		{
			m_FilterMode = settings.FilterMode;
			m_AcquisitionMode = settings.AcquisitionMode;
			m_Polarity = settings.m_Polarity;
			m_VoltageRange = settings.VoltageRange;
			m_ExactFilter = settings.ExactFilter;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FilterMode FilterMode
		{
			get
			{
				return m_FilterMode;
			}
			set
			{
				if (value != m_FilterMode)
				{
					m_FilterMode = value;
				}
			}
		}
		/// <summary>
		/// Exact by default, so a new instance formats as an exact filter until the mode is
		/// changed.
		/// </summary>
		private FilterMode m_FilterMode = FilterMode.Exact;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AcquisitionMode? AcquisitionMode
		{
			get
			{
				return m_AcquisitionMode;
			}
			set
			{
				if (value != m_AcquisitionMode)
				{
					m_AcquisitionMode = value;
				}
			}
		}
		private AcquisitionMode? m_AcquisitionMode;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Polarity? Polarity
		{
			get
			{
				return m_Polarity;
			}
			set
			{
				if (value != m_Polarity)
				{
					m_Polarity = value;
				}
			}
		}
		private Polarity? m_Polarity;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Range<double> VoltageRange
		{
			get
			{
				return m_VoltageRange;
			}
			set
			{
				if (value != m_VoltageRange)
				{
					m_VoltageRange = value;
				}
			}
		}
		/// <summary>
		/// Null means no voltage restriction; ToFormula then writes no voltage numbers.
		/// </summary>
		private Range<double> m_VoltageRange;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ExactFilter
		{
			get
			{
				return m_ExactFilter;
			}
			set
			{
				// The comparison ignores case, so assigning text that differs only in letter case
				// keeps the stored text unchanged.
				if (!String.Equals(value, m_ExactFilter, StringComparison.CurrentCultureIgnoreCase))
				{
					m_ExactFilter = value;
				}
			}
		}
		private string m_ExactFilter;

		/// <summary>
		/// Builds the formula text read back by FromFormula; None yields an empty string.
		/// </summary>
		public static string ToFormula(MassSpectrumFilterSettings settings, System.Globalization.NumberFormatInfo format)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}
			if (settings.FilterMode == FilterMode.None)
			{
				return String.Empty;
			}

			// For example, mode Exact gives the quoted identifier "Filter Exact".
			string filterString = GetFormulaIdentifier(settings.FilterMode);
			var sb = new StringBuilder();
			sb.AppendFormat("{0}{1}", filterString, FormulaHelper.Separator);

			if (settings.FilterMode == FilterMode.Exact)
			{
				sb.Append(FormulaHelper.Quote(settings.ExactFilter));
			}
			else
			{
				// Acquisition mode and polarity are always written, as "Any" when null, so the
				// reader finds them at fixed positions after the identifier.
				sb.AppendFormat("{0}{1}", FormulaHelper.Quote(AcquisitionModeToFormula(settings.AcquisitionMode)), FormulaHelper.Separator);
				sb.AppendFormat("{0}{1}", FormulaHelper.Quote(PolarityToFormula(settings.Polarity)), FormulaHelper.Separator);

				if (settings.VoltageRange != null)
				{
					sb.AppendFormat("{0}{1}", settings.VoltageRange.Minimum.ToString(format), FormulaHelper.Separator);
					// A range whose ends are epsilon-equal is written as one number; FromFormula
					// turns a lone number back into a range from that value to itself.
					if (!Accuracy.EpsilonEquals(settings.VoltageRange.Minimum, settings.VoltageRange.Maximum))
					{
						sb.AppendFormat("{0}{1}", settings.VoltageRange.Maximum.ToString(format), FormulaHelper.Separator);
					}
				}
			}

			// Each part is followed by a separator, so the trailing one is trimmed; for example,
			// Any polarity "+" and range 10 to 10 give "...,\"Any\",\"+\",10".
			return sb.ToString().TrimEnd(FormulaHelper.Separator.ToCharArray());
		}

		/// <summary>
		/// Splits the formula on commas, dropping empty entries, before parsing the arguments.
		/// </summary>
		public static MassSpectrumFilterSettings FromFormula(string formula, System.Globalization.NumberFormatInfo format)
		{
			return FromFormula(FormulaHelper.GetArguments(formula), format);
		}

		public static MassSpectrumFilterSettings FromFormula(string[] arguments, System.Globalization.NumberFormatInfo format)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}

			// Scans for the first argument that is a filter identifier with at least one argument
			// after it; earlier arguments are skipped.
			for (int i = 0; i < arguments.Length; ++i)
			{
				string filterString = FormulaHelper.Unquote(arguments[i]).Trim();

				FilterMode mode;
				if (filterString.StartsWith(s_FormulaIdentifierPrefix, StringComparison.OrdinalIgnoreCase) &&
					arguments.Length - i > 1 &&
					TryGetFilterMode(filterString, out mode))
				{
					// A None identifier is passed over and the scan continues with the next
					// argument.
					if (mode != FilterMode.None)
					{
						if (mode == FilterMode.Exact)
						{
							// For the exact mode only the next argument is read, with quotes, ')'
							// and spaces trimmed from its ends.
							return new MassSpectrumFilterSettings()
							{
								FilterMode = mode,
								ExactFilter = FormulaHelper.ValueText(arguments[i + 1])
							};
						}
						else
						{
							// Other modes need the identifier plus acquisition mode and polarity;
							// with fewer than three arguments left, the loop ends and null is
							// returned.
							if (arguments.Length - i <= 2)
							{
								break;
							}

							int nextArg = i + 1;
							AcquisitionMode? acquisitionMode;
							// A bad acquisition mode or polarity ends the scan with null rather
							// than searching further.
							if (!TryGetAcquisitionMode(arguments[nextArg], out acquisitionMode))
							{
								break;
							}

							++nextArg;
							Polarity? polarity;
							if (!TryGetPolarity(arguments[nextArg], out polarity))
							{
								break;
							}

							double? start = null;
							double? end = null;
							++nextArg;
							// The voltage numbers are optional; an unparsable start leaves the
							// range null even if the end parses.
							if (nextArg < arguments.Length)
							{
								double data;
								if (FormulaHelper.TryParse(arguments[nextArg], format, out data))
								{
									start = data;
								}

								++nextArg;
								if (nextArg < arguments.Length && FormulaHelper.TryParse(arguments[nextArg], format, out data))
								{
									end = data;
								}
							}

							var settings = new MassSpectrumFilterSettings
							{
								FilterMode = mode,
								AcquisitionMode = acquisitionMode,
								Polarity = polarity
							};

							if (start.HasValue)
							{
								// With only a start value, for example "5", the range becomes 5 to
								// 5.
								settings.VoltageRange = new Range<double>(start.Value, end.HasValue ? end.Value : start.Value);
							}

							return settings;
						}
					}
				}
			}

			return null;
		}

		public override bool Equals(object obj)
		{
			var other = obj as MassSpectrumFilterSettings;
			if (other != null)
			{
				// Value and HasValue are both compared, so a null setting never equals a set one
				// that holds the enum's default value.
				if (other.FilterMode == FilterMode &&
					other.AcquisitionMode.GetValueOrDefault() == AcquisitionMode.GetValueOrDefault() &&
					other.AcquisitionMode.HasValue == AcquisitionMode.HasValue &&
					other.Polarity.GetValueOrDefault() == Polarity.GetValueOrDefault() &&
					other.Polarity.HasValue == Polarity.HasValue)
				{
					// Voltage ranges match when both are null, or when both minimums and both
					// maximums are epsilon-equal.
					return EqualRanges(VoltageRange, other.VoltageRange);
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Combines the filter mode with the hashes of whichever optional settings are present,
			// using XOR.
			int hashCode = FilterMode.GetHashCode();
			if (AcquisitionMode.HasValue)
			{
				hashCode ^= AcquisitionMode.GetHashCode();
			}
			if (Polarity.HasValue)
			{
				hashCode ^= Polarity.GetHashCode();
			}
			if (VoltageRange != null)
			{
				hashCode ^= VoltageRange.GetHashCode();
			}

			return hashCode;
		}

		static bool TryGetAcquisitionMode(string text, out AcquisitionMode? acquisitionMode)
		{
			acquisitionMode = null;
			string data = FormulaHelper.Unquote(text).Trim();
			// "Any" in any letter case succeeds with a null mode; other text must name an
			// AcquisitionMode value.
			if (String.Equals(data, s_AnyText, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			AcquisitionMode parsedData;
			if (EnumHelper.TryParse<AcquisitionMode>(data, out parsedData))
			{
				acquisitionMode = parsedData;
				return true;
			}

			return false;
		}

		static string AcquisitionModeToFormula(AcquisitionMode? acquisitionMode)
		{
			if (!acquisitionMode.HasValue)
			{
				return s_AnyText;
			}

			return acquisitionMode.ToString();
		}

		static readonly string s_PositivePolarityFormula = "+";
		static readonly string s_NegativePolarityFormula = "-";

		static bool TryGetPolarity(string text, out Polarity? polarity)
		{
			polarity = null;
			// Unlike the acquisition mode, the text also has ')' and spaces trimmed from its ends,
			// so a final argument such as "\"-\")" still reads as negative.
			string data = FormulaHelper.ValueText(text);
			if (String.Equals(data, s_AnyText, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			if (String.Equals(data, s_PositivePolarityFormula, StringComparison.OrdinalIgnoreCase))
			{
				polarity = Chromeleon.Evaluation.ReportCategories.MassSpectrometry.Polarity.Positive;
			}
			else if (String.Equals(data, s_NegativePolarityFormula, StringComparison.OrdinalIgnoreCase))
			{
				polarity = Chromeleon.Evaluation.ReportCategories.MassSpectrometry.Polarity.Negative;
			}

			// Text that is neither "Any", "+" nor "-" fails.
			return polarity.HasValue;
		}

		/// <summary>
		/// Inverse of TryGetPolarity: null, or a value outside the two cases, is written as "Any".
		/// </summary>
		static string PolarityToFormula(Polarity? polarity)
		{
			if (polarity.HasValue)
			{
				switch (polarity.Value)
				{
					case Chromeleon.Evaluation.ReportCategories.MassSpectrometry.Polarity.Positive:
						return s_PositivePolarityFormula;

					case Chromeleon.Evaluation.ReportCategories.MassSpectrometry.Polarity.Negative:
						return s_NegativePolarityFormula;
				}
			}

			return s_AnyText;
		}

		static bool TryGetFilterMode(string identifier, out FilterMode mode)
		{
			// Removes the prefix and parses the remainder; for example "Filter Exact" leaves
			// "Exact".
			string data = identifier.Replace(s_FormulaIdentifierPrefix, String.Empty).Trim();
			return EnumHelper.TryParse<FilterMode>(data, out mode);
		}

		static string GetFormulaIdentifier(FilterMode mode)
		{
			// Wraps "Filter <mode>" in double quotes, matching what TryGetFilterMode strips back
			// off.
			return String.Format("{0}{1} {2}{0}", FormulaHelper.IdentifierToken, s_FormulaIdentifierPrefix, mode);
		}

		static bool EqualRanges(Range<double> first, Range<double> second)
		{
			if (ReferenceEquals(first, second))
			{
				return true;
			}

			return (first != null && second != null) &&
				   (Accuracy.EpsilonEquals(first.Minimum, second.Minimum) &&
				   Accuracy.EpsilonEquals(first.Maximum, second.Maximum));
		}

		#region FormulaHelper

		/// <summary>
		/// Text helpers shared by writing and reading formulas; arguments are separated by commas
		/// and quoted with double quotes.
		/// </summary>
		static class FormulaHelper
		{
			public static readonly string IdentifierToken = "\"";

			public static readonly string TerminatorToken = ")";
			public static readonly string Separator = ",";

			/// <summary>
			/// Trimmed from the ends of a value, so a closing ')' after the last argument does not
			/// stop it from parsing.
			/// </summary>
			static readonly char[] s_ValueTrimChars = new[] { '"', ')', ' ' };

			public static string[] GetArguments(string formula)
			{
				return formula.Split(Separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			}

			public static string Quote(string text)
			{
				return IdentifierToken + text + IdentifierToken;
			}

			public static string Unquote(string text)
			{
				// Removes every double quote, not only those at the ends.
				return text.Replace(IdentifierToken, String.Empty);
			}

			public static string ValueText(string text)
			{
				return Unquote(text).Trim(s_ValueTrimChars);
			}

			public static bool TryParse(string text, System.Globalization.NumberFormatInfo format, out double value)
			{
				// Float style accepts a sign, a decimal point, an exponent and surrounding white
				// space, using the given number format.
				return Double.TryParse(ValueText(text), System.Globalization.NumberStyles.Float, format, out value);
			}

			public static bool TryParse(string text, System.Globalization.NumberFormatInfo format, out int value)
			{
				return Int32.TryParse(ValueText(text), System.Globalization.NumberStyles.Integer, format, out value);
			}
		}
		#endregion
	}
}
