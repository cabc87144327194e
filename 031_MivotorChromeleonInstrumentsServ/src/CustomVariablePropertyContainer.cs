/*
 * Keeps named custom-variable properties for one symbol path and writes them out as online
 * property values keyed by path. CustomVariableContainer holds a map of
 * CustomVariablePropertyState objects under a single lock. The map is filled either from custom
 * field definitions followed by their values, or copied from another container.
 * CustomVariablePropertyState wraps an IProperty and serializes it to XML again after every value
 * update, so the cached XML always matches the last value set. CustomVariableTestContainers builds
 * one injection container and one sequence container with fixed properties. On each call it cycles
 * their values and membership through a ten-step counter, then writes both containers' entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Xml;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Every read or write of the symbol path and the property map goes through m_DataLock. The
    /// injection type and the property source are fixed once construction finishes.
    /// </summary>
    internal class CustomVariableContainer
    {
        private readonly object m_DataLock;
        private string m_SymbolPath;
        /// <summary>
        /// Entries built from custom fields are keyed by the field's short name, and entries added
        /// through AddProperty are keyed by the property name. The key also becomes the last
        /// segment of each online path.
        /// </summary>
        private Dictionary<string, CustomVariablePropertyState> m_Properties;
        private readonly SampleType m_InjectionType;
        private readonly PropertySource m_PropertySource;

        // Construct variables container without custom fields
        internal CustomVariableContainer(string symbolPath, PropertySource propertySource)
        {
            if (string.IsNullOrEmpty(symbolPath))
                throw new StringArgumentNullOrEmptyException("symbolPath");

            m_DataLock = new object();
            m_SymbolPath = symbolPath;
            m_Properties = new Dictionary<string, CustomVariablePropertyState>();
            // Stays Unknown unless the constructor taking an injection type chains here and then
            // overwrites it.
            m_InjectionType = SampleType.Unknown;
            m_PropertySource = propertySource;
        }

        // Construct variables container from custom fields
        public CustomVariableContainer(string symbolPath, PropertySource propertySource, ICustomFieldCollection customFields, ICustomFieldValueCollection customFieldValues)
            : this(symbolPath, propertySource, customFields, customFieldValues, SampleType.Unknown)
        { }

        // Construct variables container from custom fields, injection type is specified
        public CustomVariableContainer(string symbolPath, PropertySource propertySource, ICustomFieldCollection customFields, ICustomFieldValueCollection customFieldValues, SampleType injectionType)
            : this(symbolPath, propertySource)
        {
            if (customFields == null)
                throw new ArgumentNullException("customFields");
            if (customFieldValues == null)
                throw new ArgumentNullException("customFieldValues");

            // A readonly field can still be assigned here because this runs inside construction,
            // after the chained constructor has set it to Unknown.
            m_InjectionType = injectionType;

            // Properties must be built before values are applied, because OnValuesChanged walks
            // the existing entries. A field that has no matching value throws
            // InvalidOperationException and aborts construction.
            OnPropertiesChanged(customFields);
            OnValuesChanged(customFieldValues);
        }

        /// <summary>
        /// Copies another container under a new symbol path. The map is a new dictionary, but the
        /// CustomVariablePropertyState objects in it are the same instances, so a value update made
        /// through one container shows in the other.
        /// </summary>
        public CustomVariableContainer(string symbolPath, CustomVariableContainer sourceVariables)
        {
            if (string.IsNullOrEmpty(symbolPath))
                throw new StringArgumentNullOrEmptyException("symbolPath");
            if (sourceVariables == null)
                throw new ArgumentNullException("sourceVariables");

            m_DataLock = new object();
            m_SymbolPath = symbolPath;
            m_Properties = sourceVariables.CloneProperties();
            m_InjectionType = sourceVariables.InjectionType;
            m_PropertySource = sourceVariables.m_PropertySource;
        }

        public string SymbolPath
        {
            get { lock (m_DataLock) return m_SymbolPath; }
            set { lock (m_DataLock) m_SymbolPath = value; }
        }

        /// <summary>
        /// Needs no lock because the field is readonly.
        /// </summary>
        public SampleType InjectionType { get { return m_InjectionType; } }

        public void AddProperty(CustomVariablePropertyState state)
        {
            // Dictionary.Add throws ArgumentException when a property with the same name is
            // already present.
            lock (m_DataLock)
                m_Properties.Add(state.Property.Name, state);
        }

        public void RemoveProperty(string propertyName)
        {
            // Removing a name that isn't present does nothing and does not throw.
            lock (m_DataLock)
                m_Properties.Remove(propertyName);
        }

        /// <summary>
        /// Takes a shallow copy under the lock, so a caller can enumerate the result without
        /// holding m_DataLock while other threads keep adding and removing.
        /// </summary>
        public Dictionary<string, CustomVariablePropertyState> CloneProperties()
        {
            Dictionary<string, CustomVariablePropertyState> dict;
            lock (m_DataLock)
                dict = new Dictionary<string, CustomVariablePropertyState>(m_Properties);

            return dict;
        }

        private void OnPropertiesChanged(ICustomFieldCollection customFields)
        {
            lock (m_DataLock)
            {
                // Clearing first makes the map reflect only the given fields. OfType skips any
                // element that isn't an ICustomField, and a repeated short name throws from Add.
                m_Properties.Clear();
                foreach (ICustomField field in customFields.OfType<ICustomField>())
                    m_Properties.Add(field.ShortName, new CustomVariablePropertyState(field, m_PropertySource));
            }
        }

        private void OnValuesChanged(ICustomFieldValueCollection customFieldValues)
        {
            lock (m_DataLock)
            {
                foreach (KeyValuePair<string, CustomVariablePropertyState> entry in m_Properties)
                {
                    ICustomFieldValue value;
                    // If a value is missing, entries visited earlier keep their updated values
                    // while the exception propagates.
                    if (customFieldValues.TryGetByShortName(entry.Key, out value))
                        entry.Value.UpdateValue(value);
                    else
                        throw new InvalidOperationException("Custom Field not found");
                }
            }
        }

        /// <summary>
        /// The caller's dictionary must not already hold any of these paths, because Add throws on
        /// a duplicate key.
        /// </summary>
        public void AddOnlinePropertiesValues(Dictionary<string, string> values)
        {
            lock (m_DataLock)
            {
                foreach (KeyValuePair<string, CustomVariablePropertyState> entry in m_Properties)
                {
                    // For example, symbol path "System.Injection.CustomVariables" with key
                    // "SometimesNullNum" gives
                    // "System.Injection.CustomVariables.SometimesNullNum".
                    string path = m_SymbolPath + '.' + entry.Key;
                    // Every value starts with a NUL character placed ahead of the property's
                    // cached XML.
                    string value = "\0" + entry.Value.PropertyXml;
                    values.Add(path, value);
                }
            }
        }
    }

    internal class CustomVariablePropertyState
    {
        private IProperty m_Property;
        /// <summary>
        /// Shared by all instances and set once by the static constructor. It drops the XML
        /// declaration and indentation, so each property serializes to a single unindented
        /// fragment.
        /// </summary>
        private static XmlWriterSettings s_XmlWriterSettings;

        public CustomVariablePropertyState(string propertyName, IType type, PropertySource source)
        {
            m_Property = SymbolFactory.CreateProperty(null, propertyName, type, true, source);
            // Serializing at construction means PropertyXml already holds XML before any value
            // update.
            UpdateXml();
        }

        public CustomVariablePropertyState(ICustomField customField, PropertySource source)
        {
            var info = new CustomVariableInfo(customField.ShortName, source, customField.TypeDefinition);
            m_Property = CustomVariableConversionHelper.CreatePropertyForCustomField(null, info);
            UpdateXml();
        }

        public IProperty Property { get { return m_Property; } }
        public string PropertyXml { get; private set; }

        public void UpdateValue(ICustomFieldValue customFieldValue)
        {
            // A null field value passes a null value through to the conversion helper.
            var value = customFieldValue != null ? customFieldValue.Value : null;
            CustomVariableConversionHelper.UpdatePropertyValueFromCustomFieldValue(Property, value);
            UpdateXml();
        }

        public void UpdateValue(object value)
        {
            CustomVariableConversionHelper.UpdatePropertyValue(Property, value);
            UpdateXml();
        }

        private void UpdateXml()
        {
            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(sb, s_XmlWriterSettings);
            SymbolSerializationHelper.Serialize(m_Property, writer);
            // Flushing pushes the writer's buffered output into the StringBuilder before it is
            // read.
            writer.Flush();
            PropertyXml = sb.ToString();
        }

        static CustomVariablePropertyState()
        {
            s_XmlWriterSettings = new XmlWriterSettings();
            s_XmlWriterSettings.OmitXmlDeclaration = true;
            s_XmlWriterSettings.Indent = false;
        }
    }

    internal class CustomVariableTestContainers
    {
        private CustomVariableContainer m_InjectionVariableContainer;
        private CustomVariableContainer m_SequenceVariableContainer;

        /// <summary>
        /// Incremented once per UpdateTestVariableState call; its remainder modulo 10 picks the
        /// current step of the cycle.
        /// </summary>
        private int m_UpdateCount;
        private CustomVariablePropertyState m_SometimesDefinedNumProperty;
        private CustomVariablePropertyState m_SometimesNullNumProperty;
        private CustomVariablePropertyState m_SometimesDefinedStringProperty;
        private CustomVariablePropertyState m_SometimesNullStringProperty;
        private CustomVariablePropertyState m_NumericSequenceProperty;

        public CustomVariableTestContainers()
        {
            m_InjectionVariableContainer = new CustomVariableContainer("System.Injection.CustomVariables", PropertySource.Injection);
            m_SequenceVariableContainer = new CustomVariableContainer("System.Sequence.CustomVariables", PropertySource.Sequence);
            CreateTestVariables();
        }

        public CustomVariableContainer InjectionVariableContainer { get { return m_InjectionVariableContainer; } }
        public CustomVariableContainer SequenceVariableContainer { get { return m_SequenceVariableContainer; } }

        public IEnumerable<CustomVariableContainer> GetAllContainers()
        {
            yield return InjectionVariableContainer;
            yield return SequenceVariableContainer;
        }

        public void AddOnlinePropertiesValues(Dictionary<string, string> values)
        {
            // Values are advanced before the containers write, so the output reflects this call's
            // step.
            UpdateTestVariableState(values);

            foreach (var container in GetAllContainers())
                container.AddOnlinePropertiesValues(values);
        }

        private void CreateTestVariables()
        {
            CreateSometimesDefinedNumProperty();
            CreateSometimesNullNumProperty();
            CreateSometimesDefinedStringProperty();
            CreateSometimesNullStringProperty();
            CreateNumericSequenceProperty();
        }

        /// <summary>
        /// This property is not added to a container here; UpdateTestVariableState adds it at step
        /// 0 and removes it at step 5.
        /// </summary>
        private void CreateSometimesDefinedNumProperty()
        {
            Range<double> range = new Range<double>(0.0, 10.0);
            DiscreteValueCollection<double> discreteValues = new DiscreteValueCollection<double>();
            discreteValues.Add(new DiscreteValue<double>(0.0, "Null"));
            discreteValues.Add(new DiscreteValue<double>(1.0, "One"));
            TypeNumeric numericType = new TypeNumeric(range, null, 2, "mAU", discreteValues);
            m_SometimesDefinedNumProperty = new CustomVariablePropertyState("SometimesDefinedNum", numericType, PropertySource.Injection);
        }

        private void CreateSometimesNullNumProperty()
        {
            Range<double> range = new Range<double>(0.0, 10.0);
            DiscreteValueCollection<double> discreteValues = new DiscreteValueCollection<double>();
            discreteValues.Add(new DiscreteValue<double>(0.0, "Null"));
            discreteValues.Add(new DiscreteValue<double>(1.0, "One"));
            TypeNumeric numericType = new TypeNumeric(range, null, 2, "mAU", discreteValues);
            m_SometimesNullNumProperty = new CustomVariablePropertyState("SometimesNullNum", numericType, PropertySource.Injection);
            // Added at construction and never removed, so it is always written; only its value
            // switches between set and null.
            InjectionVariableContainer.AddProperty(m_SometimesNullNumProperty);
        }

        private void CreateSometimesDefinedStringProperty()
        {
            TypeString stringType = new TypeString();
            m_SometimesDefinedStringProperty = new CustomVariablePropertyState("SometimesDefinedString", stringType, PropertySource.Injection);
        }

        private void CreateSometimesNullStringProperty()
        {
            TypeString stringType = new TypeString();
            m_SometimesNullStringProperty = new CustomVariablePropertyState("SometimesNullString", stringType, PropertySource.Injection);
            InjectionVariableContainer.AddProperty(m_SometimesNullStringProperty);
        }

        private void CreateNumericSequenceProperty()
        {
            // The range is unbounded in both directions, so any double count fits.
            Range<double> range = new Range<double>(double.NegativeInfinity, double.PositiveInfinity);
            TypeNumeric numericType = new TypeNumeric(range, null, 0, String.Empty);
            m_NumericSequenceProperty = new CustomVariablePropertyState("NumericSeqProperty", numericType, PropertySource.Sequence);
            SequenceVariableContainer.AddProperty(m_NumericSequenceProperty);
        }

        /// <summary>
        /// Trace: counts 1 to 4 set the two "null" properties to 1.234 and "UpdateCount = n". Count
        /// 5 removes the two "defined" properties, which is a no-op the first time since they were
        /// never added, and counts 5 to 9 null the values. Count 10 is step 0: the defined
        /// properties are added, and SometimesDefinedNum holds 10/100.0+0.023 = 0.123. Because
        /// removal at step 5 always comes before the next step 0, AddProperty never sees a
        /// duplicate.
        /// </summary>
        public void UpdateTestVariableState(Dictionary<string, string> values)
        {
            ++m_UpdateCount;
            int state = m_UpdateCount % 10;
            string stateEvalSymbol = String.Format("UpdateCount = {0}", state);

            m_SometimesDefinedNumProperty.UpdateValue(m_UpdateCount / 100.0 + 0.023);
            m_SometimesDefinedStringProperty.UpdateValue(stateEvalSymbol);
            m_NumericSequenceProperty.UpdateValue((double) m_UpdateCount);

            if (state == 0)
            {
                InjectionVariableContainer.AddProperty(m_SometimesDefinedStringProperty);
                InjectionVariableContainer.AddProperty(m_SometimesDefinedNumProperty);
            }

            if (state == 5)
            {
                InjectionVariableContainer.RemoveProperty(m_SometimesDefinedStringProperty.Property.Name);
                InjectionVariableContainer.RemoveProperty(m_SometimesDefinedNumProperty.Property.Name);
            }

            if (state < 5)
            {
                m_SometimesNullNumProperty.UpdateValue(1.234);
                m_SometimesNullStringProperty.UpdateValue(stateEvalSymbol);
            }
            else
            {
                // A bare null binds to the UpdateValue(ICustomFieldValue) overload, since that
                // parameter type is more specific than object. The value therefore goes through
                // UpdatePropertyValueFromCustomFieldValue as null.
                m_SometimesNullNumProperty.UpdateValue(null);
                m_SometimesNullStringProperty.UpdateValue(null);
            }
        }
    }
}
