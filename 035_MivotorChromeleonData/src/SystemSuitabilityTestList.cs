/*
 * Holds a processing method's system suitability tests and maps them to database rows. Each list
 * gets its own copy of a column collection that is built once, under a lock, from the globalized
 * names of the test properties. The list can be filtered by each test's unconditional flag. In
 * formatted output, each test is written under its text and its relative id. The mapper binds the
 * name column to the test name and stores the whole test as XML in a second column. Its private
 * binding writes that XML from an item and reads it back into the test created for the stored ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The system suitability tests (and unconditional recalculation steps) of a processing method.
    /// </summary>
    public class SystemSuitabilityTestList : SimpleItemList<ISystemSuitabilityTest>, ISystemSuitabilityTestList, ICmFormattedSerializable
    {
        /// <summary>
        /// Guards the one-time creation of the shared default columns against concurrent first
        /// access.
        /// </summary>
        private static readonly object s_SyncRoot = new object();
        private static FieldCollection s_DefaultFieldCollection;

        /// <summary>
        /// Each list clones the shared template, so field changes on one list stay out of other
        /// lists and out of the template; this initializer also triggers building the template on
        /// first use.
        /// </summary>
        private readonly IFieldCollection m_FieldCollection = DefaultFieldCollection.Clone() as IFieldCollection;

        public SystemSuitabilityTestList()
        {
        }

        /// <summary>A copy of the tests.</summary>
        public SystemSuitabilityTestList(SystemSuitabilityTestList other)
        {
            // A null source gives an empty list.
            if (other != null)
            {
                foreach (ISystemSuitabilityTest test in other)
                {
                    // Every test must implement ICloneable, or this cast throws
                    // InvalidCastException; the clones keep the copy independent of the source.
                    Add((ISystemSuitabilityTest)((ICloneable)test).Clone());
                }
            }
        }

        /// <summary>The columns of the test table, named as the tests' properties.</summary>
        public static IFieldCollection DefaultFieldCollection
        {
            get
            {
                lock (s_SyncRoot)
                {
                    if (s_DefaultFieldCollection == null)
                    {
                        // Reads the globalized names from the attributes declared on
                        // SystemSuitabilityTest.
                        var info = new GlobalizedPropertyAttributeInfo(typeof(SystemSuitabilityTest));
                        var fields = new FieldCollection();
                        foreach (string mappingName in new[]
                        {
                            SystemSuitabilityTest.PropertyName, SystemSuitabilityTest.PropertyChannelSpecification,
                            SystemSuitabilityTest.PropertyIncomputableInterpretation, SystemSuitabilityTest.PropertyCondition_Aggregation,
                            SystemSuitabilityTest.PropertyCondition_Operator, SystemSuitabilityTest.PropertyCondition_CompareValueFormula1,
                            SystemSuitabilityTest.PropertyCondition_CompareValueFormula2, SystemSuitabilityTest.PropertyPeakSpecification,
                            SystemSuitabilityTest.PropertyInjectionSpecification, SystemSuitabilityTest.PropertyCondition_TestValueFormula,
                            SystemSuitabilityTest.PropertyCondition_NumberOfDecimalPlaces, SystemSuitabilityTest.PropertyPassActions,
                            SystemSuitabilityTest.PropertyFailActions,
                        })
                        {
                            string longName = info.GetPropertyAttributeValue(mappingName, GlobalizedPropertyAttributeType.LongName)
                                              ?? string.Join(" ", mappingName.Split('_'));
                            // Without a short name, the long name is used for both.
                            string shortName = info.GetPropertyAttributeValue(mappingName, GlobalizedPropertyAttributeType.ShortName) ?? longName;
                            fields.Add(new Field(mappingName, shortName, longName));
                        }
                        // The field is set only after every column has been added, and inside the
                        // lock, so no caller sees a half-built collection.
                        s_DefaultFieldCollection = fields;
                    }
                    return s_DefaultFieldCollection;
                }
            }
        }

        [Browsable(false)]
        public IFieldCollection FieldCollection
        {
            get { return m_FieldCollection; }
        }

        /// <summary>The system suitability tests (with sst), the unconditional steps (with uncond), or both.</summary>
        public IEnumerable<ISystemSuitabilityTest> FilteredTestList(bool sst, bool uncond)
        {
            // Tests that are not SystemSuitabilityTest count as conditional. With sst true and
            // uncond false only conditional tests are returned, both true returns all, and both
            // false returns none; ToList takes a snapshot that later list changes do not affect.
            return this.Where(test =>
            {
                var systemSuitabilityTest = test as SystemSuitabilityTest;
                bool unconditional = systemSuitabilityTest != null && systemSuitabilityTest.IsUnconditional;
                return unconditional ? uncond : sst;
            }).ToList();
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (ISystemSuitabilityTest test in this)
            {
                // Each test is written under its text, with its RelativeId in the invariant
                // culture as the key; a test that is not ICmFormattedSerializable is passed as
                // null.
                target.WriteObject(test.ToString(), test as ICmFormattedSerializable, test.RelativeId.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Stores the system suitability tests of processing methods: the name of each test, and the test
    /// as a whole as XML.
    /// </summary>
    internal class SystemSuitabilityTestMapperBase : SimpleItemMapper
    {
        public SystemSuitabilityTestMapperBase(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(ISystemSuitabilityTest))
        {
            // The name gets its own column; everything else about the test is kept only in the XML
            // column.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SystemSuitabilityTestNameColumn, SystemSuitabilityTest.PropertyName));
            ColumnBindings.Add(new XmlDataColumnBinding(DatabaseSchema.SystemSuitabilityTestXmlDataColumn));
        }

        public override IList GetItemList(ItemData data)
        {
            // Only ProcessingMethodData is accepted; any other data, including null, throws
            // ArgumentException.
            var methodData = data as ProcessingMethodData;
            if (methodData == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(ProcessingMethodData)));
            }
            return methodData.SystemSuitabilityTests;
        }

        protected override ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId)
        {
            // Creates the test only with its stored id, copied id and relative id.
            return new SystemSuitabilityTest(id, copiedId, relativeId);
        }

        /// <summary>The item written as XML in one column, and read back into the item.</summary>
        private sealed class XmlDataColumnBinding : ColumnBinding
        {
            /// <summary>
            /// One constant is used both to write and to read the XML element, so the two stay
            /// matched.
            /// </summary>
            private const string ElementName = "SystemSuitabilityTest";

            private readonly DataColumn m_Column;

            public XmlDataColumnBinding(DataColumn column)
                : base(ElementName, StatementTypes.All)
            {
                m_Column = column;
            }

            public override IEnumerable<DataColumn> GetColumns(Version schemaVersion)
            {
                yield return m_Column;
            }

            public override IEnumerable<object> GetColumnValuesFromObject(object item, Version schemaVersion)
            {
                yield return GetValueFromObject(item);
            }

            protected override object GetValueFromObject(object item)
            {
                // The whole item is serialized, so the XML holds the name as well as all other
                // properties.
                return CmDataWriter.SerializeObjectToString(ElementName, item);
            }

            protected override void SetValueToObject(object item, object value)
            {
                var xml = value as string;
                var serializable = item as ICmSerializable;
                // An empty or missing value, or an item that is not ICmSerializable, leaves the
                // item unchanged without an error.
                if (string.IsNullOrEmpty(xml) || serializable == null)
                {
                    return;
                }
                // With XmlResolver set to null, no external resources are resolved while the
                // stored text is loaded.
                var document = new XmlDocument { XmlResolver = null };
                document.LoadXml(xml);
                ICmSerializable read;
                // The XML is read into the existing item, and only the item's own type is offered
                // as a known type.
                new CmDataReader(document, new[] { item.GetType() }).Source.ReadObject(ElementName, serializable, true, out read);
            }

            protected override bool TryGetValueFromDataSet(IDictionary<DataColumn, object> row, out object value)
            {
                // A missing column, null or DBNull all count as no value.
                return row.TryGetValue(m_Column, out value) && value != null && value != DBNull.Value;
            }

            protected override void SetValueToDataRow(object value, IDictionary<DataColumn, object> row, Version schemaVersion)
            {
                // Overwrites any value already in the row for this column.
                row[m_Column] = value;
            }
        }
    }
}
