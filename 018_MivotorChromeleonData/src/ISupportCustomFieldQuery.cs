
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A collection of predefined methods to process custom annotation query.
    /// </summary>
    internal interface ISupportCustomFieldQuery
    {
        /// <summary>
        /// Two lookups of one custom field, either by its info or by collection, short name and
        /// value type.
        /// </summary>
        ICustomField GetCustomField(ICustomFieldInfo info);
        ICustomField GetCustomField(string collection, string shortName, ValueTypeId type);
    }

}
