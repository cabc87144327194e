/*
 * Sorts overlayed chromatograms by the position of their injection in its containing list, then by
 * channel name, ignoring case. Callers share a single comparer through Instance.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
	/// <summary>
    /// <para>Compares OverlayedChromatogram objects for which one comes first
	/// in the chromotatogram overlay.</para>
	/// <para>The comparer instance can be obtained using ChromatogramOverlayOrder.Instance.</para>
	/// </summary>
	class ChromatogramOverlayOrder : IComparer<OverlayedChromatogram>
	{
		const int x_smaller_y = -1;
		const int x_equals_y = 0;
		const int x_greater_y = 1;

		/// <summary>
		/// Singleton instance of the comparer object.
		/// </summary>
		internal static ChromatogramOverlayOrder Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new ChromatogramOverlayOrder();

				return m_Instance;
			}
		}
		private static ChromatogramOverlayOrder m_Instance = null;

		/// <summary>
		/// A null injection, or one not held in a list, gets -1 and so sorts before every injection
		/// at index 0 or higher.
		/// </summary>
		private static int InjectionNumber(IInjection x)
		{
			if (x == null)
				return x_smaller_y;

			if (x.ContainingList == null)
				return x_smaller_y;

			return x.ContainingList.IndexOf(x);
		}

		private static int CompareInjection(IInjection x, IInjection y)
		{
			int xNum = InjectionNumber(x);
			int yNum = InjectionNumber(y);

			// The indices are compared rather than subtracted, so the result is always -1, 0 or 1.
			if (xNum < yNum)
				return x_smaller_y;

			if (xNum > yNum)
				return x_greater_y;

			return x_equals_y;
		}

        private static int CompareChannel(string x, string y)
		{
			// Null and empty names count as equal and come before any named channel.
			if (String.IsNullOrEmpty(x) && String.IsNullOrEmpty(y))
				return x_equals_y;

			if (String.IsNullOrEmpty(x))
				return x_smaller_y;

			if (String.IsNullOrEmpty(y))
				return x_greater_y;

			return String.Compare(x, y, true,
						System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The channel name only matters when both injections have the same index. Neither x nor y
		/// may be null, because their properties are read without a check.
		/// </summary>
		public int Compare(OverlayedChromatogram x, OverlayedChromatogram y)
		{
			int result = CompareInjection(x.Injection, y.Injection);

			if (result == x_equals_y)
				result = CompareChannel(x.ChannelName, y.ChannelName);

			return result;
		}
	}
}
