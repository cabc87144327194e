using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implementation of abstract type Field[Mivotor.Chromeleon.Data.Field] which represents a chromatographic data field. 
    /// A <b>Field</b> has a <see cref="Field.TypeDefinitionCollection">TypeDefinitionCollection</see>  collection which contains one or more data type definitions. For example, chromatographic data fields 
    /// which store timestamps contain two type definitions: one for the raw format and one for the scan display format.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Field : IField, ICloneable, ICmSerializable, INotifyPropertyChanged, IHashable, IFieldManipulation
    {
        /// <summary>
        /// The name of the <see cref="Field.MappingName"/> property.
        /// </summary>
        public const string PropertyMappingName = "MappingName";

        /// <summary>
        /// The name of the <see cref="Field.LongName"/> property.
        /// </summary>
        public const string PropertyLongName = "LongName";

        /// <summary>
        /// The name of the <see cref="Field.ShortName"/> property.
        /// </summary>
        public const string PropertyShortName = "ShortName";

        /// <summary>
        /// The name of the <see cref="Field.TypeDefinitionCollection"/> property.
        /// </summary>
        public const string TypeDefinitionCollectionName = "TypeDefinitionCollection";

        /// <summary>
        /// The read-only dictionary wraps this same instance, so every change made through
        /// TypeDefinitionCollectionInternal is visible through TypeDefinitionCollection.
        /// </summary>
        private NotifyingDictionary<string, IType> m_TypeDefinitionCollection;
        private ReadOnlyDictionary<string, IType> m_ReadOnlyTypeDefinitionCollection;

        /// <summary>
        /// Mapping name of this field is according to Chromeleon coding 
        /// conventions lower-case and without any blanks. 
        /// Internally system uses this mapping for all inner operations with fields.
        /// </summary>
        protected string m_MappingName = String.Empty;

        /// <summary>
        /// Short name is commonly used in the result table user interface. Usage within UI controls is optional.
        /// Internally shall not be used.
        /// </summary>
        protected string m_ShortName = String.Empty;

        /// <summary>
        /// Long name is intended to be used in field selection user interface e.g. in dialog boxes. 
        /// Internally shall not be used.
        /// </summary>
        protected string m_LongName = String.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// Protected constructor, to allow serialization.
        /// </summary>
        protected Field()
        {
            // No collection handlers are attached here. On an instance built through this
            // constructor, changes to the type definitions raise no PropertyChanged.
            m_TypeDefinitionCollection = new NotifyingDictionary<string, IType>();
            m_ReadOnlyTypeDefinitionCollection = new ReadOnlyDictionary<string, IType>(m_TypeDefinitionCollection);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class with empty <see cref="Field.TypeDefinitionCollection"/>.
        /// </summary>
        /// <param name="mappingName">Mapping name of the field.</param>
        /// <param name="shortName">Short name of the field.</param>
        /// <param name="longName">Long name of the field.</param>
        public Field(string mappingName, string shortName, string longName)
            : this(mappingName, shortName, longName, new NotifyingDictionary<string, IType>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class with <paramref name="typeDefinition"/> as the initial <see cref="Field.TypeDefinitionCollection"/>.
        /// </summary>
        /// <param name="mappingName">Mapping name of the field.</param>
        /// <param name="shortName">Short name of the field.</param>
        /// <param name="longName">Long name of the field.</param>
        /// <param name="typeDefinition">That is added to the <see cref="Field.TypeDefinitionCollection"/>.</param>
        public Field(string mappingName, string shortName, string longName, IType typeDefinition)
            : this(mappingName, shortName, longName)
        {
            if (typeDefinition != null)
            {
                // The type definition is stored under the field's own mapping name, and the
                // collection is still empty here, so the key cannot collide. A null definition
                // leaves the collection empty.
                m_TypeDefinitionCollection.Add(mappingName, typeDefinition);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class with the contents passed in
        /// <paramref name="typeDefinitionCollection"/> as the initial <see cref="Field.TypeDefinitionCollection"/>.
        /// </summary>
        /// <param name="mappingName">Mapping name of the field.</param>
        /// <param name="shortName">Short name of the field.</param>
        /// <param name="longName">Long name of the field.</param>
        /// <param name="typeDefinitionCollection">A list of type definitions that are to be added to the <see cref="Field.TypeDefinitionCollection"/>.</param>
        public Field(string mappingName, string shortName, string longName, IDictionary<string, IType> typeDefinitionCollection)
        {
            // Empty strings are accepted for all three names; only null is rejected.
            if (mappingName == null)
            {
                throw new ArgumentNullException("mappingName");
            }

            if (shortName == null)
            {
                throw new ArgumentNullException("shortName");
            }

            if (longName == null)
            {
                throw new ArgumentNullException("longName");
            }

            if (typeDefinitionCollection == null)
            {
                throw new ArgumentNullException("typeDefinitionCollection");
            }

            m_TypeDefinitionCollection = new NotifyingDictionary<string, IType>();
            // Entries are copied into a new dictionary, so later changes to the caller's
            // dictionary are not seen here. The IType values are added without cloning, unlike in
            // the copy constructor.
            m_TypeDefinitionCollection.AddMany(typeDefinitionCollection);
            m_ReadOnlyTypeDefinitionCollection = new ReadOnlyDictionary<string, IType>(m_TypeDefinitionCollection);

            m_MappingName = mappingName;
            m_ShortName = shortName;
            m_LongName = longName;

            // Handlers are attached after the initial entries are added, so filling the collection
            // raises no PropertyChanged.
            this.TypeDefinitionCollectionInternal.DictionaryChanged += OnTypeDefinitionCollectionInternalChanged;
            this.TypeDefinitionCollectionInternal.DictionaryCleared += OnTypeDefinitionCollectionInternalCleared;
        }

        /// <summary>
        /// Copy constructor.
        /// Initializes a new instance of the <see cref="Field"/> class
        /// by copying the values from <paramref name="other"/>.
        /// </summary>
        /// <param name="other">The instance to copy the values frome</param>
        protected Field(IField other)
        {
            if (other == null)
            {
                throw new ArgumentNullException();
            }

            m_LongName = other.LongName;
            m_MappingName = other.MappingName;
            m_ShortName = other.ShortName;
            m_TypeDefinitionCollection = new NotifyingDictionary<string, IType>();

            m_ReadOnlyTypeDefinitionCollection = new ReadOnlyDictionary<string, IType>(m_TypeDefinitionCollection);

            // Don't directly copy the references (shallow copy) to the type definitions, because
            // type definitions shall be force-copied whenever a field is copied.
            foreach (var curEntry in other.TypeDefinitionCollection)
            {
                // Every type definition must implement ICloneable, or the cast throws
                // InvalidCastException. A clone that is not an IType is stored as a null value.
                m_TypeDefinitionCollection.Add(curEntry.Key, curEntry.Value.Clone() as IType);
            }

            this.TypeDefinitionCollectionInternal.DictionaryChanged += OnTypeDefinitionCollectionInternalChanged;
            this.TypeDefinitionCollectionInternal.DictionaryCleared += OnTypeDefinitionCollectionInternalCleared;
        }

        /// <summary>
        /// List with Mivotor.Chromeleon.Data known types.
        /// </summary>
        private static List<Type> m_KnownTypeList = new List<Type>
            {
                typeof(TypeNumeric),
                typeof(TypeString),
                typeof(TypeNumericRange),
                typeof(TypeDateTime),
                typeof(TypeDateTimeOffset)
            };

        /// <summary>
        /// Gets mapping name. This is a unique identifier of the field used for all internal operations of the system.
        /// Mapping name sees as <see langword="protected set"/> by default.
        /// </summary>
        /// <value>Mapping name.</value>
        public string MappingName
        {
            get { return m_MappingName; }
            protected set
            {
                // PropertyChanged is raised only when the value actually changes; the comparison
                // is ordinal.
                if (value != m_MappingName)
                {
                    m_MappingName = value;
                    this.OnPropertyChanged(PropertyMappingName);
                }
            }
        }

        /// <summary>
        /// Gets long name. This name is customizable and is intended to be used in field in user interface where full information about field needed.
        /// Long name sees as <see langword="internal set"/> by default and will be sets only from the namespace.
        /// </summary>
        /// <value>Long name.</value>
        public string LongName
        {
            get { return m_LongName; }
            internal set
            {
                if (value != m_LongName)
                {
                    m_LongName = value;
                    this.OnPropertyChanged(PropertyLongName);
                }
            }
        }

        /// <summary>
        /// Gets short name. This name is customizable and is intended to be used in field in user interface where only short information about field needed.
        /// Short name sees as <see langword="internal set"/> by default and will be sets only from the namespace.
        /// </summary>
        /// <value>Short name.</value>
        [Browsable(false)]
        public string ShortName
        {
            get { return m_ShortName; }
            internal set
            {
                if (value != m_ShortName)
                {
                    m_ShortName = value;
                    this.OnPropertyChanged(PropertyShortName);
                }
            }
        }

        /// <summary>
        /// Returns a value that indicates whether or not the collection is read only.  
        /// </summary>
        /// <value>Returns a value that indicates whether or not the collection is read only, for example the dictionary itself cannot be modified.</value>
        public ReadOnlyDictionary<string, IType> TypeDefinitionCollection
        {
            // Always returns the same wrapper, and callers cannot add or remove definitions
            // through it.
            get { return m_ReadOnlyTypeDefinitionCollection; }
        }

        /// <summary>
        /// Gets types definition collection of the field. A field can contain multiple data type definitions. 
        /// </summary>
        /// <value>A field contains multiple data type definitions. See the field. </value>
        internal NotifyingDictionary<string, IType> TypeDefinitionCollectionInternal
        {
            get { return m_TypeDefinitionCollection; }
        }

        /// <summary>
        /// See ICloneable interface.
        /// </summary>
        /// <returns>See ICloneable interface.</returns>
        public virtual object Clone()
        {
            // Subclasses must override this, since otherwise cloning one yields a plain Field
            // without the subclass's state.
            return new Field(this);
        }

        /// <summary>
        /// Called by the serialization to get the known types.
        /// </summary>
        internal static IEnumerable<Type> GetKnownTypes()
        {
            return m_KnownTypeList;
        }

        /// <summary>
        /// IFields class user defined deserialization.
        /// </summary>
        /// <param name="source">The source instance of ICmDeserializationSource</param>
        public virtual void ReadFrom(ICmSerializationSource source)
        {
            // The names are assigned to the backing fields directly, so reading raises no
            // PropertyChanged for them.
            m_MappingName = source.ReadKnownObject<string>(PropertyMappingName, true);
            m_ShortName = source.ReadKnownObject<string>(PropertyShortName, true);
            m_LongName = source.ReadKnownObject<string>(PropertyLongName, true);

            // The sub-source and entry names must match those written by WriteForBackup;
            // sub-sources with any other name are skipped.
            m_TypeDefinitionCollection.Clear();
            foreach (var curTypeDefinitionSource in source.SubSources)
            {
                if (curTypeDefinitionSource.Name == "TypeDefinitionItem")
                {
                    string key;
                    curTypeDefinitionSource.ReadString("Key", out key, true);
                    IType value = curTypeDefinitionSource.ReadKnownObject<IType>("Value", true);

                    m_TypeDefinitionCollection.Add(key, value);
                }
            }
        }

        /// <summary>
        /// IFields class user defined serialization.
        /// </summary>
        /// <param name="target">The target instanz of ICmSerializationTarget</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Write the contents of the field in different formats, depending on the purpose. 
            // Currently we check for the "SerializeForComparisonCondition" setting to write
            // a reduces set of information when we want to compare instead of persiste the 
            // field.
            if (target.Conditions.GetDefinedValue("SerializeForComparisonCondition") != null)
            {
                this.WriteForComparison(target);
            }
            else
            {
                this.WriteForBackup(target);
            }
        }

        /// <summary>
        /// Serializes the contents of the field so that it can be written onto the DB.
        /// </summary>
        /// <param name="target"></param>
        protected virtual void WriteForBackup(ICmSerializationTarget target)
        {
            // These property names are the keys ReadFrom reads back; changing one breaks loading
            // of fields that are already persisted.
            target.WriteObject(Field.PropertyMappingName, m_MappingName);
            target.WriteObject(Field.PropertyShortName, m_ShortName);
            target.WriteObject(Field.PropertyLongName, m_LongName);

            foreach (var curEntry in m_TypeDefinitionCollection)
            {
                ICmSerializationTarget curSubTarget = target.AddSubTarget("TypeDefinitionItem");
                curSubTarget.WriteString("Key", curEntry.Key);
                curSubTarget.WriteObject("Value", curEntry.Value);
            }
        }

        /// <summary>
        /// Serializes the contents of the field so that the persisted version can be compared with
        /// a newly serialized  version, e.g. during Audit Trail. 
        /// </summary>
        /// <param name="target"></param>
        protected virtual void WriteForComparison(ICmSerializationTarget target)
        {
            // ReadFrom cannot read this format back. It writes no mapping name, uses "Name" and
            // "Description" instead of the property names, and uses "TypeDefinition" sub-targets
            // instead of "TypeDefinitionItem". A short name "RT" is written as "RT(local)".
            target.WriteObject("Name", m_ShortName + "(local)");
            target.WriteObject("Description", m_LongName + "(local)");

            foreach (var curEntry in m_TypeDefinitionCollection)
            {
                ICmSerializationTarget curSubTarget = target.AddSubTarget("TypeDefinition");
                curSubTarget.WriteString("Name", curEntry.Key);
                curSubTarget.WriteObject("Value", curEntry.Value);
            }
        }

        /// <summary>
        /// Compares the meta data of the given fields.
        /// The value data is not relevant for this case.
        /// Two fields are the same, when their <see cref="P:Mivotor.DataInterfaces.IField.MappingName"/> and <see cref="P:Mivotor.DataInterfaces.IField.TypeDefinitionCollection"/> are the same.
        /// </summary>
        /// <param name="fieldA">First field.</param>
        /// <param name="fieldB">Second field.</param>
        /// <returns><c>true</c> if both fields are the equal, otherwise <c>false</c>.</returns>
        public static bool CompareField(IField fieldA, IField fieldB)
        {
            if (fieldA == null)
            {
                throw new ArgumentNullException("fieldA");
            }

            if (fieldB == null)
            {
                throw new ArgumentNullException("fieldB");
            }

            // The three names, the number of type definitions and each definition's key and value
            // are compared. A null name on fieldA throws NullReferenceException.
            if (fieldA.MappingName.Equals(fieldB.MappingName)
                && fieldA.LongName.Equals(fieldB.LongName)
                && fieldA.ShortName.Equals(fieldB.ShortName)
                && fieldA.TypeDefinitionCollection.Count == fieldB.TypeDefinitionCollection.Count
                && fieldA.TypeDefinitionCollection.All(curEntry => fieldB.TypeDefinitionCollection.ContainsKey(curEntry.Key)
                    && object.Equals(curEntry.Value, fieldB.TypeDefinitionCollection[curEntry.Key])))
            {
                return true;
            }

            return false;
        }

        private void OnTypeDefinitionCollectionInternalChanged(object sender, DictionaryChangedEventArgs<string, IType> e)
        {
            // The inner dictionary event is passed on as NestedPropertyChangedEventArgs, so
            // listeners receive the dictionary as sender along with its original event arguments.
            this.OnPropertyChanged(TypeDefinitionCollectionName, sender, e);
        }

        private void OnTypeDefinitionCollectionInternalCleared(object sender, EventArgs e)
        {
            this.OnPropertyChanged(TypeDefinitionCollectionName, sender, e);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance if a handler is removed in between.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                var eventArgs = new PropertyChangedEventArgs(propertyName);
                handler(this, eventArgs);
            }
        }

        private void OnPropertyChanged(string propertyName, object sender, EventArgs innerArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                var eventArgs = new NestedPropertyChangedEventArgs(propertyName, sender, innerArgs);
                handler(this, eventArgs);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// See <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IHashable Members

        /// <summary>
        /// Appends the hash codes of all properties to the given <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The writer to write with</param>
        public virtual void AddToHash(IHashWriter writer)
        {
            // Short and long names are left out of this hash, so changing only the display names
            // leaves it unchanged, although Equals and GetHashCode do include them.
            writer.WriteString(this.MappingName);

            writer.WriteElements(this.TypeDefinitionCollectionInternal);
        }

        #endregion

        #region IFieldManipulation Members

        /// <summary>
        /// <see cref="IFieldManipulation.UpdateMappingName"/>
        /// </summary>
        /// <param name="mappingName"></param>
        void IFieldManipulation.UpdateMappingName(string mappingName)
        {
            // Going through the setter raises PropertyChanged when the name changes. Because this
            // is an explicit implementation, it is reachable only through an IFieldManipulation
            // reference.
            this.MappingName = mappingName;
        }

        #endregion

        #region object overrides

        /// <summary>
        /// Returns the Equals information
        /// </summary>
        /// <param name="obj">object to test for equality</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a Field, including other IField implementations, is never
            // equal. The cast also accepts subclasses, so such an instance can compare equal to a
            // plain Field with the same content.
            var otherField = obj as Field;

            if (otherField != null)
            {
                // Checking the counts first lets the loop below look up keys in one direction
                // only: equal sizes, plus every key of this field being found in the other, mean
                // both hold the same key set.
                if (this.TypeDefinitionCollection.Count != otherField.TypeDefinitionCollection.Count)
                {
                    return false;
                }

                foreach (var curItem in this.TypeDefinitionCollection)
                {
                    if (otherField.TypeDefinitionCollection.ContainsKey(curItem.Key))
                    {
                        IType otherFieldKeyValue = otherField.TypeDefinitionCollection[curItem.Key];

                        if (otherFieldKeyValue.Equals(curItem.Value))
                        {
                            continue;
                        }
                    }

                    return false;
                }

                // Names are compared ordinally and case-sensitively, so "RT" and "rt" differ.
                if (!string.Equals(this.MappingName, otherField.MappingName, StringComparison.Ordinal)
                    || !string.Equals(this.LongName, otherField.LongName, StringComparison.Ordinal)
                    || !string.Equals(this.ShortName, otherField.ShortName, StringComparison.Ordinal))
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash uses the keys, the values and all three names, the same inputs Equals
            // compares. Equal fields therefore give equal hashes, as long as each IType hashes
            // consistently with its Equals. The hash changes whenever a name or type definition
            // changes, so a field must not be mutated while it is a key in a hashed collection.
            int hash = 0;

            var orderedMap = from type in this.TypeDefinitionCollection
                             orderby type.Key
                             select type;

            foreach (var curType in orderedMap)
            {
                hash = hash ^ curType.Key.GetHashCode();
                hash = hash ^ curType.Value.GetHashCode();
            }

            // The three names are scaled by different factors so that equal names do not cancel
            // out under XOR. With all three names hashing to h, plain XOR would give h ^ h ^ h =
            // h, and two equal names alone would give 0. 7h ^ 13h ^ 17h keeps each term distinct.
            // The products may overflow and wrap in the default unchecked context.
            hash = hash ^ (this.MappingName.GetHashCode() * 7);
            hash = hash ^ (this.ShortName.GetHashCode() * 13);
            hash = hash ^ (this.LongName.GetHashCode() * 17);

            return hash;
        }
        #endregion
    }
}
