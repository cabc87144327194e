namespace Mivotor.Common.LogicUtil.TrayLayout
{
    /// <summary>
    /// Positions as they are written: the position prefix of the tray and the physical name of the
    /// tube joined by a colon ("R:5"), or the physical name alone where the tray has no prefix ("5").
    /// </summary>
    public static class PositionExtensions
    {
        public const char PrefixSeparator = ':';

        /// <summary>
        /// How many positions follow the start position (compared as written, case ignored); -1 when the start
        /// position is not one of them.
        /// </summary>
        public static int AvailablePositions(this System.Collections.Generic.IEnumerable<RackPosition> positions, RackPosition start)
        {
            var texts = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(positions, position => position.ToString()));
            int index = texts.FindIndex(text => string.Equals(text, start.ToString(), System.StringComparison.OrdinalIgnoreCase));
            return index < 0 ? -1 : texts.Count - index - 1;
        }

        /// <summary>
        /// The position split into its two parts: element 0 is the position prefix (empty when there is
        /// none), element 1 the physical name of the tube.
        /// </summary>
        public static string[] SplitPosition(this string position)
        {
            if (string.IsNullOrEmpty(position))
                return new[] { string.Empty, string.Empty };

            int separator = position.IndexOf(PrefixSeparator);
            if (separator < 0)
                return new[] { string.Empty, position.Trim() };

            return new[] { position.Substring(0, separator).Trim(), position.Substring(separator + 1).Trim() };
        }
    }
}
