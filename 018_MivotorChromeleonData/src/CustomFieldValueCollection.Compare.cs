using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    public partial class CustomFieldValueCollection
    {
        /// <summary>
        /// Both missing, or the same fields (by mapping name) with the same values; deep also
        /// compares the types of the values.
        /// </summary>
        public static bool CompareCustomFieldValueCollection(CustomFieldValueCollection collectionA, CustomFieldValueCollection collectionB, bool compareDeep)
        {
            if (ReferenceEquals(collectionA, collectionB))
                return true;
            if (collectionA == null || collectionB == null || collectionA.Count != collectionB.Count)
                return false;
            foreach (ICustomFieldValue valueA in collectionA)
            {
                string key = valueA.CustomField.MappingName;
                if (!collectionB.Contains(key))
                    return false;
                if (!TypeSystemUtilities.CompareValue(valueA.Value, collectionB[key].Value, compareDeep))
                    return false;
            }
            return true;
        }
    }
}
