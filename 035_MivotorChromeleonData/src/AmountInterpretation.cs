using System;
using System.ComponentModel;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class AmountInterpretation : IAmountInterpretation, INotifyPropertyChanged, ICmFormattedSerializable, IHashable, ICmExtensibleDataObject
    {
        /// <summary>
        /// The stored member name differs from the field name and must stay "FixedInjectVolume" for
        /// existing serialized methods to load. The field starts at 20.0.
        /// </summary>
        [CmDataMember(MemberName="FixedInjectVolume")]
        private Double m_InjectVolume = AmountInterpretation.DefaultFixedVolume;

        /// <summary>
        /// Stored under "ReferenceInjectVolume"; keep this name stable like the one above.
        /// </summary>
        [CmDataMember(MemberName = "ReferenceInjectVolume")]
        EnumSerializationAdapter<ReferenceInjectVolumeType> m_ReferenceInjVolType = new EnumSerializationAdapter<ReferenceInjectVolumeType>();

        /// <summary>Custom property; get or set the flag to define if reference inject volume is from sample info or is fixed</summary>
        [GlobalizedProperty(DisplayNameId = "AmountInterpretation_ReferenceInjectVolumeType_DisplayName", DescriptionId = "AmountInterpretation_ReferenceInjectVolumeType_Description")]
        public ReferenceInjectVolumeType ReferenceInjectVolumeType
        {
            get { return m_ReferenceInjVolType.Value; }
            set
            {
                m_ReferenceInjVolType.Value = value;
                NotifyPropertyChanged(PropertyReferenceInjectVolumeType);
            }
        }

        /// <summary>Custom property; get or set the value of the fixed inject volume</summary>
        [GlobalizedProperty(DisplayNameId = "AmountInterpretation_InjectVolume_DisplayName", DescriptionId = "AmountInterpretation_InjectVolume_Description")]
        public Double InjectVolume
        {
            get { return m_InjectVolume; }
            set
            {
                // This setter, like the one above, notifies on every assignment, even when the
                // value is unchanged.
                m_InjectVolume = value;
                NotifyPropertyChanged(PropertyInjectVolume);
            }
        }

        /// <summary>Constant defining the default fixed inject volume</summary>
        public const double DefaultFixedVolume = 20.0;

        /// <summary>Constant for the property name of the ReferenceInjectVolumeType</summary>
        public const string PropertyReferenceInjectVolumeType = "ReferenceInjectVolumeType";

        /// <summary>Constant for the property name of the InjectVolume</summary>
        public const string PropertyInjectVolume = "InjectVolume";

        /// <summary>InotifyPropertyChanged event when a property value has changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Create empty class.</summary>
        public AmountInterpretation()
        {
            // New methods take the volume from the sample. The fixed value stays at its 20.0
            // default until changed.
            this.m_ReferenceInjVolType.Value = ReferenceInjectVolumeType.FromSample;
        }

        /// <summary>Create new AmountInterpretation object as copy of another one</summary>
        /// <param name="amountInterpretation">AmountInterpretation object that is copied</param>
        public AmountInterpretation(AmountInterpretation amountInterpretation)
        {
            // Fields are assigned directly, so copying raises no PropertyChanged, and the source's
            // handlers are not carried over.
            m_InjectVolume = amountInterpretation.m_InjectVolume;
            this.m_ReferenceInjVolType.Value = amountInterpretation.ReferenceInjectVolumeType;
        }

        /// <summary>Notify changes of properties</summary>
        /// <param name="info">Name of property that has changed</param>
        private void NotifyPropertyChanged(String info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>Write formatted serialization of data. This method defines the human-readable serialization.</summary>
        /// <param name="target">CmFormattedSerializationTarget to write property strings to.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(typeof(AmountInterpretation));
            // The readable name is looked up by the property-name constant, so each constant must
            // match its property name exactly.
            target.WriteProperty(info.GetPropertyAttributeValue(PropertyReferenceInjectVolumeType, GlobalizedPropertyAttributeType.ReadableName), this.ReferenceInjectVolumeType.ToLocalizedString());
            // Double.ToString() uses the current culture, so 20.5 may be written as "20,5".
            target.WriteProperty(info.GetPropertyAttributeValue(PropertyInjectVolume, GlobalizedPropertyAttributeType.ReadableName), InjectVolume.ToString());
        }

        #region ICmFormattedSerializable Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region IHashable Members

        public void AddToHash(IHashWriter writer)
        {
            // Both values are always hashed, including the fixed volume when the type is
            // FromSample. Reordering these writes changes every hash.
            writer.WriteDouble(InjectVolume);
            writer.WriteEnum(ReferenceInjectVolumeType);
        }

        #endregion
    }
}
