/*
 * Orders history report rows, and groups of rows, by up to two chosen sort keys, falling back to a
 * fixed default order when the keys tie or none are set. The constructor turns sort-column ids
 * from the table properties into history formulas plus ascending flags, using the detail columns
 * when detail is true and the main columns otherwise. Compare evaluates each formula for both
 * rows, compares the results, flips the sign for descending keys, and on a full tie compares the
 * history entries and then their details field by field. Groups are compared through their first
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
	internal class RowComparer : IComparer<Cm6HistoryReportContext>, IComparer<RowGroup>
	{
		Cm6HistoryReportTableProperties m_Properties;
		/// <summary>
		/// Parallel lists: entry i of m_SortVariablesAscending gives the direction of formula i.
		/// Both stay null when properties is null.
		/// </summary>
		List<ReportFormula> m_SortVariables;
		List<bool> m_SortVariablesAscending;

		public RowComparer(Cm6HistoryReportTableProperties properties, bool detail)
		{
			m_Properties = properties;

			if ( properties == null )
			{
				return;
			}

			m_SortVariables = new List<ReportFormula>();
			m_SortVariablesAscending = new List<bool>();

			// A second sort column is read only when the first one is set, so at most two keys are
			// ever added.
			if ( detail )
			{
				if ( properties.HasFirstDetailSortColumn )
				{
					AddSortFormula(properties.FirstDetailSortColumn);
					if ( properties.HasSecondDetailSortColumn )
					{
						AddSortFormula(properties.SecondDetailSortColumn);
					}
				}
			}
			else if ( properties.HasFirstSortColumn )
			{
				AddSortFormula(properties.FirstSortColumn);
				if ( properties.HasSecondSortColumn )
				{
					AddSortFormula(properties.SecondSortColumn);
				}
			}
		}

		/// <summary>
		/// Comparison key for a data item: its Url text when present, else its Name, else the empty
		/// string, so a null item sorts with unnamed ones.
		/// </summary>
		static string CompareString(IDataItem dataItem)
		{
			if ( dataItem == null )
			{
				return String.Empty;
			}
			if ( dataItem.Url != null )
			{
				return dataItem.Url.ToString();
			}
			if ( dataItem.Name != null )
			{
				return dataItem.Name;
			}
			return String.Empty;
		}

		static string CompareString(string s)
		{
			if ( s == null )
			{
				return String.Empty;
			}
			return s;
		}

		/// <summary>
		/// When both rows share the same entry object, or both have none, the entry step is skipped
		/// and only the details decide, which orders the detail rows of one entry among themselves.
		/// </summary>
		static int DefaultHistoryCompare(Cm6HistoryReportContext x, Cm6HistoryReportContext y)
		{
			int value;
			ICm6HistoryEntry entryX = x == null ? null : x.HistoryEntry;
			ICm6HistoryEntry entryY = y == null ? null : y.HistoryEntry;

			if ( (entryX != entryY) )
			{
				value = RowComparer.DefaultHistoryEntryCompare(entryX, entryY);
				if ( (value != 0) )
				{
					return value;
				}
			}

			ICm6HistoryDetail detailX = x == null ? null : x.HistoryDetail;
			ICm6HistoryDetail detailY = y == null ? null : y.HistoryDetail;

			value = RowComparer.DefaultHistoryDetailCompare(detailX, detailY);
			return value;
		}

		/// <summary>
		/// Null entries sort first. Then compares time, object key, version, operation id, operator
		/// and comment in that order, with strings compared case-insensitively in the current
		/// culture; the first difference wins.
		/// </summary>
		static int DefaultHistoryEntryCompare(ICm6HistoryEntry entryX, ICm6HistoryEntry entryY)
		{
			if ( entryX == null && entryY == null )
			{
				return 0;
			}
			if ( entryX == null )
			{
				return -1;
			}
			if ( entryY == null )
			{
				return 1;
			}

			if ( entryX.Time < entryY.Time )
			{
				return -1;
			}
			if ( entryX.Time > entryY.Time )
			{
				return 1;
			}

			int value = String.Compare(CompareString(entryX.Object), CompareString(entryY.Object), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			if ( entryX.Version < entryY.Version )
			{
				return -1;
			}
			if ( entryX.Version > entryY.Version )
			{
				return 1;
			}

			value = String.Compare(CompareString(entryX.OperationId), CompareString(entryY.OperationId), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			value = String.Compare(CompareString(entryX.Operator), CompareString(entryY.Operator), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			value = String.Compare(CompareString(entryX.Comment), CompareString(entryY.Comment), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			return 0;
		}

		/// <summary>
		/// Same scheme as the entry comparison: nulls first, then Number, then row id, column id,
		/// old value, new value and comment. For example, two details of one entry with Numbers 2
		/// and 5 return -1 at the Number step.
		/// </summary>
		static int DefaultHistoryDetailCompare(ICm6HistoryDetail detailX, ICm6HistoryDetail detailY)
		{
			if ( detailX == null && detailY == null )
			{
				return 0;
			}
			if ( detailX == null )
			{
				return -1;
			}
			if ( detailY == null )
			{
				return 1;
			}

			if ( detailX.Number < detailY.Number )
			{
				return -1;
			}
			if ( detailX.Number > detailY.Number )
			{
				return 1;
			}

			int value = String.Compare(CompareString(detailX.RowId), CompareString(detailY.RowId), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			value = String.Compare(CompareString(detailX.ColumnId), CompareString(detailY.ColumnId), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			value = String.Compare(CompareString(detailX.OldValue), CompareString(detailY.OldValue), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			value = String.Compare(CompareString(detailX.NewValue), CompareString(detailY.NewValue), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			value = String.Compare(CompareString(detailX.Comment), CompareString(detailY.Comment), true, CultureInfo.CurrentCulture);
			if ( value != 0 )
			{
				return value;
			}

			return 0;
		}

		/// <summary>
		/// Maps a sort-column id to a history formula symbol and direction; "Name_DESC", for
		/// example, adds the formula history.name with asc false. Ids not listed, including null,
		/// add nothing, so an unknown id just drops that key.
		/// </summary>
		void AddSortFormula(string sortId)
		{
			bool asc = true;
			string symbol = null;

			switch ( sortId )
			{
				case "DateTime_ASC" :
					symbol = "time";
					asc = true;
					break;
				case "DateTime_DESC" :
					symbol = "time";
					asc = false;
					break;
				case "Name_ASC" :
					symbol = "name";
					asc = true;
					break;
				case "Name_DESC" :
					symbol = "name";
					asc = false;
					break;
				case "Version_ASC" :
					symbol = "version";
					asc = true;
					break;
				case "Version_DESC" :
					symbol = "version";
					asc = false;
					break;
				case "Operation_ASC" :
					symbol = "operation";
					asc = true;
					break;
				case "Operation_DESC" :
					symbol = "operation";
					asc = false;
					break;
				case "Operator_ASC" :
					symbol = "operator";
					asc = true;
					break;
				case "Operator_DESC" :
					symbol = "operator";
					asc = false;
					break;
				case "Path_ASC" :
					symbol = "path";
					asc = true;
					break;
				case "Path_DESC" :
					symbol = "path";
					asc = false;
					break;
				case "Comment_ASC" :
					symbol = "comment";
					asc = true;
					break;
				case "Comment_DESC" :
					symbol = "comment";
					asc = false;
					break;
				case "Detail_Object_ASC" :
					symbol = "detail_object";
					asc = true;
					break;
				case "Detail_Object_DESC" :
					symbol = "detail_object";
					asc = false;
					break;
				case "Detail_Column_ASC" :
					symbol = "detail_column";
					asc = true;
					break;
				case "Detail_Column_DESC" :
					symbol = "detail_column";
					asc = false;
					break;
				case "Detail_Number_ASC" :
					symbol = "detail_number";
					asc = true;
					break;
				case "Detail_Number_DESC" :
					symbol = "detail_number";
					asc = false;
					break;
				case "Detail_Old_Value_ASC" :
					symbol = "detail_old_value";
					asc = true;
					break;
				case "Detail_Old_Value_DESC" :
					symbol = "detail_old_value";
					asc = false;
					break;
				case "Detail_New_Value_ASC" :
					symbol = "detail_new_value";
					asc = true;
					break;
				case "Detail_New_Value_DESC" :
					symbol = "detail_new_value";
					asc = false;
					break;
				case "Detail_Comment_ASC" :
					symbol = "detail_comment";
					asc = true;
					break;
				case "Detail_Comment_DESC" :
					symbol = "detail_comment";
					asc = false;
					break;
			}

			if ( symbol != null )
			{
				string formula = "history." + symbol;
				m_SortVariables.Add(new ReportFormula(formula));
				m_SortVariablesAscending.Add(asc);
			}
		}

		public int Compare(Cm6HistoryReportContext x, Cm6HistoryReportContext y)
		{
			// Null rows sort before any non-null row.
			if ( x == null && y == null )
			{
				return 0;
			}
			if ( x == null )
			{
				return -1;
			}
			if ( y == null )
			{
				return 1;
			}

			// With no properties or no recognised sort ids the count is zero and the default order
			// decides alone.
			int count = m_SortVariables == null ? 0 : m_SortVariables.Count;
			for ( int i = 0; i < count; ++i )
			{
				ReportFormula formula = m_SortVariables[i];
				bool asc = m_SortVariablesAscending[i];

				FormulaHelper.Evaluate(x, formula.FormulaRootNode);

				ReportValue valueX = FormulaHelper.Evaluate(x, formula.FormulaRootNode);
				// A value that is a report object is replaced by its default value so that
				// ReportValue.Compare sees plain values.
				if ( valueX.IsReportObject )
				{
					valueX = valueX.ReportObjectValue.GetDefaultValue();
				}

				ReportValue valueY = FormulaHelper.Evaluate(y, formula.FormulaRootNode);
				if ( valueY.IsReportObject )
				{
					valueY = valueY.ReportObjectValue.GetDefaultValue();
				}

				int v = ReportValue.Compare(valueX, valueY);
				if ( v != 0 )
				{
					// Descending keys negate the result: a pair comparing as 1 returns -1.
					if ( !asc )
					{
						return -v;
					}
					return v;
				}
			}

			// Reached only when every sort key ties, so rows with equal sort keys are still
			// ordered by their entry and detail fields.
			return DefaultHistoryCompare(x, y);
		}

		public int Compare(RowGroup x, RowGroup y)
		{
			if ( x == null && y == null )
			{
				return 0;
			}
			if ( x == null )
			{
				return -1;
			}
			if ( y == null )
			{
				return 1;
			}

			// A group sorts by its first row; an empty group has a null first row and so sorts
			// before non-empty groups.
			return Compare(x.FirstRow, y.FirstRow);
		}
	}
} 
