using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Specifies the properties for library screening of spectra.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    public class SpectraLibraryScreening : ISpectraLibraryScreening, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable, IHashable, ICmExtensibleDataObject
    {
        #region fields

        /// <summary>Name of the custom filter property.</summary>
        public const string PropertyCustomFilter = "CustomFilter";

        /// <summary>Name of the reference libraries property.</summary>
        public const string PropertyLibraryReferences = "LibraryReferences";

        /// <summary>Name of the spectra match conditions property.</summary>
        public const string PropertySpectraMatchConditions = "SpectraMatchConditions";

        /// <summary>
        /// Sub-target name of each full library reference entry.
        /// </summary>
        private const string LibraryReferenceId = "LibraryReference";

        /// <summary>
        /// Sub-target name of the legacy entry that holds only a library URL string.
        /// </summary>
        private const string SpectraLibraryUri = "SpectraLibraryUri";

        /// <summary>
        /// Property name kept only so that an empty placeholder can still be written.
        /// </summary>
        private const string ObsoletePropertySpectraCompareRestrictions = "SpectraCompareRestrictions";

        /// <summary>New reference libraries.</summary>
        private readonly BindingList<IScreeningLibraryReference> m_LibraryReferences;

        /// <summary>Spectral comparison.</summary>
        private SpectraMatchConditions m_SpectraMatchConditions;

        /// <summary>The parent processing method.</summary>
        private readonly IProcessingMethod m_ProcessingMethod;

        /// <summary>Custom filter for library searches.</summary>
        private CustomSpectraFilter m_CustomFilter;

        #endregion fields

        #region c'tor

        /// <summary>Custom constructor, that requires the parent processing method.</summary>
        /// <param name="procMethod">Parent processing method</param>
        public SpectraLibraryScreening(IProcessingMethod procMethod)
        {
            // The child objects must exist before Subscribe runs, because Subscribe skips any
            // field that is still null.
            m_ProcessingMethod = procMethod;
            m_LibraryReferences = new BindingList<IScreeningLibraryReference>();
            m_SpectraMatchConditions = new SpectraMatchConditions(procMethod);
            m_CustomFilter = new CustomSpectraFilter();
            Subscribe();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">ISpectraLibraryScreening to duplicate.</param>
        /// <param name="method">The parent processing method.</param>
        internal SpectraLibraryScreening(ISpectraLibraryScreening other, IProcessingMethod method)
        {
            m_ProcessingMethod = method;

            // This is a deep copy. The new instance owns its own match conditions, filter and
            // references, so edits to the copy never raise events on the source.
            m_SpectraMatchConditions = new SpectraMatchConditions(other.SpectraMatchConditions as SpectraMatchConditions);
            m_CustomFilter = new CustomSpectraFilter(other.CustomFilter);

            m_LibraryReferences = new BindingList<IScreeningLibraryReference>();

            foreach (IScreeningLibraryReference item in other.LibraryReferences)
            {
                // Each reference is duplicated rather than shared, so the two lists can be edited
                // independently.
                m_LibraryReferences.Add(new ScreeningLibraryReference(item as ScreeningLibraryReference));
            }

            Subscribe();
        }
        #endregion c'tor

        #region ISpectraLibraryScreening

        /// <summary>
        /// Uses the item name, if the given uri is absolute;
        /// otherwise the file name without extension is used.
        /// </summary>
        /// <param name="uri">Uri to get the representative name of.</param>
        /// <returns>Item name of given uri</returns>
        private static string GetItemName(Uri uri)
        {
            if (uri != null)
            {
                if (uri.IsAbsoluteUri)
                {
                    return uri.ItemName();
                }

                try
                {
                    return System.IO.Path.GetFileNameWithoutExtension(uri.ToString());
                }
                catch (ArgumentException)
                {
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Compares the given values using <see cref="GetItemName"/> and
        /// <see cref="Mivotor.Common.Utilities.UriHelper.IsUriMatch"/>.
        /// </summary>
        /// <param name="first">First uri to compare.</param>
        /// <param name="second">Second uri to compare.</param>
        /// <returns>true, if both paths represent the same location.</returns>
        private static bool IsUriEqual(Uri first, Uri second)
        {
            if (first == null && second == null)
                return true;

            if (first != null && second != null)
            {
                if (!first.IsAbsoluteUri && !second.IsAbsoluteUri)
                {
                    return GetItemName(first).Equals(GetItemName(second));
                }
                else if (first.IsAbsoluteUri && second.IsAbsoluteUri)
                {
                    return UriHelper.IsUriMatch(first, second);
                }
            }

            return false;
        }

        /// <summary>Subscribes to relevant events.</summary>
        private void Subscribe()
        {
            // The null checks let Subscribe and Unsubscribe be called in either order around field
            // replacement.
            if (m_SpectraMatchConditions != null)
            {
                m_SpectraMatchConditions.PropertyChanged += OnPropertyChanged;
            }

            if (m_LibraryReferences != null)
            {
                m_LibraryReferences.ListChanged += LibraryReferencesListChanged;
            }

            if (m_CustomFilter != null)
            {
                m_CustomFilter.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>Unsubscribes from events.</summary>
        private void Unsubscribe()
        {
            if (m_SpectraMatchConditions != null)
            {
                m_SpectraMatchConditions.PropertyChanged -= OnPropertyChanged;
            }

            if (m_LibraryReferences != null)
            {
                m_LibraryReferences.ListChanged -= LibraryReferencesListChanged;
            }

            if (m_CustomFilter != null)
            {
                m_CustomFilter.PropertyChanged -= OnPropertyChanged;
            }
        }

        /// <summary>
        /// The parent processing method.
        /// </summary>
        public IProcessingMethod Parent
        {
            get
            {
                return m_ProcessingMethod;
            }
        }

        /// <summary>
        /// All library references for library screening that are connected to the method.
        /// </summary>
        [GlobalizedProperty(DisplayNameId="SpectraLibraryScreening_LibraryReferences_DisplayName", DescriptionId="SpectraLibraryScreening_LibraryReferences_Description")]
        public BindingList<IScreeningLibraryReference> LibraryReferences
        {
            get
            {
                return m_LibraryReferences;
            }
        }

        /// <summary> Match qualification conditions </summary>
        [GlobalizedProperty(DisplayNameId = "SpectraLibraryScreening_SpectraMatchConditions_DisplayName",
                    DescriptionId = "SpectraLibraryScreening_SpectraMatchConditions_Description")]
        public ISpectraMatchConditions SpectraMatchConditions
        {
            get { return m_SpectraMatchConditions; }
        }

        /// <summary>
        /// Custom filter for library screening.
        /// </summary>
        [GlobalizedProperty(DisplayNameId="SpectraLibraryScreening_CustomFilter_DisplayName", DescriptionId="SpectraLibraryScreening_CustomFilter_Description")]
        public ICustomSpectraFilter CustomFilter
        {
            get
            {
                return m_CustomFilter;
            }
        }

        #endregion ISpectraLibraryScreening

        #region INotifyPropertyChanged

        /// <summary>
        /// Raised when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Notifies about property changes.</summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>Notifies about property changes.</summary>
        private void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        /// <summary>Called whenever the list has changed.</summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments with detailed information.</param>
        private void LibraryReferencesListChanged(object sender, ListChangedEventArgs e)
        {
            // A list change is reported as a nested change of LibraryReferences that carries the
            // original list event, so listeners can tell which entry changed.
            if (PropertyChanged != null)
            {
                NestedPropertyChangedEventArgs args =
                    new NestedPropertyChangedEventArgs(PropertyLibraryReferences, sender, e);
                PropertyChanged(this, args);
            }
        }

        /// <summary>
        /// Is called whenever the property of one of the child objects has changed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Further information about the changed property.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This is a reference comparison with the current fields. After ReadFrom replaces a
            // child, events are routed by the new instances only.
            if (sender == m_SpectraMatchConditions)
            {
                var args = new NestedPropertyChangedEventArgs(PropertySpectraMatchConditions, sender, e);
                NotifyPropertyChanged(args);
            }
            else if (sender == m_CustomFilter)
            {
                var args = new NestedPropertyChangedEventArgs(PropertyCustomFilter, sender, e);
                NotifyPropertyChanged(args);
            }
            else
            {
                // Any other sender is forwarded flat under its own property name.
                NotifyPropertyChanged(e.PropertyName);
            }
        }

        #endregion INotifyPropertyChanged

        #region Serialization

        /// <summary>list of additional types that should be known for serialization</summary>
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Provides the known types for data contract serialization.
        /// </summary>
        /// <returns>the list of known types</returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Concurrent first calls may each build a list. The last assignment wins, and every
            // list holds the same three types.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>()
                {
                    typeof(SpectraMatchConditions),
                    typeof(ScreeningLibraryReference),
                    typeof(CustomSpectraFilter)
                };
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Implements ICmSerializable.ReadFrom
        /// </summary>
        /// <param name="source">the serialization source to read from</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Handlers are detached before the child fields are replaced. Without this, replaced
            // objects would keep forwarding events through this instance. It also means the
            // references added below raise no ListChanged notifications.
            Unsubscribe();

            m_SpectraMatchConditions = source.ReadKnownObject<SpectraMatchConditions>(PropertySpectraMatchConditions, true);
            // When no custom filter is read, a default one is used, so CustomFilter is never null
            // after reading.
            m_CustomFilter = source.ReadKnownObject<CustomSpectraFilter>(PropertyCustomFilter, false) ?? new CustomSpectraFilter();

            //
            // library references
            //
            var subSources = source.SubSources;

            // References read here are appended to the existing list. The list is not cleared
            // first, so this expects a freshly constructed instance.
            foreach (ICmSerializationSource subSource in subSources)
            {
                if (subSource.Name == LibraryReferenceId)
                {
                    var libraryReference = subSource.ReadKnownObject<ScreeningLibraryReference>(string.Empty, true);
                    m_LibraryReferences.Add(libraryReference);
                }
            }

            // backward compatibility: try to read library uris if no library reference was read:
            if (m_LibraryReferences.Count == 0)
            {
                // This fallback runs only when no LibraryReference element was present. Data
                // written by WriteTo holds both element kinds, so reading it back does not add
                // each relative library twice.
                foreach (ICmSerializationSource subSource in subSources)
                {
                    if (subSource.Name == SpectraLibraryUri)
                    {
                        string stringUri;
                        subSource.ReadString(string.Empty, out stringUri, true);
                        // RelativeOrAbsolute accepts both absolute locations and bare relative
                        // paths as stored in older data.
                        Uri uri = new Uri(stringUri, UriKind.RelativeOrAbsolute);
                        m_LibraryReferences.Add(new ScreeningLibraryReference(uri, true));
                    }
                }
            }

            // Handlers are reattached to the newly read children. The reference list is the same
            // readonly instance, so it ends up with exactly one ListChanged handler again.
            Subscribe();
        }

        /// <summary>
        /// Implements ICmSerializable.WriteTo
        /// </summary>
        /// <param name="target">the serialization target to write to</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyCustomFilter, m_CustomFilter);

            //
            // spectra comparison conditions
            //
            target.WriteObject(PropertySpectraMatchConditions, m_SpectraMatchConditions);

            // The following is only written for obsolete versions
            target.WriteObject(ObsoletePropertySpectraCompareRestrictions, new SpectraCompareRestrictionList());

            // backward compatibility
            foreach (var item in m_LibraryReferences.Where(item => item.IsActive && !item.Url.IsAbsoluteUri))
            {
                var libTarget = target.AddSubTarget(SpectraLibraryUri);
                libTarget.WriteString(string.Empty, item.Url.ToString());
            }

            foreach (IScreeningLibraryReference item in m_LibraryReferences)
            {
                var libTarget = target.AddSubTarget(LibraryReferenceId);
                libTarget.WriteObject(string.Empty, item);
            }
        }

        /// <summary>
        /// Implements ICmSerializable.ExtensionData
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        #region ICmFormattedSerializable Members

        /// <summary>
        /// Serializes properties to write out a formatted report.
        /// </summary>
        /// <param name="target">Serialization target.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(typeof(SpectraLibraryScreening));

            ICmFormattedSerializationTarget libTarget =
                target.AddSubObject(
                info.GetPropertyAttributeValue(
                PropertyLibraryReferences,
                GlobalizedPropertyAttributeType.DisplayNameId),
                PropertyLibraryReferences);

            // Numbering starts at 1, giving report entries such as "<label> 1" and "<label> 2".
            // The key uses the invariant culture, so it does not vary with locale.
            int counter = 1;
            foreach (IScreeningLibraryReference libRef in LibraryReferences)
            {
                string name = string.Format(
                    "{0} {1}",
                    ProcessingMethodResources.SpectraLibraryReference,
                    counter);
                libTarget.WriteObject(
                    name,
                    libRef as ICmFormattedSerializable,
                    counter.ToString(CultureInfo.InvariantCulture));
                ++counter;
            }

            target.WriteObject(info.GetPropertyAttributeValue(PropertySpectraMatchConditions, GlobalizedPropertyAttributeType.DisplayNameId), SpectraMatchConditions as ICmFormattedSerializable);

            ICmFormattedSerializable customFilter = CustomFilter as ICmFormattedSerializable;
            target.WriteObject(
                info.GetPropertyAttributeValue(
                PropertyCustomFilter,
                GlobalizedPropertyAttributeType.DisplayNameId),
                customFilter);
        }

        #endregion ICmFormattedSerializable Members

        #region IHashable Members

        /// <summary>
        /// Implements IHashable.AddToHash(...) Member
        /// </summary>
        /// <param name="writer">The hash code writer.</param>
        public void AddToHash(IHashWriter writer)
        {
            // When verifying a stored hash, the value must be reproduced with the method it was
            // created under.
            if (writer.IsVerifying)
            {
                if (writer.Method >= ItemHashMethod.V7_2)
                {
                    writer.WriteObject(CustomFilter);
                    writer.WriteUnsorted(LibraryReferences);
                }
                else
                {
                    //
                    // compatibility with version 7.1
                    //
                    writer.WriteBool(false);
                    writer.WriteUnsorted(from item in LibraryReferences where item.IsActive select item.Url);
                }
            }
            else
            {
                writer.WriteObject(CustomFilter);
                writer.WriteUnsorted(LibraryReferences);
                // A freshly computed hash includes the filter and full reference data, so it is
                // marked as needing at least the V7_2 method.
                writer.NeedAtLeast(ItemHashMethod.V7_2);
            }

            // Match conditions are written last in every branch. Moving this call changes the
            // sequence fed to the hash writer and with it every resulting hash.
            writer.WriteObject(SpectraMatchConditions);
        }

        #endregion

        /// <summary>
        /// Spectra compare restriction information.
        /// </summary>
        [CmDataContract]
        private class SpectraCompareRestrictionList
        {
        }

        #endregion Serialization
    }
}
