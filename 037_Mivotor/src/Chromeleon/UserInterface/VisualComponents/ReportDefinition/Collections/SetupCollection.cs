/*
 * Holds an ordered list of setups of type T in a BindingList and finds them by Name with a linear
 * scan. WriteTo stores every setup under a "Setups" sub-target as an "Item" with its Name and its
 * data. ReadFrom only refreshes setups already in the collection whose names match, so the
 * collection must be filled before it is called. Stored items with unknown names are skipped, and
 * reading never adds or removes a setup. The data contract attribute names GetKnownTypes as the
 * source of the types it may meet.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
    using Mivotor.Common.Serialization;

    [CmDataContract(KnownTypes = "GetKnownTypes")]        
    internal class SetupCollection<T> : ICmSerializable, ISetupCollection<T> where T : ISetup
    {
        /// <summary>
        /// Backing store; insertion order is both the enumeration order and the order setups are
        /// written by WriteTo.
        /// </summary>
        private readonly BindingList<T> m_List;

        public SetupCollection()
        {
            m_List = new BindingList<T>();
        }

        internal void Add(T item)
        {
            m_List.Add(item);
        }

        internal void Insert(int index, T item)
        {
            m_List.Insert(index, item);
        }

        internal bool Remove(T item)
        {
            return m_List.Remove(item);
        }

        public int Count
        {
            get { return m_List.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        /// <summary>
        /// Returns the first setup whose Name equals name using string.Equals, which is ordinal and
        /// case-sensitive; throws ArgumentException with a localized message when none matches.
        /// </summary>
        public T this[string name]
        {
            get
            {
                foreach (var setup in this)
                {
                    if (setup.Name.Equals(name))
                        return setup;
                }

                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.SetupCollection_UnknownSetupName, name));
            }
        }

        /// <summary>
        /// Uses the same match rule as the name indexer, so a true result guarantees that the
        /// indexer will not throw for the same name.
        /// </summary>
        public bool Contains(string name)
        {
            foreach (var setup in this)
            {
                if (setup.Name.Equals(name))
                    return true;
            }

            return false;
        }

        public IEnumerable<T> Values
        {
            get { return m_List; }
        }

        private static List<Type> s_KnownTypeList;       

        /// <summary>
        /// Built on the first call and reused afterwards; SheetSetup is the only type listed.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(SheetSetup));
            }
            return s_KnownTypeList;
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Read all known subitems
            var subSources = source.SubSources;
            foreach (var subSource in subSources)
            {
                if (subSource.Name.Equals("Setups"))
                {
                    var setupsSource = subSource.SubSources;
                    foreach (var setupSource in setupsSource)
                    {
                        if (setupSource.Name.Equals("Item"))
                        {
                            // The stored Name is the key that links a saved item to an existing
                            // setup in this collection.
                            var key = setupSource.ReadKnownObject<string>("Name", true);
                            // Names absent from the collection are ignored, so data for setups
                            // that no longer exist is dropped silently.
                            if (Contains(key))
                            {
                                var setup = (ISetup)this[key];
                                // The existing setup instance is passed in, so its data is read
                                // into that object rather than into a new one.
                                setupSource.ReadObject("Data", setup, true);
                            }
                        }
                    }
                    // Only the first "Setups" sub-source is processed; any later ones are ignored.
                    break;
                }
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Add all known subitems
            var tg = target.AddSubTarget("Setups");
            foreach (var item in m_List)
            {
                var subTg = tg.AddSubTarget("Item");
                // Name is written before Data, the same layout ReadFrom expects when it looks up
                // the key.
                subTg.WriteString("Name", item.Name);
                subTg.WriteObject("Data", item);
            }
        }
    }
}
