/*
 * Extension helpers read, write and check attributes on layout-template XML elements, where each
 * setting is a child element whose text sits in a "value" attribute and whose kind sits in a
 * "type" attribute. Reads go from GetChildStringValue through GetChildValueElement, which checks
 * that the child and its attribute exist, to GetStringValue. Writes use SetChildStringValue when
 * the child must already exist, or AddOrSetChildStringValue to create it. A missing piece raises
 * InvalidLayoutTemplateException with a resource message formatted in the invariant culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal static class XmlHelper
    {
        private const string TypeAttributeName = "type";
        private const string ValueAttributeName = "value";
        public const string YesValue = "Y";
        private const string NoValue = "N";

        /// <summary>
        /// The comparison is ordinal and case-sensitive. Calling with no expected types always
        /// throws, because Any over an empty array is false.
        /// </summary>
        public static void AssureType(this XElement element, params string[] expectedTypes)
        {
            var typeAttribute = element.Attribute(TypeAttributeName);
            if (typeAttribute == null)
            {
                throw new InvalidLayoutTemplateException(
                    string.Format(CultureInfo.InvariantCulture,
                        Chromeleon6MappingResources.MissingTypeAttributeInLayoutTemplate, element.Name));
            }

            var type = typeAttribute.Value;
            if (!expectedTypes.Any(s => string.Equals(type, s)))
            {
                throw new InvalidLayoutTemplateException(
                    string.Format(CultureInfo.InvariantCulture,
                        Chromeleon6MappingResources.UnexpectedTypeInLayoutTemplate, type));
            }
        }

        /// <summary>
        /// Only the first child with this name is read. Both a missing child and a missing value
        /// attribute throw rather than returning null.
        /// </summary>
        public static string GetChildStringValue(this XElement parentElement, string name)
        {
            var element = parentElement.GetChildValueElement(name);
            return element.GetStringValue();
        }

        public static string GetStringValue(this XElement element)
        {
            var valueAttribute = element.Attribute(ValueAttributeName);
            if (valueAttribute == null)
            {
                throw new InvalidLayoutTemplateException(
                    string.Format(CultureInfo.InvariantCulture,
                        Chromeleon6MappingResources.MissingValueAttributeInLayoutTemplate, element.Name));
            }

            return valueAttribute.Value;
        }

        /// <summary>
        /// Passing null removes the value attribute, so a later GetStringValue on this element
        /// would throw.
        /// </summary>
        public static void SetStringValue(this XElement element, string value)
        {
            element.SetAttributeValue(ValueAttributeName, value);
        }

        /// <summary>
        /// The child must already exist, but it need not yet have a value attribute; the attribute
        /// is created or overwritten.
        /// </summary>
        public static void SetChildStringValue(this XElement parentElement, string name, string value)
        {
            var element = parentElement.Element(name);
            if (element == null)
            {
                throw new InvalidLayoutTemplateException(
                    string.Format(CultureInfo.InvariantCulture,
                        Chromeleon6MappingResources.MissingElementInLayoutTemplate, name));
            }

            element.SetStringValue(value);
        }

        /// <summary>
        /// Returns the element rather than the string so callers can go on working with a child
        /// that is known to carry a value.
        /// </summary>
        public static XElement GetChildValueElement(this XElement parentElement, string name)
        {
            var element = parentElement.Element(name);
            if (element == null)
            {
                throw new InvalidLayoutTemplateException(
                    string.Format(CultureInfo.InvariantCulture,
                        Chromeleon6MappingResources.MissingElementInLayoutTemplate, name));
            }

            var valueAttribute = element.Attribute(ValueAttributeName);
            if (valueAttribute == null)
            {
                throw new InvalidLayoutTemplateException(
                    string.Format(CultureInfo.InvariantCulture,
                        Chromeleon6MappingResources.MissingValueAttributeInLayoutTemplate, name));
            }

            return element;
        }

        /// <summary>
        /// A missing child is created empty and appended as the parent's last child before its
        /// value is set.
        /// </summary>
        public static void AddOrSetChildStringValue(this XElement parent, string name, string value)
        {
            var element = parent.Element(name);
            if (element == null)
            {
                element = new XElement(name);
                parent.Add(element);
            }

            element.SetAttributeValue(ValueAttributeName, value);
        }

        /// <summary>
        /// Encodes true as "Y" and false as "N". YesValue is public so that readers can compare
        /// stored flags against it.
        /// </summary>
        public static string ToYesNoValue(this bool value)
        {
            return value ? YesValue : NoValue;
        }
    }
}
