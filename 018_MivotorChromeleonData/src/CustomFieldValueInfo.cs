using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A value of a custom field as a query finds it, with its text.
    /// </summary>
    public class CustomFieldValueInfo : ICustomFieldValueInfo
    {
        public CustomFieldValueInfo(object value, string stringValue)
        {
            Value = value;
            StringValue = stringValue;
        }

        public Object Value { get; private set; }

        public String StringValue { get; private set; }
    }
}
