using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Helper methods for injection selectors.
	/// </summary>
	public static class InjectionSelectorUtilities
	{
		internal static IList<IInjection> SelectAllStandardsIn(
			ISequence sequence, int firstIndex, int lastIndex, string processingMethodName)
		{
			List<IInjection> selection = new List<IInjection>();

			IInjectionList injections = sequence.Injections;
			// Both bounds are inclusive; callers keep them within the injection list.
			for (int index = firstIndex; index <= lastIndex; index++)
			{
				IInjection current = injections[index];

				if (InjectionType.Standard == current.Type.Value)
				{
					var methodName = current.ProcessingMethodName;
					if (methodName != null)
					{
						string name = methodName.Value;
						if (!string.IsNullOrEmpty(name))
						{
							// The method name is compared case-insensitively with the invariant
							// culture.
							if (name.Equals(processingMethodName, System.StringComparison.InvariantCultureIgnoreCase))
							{
								selection.Add(current);
							}
						}
					}
				}
			}

			return selection;
		}

		internal static int FindOppositeEndOfGroupStandard(ISequence sequence, int start, int indexDelta)
		{
			IInjectionList injections = sequence.Injections;

			bool standardFound = false;
			int index;
			// Moves in steps of indexDelta (±1) until one step past the first non-standard after a
			// standard.
			for (index = start; index >= 0 && index < injections.Count; index += indexDelta)
			{
				IInjection current = injections[index];

				if (InjectionType.Standard == current.Type.Value)
				{
					standardFound = true;
				}
				else if (standardFound)
				{
					// The stop index is the non-standard itself, one past the group; for example,
					// standards at 3 and 4 searched forward from 3 stop at 5 if 5 is an unknown.
					break;
				}
			}

			// Clamping into 0..Count-1 also covers running off either end of the list.
			return System.Math.Max(0, System.Math.Min(injections.Count - 1, index));
		}

		internal static int IndexOfUnknownOrStandardGroupEnd(ISequence sequence, IInjection injection)
		{
			IInjectionList injections = sequence.Injections;

			int index = injections.IndexOf(injection);

			// For a standard the index is moved to the end of its group; an unknown keeps its own
			// index.
			if (InjectionType.Standard == injection.Type.Value)
				index = FindOppositeEndOfGroupStandard(sequence, index, 1);

			return System.Math.Max(0, System.Math.Min(injections.Count - 1, index));
		}

		/// <summary>
		/// Retrieve a parent as a parent containing this injection as of the time it was
		/// locked by Inject Hold.
		/// </summary>
		/// <param name="injection">Injection in question.</param>
		/// <returns>
		/// <para>
		/// For non-locked injections, the current parent of the injection.
		/// </para><para>
		/// For locked injections, the older version of the parent, containing the
		/// injection as of the time it was locked by Inject Hold.
		/// </para>
		/// </returns>
		public static IParentItem GetEffectiveParent(this IInjection injection)
		{
			IParentItem parent = injection.Parent;
			// Only a locked injection with a log entry is mapped to the parent version at its lock
			// transaction.
			if (parent != null && injection.SingleInjectionLocked)
			{
				ITransactionLogEntry entry = injection.SingleInjectionLockLogEntry;
				if (entry != null)
				{
					long transactionNumber = entry.Number;
					// This may be null when no version of the parent exists at or before that
					// transaction.
					parent = (IParentItem)parent.GetVersionWithTransactionNumberLessOrEqual(transactionNumber);
				}
			}
			return parent;
		}

		/// <summary>
		/// Retrieves an older version of the item.
		/// </summary>
		/// <param name="item">Item in question.</param>
		/// <param name="transactionNumber">Transaction number.</param>
		/// <returns>
		/// <para>
		/// The latest version of the item that was created for the transaction or earlier transactions,
		/// or null if the item does not exist in any such version.
		/// </para>
		/// </returns>
		public static IDataItem GetVersionWithTransactionNumberLessOrEqual(this IDataItem item, long transactionNumber)
		{
			// Relies on the version list being ordered so that LastOrDefault gives the latest
			// matching version.
			IDataItemVersionInfo createVersion = item.VersionInfoList.LastOrDefault(i => i.CreationTransactionNumber <= transactionNumber);
			if (createVersion == null)
				return null;

			// The version is returned as a plain data item, whatever its concrete kind.
			return item.GetVersion(createVersion.Number);
		}

		internal static string GetProcessingMethodNameOrNull(this IInjection injection)
		{
			string name = null;

			if (injection != null)
			{
				var methodName = injection.ProcessingMethodName;
				if (methodName != null)
				{
					string tmpName = methodName.Value;
					// A name that is empty is treated the same as a missing one.
					if (!string.IsNullOrEmpty(tmpName))
						name = tmpName;
				}
			}

			return name;
		}
	}
}
