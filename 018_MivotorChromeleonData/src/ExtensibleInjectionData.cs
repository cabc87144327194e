/*
 * Holds extra data for one injection: sieve settings, an auto-dilution ratio, a
 * retention-time-standard flag and named lists of tentative peaks. It can deep-copy this data,
 * read and write it through the serialization interfaces, write it to a formatted display target
 * and add it to a hash. Changes inside the sieve settings and the peak dictionary are passed on
 * through the one PropertyChanged event as nested change args, so every place that replaces either
 * object must move the handler to the new object. Null fields are left out when writing, and data
 * that IsDefault finds all-default adds nothing to the hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The attribute names the static GetKnownTypes method as the source of extra types the
    /// serializer may meet inside this object.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class ExtensibleInjectionData : ExtensibleItemData, ICmSerializable, System.ComponentModel.INotifyPropertyChanged, IHashable, ICmFormattedSerializable
    {

        /// <summary>
        /// These names are the serialization keys used by ReadFrom and WriteTo and also the
        /// property names in forwarded nested change events, so renaming one changes the stored
        /// key.
        /// </summary>
        public const string PropertySieveSettings = "SieveSettings";
        public const string PropertyAutoDilutionRatio = "AutoDilutionRatio";
        public const string PropertyIsRetentionTimeStandard = "IsRetentionTimeStandard";
        public const string PropertyTentativePeaks = "TentativePeaks";

        private SieveSettings m_SieveSettings;

        private NumericValue m_AutoDilutionRatio;

        private bool m_IsRetentionTimeStandard;

        private NotifyingDictionary<string, List<TentativePeak>> m_TentativePeaks;

        private static List<Type> s_KnownTypeList;

        public ExtensibleInjectionData()
        { }

        /// <summary>
        /// Makes a deep copy: new SieveSettings, a cloned ratio and new TentativePeak objects.
        /// Handlers are attached only to the copies, so the new instance never reacts to changes in
        /// the original.
        /// </summary>
        public ExtensibleInjectionData(ExtensibleInjectionData other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            if (other.m_SieveSettings != null)
            {
                m_SieveSettings = new SieveSettings(other.m_SieveSettings);
                m_SieveSettings.PropertyChanged += OnSieveParametersChanged;
            }

            if (other.m_AutoDilutionRatio != null)
                AutoDilutionRatio = other.AutoDilutionRatio.Clone() as NumericValue;

            m_IsRetentionTimeStandard = other.IsRetentionTimeStandard;

            if (other.m_TentativePeaks != null)
            {
                m_TentativePeaks = new NotifyingDictionary<string, List<TentativePeak>>();
                foreach (var kvp in other.m_TentativePeaks)
                {
                    // Keys whose list is null are dropped, so a source holding only {"A": null}
                    // copies to an empty dictionary. The handler is attached only after the loop,
                    // so filling the copy raises no events.
                    if (kvp.Value != null)
                    {
                        List<TentativePeak> list = kvp.Value.Select(x => new TentativePeak(x)).ToList();
                        m_TentativePeaks.Add(kvp.Key, list);
                    }
                }
                m_TentativePeaks.DictionaryChanged += OnTentativePeaksChanged;
            }
        }

        /// <summary>
        /// Creates the object on first read and subscribes to it. After that the field is non-null,
        /// so WriteTo writes it even though IsDefault may still count it as default.
        /// </summary>
        public SieveSettings SieveSettings
        {
            get
            {
                if (m_SieveSettings == null)
                {
                    m_SieveSettings = new SieveSettings();
                    m_SieveSettings.PropertyChanged += OnSieveParametersChanged;
                }

                return m_SieveSettings;
            }
        }

        public NumericValue AutoDilutionRatio
        {
            get { return m_AutoDilutionRatio; }
            set { m_AutoDilutionRatio = value; }
        }

        public bool IsRetentionTimeStandard
        {
            get { return m_IsRetentionTimeStandard; }
            set { m_IsRetentionTimeStandard = value; }
        }

        public NotifyingDictionary<string, List<TentativePeak>> TentativePeaks
        {
            get
            {
                if (m_TentativePeaks == null)
                {
                    m_TentativePeaks = new NotifyingDictionary<string, List<TentativePeak>>();
                    m_TentativePeaks.DictionaryChanged += OnTentativePeaksChanged;
                }

                return m_TentativePeaks;
            }
        }

        public override object Clone()
        {
            return new ExtensibleInjectionData(this);
        }

        /// <summary>
        /// Null and "empty" count the same here. For example, a ratio whose Value is 0 counts as
        /// default, even though WriteTo still writes it.
        /// </summary>
        public override bool IsDefault
        {
            get
            {
                return (
                    (m_SieveSettings == null || m_SieveSettings.IsDefault) &&
                    (AutoDilutionRatio == null || AutoDilutionRatio.Value == 0) &&
                    !m_IsRetentionTimeStandard &&
                    (m_TentativePeaks == null || !m_TentativePeaks.Any())
                    );
            }
        }

        /// <summary>
        /// The list is built on the first call and the same instance is returned after that.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(SieveSettings),
                    typeof(NumericValue),
                    typeof(TentativePeak),
                };
            }
            return s_KnownTypeList;
        }

        /// <summary>
        /// Wraps the inner dictionary event under the TentativePeaks name, so listeners can tell
        /// which member changed and still reach the original args.
        /// </summary>
        private void OnTentativePeaksChanged(object sender, DictionaryChangedEventArgs<string, List<TentativePeak>> e)
        {
            var args = new NestedPropertyChangedEventArgs(PropertyTentativePeaks, sender, e);
            RaisePropertyChanged(args);
        }

        private void OnSieveParametersChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var args = new NestedPropertyChangedEventArgs(PropertySieveSettings, sender, e);
            RaisePropertyChanged(args);
        }

        private void RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Reads the raw XML of the ratio entry and wraps it in an element so the fragment parses.
        /// It returns true only when the first TypeNumeric element has a non-blank refid and no
        /// newref attribute. Any exception while checking gives false, which makes ReadFrom rethrow
        /// the original error.
        /// </summary>
        private bool AutoDilutionRatioDataContainsMissingRef(ICmSerializationSource source)
        {
            bool isDataCorrupted = false;
            try
            {
                source.ReadXmlData(ExtensibleInjectionData.PropertyAutoDilutionRatio, out string xmlStr, false);
                if (!string.IsNullOrWhiteSpace(xmlStr))
                {
                    var doc = new System.Xml.XmlDocument();
                    var element = doc.CreateElement(ExtensibleInjectionData.PropertyAutoDilutionRatio);
                    element.InnerXml = xmlStr;
                    doc.AppendChild(element);
                    System.Xml.XmlNodeList xmlNodeList = doc.GetElementsByTagName("TypeNumeric");
                    isDataCorrupted = (xmlNodeList.Count > 0) && (xmlNodeList.Item(0).Attributes["refid"] != null) && !string.IsNullOrWhiteSpace(xmlNodeList.Item(0).Attributes["refid"].Value) && (xmlNodeList.Item(0).Attributes["newref"] == null);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return isDataCorrupted;
        }

        /// <summary>
        /// Each object-valued field is detached from its handler before it is replaced and
        /// reattached afterwards, so an old object left elsewhere cannot raise events through this
        /// instance.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            if (m_SieveSettings != null)
                m_SieveSettings.PropertyChanged -= OnSieveParametersChanged;

            m_SieveSettings = source.ReadKnownObject<SieveSettings>(PropertySieveSettings, false);

            if (m_SieveSettings != null)
                m_SieveSettings.PropertyChanged += OnSieveParametersChanged;

            try
            {
                // If this read throws, the assignment does not happen, so m_AutoDilutionRatio
                // keeps whatever value it had before ReadFrom was called.
                m_AutoDilutionRatio = source.ReadKnownObject<NumericValue>(PropertyAutoDilutionRatio, false);
            }
            catch (CmSerializationException ex)
            {
                //If there is an associated ref id expected for the PropertyAutoDilutionRatio, then the stored xml data is corrupted; log it and skip the value.
                bool isDataCorrupted = AutoDilutionRatioDataContainsMissingRef(source);
                // Only the dangling-refid case is logged and skipped. Every other serialization
                // failure is rethrown as is, and the remaining fields are then not read.
                if (isDataCorrupted)
                    ExtensibleItemData.Log.Error(ex.Message, ex);
                else
                    throw;
            }

            source.ReadBoolean(PropertyIsRetentionTimeStandard, out m_IsRetentionTimeStandard, false);

            if (m_TentativePeaks != null)
                m_TentativePeaks.DictionaryChanged -= OnTentativePeaksChanged;

            m_TentativePeaks = source.ReadKnownObject<NotifyingDictionary<string, List<TentativePeak>>>(PropertyTentativePeaks, false);

            if (m_TentativePeaks != null)
                m_TentativePeaks.DictionaryChanged += OnTentativePeaksChanged;
        }

        /// <summary>
        /// Writes only non-null objects and a true flag, so an all-null instance with the flag
        /// false writes no entries.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            if (m_SieveSettings != null)
                target.WriteObject(PropertySieveSettings, m_SieveSettings);
            
            if (m_AutoDilutionRatio != null)
                target.WriteObject(PropertyAutoDilutionRatio, m_AutoDilutionRatio);

            if (m_IsRetentionTimeStandard == true)
                target.WriteBoolean(PropertyIsRetentionTimeStandard, m_IsRetentionTimeStandard);

            if (m_TentativePeaks != null)
                target.WriteObject(PropertyTentativePeaks, m_TentativePeaks);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unlike the serialization WriteTo, this always writes the flag as yes/no. Each peak list
        /// becomes a sub-object titled with its key.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            if (m_SieveSettings != null)
            {
                var target2 = target.AddSubObject(InjectionResources.SieveSettingsNodeName, InjectionResources.SieveSettingsNodeShortName);
                m_SieveSettings.WriteTo(target2);
            }

            if (m_AutoDilutionRatio != null)
            {
                target.WriteProperty(InjectionResources.AutoDilutionRatio_DisplayName, string.Empty, m_AutoDilutionRatio.Value.ToString());
            }

            target.WriteYesNo(InjectionResources.IsRetentionTimeStandard_DisplayName, m_IsRetentionTimeStandard);

            if (m_TentativePeaks != null)
            {
                foreach (KeyValuePair<string, System.Collections.Generic.List<TentativePeak>> kvp in m_TentativePeaks)
                {
                    List<TentativePeak> list = kvp.Value;
                    // Empty lists add no sub-object to the display.
                    if (list.Any())
                    {
                        var targetModifiedIds = target.AddSubObject(
                            string.Format(Mivotor.Chromeleon.Data.Properties.Resources.ModifiedIdsDisplayFormat, kvp.Key),
                            Mivotor.Chromeleon.Data.Properties.Resources.ModifiedIdsShortName
                            );

                        foreach (TentativePeak tentativePeak in list)
                        {
                            // The retention time is shown with three decimals, so 1.23456 appears
                            // as "1.235".
                            targetModifiedIds.WriteProperty(
                                string.Format(Mivotor.Chromeleon.Data.Properties.Resources.ModifiedIdFormat, tentativePeak.RetTime.ToString("F3")),
                                tentativePeak.Name
                                );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An instance that IsDefault finds all-default returns at once, so it adds nothing to the
        /// hash. This includes a non-null ratio of 0 or an empty peak dictionary.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            if (IsDefault)
            {
                return;
            }

            if (m_SieveSettings != null)
                m_SieveSettings.AddToHash(writer);

            // Unlike the other fields, the ratio is handed to the writer even when null.
            writer.WriteObject(m_AutoDilutionRatio);

            // Only a true flag is hashed. The sieve settings and peak steps add nothing when their
            // fields are null.
            if (m_IsRetentionTimeStandard == true)
                writer.WriteBool(m_IsRetentionTimeStandard);

            if (m_TentativePeaks != null)
            {
                // Each key is written before its list, in the order the dictionary enumerates its
                // entries.
                foreach (KeyValuePair<string, List<TentativePeak>> kvp in m_TentativePeaks)
                {
                    writer.WriteString(kvp.Key);
                    writer.WriteUnsorted(kvp.Value);
                }
            }
        }
    }
}
