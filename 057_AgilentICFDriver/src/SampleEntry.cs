/*
 * Holds the settings for one sample entry: run mode, method and pretreatment text, the injection,
 * and a start location per fraction collector. Init fills the injection and collector data from a
 * method's injectors and fraction collectors. After that, the Enable/Disable calls switch the
 * injection mode, and the setters edit volume, vial and collector locations. Clone and Copy
 * duplicate the injection and fraction objects, so the new entry can be edited without changing
 * its source. SetNextInjection links one entry's injection to the next entry's, so a chain of
 * entries can share injection data.
 */
using System.Collections.Generic;
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
    internal class SampleEntry
    {
        // Members supporting one injection item of the access list (SampleEntry structure)
        private RunMode m_runMode;
        /// <summary>
        /// Null while the mode is None or External. It is created by Init when the method has an
        /// injector, or by SetInjectionInfo.
        /// </summary>
        private MyInjectionInfo m_injectionInfo;
        private InjectionMode m_injectionMode;
        private string m_methodXml;
        private string m_methodDesc;
        private string m_pretreatmentXml;
        private string m_pretreatmentDesc;

        /// <summary>
        /// Created with the object and never reassigned, so it is never null; resets use Clear.
        /// </summary>
        private List<MyFractionCollectionInfo> m_fractionCollectionInfo = new List<MyFractionCollectionInfo>();

        public SampleEntry()
        {
        }

        /// <summary>
        /// Builds the default injection from the first injector only; any further injectors are
        /// ignored.
        /// </summary>
        public void Init(IICMethod method)
        {
            IICInjector[] injectors = method.Injectors;
            if (injectors.Length > 0)
            {
                m_injectionMode = InjectionMode.Standard;
                m_injectionInfo = new MyInjectionInfo(injectors[0].Device.DeviceID, injectors[0].ID);
                m_injectionInfo.Injection = new MyInjection();
                m_injectionInfo.Injection.InjectionLocation = injectors[0].GetDefaultInjectionLocation();
                double defaultVol;
                string unit;
                // Only the volume number is stored; the unit returned here is dropped.
                injectors[0].GetDefaultVolume(out defaultVol, out unit);
                m_injectionInfo.Injection.Volume = defaultVol;
                // The default volume is kept, but it is flagged as unspecified until SetVolume is
                // called.
                m_injectionInfo.Injection.VolumeSpecified = false;
            }
            else
            {
                m_injectionMode = InjectionMode.None;
                m_injectionInfo = null;
            }

            // The existing list is cleared only when the method has collectors; with none, earlier
            // entries stay as they were.
            IICFractionCollector[] collectors = method.FractionCollectors;
            if (collectors.Length > 0)
            {
                m_fractionCollectionInfo.Clear();
                foreach (var collector in collectors)
                {
                    MyFractionCollectionInfo fc = new MyFractionCollectionInfo();
                    fc.DeviceID = collector.Device.DeviceID;
                    fc.StartLocationSpecified = false;
                    // The default location is stored but flagged unspecified, just as the
                    // injection volume is.
                    fc.StartLocation = collector.GetDefaultLocation();
                    m_fractionCollectionInfo.Add(fc);
                }
            }
        }

        /// <summary>
        /// Copies run mode, injection mode, method XML, and clones of the injection info and of
        /// each fraction item. Edits to the new entry's injection or collectors then do not reach
        /// the source.
        /// </summary>
        private SampleEntry(SampleEntry source)
        {
            m_runMode = source.m_runMode;
            if (source.m_injectionInfo != null)
                m_injectionInfo = source.m_injectionInfo.Clone();
            m_injectionMode = source.m_injectionMode;
            m_methodXml = source.m_methodXml;
            // The list of a newly built object is already empty, so this Clear changes nothing
            // here.
            if (source.m_fractionCollectionInfo != null)
            {
                m_fractionCollectionInfo.Clear();
                foreach (var info in source.m_fractionCollectionInfo)
                {
                    m_fractionCollectionInfo.Add(info.Clone());
                }
            }
        }

        public SampleEntry Clone()
        {
            return new SampleEntry(this);
        }

        /// <summary> copy existing SampleEntry </summary>
        public void Copy(SampleEntry source)
        {
            // Overwrites an existing entry with the same values the copy constructor takes from
            // the source.
            m_runMode = source.m_runMode;
            // A null source info sets this field to null, so a previous injection is not kept.
            m_injectionInfo = source.m_injectionInfo != null ? source.m_injectionInfo.Clone() : null;
            m_injectionMode = source.m_injectionMode;
            m_methodXml = source.m_methodXml;
            if (source.m_fractionCollectionInfo != null)
            {
                m_fractionCollectionInfo.Clear();
                foreach (var info in source.m_fractionCollectionInfo)
                {
                    m_fractionCollectionInfo.Add(info.Clone());
                }
            }
        }

        public RunMode RunMode
        {
            get { return m_runMode; }
            set { m_runMode = value; }
        }
        public string MethodXml
        {
            get { return m_methodXml; }
            set { m_methodXml = value; }
        }
        public string MethodDesc
        {
            get { return m_methodDesc; }
            set { m_methodDesc = value; }
        }
        public string PretreatmentXml
        {
            get { return m_pretreatmentXml; }
            set { m_pretreatmentXml = value; }
        }
        public string PretreatmentDesc
        {
            get { return m_pretreatmentDesc; }
            set { m_pretreatmentDesc = value; }
        }
        /// <summary>
        /// Returns null in None and External modes, even if an info object exists, so callers see
        /// injection data only when the driver performs the injection.
        /// </summary>
        public IICInjectionInfo2 InjectionInfo
        {
            get
            {
                if (m_injectionMode != InjectionMode.Standard && m_injectionMode != InjectionMode.OldInterface)
                    return null;
                return m_injectionInfo;
            }
        }
        public InjectionMode InjectionMode
        {
            get { return m_injectionMode; }
        }
        /// <summary>
        /// ToArray gives a new array on each call, but its elements are the stored objects, so
        /// changes made through them change this entry.
        /// </summary>
        public IICFractionCollectionInfo[] FractionCollectionInfo
        {
            get { return m_fractionCollectionInfo.ToArray(); }
        }

        /// <summary>
        /// An info object that already exists is reused as it is, with its device ID, injector ID
        /// and injection settings; only missing parts are created.
        /// </summary>
        private void SetInjectionInfo(IICInjector injector)
        {
            if (m_injectionInfo == null)
                m_injectionInfo = new MyInjectionInfo(injector.Device.DeviceID, injector.ID); //Note: Use Injection ID at this point
            if (m_injectionInfo.Injection == null)
                m_injectionInfo.Injection = new MyInjection();
        }

        /// <summary>
        /// Both enable calls prepare the same info object and differ only in the mode they record.
        /// </summary>
        public void EnableStandardInjection(IICInjector injector)
        {
            SetInjectionInfo(injector);
            m_injectionMode = InjectionMode.Standard;
        }

        public void EnableOldInterfaceInjection(IICInjector injector)
        {
            SetInjectionInfo(injector);
            m_injectionMode = InjectionMode.OldInterface;
        }

        /// <summary>
        /// The external mode keeps no injection data, so the InjectionInfo getter returns null.
        /// </summary>
        public void EnableExternalInjection()
        {
            m_injectionInfo = null;
            m_injectionMode = InjectionMode.External;
        }

        public void DisableInjection()
        {
            m_injectionInfo = null;
            m_injectionMode = InjectionMode.None;
        }

        /// <summary>
        /// Needs a non-null injection info: Init must have found an injector, or an
        /// Enable...Injection call must have run. After EnableExternalInjection or DisableInjection
        /// this throws.
        /// </summary>
        public void SetVolume(double volume)
        {
            m_injectionInfo.Injection.Volume = volume;
            m_injectionInfo.Injection.VolumeSpecified = true;
        }

        /// <summary>
        /// Keeps the stored number and only clears the flag, so a later SetVolume or a flag change
        /// can bring the old value back.
        /// </summary>
        public void UseMethodVolume()
        {
            m_injectionInfo.Injection.VolumeSpecified = false;
        }

        /// <summary>
        /// Has the same precondition as SetVolume: the injection info must exist.
        /// </summary>
        public void SetLocation(string vial)
        {
            m_injectionInfo.Injection.InjectionLocation = vial;
        }

        /// <summary>
        /// Stores a reference, not a copy. Later SetVolume or SetLocation calls on the next entry
        /// show through this link. Cloning either entry breaks the link.
        /// </summary>
        internal void SetNextInjection(SampleEntry entry)
        {
            if (m_injectionInfo != null && entry.m_injectionInfo != null)
                m_injectionInfo.NextInjection = entry.m_injectionInfo.Injection;
        }

        /// <summary>
        /// Linear search that returns the first item with a matching device ID, or null; the cast
        /// holds because the list only contains MyFractionCollectionInfo.
        /// </summary>
        private MyFractionCollectionInfo FindMyFractionCollectionInfo(string deviceID)
        {
            foreach (var info in FractionCollectionInfo)
            {
                MyFractionCollectionInfo myInfo = (MyFractionCollectionInfo)info;
                if (myInfo.DeviceID == deviceID)
                    return myInfo;
            }
            return null;
        }

        internal IICFractionCollectionInfo FindFractionCollectionInfo(string deviceID)
        {
            return FindMyFractionCollectionInfo(deviceID);
        }

        internal void ClearFractionCollectorInfo()
        {
            m_fractionCollectionInfo.Clear();
        }

        /// <summary>
        /// Updates an existing entry or adds one. Example: after Init with collectors A and B, a
        /// call for A changes A's location in place, while a call for C adds a third item.
        /// </summary>
        internal void  SetFractionCollectorInfo(string deviceID, string location, bool locationSpecified)
        {
            MyFractionCollectionInfo info = FindMyFractionCollectionInfo(deviceID);
            if (info != null)
            {
                info.StartLocation = location;
                info.StartLocationSpecified = locationSpecified;
            }
            else
            {
                MyFractionCollectionInfo fci = new MyFractionCollectionInfo();
                fci.DeviceID = deviceID;
                fci.StartLocation = location;
                fci.StartLocationSpecified = locationSpecified;
                m_fractionCollectionInfo.Add(fci);
            }
        }


        // Represents one 'InjectionInfo' sub-item of a sequence entry.
        private class MyInjectionInfo : IICInjectionInfo, IICInjectionInfo2
        {
            /// <summary>
            /// Holds this entry's injection; the next field may point at another entry's injection
            /// object.
            /// </summary>
            MyInjection m_injection;
            MyInjection m_nextInjection;
            string m_injectorID;
            string m_deviceID;
            public MyInjectionInfo(string deviceID, string injectorID)
            {
                m_deviceID = deviceID;
                m_injectorID = injectorID;
            }
            public MyInjection Injection
            {
                get { return m_injection; }
                set { m_injection = value; }
            }
            public MyInjection NextInjection
            {
                get { return m_nextInjection; }
                set { m_nextInjection = value; }
            }

            #region IICInjectionInfo2

            /// <summary>
            /// Each interface is implemented explicitly, and both return the same fields, so either
            /// interface view reports the same data.
            /// </summary>
            string IICInjectionInfo.InjectorID
            {
                get { return m_injectorID; }
            }
            IICInjection IICInjectionInfo.Injection
            {
	            get { return m_injection; }
            }
            IICInjection IICInjectionInfo.NextInjection
            {
                get { return m_nextInjection; }
            }

            string IICInjectionInfo2.InjectorID
            {
                get { return m_injectorID; }
            }
            IICInjection IICInjectionInfo2.Injection
            {
                get { return m_injection; }
            }
            IICInjection IICInjectionInfo2.NextInjection
            {
                get { return m_nextInjection; }
            }
            string IICInjectionInfo2.DeviceID
            {
                get { return m_deviceID; }
            }

            #endregion

            /// <summary>
            /// Clones both injection objects, so the clone never shares the next-injection
            /// reference set by SetNextInjection.
            /// </summary>
            public MyInjectionInfo Clone()
            {
                MyInjectionInfo clone = new MyInjectionInfo(m_deviceID, m_injectorID);
                if (m_injection != null)
                    clone.m_injection = m_injection.Clone();
                if (m_nextInjection != null)
                    clone.m_nextInjection = m_nextInjection.Clone();
                return clone;
            }
            /// <summary>
            /// Replaces the IDs and clones both injections from the source; a null source injection
            /// clears the matching field.
            /// </summary>
            public void Copy(MyInjectionInfo source)
            {
                m_injectorID = source.m_injectorID;
                m_deviceID = source.m_deviceID;
                m_injection = source.m_injection != null ? source.m_injection.Clone() : null;
                m_nextInjection = source.m_nextInjection != null ? source.m_nextInjection.Clone() : null;
            }
        }

        /// <summary>
        /// A location, a volume and a flag that marks whether the volume was set explicitly.
        /// </summary>
        private class MyInjection : IICInjection
        {
            string m_injectionLocation;
            double m_volume;
            bool m_volumeSpecified;

            public string InjectionLocation
            {
                get { return m_injectionLocation; }
                set { m_injectionLocation = value; }
            }
            public double Volume
            {
                get { return m_volume; }
                set { m_volume = value; }
            }
            public bool VolumeSpecified
            {
                get { return m_volumeSpecified; }
                set { m_volumeSpecified = value; }
            }

            /// <summary>
            /// Uses an object initializer; the nested class can assign its private fields directly.
            /// </summary>
            public MyInjection Clone()
            {
                return new MyInjection()
                {
                    m_injectionLocation = m_injectionLocation,
                    m_volume = m_volume,
                    m_volumeSpecified = m_volumeSpecified
                };
            }
            public void Copy(MyInjection source)
            {
                m_injectionLocation = source.m_injectionLocation;
                m_volume = source.m_volume;
                m_volumeSpecified = source.m_volumeSpecified;
            }
        }

        /// <summary>
        /// One start location per fraction collector device, flagged specified or not; it also
        /// implements IICRunParameter.
        /// </summary>
        private class MyFractionCollectionInfo : IICFractionCollectionInfo, IICRunParameter
        {
            private string m_deviceID;
            private string m_startLocation;
            private bool m_startLocationSpecified;
            public string DeviceID
            {
                get { return m_deviceID; }
                set { m_deviceID = value; }
            }

            public string StartLocation
            {
                get { return m_startLocation; }
                set { m_startLocation = value; }
            }

            public bool StartLocationSpecified
            {
                get { return m_startLocationSpecified; }
                set { m_startLocationSpecified = value; }
            }

            /// <summary>
            /// Copies all three fields; strings are immutable, so the clone shares nothing that can
            /// be changed.
            /// </summary>
            public MyFractionCollectionInfo Clone()
            {
                return new MyFractionCollectionInfo()
                {
                    m_deviceID = m_deviceID,
                    m_startLocation = m_startLocation,
                    m_startLocationSpecified = m_startLocationSpecified
                };
            }
        }
    }
}
