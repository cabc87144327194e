/*
 * Fills an object's public fields that carry a SourceMapAtribute, taking named values from the
 * static SourceObject when it is a MessageData and creating an instance for any marked field still
 * null. TransformedObject loops over the fields and calls FillObject for each one, and FillObject
 * calls GetSourceValue; SourceObject is shared static state and must be set first.
 */
using Brimerel.TriPlusII.Services;
using System.Reflection;
using System;

namespace Brimerel.TriPlusII.Utilities
{
    public class TransformUtility 
    {
        /// <summary>
        /// Shared by all callers; while it is null or not a MessageData, every lookup yields null.
        /// </summary>
        public static object SourceObject { get; set; }

        /// <summary>
        /// Changes obj in place and returns the same reference; GetFields() without flags lists
        /// only public fields.
        /// </summary>
        public static object TransformedObject(object obj)
        {
            foreach (FieldInfo field in obj.GetType().GetFields())
            {
                FillObject(field, obj);
            }

            return obj;
        }

        private static void FillObject(FieldInfo field, object obj)
        {
            var sourceMapAtribute = (SourceMapAtribute)Attribute.GetCustomAttribute(field, typeof(SourceMapAtribute));
            if (sourceMapAtribute != null)
            {
                // An empty name or the literal "Custom" skips the lookup and leaves the field's
                // value as it is.
                if (!string.IsNullOrEmpty(sourceMapAtribute.PropertyName) && sourceMapAtribute.PropertyName != "Custom")
                {
                    var value = GetSourceValue(sourceMapAtribute.PropertyName, field.FieldType);
                    field.SetValue(obj, value);
                }

                var fieldType = field.FieldType;
                var fieldObj = field.GetValue(obj);

                // Runs after the lookup, so a null lookup result is replaced by a new instance of
                // the field's type.
                if (fieldObj == null)
                {
                    fieldObj = Activator.CreateInstance(fieldType);
                    field.SetValue(obj, fieldObj);
                }
            }
        }

        private static object GetSourceValue(string propertyName, Type type)
        {
            if (SourceObject == null)
                return null;

            var messageData = SourceObject as MessageData;
            object value = null;
            if (messageData != null && messageData.Parameters != null)
            {
                value = messageData.GetParameter(propertyName);
                // Only Int32 targets are converted; other types get the raw parameter. Example:
                // "42" gives 42, while "" or "abc" gives 0 because parsedValue stays 0.
                if (value != null && type != typeof(string))
                {
                    if (type == typeof(Int32))
                    {
                        Int32 parsedValue = 0;
                        if (value.ToString() != "")
                            Int32.TryParse(value.ToString(), out parsedValue);
                        value = parsedValue;
                    }
                }
            }

            return value;
        }
    }

    /// <summary>
    /// Targets are declared as classes, properties and fields; the utility above reads the attribute
    /// from fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SourceMapAtribute : Attribute
    {
        private string propertyName;

        public SourceMapAtribute(string propertyName)
        {
            this.propertyName = propertyName;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public virtual object GetValue(object source)
        {
            return null;
        }
    }
}
