namespace Mivotor.Common.LogicUtil.TrayLayout
{
    /// <summary>
    /// One tube (vial, well) of a tray: the physical name the device knows it by (its position
    /// without the tray prefix) and the name shown for it.
    /// </summary>
    public class TubeDescription
    {
        public TubeDescription(string positionPrefix, string physicalName, string name)
        {
            PositionPrefix = positionPrefix ?? string.Empty;
            PhysicalName = physicalName;
            Name = name;
        }

        /// <summary>The position prefix of the tray the tube stands in (empty for a tray without one).</summary>
        public string PositionPrefix { get; private set; }

        /// <summary>The name of the position as the device takes it, e.g. 5.</summary>
        public string PhysicalName { get; private set; }

        /// <summary>The logical name of the tube, e.g. A5; the physical name where the tray names none.</summary>
        public string Name { get; private set; }
    }
}
