/*
 * Checks how a flat audit list is turned into titled sections for display: an entry with only a
 * title starts a new section, units are appended to values in brackets, and a null list gives an
 * empty object list.
 */
using System.Collections.Generic;
using Brimerel.TriPlusII.CmDDK.Common;
using Brimerel.TriPlusII.DataObjects;
using Xunit;

namespace Brimerel.TriPlusII.CmDDK.Common.Tests
{
    public class CmDDKUtilitiesTests
    {
        [Fact]
        public void AuditListBecomesTitledSectionsWithUnitsAppended()
        {
            var audit = new List<AuditDataInfo>
            {
                new AuditDataInfo("Loose", "1", 1),
                new AuditDataInfo("Syringe"),
                new AuditDataInfo("Temperature", "40", "C", 1),
            };

            // The expected shape: "Loose" lands in a leading section, "Syringe" opens the second
            // section, and "Temperature" with value 40 and unit C appears there as "40 [C]".
            var formatted = CmDDKUtilities.ConvertToCmFormattedDataValue(audit);

            Assert.Equal(2, formatted.ObjectList.Count);
            Assert.Equal("Loose", formatted.ObjectList[0].PropertyList[0].DisplayName.Value);
            Assert.Equal("Syringe", formatted.ObjectList[1].DisplayName.Value);
            Assert.Equal("40 [C]", formatted.ObjectList[1].PropertyList[0].Value.Value);
            Assert.Empty(CmDDKUtilities.ConvertToCmFormattedDataValue(null).ObjectList);
        }
    }
}
