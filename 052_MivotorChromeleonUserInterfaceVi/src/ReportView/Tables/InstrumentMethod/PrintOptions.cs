using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.FormattedData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
	/// <summary>
	/// Builds one print option per formattable method block, giving blocks that share a type name
	/// distinct display names.
	/// </summary>
	public class PrintOptions
	{
		/// <summary>
		/// Collect the components of the method that will have print options
		/// </summary>
		/// <param name="method">The method</param>
		/// <returns>List of print options that belong to the method</returns>
		public static IEnumerable<PrintOption> GetComponentsPrintOptions(IMethod method)
		{
			if (method == null)
			{
				throw new ArgumentNullException("method");
			}

			// Sorting is done once, after names are made unique, so a numbered or symbol-suffixed
			// name sorts among the others by culture.
			return GetUnsortedPrintOptions(method).OrderBy(op => op.DisplayName, StringComparer.CurrentCulture);
		}

		private static IEnumerable<PrintOption> GetUnsortedPrintOptions(IMethod method)
		{
			// Instruments tend to have multiple pause and smartstart nodes
			// Need to provide separate print options to show the remark for each of them
			var formattableData = method.MethodData.OfType<IFormattableMethodDataBlock>();

			// Distinct keeps one representative per type name, so each group of same-named blocks
			// is expanded exactly once below.
			var distinctBlocks = formattableData.Distinct(new FormattableMethodDataBlockDistinctComparer());

			foreach (IFormattableMethodDataBlock block in distinctBlocks)
			{
				// Distinctness is not enough to make sure we have a unique display name.
				// For example, two pause blocks will aways be distinct because remarks for separate blocks
				// are independent, but still they will have the same name.
				// Thus further check for possible name ambiguity.
				IFormattableMethodDataBlock localBlock = block;
				// Query is re-enumerated by Count and by the loop; the index given to each block
				// depends on both seeing the same order.
				var allBlocksOfSameType = from bl in formattableData
										  where bl.TypeShortDisplayName.Equals(localBlock.TypeShortDisplayName, StringComparison.CurrentCulture)
										  select bl;

				if (allBlocksOfSameType.Count() > 1)
				{
					// Assume enumeration is reliable and the ordering is preserved
					// because for saving we rely on remark order to be the same.
					int index = 0;

					foreach (IFormattableMethodDataBlock instance in allBlocksOfSameType)
					{
						// Index is the position within the same-named group, so "Pause (0)",
						// "Pause (1)" follow method data order when no symbol name exists.
						string remarkName = GetUnambiguousBlockName(instance, index++);

						var option = new PrintOption(remarkName, true, "instrument_method_extended", instance);
						yield return option;
					}
				}
				else
				{
					var option = new PrintOption(localBlock.TypeShortDisplayName, true, "instrument_method_extended", localBlock);
					yield return option;
				}
			}
		}

		private static string GetUnambiguousBlockName(IFormattableMethodDataBlock block, int index)
		{
			IFormattablePlugInDataBlock pluginBlock = block as IFormattablePlugInDataBlock;
			IPlugInDataBlock systemBlock = block as IPlugInDataBlock;

			// A plug-in symbol name wins over the system block id; the position index is used only
			// when neither has one.
			if (pluginBlock != null && !string.IsNullOrEmpty(pluginBlock.SymbolName))
			{
				return string.Format("{0} ({1})", block.TypeShortDisplayName, pluginBlock.SymbolName);
			}
			else if (systemBlock != null && !string.IsNullOrEmpty(systemBlock.DataBlockId.SymbolName))
			{
				return string.Format("{0} ({1})", block.TypeShortDisplayName, systemBlock.DataBlockId.SymbolName);
			}
			else
			{
				return string.Format("{0} ({1})", block.TypeShortDisplayName, index);
			}
		}

		private class FormattableMethodDataBlockDistinctComparer : IEqualityComparer<IFormattableMethodDataBlock>
		{
			/// <summary>
			/// Equality is by type short display name only, under the current culture, so two
			/// different blocks with the same name count as equal.
			/// </summary>
			public bool Equals(IFormattableMethodDataBlock x, IFormattableMethodDataBlock y)
			{
				if (x == null && y == null)
				{
					return true;
				}

				if (x == null || y == null)
				{
					return false;
				}

				return StringComparer.CurrentCulture.Compare(x.TypeShortDisplayName, y.TypeShortDisplayName)
					== 0;
			}

			/// <summary>
			/// Hash uses ordinal string hashing while Equals uses culture comparison; names equal
			/// under culture but differing ordinally may land in different buckets.
			/// </summary>
			public int GetHashCode(IFormattableMethodDataBlock obj)
			{
				if (obj == null || obj.TypeShortDisplayName == null)
				{
					return 0;
				}

				return obj.TypeShortDisplayName.GetHashCode();
			}
		}
	}
}
