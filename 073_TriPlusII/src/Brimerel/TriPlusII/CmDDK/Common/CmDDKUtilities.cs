/*
 * Turns a flat list of audit entries into the nested section-and-property structure that
 * CmFormattedDataValue serializes to XML. FormatValue builds the text shown for each property.
 * ConvertToCmFormattedDataValue walks the list once, in order, so where the header entries sit
 * decides which section each data entry lands in.
 */
using Brimerel.TriPlusII.DataObjects;
using System.Collections.Generic;
using Brimerel.TriPlusII.CmDDK.Common;

namespace Brimerel.TriPlusII.CmDDK.Common
{
    public class CmDDKUtilities
    {
        #region public static formatting methods

        /// <summary>
        /// This method formats the value to be displayed in the status window. If the unit is empty the value would not be appended to the 
        /// unit.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string FormatValue(string value, string unit)
        {
            string formattedValue = "";
            // A null or empty unit returns the value unchanged; otherwise value "40" with unit "C"
            // becomes "40 [C]".
            if (string.IsNullOrEmpty(unit))
            {
                formattedValue = value;
            }
            else
            {
                formattedValue = value + " [" + unit + "]";
            }
            return formattedValue;
        }

        #endregion
        #region public static methods
        /// <summary>
        /// Each entry with IsData false opens a new section named by its Parameter, and each later
        /// data entry becomes a property of the section opened most recently. For example, header
        /// "Common", then data 40 with unit "C", then header "Chroma1" gives two sections: the
        /// first holds "40 [C]" and the second is empty. A null list gives an empty result.
        /// </summary>
        public static global::TriPlusII.CmDDK.Common.CmFormattedDataValue ConvertToCmFormattedDataValue(List<AuditDataInfo> auditDataInfos)
        {
            var cmFormattedDataValue = new global::TriPlusII.CmDDK.Common.CmFormattedDataValue();
            var objectValue = ((global::TriPlusII.CmDDK.Common.ObjectValue)(null));
            var propertyValue = ((global::TriPlusII.CmDDK.Common.PropertyValue)(null));
            if (auditDataInfos != null)
            {
                foreach (var auditDataInfo in auditDataInfos)
                {
                    if (auditDataInfo.IsData == false)
                    {
                        objectValue = new global::TriPlusII.CmDDK.Common.ObjectValue();
                        objectValue.DisplayName.Value = auditDataInfo.Parameter;
                        cmFormattedDataValue.ObjectList.Add(objectValue);
                    }
                    else
                    {
                        // Data that comes before any header goes into an unnamed section created
                        // here, and the data entries after it reuse that section.
                        if (objectValue == null)
                        {
                            objectValue = new global::TriPlusII.CmDDK.Common.ObjectValue();
                            cmFormattedDataValue.ObjectList.Add(objectValue);
                        }

                        propertyValue = new global::TriPlusII.CmDDK.Common.PropertyValue();
                        propertyValue.DisplayName.Value = auditDataInfo.Parameter;
                        propertyValue.Value.Value = CmDDKUtilities.FormatValue(auditDataInfo.NewValue.ToString(), auditDataInfo.Unit);
                        objectValue.PropertyList.Add(propertyValue);
                    }
                }
            }
            return cmFormattedDataValue;
        }
        #endregion
    }
}
