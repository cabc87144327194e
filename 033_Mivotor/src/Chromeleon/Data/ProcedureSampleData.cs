using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary> A container for data stored in procedure sample. </summary>
    [CmDataContractAttribute]
    public class ProcedureSampleData : SampleData, ICmExtensibleDataObject
    {
        /// <summary> Property name for number of injections. </summary>
        public const string PropertyNumberOfInjections = "NumberOfInjections";

        [CmDataMember( MemberName = PropertyNumberOfInjections )]
        private NumericValue m_NumberOfInjections;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">The item that owns this data.</param>
        public ProcedureSampleData(DataItem item)
            : base( item )
        {
        }

        /// <summary>
        /// Initializes a new instance of the ProcedureSampleData class.
        /// </summary>
        /// <param name="other">The procedure sample data to clone.</param>
        /// <param name="item">The item the new data object will be owned by.</param>
        internal ProcedureSampleData(ProcedureSampleData other, DataItem item)
            : base(other, item)
        {
            // The cloning constructor needs NumberOfInjections to be set on the source, e.g.
            // through Initialize, or it throws.
            m_NumberOfInjections = other.NumberOfInjections.Clone() as NumericValue;
        }

        internal NumericValue NumberOfInjections
        {
            get { return m_NumberOfInjections; }
            set { m_NumberOfInjections = value; }
        }

        /// <summary>
        /// Gets or sets the extended data for this object (from ICmExtensibleDataObject interface). 
        /// This property is used by the .Net Data Contract serialization framework.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Gives the injection count a numeric type from the sample's parent fields when there is a
        /// parent, otherwise from the procedure defaults.
        /// </summary>
        internal void Initialize( IProcedureSample smp )
        {
            ITypeNumeric type = null;

            var parent = smp.Parent as ISampleParent;
            if ( null != parent )
            {
                type = parent.SampleFields[PropertyNumberOfInjections].TypeDefinitionCollection[PropertyNumberOfInjections] as ITypeNumeric;
            }
            else
            {
                // Without a parent, the type is taken from a cloned copy of the defaults, so the
                // shared defaults stay unchanged.
                type = ProcedureDefaults.CloneTypes( PropertyNumberOfInjections )[PropertyNumberOfInjections] as ITypeNumeric;
            }

            // The new value starts from the type alone and replaces any earlier injection count.
            m_NumberOfInjections = new NumericValue( type );
        }

        internal override ItemData Copy(DataItem newItem)
        {
            return new ProcedureSampleData(this, newItem);
        }
    }
}
