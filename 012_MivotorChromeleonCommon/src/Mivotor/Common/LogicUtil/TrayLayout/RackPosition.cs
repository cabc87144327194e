namespace Mivotor.Common.LogicUtil.TrayLayout
{
    /// <summary>
    /// A position of a sampler's trays: the tray (its position prefix) and the name of the tube in it. Its text
    /// is the position as an injection stores it and the sampler takes it: "1:A1", or "5" in a tray without a prefix.
    /// </summary>
    public class RackPosition
    {
        public RackPosition(string trayName, string tubeName)
        {
            TrayName = trayName ?? string.Empty;
            TubeName = tubeName;
        }

        /// <summary>The position as it is written: "1:A1", or "5" in a tray without a prefix.</summary>
        public RackPosition(string position)
        {
            string[] parts = position.SplitPosition();
            TrayName = parts[0];
            TubeName = parts[1];
        }

        /// <summary>The position prefix of the tray (empty for a tray without one).</summary>
        public string TrayName { get; private set; }

        /// <summary>The name of the tube, e.g. A1.</summary>
        public string TubeName { get; private set; }

        public override string ToString()
        {
            return TrayName.Length == 0 ? TubeName : TrayName + PositionExtensions.PrefixSeparator + TubeName;
        }
    }
}
