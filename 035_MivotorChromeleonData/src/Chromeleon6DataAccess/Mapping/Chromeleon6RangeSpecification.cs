/*
 * Turns a range text such as "1-3, 5" into a report formula, for example "x IS BETWEEN 1 AND 3 OR
 * x = 5". The constructor parses the text once into a list of sub-ranges, and ToReportFormula then
 * joins one clause per sub-range with OR. Terms that cannot be read are dropped silently, so an
 * empty or unreadable text gives an empty formula.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	public class Chromeleon6RangeSpecification
	{
		/// <summary>
		/// Holds sub-ranges in the order they appear in the text; each has a non-empty start and
		/// end.
		/// </summary>
		private readonly List<SubRange> m_SubRanges = new List<SubRange>();

		public Chromeleon6RangeSpecification(string text)
		{
			if(text == null)
				throw new ArgumentNullException("text");

			Parse(text);
		}

		private void Parse(string text)
		{
			// Commas and semicolons both separate terms, so "1,2;3" gives three terms.
			string[] terms = text.Split(new [] { ',', ';' });
			foreach(string term in terms)
			{
				if(IsNotWhitespace(term))
				{
					SubRange range = ParseRangeOrNumber(term);
					if(range != null)
						m_SubRanges.Add(range);
				}
			}
		}

		private static SubRange ParseRangeOrNumber(string term)
		{
			// A term with a leading minus, such as "-5", splits into "" and "5"; CreateRange then
			// drops it because the start is empty.
			string[] values = term.Split(new [] { '-' });
			if(values.Length == 1)
				return CreateSingleNumber(values);
			if(values.Length == 2)
				return CreateRange(values);
			// Terms with more than one '-', such as "1-2-3", give no sub-range.
			return null;
		}

		private static SubRange CreateSingleNumber(string[] values)
		{
			string value = values[0].Trim();
			if(value.Length > 0)
				return new SubRange(value, value);
			return null;
		}

		private static SubRange CreateRange(string[] values)
		{
			string start = values[0].Trim();
			string end = values[1].Trim();
			if(start.Length > 0 && end.Length > 0)
			{
				// Reversed bounds are swapped, so "10-2" becomes 2..10; for "4-4" the swap keeps
				// 4..4, which is then written as a single value.
				if(CompareNumbers(start, end) < 0)
					return new SubRange(start, end);
				return new SubRange(end, start);
			}
			return null;
		}

		private static int CompareNumbers(string a, string b)
		{
			int intA, intB;
			if (int.TryParse(a, out intA) && int.TryParse(b, out intB))
				return Math.Sign(intA - intB);
			// Falls back to String.Compare when either side is not an integer.
			return String.Compare(a, b);
		}

		static bool IsNotWhitespace(string x)
		{
			return x.Trim().Length > 0;
		}

		public string ToReportFormula(string variable)
		{
			if(string.IsNullOrEmpty(variable))
				throw new ArgumentNullException("variable");

			// Stays empty when no sub-range was parsed, so the result may be "".
			string result = string.Empty;
			foreach (SubRange range in m_SubRanges)
			{
				string reportFormula = range.ToReportFormula(variable);
				result = ConcatenateWithOr(result, reportFormula);
			}
			return result;
		}

		private static string ConcatenateWithOr(string first, string second)
		{
			string result = second;
			if(first.Length > 0)
				result = string.Format("{0} OR {1}", first, second);
			return result;
		}

		private class SubRange
		{
			string Start { get; set; }
			string End { get; set; }

			bool IsSingleValue { get { return Start == End; } }

			public SubRange(string start, string end)
			{
				Start = start;
				End = end;
			}

			public string ToReportFormula(string variable)
			{
				// Start and End are inserted as they were typed, without quotes.
				if(IsSingleValue)
					return string.Format("{0} = {1}", variable, Start);
				return string.Format("{0} IS BETWEEN {1} AND {2}", variable, Start, End);
			}
		}
	}
}
