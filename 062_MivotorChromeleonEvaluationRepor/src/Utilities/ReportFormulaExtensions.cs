/*
 * Decides from a report formula's parse tree which evaluation context it needs, such as a
 * component, a channel, an electronic signature, the sequence version, the report time or
 * operator, or a system suitability test. It also collects table column indices and sorts report
 * items by the value the formula computes for them. The dependency checks walk the nodes returned
 * by FindAllReportCategoryNodes and compare a node's identifier, and often the identifier after
 * it, case-insensitively through IdEquals. RequiresComponent and RequiresChannel first inline
 * custom formulas, then recurse into the formula text held by "table" variables. The sort methods
 * wrap an item and its computed value in a comparable wrapper, sort the wrappers and unwrap them
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
	public static class ReportFormulaExtensions
	{
		/// <summary>
		/// Returns true when any category node is "seq" and the identifier after it is one that
		/// SequenceReportCategory.UsesElectronicSignature accepts; a null formula gives false.
		/// </summary>
		public static bool HasElectronicSignatureVariable(this Mivotor.Common.ReportFormula.ReportFormula formula)
		{
			if (formula == null)
				return false;

			return formula.FindAllReportCategoryNodes().Any(x => IsElectronicSignatureVariableCall(x));
		}

		private static bool IsElectronicSignatureVariableCall(IFormulaTreeNode node)
		{
			// A bare "seq" is not enough; it must be followed by an identifier, otherwise nextNode
			// is null and the result is false.
			if (!IdEquals(node.Identifier, "seq"))
				return false;

			var nextNode = FormulaHelper.NextIdentifierNode(node);
			return (nextNode != null && SequenceReportCategory.UsesElectronicSignature(nextNode.Identifier));
		}

		/// <summary>
		/// Matches "seq" followed by "version" in any letter case, so "SEQ.Version" counts; the
		/// loop returns at the first match and a null formula gives false.
		/// </summary>
		public static bool HasSequenceVersionVariable(this Mivotor.Common.ReportFormula.ReportFormula formula)
		{
			if (formula != null)
			{
				foreach (var node in formula.FindAllReportCategoryNodes())
				{
					if (IdEquals(node.Identifier, "seq"))
					{
						var nextNode = FormulaHelper.NextIdentifierNode(node);
						if (nextNode != null)
						{
							if (IdEquals(nextNode.Identifier, "version"))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Matches "gen.reportTime" or "gen.reportOperator", case-insensitively, and returns at the
		/// first match.
		/// </summary>
		public static bool HasGeneralReportTimeOrOperatorVariable(this Mivotor.Common.ReportFormula.ReportFormula formula)
		{
			if (formula != null)
			{
				foreach (var node in formula.FindAllReportCategoryNodes())
				{
					if (IdEquals(node.Identifier, "gen"))
					{
						var nextNode = FormulaHelper.NextIdentifierNode(node);
						if (nextNode != null)
						{
							if (IdEquals(nextNode.Identifier, "reportTime") ||
								IdEquals(nextNode.Identifier, "reportOperator"))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/* If this method is changed, then also change:
		 * Mivotor.Chromeleon.Evaluation.ReportCategories.ShHelpers.KnownShFormulaNodesLookup.Add_Component_HelpNode()
		 */
		public static bool RequiresComponent(this Mivotor.Common.ReportFormula.ReportFormula formula, ICustomFormulaSource customFormulaSource)
		{
			if (formula == null)
				return false;

			// Custom formulas are inlined first because a "cf." reference is not in any of the
			// category lists checked below, so a custom formula that uses peak variables would
			// otherwise not count.
			var customFormulaAppliedFormula = SubstituteCustomFormulas(formula, customFormulaSource);
			var answer = customFormulaAppliedFormula.FindAllReportCategoryNodes().Any(x => RequiresComponent(x) ||
			                                                                               IsTableStatisticRequiringComponent(x, customFormulaSource));
			return answer;
		}

		/// <summary>
		/// For a "table" node, the query text in the last variable's first constant string
		/// parameter is parsed and checked with the same custom formula source; when there is no
		/// such text, f is null and the public overload returns false.
		/// </summary>
		private static bool IsTableStatisticRequiringComponent(IFormulaTreeNode x, ICustomFormulaSource customFormulaSource)
		{
			if (IdEquals(x.Identifier, "table"))
			{
				var f = GetFormulaOfFirstParameterOfLastVariable(x);
				return RequiresComponent(f, customFormulaSource);
			}

			return false;
		}

		private static bool RequiresComponent(IFormulaTreeNode node)
		{
			string id = node.Identifier;

			// Plain category names count directly, while "det" and "audit" count only under the
			// extra conditions in the two helpers.
			return IdEquals(id, "peak") ||
			       IdEquals(id, "component") ||
			       IdEquals(id, "peaktab") ||
			       IsDetectionParameterRequiringComponent(node) ||
			       IsAuditTrailVariableDependingOnPeakTime(node) ||
			       IdEquals(id, "peak_imported") ||
			       IdEquals(id, "tube") ||
			       IdEquals(id, "frac");
		}

		private static bool IsDetectionParameterRequiringComponent(IFormulaTreeNode node)
		{
			// Formulas with reports category 'det' require a component unless they belong
			// to a group of parameters that don't require a component.
			if (IdEquals(node.Identifier, "det"))
			{
				var nextNode = FormulaHelper.NextIdentifierNode(node);
				if (nextNode != null)
				{
					var id = nextNode.Identifier;
					// Example: "det.smoothingWidth" gives false, "det.signalName" gives true; a
					// bare "det" with no following identifier falls through to false here,
					// although RequiresChannel still accepts it.
					var requiresComponent = !(
					                           IdEquals(id, "baselineNoiseAutoRange") ||
					                           IdEquals(id, "baselineNoiseEndTime") ||
					                           IdEquals(id, "baselineNoiseStartTime") ||
					                           IdEquals(id, "smoothingWidth") ||
					                           IdEquals(id, "considerVoidPeak")
					                         );
					return requiresComponent;
				}
			}

			return false;
		}

		private static bool IsAuditTrailVariableDependingOnPeakTime(IFormulaTreeNode node)
		{
			if (IdEquals(node.Identifier, "audit"))
			{
				// The walk goes to the final identifier of the chain, so for "audit.a.b" the
				// parameters of "b" decide.
				var lastNode = LastIdentifierNode(node);
				if (lastNode != null)
				{
					// An audit variable whose last identifier takes no parameters is treated as
					// peak-time dependent; one with parameters is not.
					return (lastNode.ParameterCount == 0);
				}
			}
			return false;
		}

		public static bool RequiresChannel(this Mivotor.Common.ReportFormula.ReportFormula formula, ICustomFormulaSource customFormulaSource)
		{
			if (formula == null)
				return false;

			// Same substitution as in RequiresComponent, so custom formulas are judged by their
			// expanded text.
			var customFormulaAppliedFormula = SubstituteCustomFormulas(formula, customFormulaSource);
			var answer = customFormulaAppliedFormula.FindAllReportCategoryNodes().Any(x => RequiresChannel(x) ||
			                                                                               IsTableStatisticRequiringChannel(x, customFormulaSource));
			return answer;
		}

		private static bool IsTableStatisticRequiringChannel(IFormulaTreeNode x, ICustomFormulaSource customFormulaSource)
		{
			if (IdEquals(x.Identifier, "table"))
			{
				var f = GetFormulaOfFirstParameterOfLastVariable(x);
				return RequiresChannel(f, customFormulaSource);
			}

			return false;
		}

		private static bool RequiresChannel(IFormulaTreeNode node)
		{
			// keep this list in sync with
			//    Mivotor.Chromeleon.Evaluation.ReportCategories.ShHelpers.KnownShFormulaNodesLookup.Add_Channel_HelpNode()

			if (RequiresComponent(node))
				return true;

			string id = node.Identifier;

			// Unlike the component check, any "det" variable counts here, including the baseline
			// noise and smoothing parameters excluded there.
			return IdEquals(id, "uiPeakGroup") ||
			       IdEquals(id, "chm") ||
			       IdEquals(id, "det") ||
			       IdEquals(id, "frac") ||
			       IsMsSpectrum(node);
		}

		#region Table statistic

		/// <summary>
		/// Yields zero-based column indices lazily, without repeats, from the first parameter of
		/// the last variable of "table" nodes, evaluated in the given context.
		/// </summary>
		public static IEnumerable<int> GetColumnIndicesReferencedByTableVariables(this Mivotor.Common.ReportFormula.ReportFormula formula,
		                                                                          IReportObject context)
		{
			HashSet<int> alreadyUsedColumnIndices = null;

			if (formula != null)
			{
				foreach (var x in formula.FindAllReportCategoryNodes())
				{
					if (IdEquals(x.Identifier, "table"))
					{
						// LastIdentifierNode starts from x itself, so f is x when no identifier
						// follows.
						var f = LastIdentifierNode(x);
						if (f.ParameterCount > 0)
						{
							var indexNode = f.GetParameter(0);
							// Parameters that do not evaluate to a number are skipped without
							// error.
							var indexValue = FormulaHelper.Evaluate(context, indexNode);
							if (indexValue.IsNumeric)
							{
								// The formula value is one-based and rounded with Math.Round's
								// default to-even rule: 3.0 gives index 2, 2.6 gives 2, and 2.5
								// rounds to 2 and gives index 1.
								var index = (int)Math.Round(indexValue.NumericValue) - 1;
								if (alreadyUsedColumnIndices == null)
									alreadyUsedColumnIndices = new HashSet<int>();

								// HashSet.Add returns false for a repeat, so a column referenced
								// twice is yielded once.
								if (alreadyUsedColumnIndices.Add(index))
									yield return index;
							}
						}
					}
				}
			}
		}

		#endregion

		public static bool EvaluatesSystemSuitabilityTest(this Mivotor.Common.ReportFormula.ReportFormula formula)
		{
			if (formula == null)
				return false;

			// True as soon as any category node is an SST result call; a null formula gives false.
			return formula.FindAllReportCategoryNodes().Any(x => EvaluatesSystemSuitabilityTest(x));
		}

		/* If this method is changed, then also change:
		 * Mivotor.Chromeleon.Evaluation.ReportCategories.ShHelpers.KnownShFormulaNodesLookup.Add_SystemSuitabilityTest_HelpNode()
		 */
		private static bool EvaluatesSystemSuitabilityTest(IFormulaTreeNode node)
		{
			return IsInjectionSelectSstResultCall(node) ||
			       IsSstResultCall(node);
		}

		private static bool IsInjectionSelectSstResultCall(IFormulaTreeNode node)
		{
			if (!IsInjectionCategory(node.Identifier))
				return false;

			var nextNode = FormulaHelper.NextIdentifierNode(node);
			// Matches "injection" or "smp" followed by "sst_result" or "sst_tc_result", e.g.
			// "smp.sst_result".
			return (nextNode != null && (IdEquals(nextNode.Identifier, "sst_result") ||
			                             IdEquals(nextNode.Identifier, "sst_tc_result")));
		}

		private static bool IsInjectionCategory(string id)
		{
			return IdEquals(id, "injection") ||
			       IdEquals(id, "smp");
		}

		private static bool IsSstResultCall(IFormulaTreeNode node)
		{
			// select only if not followed by a sst item name, e.g. 'sst.ExampleOverlap.retentionTime'
			// Note: this breaks the functionality for in-line table-editor maths formulae, where you might
			// want to see the result for just one particular component.
			var id = node.Identifier;
			if (IdEquals(id, "sstResult"))
				return true;
			if (IdEquals(id, "sst"))
			{
				var nextNode = FormulaHelper.NextIdentifierNode(node);
				// A bare "sst" counts, and so does "sst.X" when X is not a known SST definition
				// identifier; "sst.<known identifier>" does not.
				return nextNode == null || !SystemSuitabilityTestDefinitionReportCategory.IsKnownIdentifier(nextNode.Identifier);
			}

			return false;
		}

		private static bool IsMsSpectrum(IFormulaTreeNode node)
		{
			var result = false;
			// A null node yields an empty identifier, so the check returns false instead of
			// throwing.
			var id = node?.Identifier ?? string.Empty;

			// Make sure that the mass spec category contains a spectrum variable, not a mass variable
			if (IdEquals(id, "ms"))
			{
				// The following identifier is read through the parent's right node instead of
				// NextIdentifierNode, so only "ms.spectrum" in that tree shape counts.
				var nextNode = node.ParentNode?.RightNode;
				if (nextNode != null)
				{
					var nextNodeText = nextNode.Identifier;
					result = IdEquals(nextNodeText, "spectrum");
				}
			}
			return result;
		}

		#region Report Sorting

		/// <summary>
		/// The formula is computed for a peak through a PeakReportContext; formula and peaks are
		/// not null-checked, so null arguments fail here.
		/// </summary>
		public static IList<IPeak> SortPeaks(this Mivotor.Common.ReportFormula.ReportFormula formula, IEnumerable<IPeak> unsortedPeaks,
		                                     bool ignoreCase, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			var sortedReportValues = new List<ComparableReportValue>();
			foreach (var peak in unsortedPeaks)
			{
				var reportObject = new PeakReportContext(peak, query, customFormulaSource);
				var reportValue = formula.ComputeResult(reportObject);
				sortedReportValues.Add(new PeakInfoComparableReportValue(new PeakInfo(peak), reportValue, ignoreCase, false));
			}

			// List.Sort is not stable, so peaks with equal report values may come out in any
			// relative order.
			sortedReportValues.Sort(); // (quicksort)

			IList<IPeak> sortedList = new List<IPeak>();
			foreach (var x in sortedReportValues)
			{
				// The cast always succeeds because only PeakInfoComparableReportValue objects are
				// added above.
				var sortedPeakInfo = x as PeakInfoComparableReportValue;
				// Wrappers whose PeakInfo holds no peak are left out, so the result can be shorter
				// than the input.
				if (sortedPeakInfo.PeakInfo.Peak != null)
					sortedList.Add(sortedPeakInfo.PeakInfo.Peak);
			}

			return sortedList;
		}

		public static IList<PeakInfo> SortPeakInfos(this Mivotor.Common.ReportFormula.ReportFormula formula, IEnumerable<IPeakIdentification> unsortedPeakInfos,
		                                            IChromatogram chm, bool ignoreCase,
		                                            IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			var sortedReportValues = new List<ComparableReportValue>();
			foreach (var x in unsortedPeakInfos)
			{
				// A direct cast, so an item that is not a PeakInfo throws InvalidCastException.
				var peakInfo = (PeakInfo)x;
				ReportObjectBase reportObject = null;
				// A real peak takes precedence over its identification; otherwise a component or
				// an unidentified peak group supplies the context.
				if (peakInfo.Peak != null)
				{
					// unidentified / noise peak
					reportObject = new PeakReportContext(peakInfo.Peak, query, customFormulaSource);
				}
				else
				{
					// component
					var component = peakInfo.PeakIdentification as IComponent;
					if (component != null)
						reportObject = new PeakReportContext(component, chm, query, customFormulaSource);

					// unidentified peak group
					var upg = peakInfo.PeakIdentification as IUnidentifiedPeakGroup;
					// Checked after the component, so an identification that is both gets the peak
					// group context.
					if (upg != null)
						reportObject = new UnidentifiedPeakGroupReportContext(chm, upg, query, customFormulaSource);
				}
				// Items with no matching context are not computed and are missing from the
				// returned list.
				if (reportObject != null)
				{
					var reportValue = formula.ComputeResult(reportObject);
					sortedReportValues.Add(new PeakInfoComparableReportValue(peakInfo, reportValue, ignoreCase, false));
				}
			}

			sortedReportValues.Sort(); // (quicksort)

			IList<PeakInfo> sortedList = new List<PeakInfo>();
			foreach (var x in sortedReportValues)
			{
				var sortedPeakInfo = x as PeakInfoComparableReportValue;
				sortedList.Add(sortedPeakInfo.PeakInfo);
			}

			return sortedList;
		}

		public static IList<IComponent> SortComponents(this Mivotor.Common.ReportFormula.ReportFormula formula, IEnumerable<IComponent> unsortedComponents,
		                                               IChromatogram chm, bool ignoreCase,
		                                               IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			var sortedReportValues = new List<ComparableReportValue>();
			foreach (var component in unsortedComponents)
			{
				var reportObject = new PeakReportContext(component, chm, query, customFormulaSource);
				var reportValue = formula.ComputeResult(reportObject);
				sortedReportValues.Add(new PeakInfoComparableReportValue(new PeakInfo(component), reportValue, ignoreCase, false));
			}

			sortedReportValues.Sort(); // (quicksort)

			IList<IComponent> sortedList = new List<IComponent>();
			foreach (var x in sortedReportValues)
			{
				var sortedPeakInfo = x as PeakInfoComparableReportValue;
				var sortedComponent = sortedPeakInfo.PeakInfo.PeakIdentification as IComponent;
				// Only entries whose identification is an IComponent are returned, so
				// non-component entries are dropped.
				if (sortedComponent != null)
					sortedList.Add(sortedComponent);
			}

			return sortedList;
		}

		public static IList<IChromatogram> SortChromatograms(this Mivotor.Common.ReportFormula.ReportFormula formula, IEnumerable<IChromatogram> unsortedChromatograms,
		                                                     bool ignoreCase,
		                                                     IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			var sortedReportValues = new List<ComparableReportValue>();
			foreach (var chromatogram in unsortedChromatograms)
			{
				// The chromatogram itself is the context, so the formula sees chromatogram-level
				// variables.
				var reportObject = new ChromatogramReportContext(chromatogram, query, customFormulaSource);
				var reportValue = formula.ComputeResult(reportObject);
				sortedReportValues.Add(new ChromatogramComparableReportValue(chromatogram, reportValue, ignoreCase, false));
			}

			sortedReportValues.Sort(); // (quicksort)

			IList<IChromatogram> sortedList = new List<IChromatogram>();
			foreach (var x in sortedReportValues)
			{
				var sortedChromatogram = x as ChromatogramComparableReportValue;
				sortedList.Add(sortedChromatogram.Chromatogram);
			}

			return sortedList;
		}

		public static IList<IInjection> SortInjections(this Mivotor.Common.ReportFormula.ReportFormula formula, IEnumerable<IInjection> unsortedInjections, IChannel channel, bool ignoreCase,
		                                               IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			var sortedReportValues = new List<ComparableReportValue>();
			foreach (var injection in unsortedInjections)
			{
				// The context depends on whether the injection has a chromatogram on the channel,
				// so one list can mix chromatogram and injection contexts.
				ReportObjectBase reportObject;
				var chromatogram = injection.TryGetChromatogram(channel);
				if (chromatogram != null)
				{
					// if there is a chromatogram on the given channel, we know that there "is something"
					// we'd like to evaluate (e.g. peaks) => use the chromatogram
					reportObject = new ChromatogramReportContext(chromatogram, query, customFormulaSource);
				}
				else
				{
					reportObject = new InjectionReportContext(injection, query, customFormulaSource);
				}
				var reportValue = formula.ComputeResult(reportObject);
				sortedReportValues.Add(new InjectionComparableReportValue(injection, reportValue, ignoreCase, false));
			}

			// Unlike the other sort methods, this one uses the QuickSort extension rather than
			// List.Sort.
			sortedReportValues.QuickSort();

			IList<IInjection> sortedList = new List<IInjection>();
			foreach (var x in sortedReportValues)
			{
				var sortedInjection = x as InjectionComparableReportValue;
				sortedList.Add(sortedInjection.Injection);
			}

			return sortedList;
		}

		#endregion Report Sorting

		public static IList<string> ExtractCustomFormulaNames(this Mivotor.Common.ReportFormula.ReportFormula formula)
		{
			return FormulaHelper.ExtractCustomFormulaNames(formula);
		}

		#region helper functions

		/// <summary>
		/// Returns null when node is null, is not an identifier node, or its last variable has no
		/// constant string first parameter.
		/// </summary>
		private static ReportFormula GetFormulaOfFirstParameterOfLastVariable(IFormulaTreeNode node)
		{
			// Here we need to find the last leaf of the formula tree
			// and get the first parameter, which, in the case of the table-variable
			// result table-value/query should return the ("evaluation") formula.
			ReportFormula f = null;
			if (node != null && (node.Type == FormulaNodeType.Identifier || node.Type == FormulaNodeType.QualifiedIdentifier))
			{
				// last leaf of formula-tree
				var variableNode = LastIdentifierNode(node);

				// possible the 'formula' in the query
				var query = variableNode.FirstParameterIfConstString();
				if (query != null)
				{
					// 'table' not translated; screen language independent
					f = new ReportFormula(ReportFormula.InvariantParserLocalization, query);
				}
			}
			return f;
		}

		private static String FirstParameterIfConstString(this IFormulaTreeNode node)
		{
			string result = null;
			if (node != null && node.ParameterCount > 0)
			{
				var firstParameter = node.GetParameter(0);
				// Only a literal string counts; a parameter given as an expression or a number
				// yields null.
				if (firstParameter.Type == FormulaNodeType.ConstString)
				{
					result = firstParameter.ConstString;
				}
			}
			return result;
		}

		/// <summary>
		/// Follows NextIdentifierNode until it returns null and returns the last node reached, or
		/// the node itself when nothing follows; a null node returns null.
		/// </summary>
		private static IFormulaTreeNode LastIdentifierNode(this IFormulaTreeNode node)
		{
			var lastNode = node;
			for (var currentNode = node; currentNode != null; currentNode = FormulaHelper.NextIdentifierNode(currentNode))
			{
				lastNode = currentNode;
			}
			return lastNode;
		}

		private static bool IdEquals(string a, string b)
		{
			// Ordinal and case-insensitive, so "Peak" equals "peak", and two null strings compare
			// equal.
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		private static ReportFormula SubstituteCustomFormulas(Mivotor.Common.ReportFormula.ReportFormula formula, ICustomFormulaSource customFormulaSource)
		{
			// Without a custom formula source the formula is returned as is, so no "cf."
			// references get expanded.
			if (customFormulaSource == null)
				return formula;

			// The names come from the original formula only, so a "cf." reference that appears
			// just in inserted text is expanded only if the same name also occurs in the original.
			var customFormulaNames = formula.ExtractCustomFormulaNames();
			var substitutedFormula = new StringBuilder(formula.InvariantFormula);
			const string customFormulaVarPrefix = "cf.";
			// Built lazily on the first name the direct source cannot resolve, then reused for the
			// remaining names.
			List<ICustomFormulaSource> allAvailableSources = null;

			foreach (var customFormulaName in customFormulaNames)
			{
				var customFormula = customFormulaSource.GetCustomFormula(customFormulaName);
				if (customFormula == null)
				{
					if (allAvailableSources == null)
					{
						// Compute a sources list (ordered from the sequence level, goint down to the method items);
						// Then try to get a formula definition by looking up by formula name from the top of this list
						var parentItem = CustomFormulaSourceHelper.GetContainingItem(customFormulaSource);
						CustomFormulaSourceManager sourcesManager;
						if (parentItem is IInjectionQueryDataItem)
							sourcesManager = new CustomFormulaSourceManager(parentItem as IInjectionQueryDataItem);
						else
							sourcesManager = new CustomFormulaSourceManager(parentItem as ISequence);
						allAvailableSources = sourcesManager.GetSources().ToList();
					}
					// Searches the source list from its start and takes the first definition
					// found; if none is found, that reference stays as written.
					customFormula = CustomFormulaSourceHelper.FindFirstFormulaVersion(customFormulaName, allAvailableSources);
				}

				if (customFormula != null)
				{
					// Replaces every occurrence of "cf.<name>" in the invariant text that is not
					// part of a longer name starting with the same text.
					var substitutedText = Regex.Replace(substitutedFormula.ToString(),
					                                    Regex.Escape(customFormulaVarPrefix + customFormulaName) + @"(?!\w)",
					                                    m => customFormula.Formula);
					// The buffer is replaced after each name, so later names are matched against
					// text that already has earlier definitions inlined.
					substitutedFormula.Clear().Append(substitutedText);
				}
			}

			var substitutedReportFormulaString = substitutedFormula.ToString();
			// The text is parsed with the default ReportFormula constructor, while table queries
			// above pass the invariant localization explicitly.
			return new ReportFormula(substitutedReportFormulaString);
		}

		#endregion helper functions
	}
}
