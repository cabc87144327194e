/*
 * Holds named InstrumentDeviceDriverIdListSettings elements as a configuration collection that can
 * also be written to and read from a serialization target or source. The configuration base class
 * calls CreateNewElement and GetElementKey to build and key elements. WriteTo and ReadFrom use the
 * same tag, so what one writes the other can read.
 */
using System.Configuration;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Instruments.Server
{
    [CmDataContract]
    public sealed class InstrumentDeviceDriverIdListSettingCollection : ConfigurationElementCollection, ICmSerializable
    {

        /// <summary>
        /// WriteTo and ReadFrom both use this tag, so the two must keep matching.
        /// </summary>
        private readonly string m_Setting = "Setting";

        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        protected override string ElementName => "settings";

        protected override ConfigurationPropertyCollection Properties => new ConfigurationPropertyCollection();

        public InstrumentDeviceDriverIdListSettings this[int index]
        {
            get
            {
                return (InstrumentDeviceDriverIdListSettings)BaseGet(index);
            }
            set
            {
                // Removing the old element first makes assignment replace it rather than shift
                // later elements along.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public InstrumentDeviceDriverIdListSettings this[string name]
        {

            get
            {
                return (InstrumentDeviceDriverIdListSettings)BaseGet(name);
            }
        }

        public void Add(InstrumentDeviceDriverIdListSettings item)
        {
            BaseAdd(item);
        }


        public void Remove(InstrumentDeviceDriverIdListSettings item)
        {
            BaseRemove(item);
        }


        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new InstrumentDeviceDriverIdListSettings();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The Name is the key, so the name indexer finds elements by it. Any element not of
            // this type makes this throw a NullReferenceException.
            return (element as InstrumentDeviceDriverIdListSettings).Name;
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            if (target != null)
            {
                // Every element is written under the same tag. A null target writes nothing.
                foreach (object settings in this)
                {
                    target.WriteObject(m_Setting, settings);
                }
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            if (source == null)
                return;

            InstrumentDeviceDriverIdListSettings settings = new InstrumentDeviceDriverIdListSettings();
            // Each call reads only one element and appends it through Add.
            source.ReadObject(m_Setting, settings, false, ref settings);
            this.Add(settings);
        }
    }
}
