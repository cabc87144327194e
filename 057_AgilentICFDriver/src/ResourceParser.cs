/*
 * Static helpers that read ICF resource property descriptions and values. They extract precision
 * and unit from formatting infos and pull out typed values by testing runtime interfaces. They
 * also turn any value, including nested collections, into display text with its unit appended.
 * GetValueText recurses through collections and falls back to GetInterfaceType to name value types
 * it does not recognise.
 */
using System;
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
    internal class ResourceParser
    {
        /// <summary>
        /// The constructor is private because every member is static.
        /// </summary>
        private ResourceParser()
        {
        }

        /// <summary>
        /// Returns DecimalPlaces of the first precision entry; null means no precision entry
        /// exists.
        /// </summary>
        public static int? GetDecimalPlaces(IICResourcePropertyFormattingInfo[] formattingInfos)
        {
            foreach (IICResourcePropertyFormattingInfo formattingInfo in formattingInfos)
            {
                if (formattingInfo is IICResourcePropertyPrecision)
                {
                    return ((IICResourcePropertyPrecision)formattingInfo).DecimalPlaces;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first unit entry's text even when it is empty. A null description or a
        /// missing unit entry gives an empty string.
        /// </summary>
        public static string GetUnit(IICResourcePropertyDescription description)
        {
            if (description != null)
            {
                foreach (IICResourcePropertyFormattingInfo formattingInfo in description.FormattingInfos)
                {
                    if (formattingInfo is IICResourcePropertyUnit)
                    {
                        return ((IICResourcePropertyUnit)formattingInfo).Unit;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only a double-typed value yields a number; int values and all other types return null
        /// rather than being converted.
        /// </summary>
        public static double? GetValueAsDouble(IICResourcePropertyValue value)
        {
            if (value is IICResourcePropertyValueDouble)
            {
                return ((IICResourcePropertyValueDouble)value).Value;
            }

            return null;
        }

        public static string GetValueText(
          IICResourcePropertyDescription description,
          IICResourcePropertyValue value,
          bool useDisplayNames)
        {
            // The type tests run in this order, so a value implementing several of these
            // interfaces is formatted by the first one that matches.
            if (value is IICResourcePropertyValueInt)
            {
                return AddUnit(((IICResourcePropertyValueInt)value).Value.ToString(), description);
            }

            if (value is IICResourcePropertyValueDouble)
            {
                // ToString uses the current culture, so 1.5 may appear as "1,5".
                return AddUnit(((IICResourcePropertyValueDouble)value).Value.ToString(), description);
            }

            if (value is IICResourcePropertyValueBool)
            {
                // Booleans always print as the fixed English words yes or no.
                return AddUnit(((IICResourcePropertyValueBool)value).Value ? "yes" : "no", description);
            }

            if (value is IICResourcePropertyValueString)
            {
                string v = ((IICResourcePropertyValueString)value).Value;

                // When display names are on, a string that matches an entry of the first
                // possible-value list is shown by that entry's DisplayName; unmatched strings are
                // shown raw.
                if (useDisplayNames && description != null)
                {
                    foreach (IICResourcePropertyContraint constraint in description.Constraints)
                    {
                        if (constraint is IICResourcePropertyPossibleValueListString)
                        {
                            IICResourcePropertyPossibleValueListString pv = (IICResourcePropertyPossibleValueListString)constraint;
                            foreach (IICNamedStringValue namedValue in pv.PossibleValues)
                            {
                                if (namedValue.Value == v)
                                {
                                    return AddUnit(namedValue.DisplayName, description);
                                }
                            }
                            // Only the first string possible-value list is searched; the break
                            // stops there whether or not v matched.
                            break;
                        }
                    }
                }

                return AddUnit(v, description);
            }

            if (value is IICResourcePropertyValueCollection)
            {
                string sCollection = string.Empty;

                foreach (IICResourcePropertyValue itemValue in ((IICResourcePropertyValueCollection)value).Entries)
                {
                    // Each entry looks up its own description by ID. Without a match the entry is
                    // formatted with no description, so no unit or display name applies to it.
                    IICResourcePropertyDescription itemDescription = null;

                    if (description != null)
                    {
                        // Here description is cast to the collection form, so a collection value
                        // needs a collection description whenever description is not null.
                        foreach (IICResourcePropertyDescription entryDescription in ((IICResourcePropertyDescriptionCollection)description).Entries)
                        {
                            if (entryDescription.ID == itemValue.ID)
                            {
                                itemDescription = entryDescription;
                                break;
                            }
                        }
                    }

                    string name = itemValue.ID;
                    if (useDisplayNames && itemDescription != null)
                    {
                        name = itemDescription.Name;
                    }

                    // Nested collections are formatted the same way through recursion. For
                    // example, entries A=1 and B=true give "[A=1, B=yes]" before the collection's
                    // own unit is added.
                    string strItem = name + "=" + GetValueText(itemDescription, itemValue, useDisplayNames);

                    if (!string.IsNullOrEmpty(sCollection))
                    {
                        sCollection += ", ";
                    }

                    sCollection += strItem;
                }

                return AddUnit("[" + sCollection + "]", description);
            }

            // Value types not recognised above are named by the most derived value interface
            // GetInterfaceType finds.
            return AddUnit("unknown value (" + GetInterfaceType(typeof(IICResourcePropertyValue), value) + ")", description);
        }

        /// <summary>
        /// Appends a space and the first non-empty unit among the formatting infos; for example,
        /// "5" with unit min gives "5 min". Empty unit entries are skipped rather than ending the
        /// search.
        /// </summary>
        private static string AddUnit(string value, IICResourcePropertyDescription description)
        {
            if (description != null)
            {
                foreach (IICResourcePropertyFormattingInfo formattingInfo in description.FormattingInfos)
                {
                    if (formattingInfo is IICResourcePropertyUnit)
                    {
                        string unit = ((IICResourcePropertyUnit)formattingInfo).Unit;
                        if (!string.IsNullOrEmpty(unit))
                        {
                            return value + " " + unit;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Walks down from baseInterfaceType. Whenever obj implements an interface strictly derived
        /// from the current one, it recurses into that interface. It returns the name of the
        /// interface where no further derived one exists. If several branches exist, the one taken
        /// depends on the order of GetInterfaces, which .NET does not fix.
        /// </summary>
        public static string GetInterfaceType(Type baseInterfaceType, object obj)
        {
            foreach (Type curInterfaceType in obj.GetType().GetInterfaces())
            {
                if (baseInterfaceType.IsAssignableFrom(curInterfaceType))
                {
                    if (curInterfaceType != baseInterfaceType)
                    {
                        return GetInterfaceType(curInterfaceType, obj);
                    }
                }
            }
            return baseInterfaceType.Name;
        }

        /// <summary>
        /// The description's type decides the result. The value must then be the matching editable
        /// type, because the result of the as-cast is dereferenced without a null check. Other
        /// description types return null. The three methods below follow the same pattern.
        /// </summary>
        public static double? TryGetDoubleValue(
          IICResourcePropertyDescription description,
          IICResourcePropertyValueEditable value)
        {
            if (description is IICResourcePropertyDescriptionDouble)
            {
                var curValue = value as IICResourcePropertyValueDoubleEditable;
                double my = curValue.Value;
                return my;
            }
            return null;
        }

        public static int? TryGetIntValue(
          IICResourcePropertyDescription description,
          IICResourcePropertyValueEditable value)
        {
            if (description is IICResourcePropertyDescriptionInt)
            {
                var curValue = value as IICResourcePropertyValueIntEditable;
                int my = curValue.Value;
                return my;
            }
            return null;
        }

        public static bool? TryGetBooleanValue(
          IICResourcePropertyDescription description,
          IICResourcePropertyValueEditable value)
        {
            if (description is IICResourcePropertyDescriptionBool)
            {
                var curValue = value as IICResourcePropertyValueBoolEditable;
                bool my = curValue.Value;
                return my;
            }
            return null;
        }

        /// <summary>
        /// Null is returned both for a non-string description and for a string whose value is null.
        /// </summary>
        public static string TryGetStringValue(
          IICResourcePropertyDescription description,
          IICResourcePropertyValueEditable value)
        {
            if (description is IICResourcePropertyDescriptionString)
            {
                var curValue = value as IICResourcePropertyValueStringEditable;
                string my = curValue.Value;
                return my;
            }
            return null;
        }
    }
}
