namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Flags, one per Chromeleon 6 component value, that CreateCustomFieldBuilders reads to decide
    /// which custom field builders to register. Each flag defaults to false.
    /// </summary>
    internal class UnsupportedComponentDataUsage
    {
        public bool IsKovatsIndexUsed { get; set; }
        public bool IsMassPeak1Used { get; set; }
        public bool IsMassPeak2Used { get; set; }
        public bool IsMassPeak3Used { get; set; }
        public bool IsMsCheckTracesUsed { get; set; }
        public bool IsMsFilterConditionsUsed { get; set; }
        public bool IsMsThresholdUsed { get; set; }
    }
}
