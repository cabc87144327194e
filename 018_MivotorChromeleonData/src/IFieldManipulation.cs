namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Tag interface for internal classes that need special handling when their properties are changed
    /// </summary>
    internal interface IFieldManipulation
    {
        /// <summary>
        /// Updates the mapping name when the field is changed.
        /// </summary>
        void UpdateMappingName(string mappingName);
    }
}
