using System.Configuration;
using System.Linq;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Represents <b>NetworkDataAcquisitionSettings</b>. Since it derives from<br/>
    /// ConfigurationElementCollection, a collection of type<br/>
    /// <b>NetworkDataAcquisitionSettings</b>, it holds any valid <b>NetworkDataAcquisitionSettings</b>-element and is<br/>
    /// suitable for <i>NetworkDataAcquisition</i>.
    /// </summary>
    [CmDataContract]
    public class NetworkDataAcquisitionSettingCollection : ConfigurationElementCollection, ICmSerializable
    {
        public NetworkDataAcquisitionSettingCollection()
        {
            // Intentionally left blank.
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            // BasicMap means the elements appear as plain "settings" entries, with no add, remove
            // or clear directives.
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "settings"; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            // A fresh, empty property collection is returned on every call because the collection
            // has no attributes of its own.
            get { return new ConfigurationPropertyCollection(); }
        }

        public NetworkDataAcquisitionSettings this[int index]
        {
            get { return (NetworkDataAcquisitionSettings)BaseGet(index); }
            // The element at the index is removed before the new one is inserted, so the count
            // stays the same and the new value takes that position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }

        public NetworkDataAcquisitionSettings this[string name]
        {
            // Returns null when no element has the given name.
            get { return (NetworkDataAcquisitionSettings)BaseGet(name); }
        }

        /// <summary>
        /// Adds a <b>NetworkDataAcquisitionSettings</b> element to the collection<br/>
        /// for <i>NetworkDataAcquisition</i>.
        /// </summary>
        /// <param name="item">Element of type <b>NetworkDataAcquisitionSettings</b>.</param>
        public void Add(NetworkDataAcquisitionSettings item)
        {
            // Because elements are keyed by Name, adding an element whose name is already present
            // replaces the existing entry rather than adding a second one.
            BaseAdd(item);
        }

        /// <summary>
        /// Removes a <b>NetworkDataAcquisitionSettings</b> element from the collection<br/>
        /// for <i>NetworkDataAcquisition</i>.
        /// </summary>
        /// <param name="item">Element of type <b>NetworkDataAcquisitionSettings</b>.</param>
        public void Remove(NetworkDataAcquisitionSettings item)
        {
            BaseRemove(item);
        }

        /// <summary>
        /// Removes a <b>NetworkDataAcquisitionSettings</b> element from the collection
        /// for <i>NetworkDataAcquisition</i>.
        /// </summary>
        /// <param name="index">Valid index (0 == first element)</param>
        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new NetworkDataAcquisitionSettings();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // If the element is not a NetworkDataAcquisitionSettings, the "as" cast yields null
            // and reading Name throws NullReferenceException.
            return (element as NetworkDataAcquisitionSettings).Name;
        }

        #region ICmSerializable Members

        private readonly string m_Setting = "Setting";

        /// <summary>
        /// Writes each element under the same "Setting" name, one write per element.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            if (target != null)
            {
                foreach (var item in this)
                {
                    target.WriteObject(m_Setting, item);
                }
            }
        }

        /// <summary>
        /// Each call reads exactly one element and adds it, so an element that reuses an existing
        /// name replaces that entry.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            if (source == null)
            {
                return;
            }

            var item = new NetworkDataAcquisitionSettings();
            source.ReadObject(m_Setting, item, false, ref item);
            Add(item);
        }
        #endregion
    }
}
