/*
 * Pairs a ConcentrationLevel with a NumericValue and relays the number's change notifications as
 * its own. Each path that installs a NumericValue (the main constructor, the copy constructor and
 * ReadFrom) subscribes OnPropertyChanged to it, so listeners on this object hear of changes to the
 * number with this object as sender. Copying clones both the number and the level, so a copy and
 * its source hold separate objects. The level is marked as a data member while WriteTo writes the
 * number, and hashing covers both, number first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;
using System.Collections;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a concentration level value referencing a <see cref="ConcentrationLevel"/> object according the system suitability setup.
    /// </summary>
    [CmDataContract( KnownTypes = "GetKnownTypes" )]
    public class ConcentrationLevelValue : ICustomFieldValue, INotifyPropertyChanged, ICloneable, ICmSerializable, IHashable
    {
        /// <summary>
        /// Parameterless constructor is required for serialization.
        /// </summary>
        protected ConcentrationLevelValue()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConcentrationLevelValue class.
        /// </summary>
        /// <param name="concentrationLevel">The <see cref="ConcentrationLevel"/> object referenced by this value.</param>
        /// <param name="type">The concentration value type.</param>
        public ConcentrationLevelValue(ConcentrationLevel concentrationLevel, ITypeNumeric type)
        {
            m_ConcentrationLevel = concentrationLevel;
            m_Value = new NumericValue(type);
            // Without this subscription, edits to the number would not reach PropertyChanged
            // subscribers of this object.
            m_Value.PropertyChanged += this.OnPropertyChanged;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        protected ConcentrationLevelValue(ConcentrationLevelValue other)
        {
            if (other == null)
                throw new System.ArgumentNullException();
            // The copy expects the source to hold a NumericValue, which is the only type the
            // constructors and ReadFrom here store.
            NumericValue value = other.Value as NumericValue;
            m_Value = value.Clone() as NumericValue;
            m_Value.PropertyChanged += this.OnPropertyChanged;
            // The level is read through CustomField and cloned, so editing the copy's level leaves
            // the source's level untouched.
            m_ConcentrationLevel = (other.CustomField as ICloneable).Clone() as ConcentrationLevel;

        }

        #region ICustomFieldValue Members

        /// <summary>
        /// Returns the assigned <see cref="IValue"/> object.
        /// </summary>
        public IValue Value
        {
            get { return m_Value; }
        }
		#endregion

		#region ICustomFieldAndValue Members

		/// <summary>
		/// Gets or sets the value's custom field object.
		/// </summary>
        public ICustomField CustomField
        {
            get { return m_ConcentrationLevel; }
            // Only ConcentrationLevel instances are accepted: null throws ArgumentNullException
            // and any other ICustomField throws ArgumentException, so the field always keeps its
            // declared type.
            internal set
            {
                if (value == null)
                    throw new ArgumentNullException();
                ConcentrationLevel concentrationLevel = value as ConcentrationLevel;
                if (concentrationLevel == null)
                    throw new ArgumentException();
                m_ConcentrationLevel = concentrationLevel;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Taking a local copy of the delegate means a subscriber removed between the null test
            // and the call cannot turn the call into a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if( handler != null )
                handler( this, e );
        }

        #endregion

        /// <summary>
        /// Creates a clone of this ConcentrationLevelValue instance.
        /// </summary>
        public virtual object Clone()
        {
            return new ConcentrationLevelValue( this );
        }

        /// <summary>
        /// Stored under the name "ConcentrationLevel" in serialized data, so renaming the field
        /// does not change the data as long as this name stays.
        /// </summary>
        [CmDataMember( MemberName = "ConcentrationLevel" )]
        private ConcentrationLevel m_ConcentrationLevel;
        private NumericValue m_Value;


        #region CmSerialization

        private static List<Type> m_KnownTypeList;
        /// <summary>
        /// Builds the list once on first call and returns the same list afterwards; it names the
        /// concrete types that stand behind the ConcentrationLevel and NumericValue members.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if( m_KnownTypeList == null )
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add( typeof( ConcentrationLevel ) );
                m_KnownTypeList.Add( typeof( NumericValue ) );
            }
            return m_KnownTypeList;
        }

        public void ReadFrom( ICmSerializationSource source )
        {            
            // The value entry is required; the NumericValue read here replaces the current one and
            // is subscribed next so notifications keep reaching this object's listeners.
            m_Value = source.ReadKnownObject<NumericValue>( "Value", true );
            m_Value.PropertyChanged += this.OnPropertyChanged;
        }

        public void WriteTo( ICmSerializationTarget target )
        {
            target.WriteObject( "Value", m_Value );
        }

        #endregion

        #region IHashable Members

        public void AddToHash( IHashWriter writer )
        {
            // The number is written before the level, so swapping these two calls would change the
            // resulting hash.
            writer.WriteObject( m_Value );
            writer.WriteObject( m_ConcentrationLevel );
        }

        #endregion
    }
}
