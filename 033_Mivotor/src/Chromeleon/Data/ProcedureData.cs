using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Contains the internal data of a procedure object. This base class is extended by the two procedure
    /// types Sequence and SmartRun providing their specific features.
    /// </summary>
    [CmDataContractAttribute( KnownTypes = "GetKnownTypes" )]
    public class ProcedureData : ItemData, ICmSerializable, IHashable, ICmExtensibleDataObject
    {
        /// <summary> The field collection name </summary>
        public const string FieldCollectionName = "Procedure.FieldCollection";
        /// <summary> Property name of description. </summary>
        public const string PropertyDescription = "Description";
        /// <summary> Property name of state. </summary>
        public const string PropertyState = "State";
        /// <summary> Property name of type. </summary>
        public const string PropertyType = "Type";

        [CmDataMember( MemberName = PropertyDescription )]
        private string m_Description;
        [CmDataMember( MemberName = "ProcedureState" )]
        private EnumSerializationAdapter<ProcedureState> m_State = new EnumSerializationAdapter<ProcedureState>();
        private IStringValue m_Type;
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">The owner item.</param>
        public ProcedureData( DataItem item )
            : base( item )
        {
            // A new procedure starts with sequence definition extension data, whereas the cloning
            // constructor uses ProcedureExtensibleData.
            base.ExtensibleData = new SequenceDefinitionExtensibleData();
            m_Description = string.Empty;
            m_State.Value = ProcedureState.InDevelopment;
            // The type value is built from a clone of the default type definition, so changes to
            // it do not alter the shared defaults.
            m_Type = new StringValue( ( ProcedureDefaults.FieldTypes["ProcedureProperties"][PropertyType] as ICloneable ).Clone() as ITypeString );
        }

        /// <summary>
        /// Cloning constructor.
        /// </summary>
        /// <param name="other">Procedure data to clone</param>
        /// <param name="item">item the data object is owned by</param>
        internal ProcedureData( ProcedureData other, DataItem item )
            : base( other, item )
        {
            m_Description = other.Description;
            m_State.Value = other.State;
            // The type is cloned so the copy and the source never share the same value object.
            m_Type = ( other.Type as ICloneable ).Clone() as IStringValue;
            // Extensions are rebuilt from the source's extensions; the Extensions getter creates
            // them on the source if they are absent.
            base.ExtensibleData = new ProcedureExtensibleData( other.Extensions );
        }

        /// <summary>
        ///  Provides access to the description text.
        ///  The default value of the property is string.Empty.
        /// </summary>
        internal string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        ///  Gets or sets the state of the procedure.
        /// </summary>
        internal ProcedureState State
        {
            get { return m_State.Value; }
            set
            {
                m_State.Value = value;
            }
        }

        internal IStringValue Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        internal ProcedureExtensibleData Extensions
        {
            get
            {
                // A missing or differently typed extension object is replaced by a fresh
                // ProcedureExtensibleData, discarding the previous one.
                ProcedureExtensibleData extensibleData = base.ExtensibleData as ProcedureExtensibleData;
                if(null == extensibleData)
                {
                    extensibleData = new ProcedureExtensibleData();
                    base.ExtensibleData = extensibleData;
                }
                return extensibleData;
            }
        }
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built once and then shared; the lazy initialisation has no lock.
            if ( m_KnownTypeList == null )
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add( typeof( FieldCollection ) );
                m_KnownTypeList.Add( typeof( StringValue ) );
                m_KnownTypeList.Add( typeof( EnumSerializationAdapter<ProcedureState> ) );
            }
            return m_KnownTypeList;
        }

        internal override ItemData Copy( DataItem newItem )
        {
            return new ProcedureData( this, newItem );
        }

        void ICmSerializable.ReadFrom( ICmSerializationSource source )
        {
            string typeName;

            // Type is not a data member, so it is serialised by hand here; an absent entry keeps
            // the default type.
            if ( source.ReadString( PropertyType, out typeName, false ) )
            {
                m_Type.Value = typeName;
            }
        }

        void ICmSerializable.WriteTo( ICmSerializationTarget target )
        {
            // A null type writes nothing, so ReadFrom later keeps the default.
            if ( null != m_Type )
            {
                target.WriteString( PropertyType, m_Type.Value );
            }
        }

        /// <summary>
        /// Gets or sets the extended data for this object (from ICmExtensibleDataObject interface). 
        /// This property is used by the .Net Data Contract serialization framework.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Adds this object to the hash stream of an hash value computation.
        /// </summary>
        /// <param name="writer">The hash writer.</param>
        public void AddToHash( IHashWriter writer )
        {
            // The order description, state, type is part of the hash; changing it changes every
            // computed hash.
            writer.WriteString( Description );
            writer.WriteEnum( State );
            writer.WriteString( m_Type.Value );
        }
    }
}
