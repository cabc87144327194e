/*
 * Keeps the component table of a processing method and the shared field definitions its components
 * are built from. The built-in field set is built once, under a lock, from the base definitions,
 * the component defaults and four named settings; each table then clones it into its own field
 * collection. Components join through InsertItem, which makes the table their parent, and leave
 * through RemoveItem, which clears it. Copying a table clones its levels and components into a new
 * one, and deletion is refused while another component refers to the one being deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The component table of a processing method: the components with their fields (the default
    /// fields, the custom fields of the method) and the concentration levels of the standards. A
    /// component added to the table takes its field types; one that others refer to (as internal
    /// standard, retention reference or calibration) is not deleted.
    /// </summary>
    [CmDataContract(KnownTypes = "GetComponentListKnownTypes")]
    public class ComponentList : PeakIdentificationList<IComponent>, IComponentList
    {
        internal const string FieldCollectionName = "Components.FieldCollection";

        /// <summary>
        /// Guards the lazy creation of both shared static sets below, so each is built once even
        /// when several threads ask at the same time.
        /// </summary>
        private static readonly object s_SyncRoot = new object();
        /// <summary>
        /// Built on first use and shared by every table; tables clone its fields instead of holding
        /// these objects.
        /// </summary>
        private static FieldCollection s_OriginalFieldCollection;
        private static ISet<string> s_ClassicFields;

        private readonly ConcentrationLevelCollection m_ConcentrationLevelCollection;
        private IProcessingMethod m_Parent;

        /// <summary>An empty table (for reading stored data).</summary>
        internal ComponentList()
        {
            // The level collection is tied to this table from the start, so it exists even in an
            // empty table read from storage.
            m_ConcentrationLevelCollection = new ConcentrationLevelCollection(this);
        }

        public ComponentList(IProcessingMethod processingMethod)
            : this()
        {
            m_Parent = processingMethod;
        }

        /// <summary>A copy of the table (its fields, levels and components) for the processing method.</summary>
        internal ComponentList(ComponentList other, IProcessingMethod processingMethod)
            : base(other)
        {
            m_Parent = processingMethod;
            // Assigned before the null check: the field is readonly and must exist even when there
            // is nothing to copy.
            m_ConcentrationLevelCollection = new ConcentrationLevelCollection(this);
            if (other == null)
            {
                return;
            }
            foreach (ConcentrationLevel level in other.ConcentrationLevelCollection)
            {
                // Only the names of each level are copied; value and tolerance types come from
                // this table's new collection, not from other.
                m_ConcentrationLevelCollection.Add(new ConcentrationLevel(level.MappingName, level.ShortName, level.LongName,
                    m_ConcentrationLevelCollection.ValueType, m_ConcentrationLevelCollection.ToleranceType));
            }
            // Set while the cloned components are added and reset in finally, so it is cleared
            // even if a clone or Add throws.
            GeneratingList = true;
            try
            {
                foreach (IComponent component in other)
                {
                    // Each component is cloned, so the two tables share no component objects; Add
                    // makes this table the parent of each clone.
                    Add((IComponent)component.Clone());
                }
            }
            finally
            {
                GeneratingList = false;
            }
        }

        /// <summary>The built-in fields of the table: those of every peak identification and those of components.</summary>
        public static IFieldCollection OriginalDefaultFieldCollection
        {
            get
            {
                lock (s_SyncRoot)
                {
                    if (s_OriginalFieldCollection == null)
                    {
                        var fields = new FieldCollection();
                        // The base definition fields come first; component default fields with the
                        // same mapping name are then skipped by the Contains check.
                        FillDefaultFieldDefinition(fields);
                        var globalization = new GlobalizedPropertyAttributeInfo(typeof(Component));
                        foreach (var fieldTypes in ComponentDefaults.Instance.FieldTypes)
                        {
                            if (fields.Contains(fieldTypes.Key))
                            {
                                continue;
                            }
                            // The long name falls back to the mapping name, and the short name to
                            // the long name, when the resource lookup gives null.
                            string longName = globalization.GetPropertyAttributeValue(fieldTypes.Key, GlobalizedPropertyAttributeType.LongName) ?? fieldTypes.Key;
                            string shortName = globalization.GetPropertyAttributeValue(fieldTypes.Key, GlobalizedPropertyAttributeType.ShortName) ?? longName;
                            fields.Add(new Field(fieldTypes.Key, shortName, longName, ComponentDefaults.Instance.CloneTypes(fieldTypes.Key)));
                        }
                        // Fields of settings without types of their own (shown by name).
                        foreach (string mappingName in new[] { "ComponentType", "ReferenceSpectrumSettings_SpectraMatchConditions_MatchCriterion",
                                     "ReferenceSpectrumSettings_SpectraMatchConditions_SpectrumDerivative", "ReferenceSpectrumSettings_ReferenceSpectrum" })
                        {
                            // Resources are looked up under the text after the last underscore:
                            // ReferenceSpectrumSettings_SpectraMatchConditions_MatchCriterion
                            // gives MatchCriterion, while ComponentType, with no underscore, gives
                            // -1 + 1 = 0 and so the whole name.
                            string propertyName = mappingName.Substring(mappingName.LastIndexOf('_') + 1);
                            string longName = globalization.GetPropertyAttributeValue(propertyName, GlobalizedPropertyAttributeType.LongName) ?? propertyName;
                            fields.Add(new Field(mappingName, globalization.GetPropertyAttributeValue(propertyName, GlobalizedPropertyAttributeType.ShortName) ?? longName, longName));
                        }
                        s_OriginalFieldCollection = fields;
                    }
                    return s_OriginalFieldCollection;
                }
            }
        }

        /// <summary>The fields hashing treats as the classic set of components.</summary>
        public static ISet<string> ClassicFields72SR1
        {
            get
            {
                lock (s_SyncRoot)
                {
                    // Created once under the lock and then returned as is; it holds the mapping
                    // names of the classic set, including the two limit properties of Component.
                    return s_ClassicFields ?? (s_ClassicFields = new HashSet<string>(
                        new[] { "Name", "Channel", "Comment", "Group", "Factor", "Integration", "CalibrationType",
                                "Retention", "Window", "ConcentrationLevel", Component.PropertyLeftLimit, Component.PropertyRightLimit }));
                }
            }
        }

        public IConcentrationLevelCollection ConcentrationLevelCollection
        {
            get { return m_ConcentrationLevelCollection; }
        }

        public IProcessingMethod Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        protected override IFieldCollection OriginalDefaultFieldCollectionOfInstance
        {
            get { return OriginalDefaultFieldCollection; }
        }

        protected override ISet<string> ClassicFields72SR1OfInstance
        {
            get { return ClassicFields72SR1; }
        }

        protected override bool LoadDataMode
        {
            get
            {
                // True only when the parent is a ProcessingMethod in load data mode; no parent, or
                // another implementation of IProcessingMethod, gives false.
                var processingMethod = m_Parent as ProcessingMethod;
                return processingMethod != null && processingMethod.LoadDataMode;
            }
        }

        /// <summary>
        /// Deletes the component unless another component refers to it; the message then tells which
        /// one and how.
        /// </summary>
        public bool TryDeletingComponent(IComponent component, out string infoMessage)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            // Every other component is checked; the first one that refers to the component stops
            // the loop and decides the message.
            foreach (IComponent other in this)
            {
                if (ReferenceEquals(other, component))
                {
                    continue;
                }
                string usage = null;
                // The checks run in this order, so a component that is both internal standard and
                // retention reference of another is reported as internal standard; a component
                // referring to itself never blocks its own deletion.
                if (ReferenceEquals(other.StandardMethod.AssociatedISTDComponent, component))
                {
                    usage = "internal standard";
                }
                else if (ReferenceEquals(other.Retention.ReferenceComponent, component))
                {
                    usage = "retention reference";
                }
                else if (ReferenceEquals(other.CalibrationType.CalibrationComponent, component))
                {
                    usage = "calibration";
                }
                if (usage != null)
                {
                    // E.g. "A is the retention reference of B and cannot be deleted.", formatted
                    // with the current culture.
                    infoMessage = string.Format(CultureInfo.CurrentCulture, "{0} is the {1} of {2} and cannot be deleted.",
                        component.Name, usage, other.Name);
                    return false;
                }
            }
            // With nothing blocking, the message is empty and the result is that of Remove, false
            // when the component is not in the table.
            infoMessage = string.Empty;
            return Remove(component);
        }

        public IList<IComponent> GetComponentsOfChannel(string channel)
        {
            return GetItemsOfChannel(channel);
        }

        /// <summary>Adds a new component with the types of the table's fields, under the name (a unique one where none is given).</summary>
        public IComponent CreateComponent(string name)
        {
            // A null or empty name takes the name from CreateUniqueName; the component is built on
            // the table's own field collection, so it takes the table's field types.
            var component = new Component(string.IsNullOrEmpty(name) ? CreateUniqueName() : name, FieldCollection);
            Add(component);
            return component;
        }

        public void Add(IEnumerable<IComponent> components)
        {
            // Null throws before anything is added; an exception from one Add leaves the earlier
            // components in the table.
            if (components == null)
            {
                throw new ArgumentNullException(nameof(components));
            }
            foreach (IComponent component in components)
            {
                Add(component);
            }
        }

        protected override void FillFieldDefinition()
        {
            // Each table holds clones of the shared fields, not the shared objects themselves.
            foreach (IField field in OriginalDefaultFieldCollection)
            {
                FieldCollection.Add(field.Clone() as IField);
            }
        }

        /// <summary>A component joining the table takes its types; one leaving it keeps clones of them.</summary>
        protected override void InsertItem(int index, IComponent item)
        {
            var component = item as Component;
            if (component != null)
            {
                // Only Component instances get the parent; other IComponent implementations are
                // inserted unchanged.
                component.Parent = this;
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is taken before removal, since afterwards the index holds the next one; an
            // index at or past Count gives null here and the base call decides what happens.
            IComponent item = index < Count ? this[index] : null;
            base.RemoveItem(index);
            var component = item as Component;
            if (component != null)
            {
                // The parent is cleared only after the item has left the list.
                component.Parent = null;
            }
        }

        protected override object AddNewCore()
        {
            // New rows get a unique name and join the table through CreateComponent.
            return CreateComponent(null);
        }

        /// <summary>
        /// Named in the KnownTypes string of the CmDataContract attribute, so renaming this method
        /// breaks that link; it lists the types stored inside a table.
        /// </summary>
        private static IEnumerable<Type> GetComponentListKnownTypes()
        {
            return new[] { typeof(Component), typeof(FieldCollection), typeof(CustomFieldCollection), typeof(ConcentrationLevelCollection), typeof(ConcentrationLevel) };
        }
    }
}
