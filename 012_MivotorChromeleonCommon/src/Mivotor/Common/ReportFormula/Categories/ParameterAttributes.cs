using System;
using System.Reflection;
using System.Resources;

namespace Mivotor.Common.ReportFormula.Categories
{
    /// <summary>Marks a property of a <see cref="ParameterContainer"/> as the argument at an index.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ParameterAttribute : Attribute
    {
        private object m_Default;

        public ParameterAttribute(int index)
        {
            Order = index;
        }

        /// <summary>The index of the argument.</summary>
        public int Order { get; private set; }

        /// <summary>The order among properties that share the index (alternatives for one argument).</summary>
        public int SubIndex { get; set; }

        /// <summary>The value of the parameter when its argument is left out.</summary>
        public object Default
        {
            get { return m_Default; }
            set
            {
                m_Default = value;
                HasDefault = true;
            }
        }

        public bool HasDefault { get; private set; }

        /// <summary>The argument is left out of the formula while the parameter holds its default (and all after it do).</summary>
        public bool HiddenIfDefault { get; set; }

        /// <summary>A text property that receives the name of the property that took the argument.</summary>
        public string RecordTo { get; set; }
    }

    /// <summary>The range (and decimal places in the editor) of a numeric parameter.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class NumericAttribute : Attribute
    {
        public NumericAttribute(double minimum, double maximum)
            : this(minimum, maximum, 0)
        {
        }

        public NumericAttribute(double minimum, double maximum, int decimalPlaces)
        {
            Minimum = minimum;
            Maximum = maximum;
            DecimalPlaces = decimalPlaces;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public int DecimalPlaces { get; private set; }
    }

    /// <summary>A text parameter that is a formula giving a value of a kind; quoted when it is written as a text.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class FormulaAttribute : Attribute
    {
        public FormulaAttribute(ReportValue.ValueType type)
        {
            Type = type;
        }

        public ReportValue.ValueType Type { get; private set; }

        public bool Quoted { get; set; }
    }

    /// <summary>A parameter that applies while another property (of the container) has a value.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ConditionAttribute : Attribute
    {
        public ConditionAttribute(string property, object value)
        {
            Property = property;
            Value = value;
        }

        public string Property { get; private set; }

        public object Value { get; private set; }

        /// <summary>When the parameter takes an argument, the other property is set to the value.</summary>
        public bool WriteOnParse { get; set; }
    }

    /// <summary>
    /// A member of an enumeration of choices: the text formulas write for it and the resource
    /// that names it for the user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ChoiceAttribute : Attribute
    {
        public ChoiceAttribute(string formulaString, string displayNameId, Type resourceType)
        {
            FormulaString = formulaString;
            DisplayNameId = displayNameId;
            ResourceType = resourceType;
        }

        public string FormulaString { get; private set; }

        public string DisplayNameId { get; private set; }

        public Type ResourceType { get; private set; }

        /// <summary>A value that goes with the choice.</summary>
        public object Tag { get; set; }

        /// <summary>
        /// The name for the user: the resource's string property of that id, or the string of
        /// that id of the resource's ResourceManager; the formula text when there is none.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (ResourceType != null && !string.IsNullOrEmpty(DisplayNameId))
                {
                    const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                    try
                    {
                        PropertyInfo property = ResourceType.GetProperty(DisplayNameId, flags);
                        if (property != null && property.PropertyType == typeof(string))
                        {
                            var text = (string)property.GetValue(null, null);
                            if (!string.IsNullOrEmpty(text))
                                return text;
                        }
                        PropertyInfo managerProperty = ResourceType.GetProperty("ResourceManager", flags);
                        var manager = managerProperty != null ? managerProperty.GetValue(null, null) as ResourceManager : null;
                        string managed = manager != null ? manager.GetString(DisplayNameId) : null;
                        if (!string.IsNullOrEmpty(managed))
                            return managed;
                    }
                    catch (MissingManifestResourceException)
                    {
                    }
                    catch (TargetInvocationException)
                    {
                    }
                }
                return FormulaString;
            }
        }
    }
}
