/*
 * Orders navigator entries. ChannelDataComparer sorts single channels and ChannelGroupComparer
 * sorts channel groups. Both first rank an item by a type index and only compare text when the
 * indexes are equal. A group ranks like an evaluation channel if it holds plain channels and at
 * least one of them is an evaluation channel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// Puts evaluation channels before all others, then orders by the natural (logical) comparison of Name,
	/// not DisplayName.
	/// </summary>
	public class ChannelDataComparer : IComparer<ChannelData>
	{
		private const int x_smaller_y = -1;
		private const int x_equals_y = 0;
		private const int x_greater_y = 1;

		/// <summary>
		/// Only the relative order of 0 and 2 matters: evaluation channels sort ahead of all
		/// others.
		/// </summary>
		private Int32  ChannelTypeIndex(ChannelData x)
		{
			if (x.IsEvaluationChannel)
			{
				return 0;
			}
			else
			{
				return 2;
			}
		}

		public Int32 Compare(ChannelData x, ChannelData y)
		{
			var idx_x = ChannelTypeIndex(x);
			var idx_y = ChannelTypeIndex(y);

			if (idx_x < idx_y)
			{
				return x_smaller_y;
			}
			else if (idx_x > idx_y)
			{
				return x_greater_y;
			}
			else
			{
				// Ties within the same rank are decided by NaturalCompare on Name.
				return x.Name.NaturalCompare(y.Name);
			}
		}
	}

	internal class ChannelGroupComparer : IComparer<ChannelDataGroup>
	{
		private const int x_smaller_y = -1;
		private const int x_equals_y = 0;
		private const int x_greater_y = 1;

		/// <summary>
		/// A group of groups always takes the later rank. Any other group takes the early rank as
		/// soon as one of its channels is an evaluation channel.
		/// </summary>
		private Int32 ChannelTypeIndex(ChannelDataGroup x)
		{
			if (!x.IsGroupOfGroups)
			{
                foreach (var channel in x.Channels)
                {
					if (channel.IsEvaluationChannel)
					{
                        return 0;
                    }
                }
            }
			return 2;
		}

		public Int32 Compare(ChannelDataGroup x, ChannelDataGroup y)
		{
			var idx_x = ChannelTypeIndex(x);
			var idx_y = ChannelTypeIndex(y);

			if (idx_x < idx_y)
			{
				return x_smaller_y;
			}
			else if (idx_x > idx_y)
			{
				return x_greater_y;
			}
            else
            {
                // Ties are broken by a case-insensitive, invariant-culture comparison of the group
                // text.
                return String.Compare(x.Text, y.Text, true, System.Globalization.CultureInfo.InvariantCulture);
            }
		}
	}
}
