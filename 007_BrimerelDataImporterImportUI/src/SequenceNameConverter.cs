using System;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Reads an edited sequence name as a valid item name: characters an item name may not hold
    /// are dropped; a name of none is refused.
    /// </summary>
    internal class SequenceNameConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                string name = DataItemArgumentTester.SanitiseItemName(text, ItemTypeId.Sequence, string.Empty);
                if (string.IsNullOrEmpty(name))
                {
                    throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is no valid sequence name.", text));
                }
                return name;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
