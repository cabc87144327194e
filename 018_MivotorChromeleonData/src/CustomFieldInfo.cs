namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A custom field as a query finds it: its names, value type and the collection it belongs to
    /// (for example "Samples.CustomFieldCollection").
    /// </summary>
    public class CustomFieldInfo : ICustomFieldInfo
    {
        public CustomFieldInfo(string mappingName, string shortName, string longName, ValueTypeId typeId, string typeCollectionId)
        {
            MappingName = mappingName;
            ShortName = shortName;
            LongName = longName;
            TypeId = typeId;
            TypeCollectionId = typeCollectionId;
        }

        public string MappingName { get; private set; }

        public string ShortName { get; private set; }

        public string LongName { get; private set; }

        public string TypeCollectionId { get; private set; }

        public ValueTypeId TypeId { get; private set; }
    }
}
