using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Chromeleon.Common.Report
{
	/// <summary>
	/// Compares report text items by their text.
	/// </summary>
	/// <typeparam name="T">
	/// The item type held by the compared text items.
	/// </typeparam>
	internal class ReportTextItemComparer<T> : IComparer<ReportTextItem<T>>
	{
		#region Constructor

		/// <summary>
		/// The defaults are ascending, case-insensitive and current-culture order, the same as
		/// ReportTextItemList.Sort().
		/// </summary>
		public ReportTextItemComparer()
		{
			this.IgnoreCase = true;
			this.Ascending = true;
			this.Culture = CultureInfo.CurrentCulture;
		}

		public ReportTextItemComparer(bool ascending, bool ignoreCase, CultureInfo culture)
		{
			this.IgnoreCase = ignoreCase;
			this.Ascending = ascending;
			// A null culture falls back to the current culture when the comparer is built, not
			// when comparing.
			this.Culture = culture ?? CultureInfo.CurrentCulture;
		}
		#endregion
		/// <summary>
		/// When set to true, equal letters but different case are expected
		/// </summary>
		public bool IgnoreCase { get; set; }

		/// <summary>
		/// When set to true, sorting is ascending, otherwise sorting is descending
		/// </summary>
		public bool Ascending { get; set; }

		/// <summary>
		/// Returns or sets the culture.
		/// </summary>
		/// <value>
		/// The culture.
		/// </value>
		public CultureInfo Culture { get; set; }

		/// <summary>
		/// Gets the text for the compare method.
		/// </summary>
		/// <param name="item">The text item.</param>
		/// <returns>The ReportText is used for comparison or string.Empty</returns>
		private static string GetCompareTextOf(ReportTextItem<T> item)
		{
			// Null items and null texts both compare as the empty string, so they sort together at
			// the start of an ascending list.
			if (item == null)
			{
				return string.Empty;
			}
			if (item.Text == null)
			{
				return string.Empty;
			}
			return item.Text;
		}

		/// <summary>
		/// Compare function of the IComparer interface. Sorting is done by comparing the texts.
		/// </summary>
		/// <param name="x">First text item x</param><param name="y">Second text item y</param>
		/// <returns>The int result of the string.Compare of the two ReportTextItems where positive means ascending and negative descending sorting</returns>
		public int Compare(ReportTextItem<T> x, ReportTextItem<T> y)
		{
			int compareResult;
			// The case flag and culture are read on every compare, so changing them mid-sort gives
			// inconsistent order.
			compareResult = String.Compare(GetCompareTextOf(x), GetCompareTextOf(y), IgnoreCase, Culture);
			if (!Ascending)
			{
				// Negating the result reverses the order; string.Compare never returns
				// int.MinValue, so this cannot overflow.
				return -compareResult;
			}
			return compareResult;
		}
	}

	/// <summary>
	/// A sortable text item list.
	/// </summary>
	/// <typeparam name="T">
	/// A generic type that defines the item type used in the text item list.
	/// </typeparam>
	internal class ReportTextItemList<T> : List<ReportTextItem<T>>
	{

		public ReportTextItemList()
			: base()
		{
		}

		/// <summary>
		/// Copy constructor of a text item list.
		/// </summary>
		/// <param name="collection">
		/// A list of items that implement <see cref="ReportTextItem{T}"/> to copy into the new list.
		/// </param>
		public ReportTextItemList(IEnumerable<ReportTextItem<T>> collection)
			: base(collection)
		{
		}

		/// <summary>
		/// Sorts the list either ascending or descending.
		/// </summary>
		/// <param name="ascending">If true, list order is asc, otherwise desc.</param>
		/// <param name="ignoreCase">If true then sorting is case independent, otherwise upper case letters are treated different than lower case.</param>
		/// <param name="culture">The culture of the application to perform culture sensitive comparison, e.g. thousands separators etc.</param>
		public void Sort(bool ascending, bool ignoreCase, CultureInfo culture)
		{
			// List.Sort is unstable, so items with equal texts may change their relative order.
			this.Sort(new ReportTextItemComparer<T>(ascending, ignoreCase, culture));
		}

		/// <summary>
		/// Sorts the list either ascending or descending. The cultural sensitive string compare uses the culture of the running thread.
		/// </summary>
		/// <param name="ascending">If true, list order is asc, otherwise desc.</param>
		/// <param name="ignoreCase">If true then sorting is case independent, otherwise upper case letters are treated different than lower case.</param>
		public void Sort(bool ascending, bool ignoreCase)
		{
			Sort(ascending, ignoreCase, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Sorts the list either ascending or descending. The cultural sensitive string compare uses the culture of the running thread and
		/// Casing of letters is distracted.
		/// </summary>
		/// <param name="ascending">If true, list order is asc, otherwise desc.</param>
		public void Sort(bool ascending)
		{
			Sort(ascending, true, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Sorts the list ascending, cultural sensitive string compare uses the culture of the running thread, 
		/// and casing of letters is distracted.
		/// </summary>
		public new void Sort()
		{
			// "new" hides List.Sort(), so only calls made through this type get the text order.
			Sort(true, true, CultureInfo.CurrentCulture);
		}
	}
}
