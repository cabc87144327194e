/*
 * Turns report table column descriptions into concrete column instances, one for each chromatogram
 * a description resolves to from the current chromatogram. The public CreateColumnInstances
 * expands every description and caps the total through ColumnInstanceListHelper, using a limit
 * computed from the expanded count. When GroupColumnsByChromatogram is set, it then reorders the
 * result with the injected comparer. A description whose formula reads other columns through table
 * variables takes its chromatograms and channel selections from those columns; any other
 * description is expanded through its own injection and channel selection. Before limiting, each
 * description yields at least one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal class ColumnInstanceBuilder
	{
		/// <summary>
		/// Both arguments are required; the description list is also used later to resolve the
		/// column indices that formulas reference.
		/// </summary>
		public ColumnInstanceBuilder(ColumnDescriptionList<IntegrationReportTableColumn> columnDescriptions, ColumnInstanceByChromatogramComparer columnInstanceComparer)
		{
			if(columnDescriptions == null)
			{
				throw new ArgumentNullException("columnDescriptions");
			}
			if(columnInstanceComparer == null)
			{
				throw new ArgumentNullException("columnInstanceComparer");
			}

			ColumnDescriptions = columnDescriptions;
			ColumnInstanceComparer = columnInstanceComparer;
		}

		/// <summary>
		/// When false, instances keep the order in which descriptions and their matches were
		/// expanded.
		/// </summary>
		public bool GroupColumnsByChromatogram
		{
			get;set;
		}

		public ColumnInstanceByChromatogramComparer ColumnInstanceComparer
		{
			get;private set;
		}

		public ColumnDescriptionList<IntegrationReportTableColumn> ColumnDescriptions
		{
			get;private set;
		}

		public List<ColumnInstance> CreateColumnInstances(IList<ChromatogramReference> chromatograms, ChromatogramReference currentChromatogram, int maximumNumberOfInstances)
		{
			// A fixed cap: the limit ignores the expanded count.
			return CreateColumnInstances(chromatograms, currentChromatogram, i => maximumNumberOfInstances);
		}

		public List<ColumnInstance> CreateColumnInstances(IList<ChromatogramReference> chromatograms, ChromatogramReference currentChromatogram, Func<int, int> computeLimit)
		{
			if(chromatograms == null)
			{
				throw new ArgumentNullException("chromatograms");
			}

			// The per-description iterators are lazy; ToList runs them all here, keeping
			// description order and, within a description, the order of its matching
			// chromatograms.
			List<ColumnInstance> expandedColumns = ColumnDescriptions.SelectMany(d => CreateColumnInstances(currentChromatogram, chromatograms, d)).ToList();
			// The limit function is called once with the total number of expanded instances, so 12
			// instances give computeLimit(12).
			List<ColumnInstance> limitedColumns = ColumnInstanceListHelper.TryLimitNumberOfInstancesGroupwise(expandedColumns, computeLimit(expandedColumns.Count));
			return GroupColumns(limitedColumns);
		}

		private List<ColumnInstance> GroupColumns(List<ColumnInstance> instances)
		{
			if(!GroupColumnsByChromatogram)
			{
				return instances;
			}

			// OrderBy is a stable sort, so instances the comparer reports as equal keep their
			// expanded order.
			return instances.OrderBy(i => i, ColumnInstanceComparer).ToList();
		}

		private IEnumerable<ColumnInstance> CreateColumnInstances(ChromatogramReference refChromatogram, IList<ChromatogramReference> chromatograms, IntegrationReportTableColumn description)
		{
			// An empty result means the formula reads no other table column.
			int[] referencedColumnIndices = GetColumnIndicesReferencedByTableVariables(refChromatogram, description);
			if(referencedColumnIndices.Length == 0)
			{
				return CreateColumnInstancesForRegularColumn(refChromatogram, chromatograms, description);
			}
			return CreateColumnInstancesForTableColumn(referencedColumnIndices, refChromatogram, chromatograms, description);
		}

		private static int[] GetColumnIndicesReferencedByTableVariables(ChromatogramReference refChromatogram, IntegrationReportTableColumn description)
		{
			// Only the reference chromatogram's injection feeds the context; with no reference
			// chromatogram the context gets a null injection.
			var context = new InjectionReportContext((refChromatogram != null) ? refChromatogram.Injection : null, null, null);
			return description.Formula.GetColumnIndicesReferencedByTableVariables(context).ToArray();
		}

		private IEnumerable<ColumnInstance> CreateColumnInstancesForTableColumn(int[] referencedColumnIndices, ChromatogramReference refChromatogram, IList<ChromatogramReference> chromatograms, IntegrationReportTableColumn description)
		{
			bool yieldedInstance = false;

			// Remembers each merged channel and chromatogram pair already emitted, so several
			// referenced columns that land on the same channel of the same chromatogram produce
			// one instance.
			var yieldedValues = new HashSet<Pair<ColumnChannelSelection, ChromatogramReference>>();
			foreach(int columnIndex in referencedColumnIndices)
			{
				// Indices outside the description list are skipped rather than failing.
				if(((columnIndex < 0) || (columnIndex >= ColumnDescriptions.Count)))
				{
					continue;
				}

				IntegrationReportTableColumn referencedColumn = ColumnDescriptions[new DescriptionIndex(columnIndex)];
				foreach(var instance in CreateColumnInstancesForRegularColumn(refChromatogram, chromatograms, referencedColumn))
				{
					ColumnChannelSelection mergedSelection = GetMergedChannelSelection(instance);

					var pair = Pair.Create(mergedSelection, instance.DefaultChromatogramReference);
					if(!yieldedValues.Add(pair))
					{
						continue;
					}

					// The new instance belongs to the formula column, but it copies the referenced
					// instance's unmerged channel selection and chromatogram.
					yield return new ColumnInstance(description, instance.ChannelSelection, instance.DefaultChromatogramReference);
					yieldedInstance = true;
				}
			}

			// If no referenced column gave an instance, fall back to one instance with this
			// column's own channel selection on the reference chromatogram.
			if(!yieldedInstance)
			{
				yield return new ColumnInstance(description, description.ChannelSelection, refChromatogram);
			}
		}

		/// <summary>
		/// SelectedChannel and AllChannels instances bound to a chromatogram are recast as
		/// FixedChannel on that chromatogram's channel name, so an AllChannels instance and a
		/// FixedChannel instance on the same channel of one chromatogram form the same
		/// deduplication key.
		/// </summary>
		private static ColumnChannelSelection GetMergedChannelSelection(ColumnInstance instance)
		{
			ColumnChannelSelection channelSelection = instance.ChannelSelection;
			ColumnChannelSelectionMode mode = channelSelection.Mode;
			if((mode == ColumnChannelSelectionMode.SelectedChannel || mode == ColumnChannelSelectionMode.AllChannels) && instance.DefaultChromatogramReference != null)
			{
				return new ColumnChannelSelection(ColumnChannelSelectionMode.FixedChannel, instance.DefaultChromatogramReference.ChannelName);
			}
			return channelSelection;
		}

		private IEnumerable<ColumnInstance> CreateColumnInstancesForRegularColumn(ChromatogramReference refChromatogram, IList<ChromatogramReference> chromatograms, IntegrationReportTableColumn description)
		{
			int numberOfColumns = 0;

			ColumnChannelSelection channelSelection = description.ChannelSelection;
			ColumnInjectionSelection injectionSelection = description.InjectionSelection;
			// Without a reference chromatogram, no matching is attempted.
			if(refChromatogram != null)
			{
				foreach(ChromatogramReference chromatogram in GetMatchingChromatograms(injectionSelection, channelSelection, refChromatogram, chromatograms))
				{
					yield return new ColumnInstance(description, channelSelection, chromatogram);
					++numberOfColumns;
				}
			}

			// No match still gives one instance with the description's channel selection and the
			// reference chromatogram, which may be null.
			if(numberOfColumns == 0)
			{
				yield return new ColumnInstance(description, channelSelection, refChromatogram);
			}
		}

		/// <summary>
		/// For each reference chromatogram the injection selection picks, the channel selection is
		/// expanded only against the chromatograms of that same injection.
		/// </summary>
		internal static IEnumerable<ChromatogramReference> GetMatchingChromatograms(ColumnInjectionSelection injectionSelection, ColumnChannelSelection channelSelection, ChromatogramReference refChromatogram, IList<ChromatogramReference> chromatograms)
		{
			IEnumerable<ChromatogramReference> references = injectionSelection.GetReferenceChromatogramsForInjections(refChromatogram, chromatograms);

			foreach(ChromatogramReference referenceChromatogram in references)
			{
				// References without an injection cannot be matched to chromatograms and are
				// skipped.
				if(referenceChromatogram.Injection == null)
				{
					continue;
				}

				// The filtered chromatograms are materialized once per injection before Expand
				// receives them.
				ChromatogramReference[] chromatogramsOfInjections = GetChromatogramsOfInjection(referenceChromatogram.Injection, chromatograms).ToArray();

				foreach(ChromatogramReference currentMatchingChromatogram in channelSelection.Expand(referenceChromatogram, chromatogramsOfInjections))
				{
					yield return currentMatchingChromatogram;
				}
			}
		}

		private static IEnumerable<ChromatogramReference> GetChromatogramsOfInjection(IInjection injection, IEnumerable<ChromatogramReference> source)
		{
			// The == here is on an interface type, so injections match by reference identity.
			return source.Where(p => p.Injection == injection);
		}
	}
}
