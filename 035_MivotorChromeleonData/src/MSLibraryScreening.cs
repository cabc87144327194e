/*
 * Holds the settings for screening mass spectra against NIST libraries: search type and mode, an
 * optional molecular-weight filter, reverse search, three numeric thresholds and a bindable list
 * of library references. A new instance fills the list by reading the NIST install path from the
 * system profile and keeping each subdirectory that the NIST search I/O reports as a library. The
 * copy constructor instead copies another instance's list and values. Changes to the numeric
 * values and to the list are wrapped as NestedPropertyChangedEventArgs under this object's
 * property names and raised on PropertyChanged. ReadFrom and WriteTo persist the numeric values
 * and references, the formatted WriteTo renders a localized report, and AddToHash feeds the
 * settings into a hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Settings for the NIST MS library screening.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class MSLibraryScreening : IMSLibraryScreening
    {
        #region private types, fields, constants
        
        /// <summary>
        /// Name of each sub-source or sub-target that carries one library reference; WriteTo
        /// creates one per entry, and ReadFrom reads only sub-sources with this name.
        /// </summary>
        private const string MsLibraryReferenceId = "MsLibraryReference";
        /// <summary>
        /// Character capacity of the profile-string buffer, also passed as the length to
        /// GetLibraryType.
        /// </summary>
        private static int Max_Path = 260;

        /// <summary>
        /// Search type and mode live in adapters marked as data members under these names; the
        /// SearchType and SearchMode properties read and write their Value.
        /// </summary>
        [CmDataMember(MemberName = "SearchType")]
        private EnumSerializationAdapter<MSSearchType> m_SearchType = new EnumSerializationAdapter<MSSearchType>(default(MSSearchType));
        [CmDataMember(MemberName = "SearchMode")]
        private EnumSerializationAdapter<MSSearchMode> m_SearchMode = new EnumSerializationAdapter<MSSearchMode>(default(MSSearchMode));

        /// <summary>
        /// The four numeric settings are NumericValue objects whose own changes Subscribe forwards.
        /// ReadFrom replaces these objects, so anyone holding an old instance stops seeing updates
        /// after a read.
        /// </summary>
        private NumericValue m_MatchThreshold;
        private NumericValue m_ReverseMatchThreshold;
        private NumericValue m_ProbabilityThreshold;
        private NumericValue m_MolWeight;
        [CmDataMember(MemberName = "SearchWithMolWeight")]
        private bool m_SearchWithMolWeight;

        [CmDataMember(MemberName = "ReverseSearch")]
        private bool m_ReverseSearch;
        /// <summary>
        /// Created in InitializeFields or the copy constructor; ReadFrom clears and refills this
        /// same instance, so a reference to it stays valid across reads.
        /// </summary>
        private BindingList<IScreeningLibraryReference> m_LibraryReferences;

        /// <summary>
        /// Built lazily by GetKnownTypes and shared by all instances.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Backing delegate for the PropertyChanged event; it is null while nobody listens, and
        /// every raise checks for that.
        /// </summary>
        private PropertyChangedEventHandler m_PropertyChanged;
        /// <summary>
        /// Maps each subscribed NumericValue to the property name used when forwarding its changes;
        /// Subscribe adds entries and Unsubscribe removes them.
        /// </summary>
        private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

        #endregion


        #region constructors, destructors, instance initialization

        /// <summary>
        /// Builds defaults and scans for NIST libraries but leaves Parent unset.
        /// </summary>
        internal MSLibraryScreening()
        {
            InitializeFields();
            Subscribe();
        }

        public MSLibraryScreening(IProcessingMethod procMethod)
        {
            Parent = procMethod;

            InitializeFields();
            Subscribe();
        }

        /// <summary>
        /// Copies another screening's settings without scanning the NIST directory:
        /// InitializeFields is not called, so the list holds exactly the other's entries, rebuilt
        /// as new ScreeningLibraryReference objects.
        /// </summary>
        public MSLibraryScreening(IMSLibraryScreening other, IProcessingMethod procMethod)
        {        
            Parent = procMethod;

            m_LibraryReferences = new BindingList<IScreeningLibraryReference>();
            foreach (IScreeningLibraryReference item in other.LibraryReferences)
            {
                m_LibraryReferences.Add(new ScreeningLibraryReference(item as ScreeningLibraryReference));
            }

            m_SearchType.Value = other.SearchType;
            m_SearchMode.Value = other.SearchMode;

            m_SearchWithMolWeight = other.SearchWithMolWeight;
            // Takes the Clone() results rather than the other's own NumericValue objects, so
            // Subscribe below hooks objects held only by this instance.
            m_MolWeight = other.MolWeight.Clone() as NumericValue;

            m_ReverseSearch = other.ReverseSearch;
            m_MatchThreshold = other.MatchThreshold.Clone() as NumericValue;
            m_ReverseMatchThreshold = other.ReverseMatchThreshold.Clone() as NumericValue;
            m_ProbabilityThreshold = other.ProbabilityThreshold.Clone() as NumericValue;

            // Subscribe runs last, after every field it hooks has been assigned; called earlier,
            // it would find nulls and skip them.
            Subscribe();
        }

        /// <summary>
        /// Sets defaults for a fresh instance: a list filled by the NIST scan, and numeric values
        /// ranging 0–2000 (MaxNistMolWeight) for molecular weight, 0–1000 for both match thresholds
        /// and 0–100 for probability.
        /// </summary>
        private void InitializeFields()
        {
            m_LibraryReferences = new BindingList<IScreeningLibraryReference>();

            // Runs before the numeric fields are created; the scan touches only
            // m_LibraryReferences, which must already exist.
            InitNistLibraryList();

            m_MolWeight = new NumericValue(new TypeNumeric(new Mivotor.Chromeleon.Common.DataTypes.Range<double>(0, MaxNistMolWeight), 0, 0, string.Empty, false, false));

            m_MatchThreshold = new NumericValue(new TypeNumeric(new Mivotor.Chromeleon.Common.DataTypes.Range<double>(0, 1000), 0, 0, string.Empty, false, false));
            m_ReverseMatchThreshold = new NumericValue(new TypeNumeric(new Mivotor.Chromeleon.Common.DataTypes.Range<double>(0, 1000), 0, 0, string.Empty, false, false));
            m_ProbabilityThreshold = new NumericValue(new TypeNumeric(new Mivotor.Chromeleon.Common.DataTypes.Range<double>(0, 100), 0, 2, string.Empty, false, false));
        }

        /// <summary>
        /// Discovers installed libraries by reading the Path32 key of the NISTMS section from the
        /// system profile into a Max_Path buffer, then testing each immediate subdirectory.
        /// </summary>
        private void InitNistLibraryList()
        {
            StringBuilder sb = new StringBuilder(Max_Path);
            GetProfileStringMethod("NISTMS", "Path32", string.Empty, sb, Max_Path);
            string prefixPath = sb.ToString();

            // A missing key, an empty value or a path that doesn't exist leaves the list empty
            // instead of failing.
            if (string.IsNullOrEmpty(prefixPath) || System.IO.Directory.Exists(prefixPath) == false)
                return;

            string[] directories = System.IO.Directory.GetDirectories(prefixPath);

            foreach (string dir in directories)
            {

                 // Copied into a local because GetLibraryType takes the path by ref; the untouched
                 // dir is what goes into the Uri.
                 string    path = dir;
                int libraryNumber = NISTMSCL2.SEARCH_IO.GetLibraryType(ref path, Max_Path);

                // A result of zero or below means the directory is not a library and is skipped;
                // for example, a subdirectory returning 0 adds nothing, while one returning 1 adds
                // a reference.
                if (libraryNumber <= 0)
                    continue;

                ScreeningLibraryReference reference = new ScreeningLibraryReference(new Uri(dir), false);
                m_LibraryReferences.Add(reference);
            }
        }
 
        protected IProcessingMethod Parent
        {
            get;
            set;
        }
        #endregion
    
        #region event handlers, subscription, etc.
        
        /// <summary>
        /// Hooks change notifications on the current list and numeric values, and registers a
        /// NotifyPropertyHelper per numeric value so OnPropertyChanged can find its property name.
        /// Null fields are skipped. ReadFrom pairs this with Unsubscribe, so helpers for replaced
        /// objects don't accumulate.
        /// </summary>
        private void Subscribe()
        {

            if (m_MolWeight != null)
            {
                m_MolWeight.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                m_PropertyList.Add(new NotifyPropertyHelper(m_MolWeight, PropertyMolWeight));
            }
          

            // List changes go to OnLibraryReferencesListChanged rather than OnPropertyChanged and
            // need no helper, since their property name is fixed.
            if (m_LibraryReferences != null)
            {
                m_LibraryReferences.ListChanged += OnLibraryReferencesListChanged;
            }

            if (m_MatchThreshold != null)
            {
                m_MatchThreshold.PropertyChanged += OnPropertyChanged;
                m_PropertyList.Add(new NotifyPropertyHelper(m_MatchThreshold, PropertyMatchThreshold));
            }

            if (m_ReverseMatchThreshold != null)
            {
                m_ReverseMatchThreshold.PropertyChanged += OnPropertyChanged;
                m_PropertyList.Add(new NotifyPropertyHelper(m_ReverseMatchThreshold, PropertyReverseMatchThreshold));
            }

            if (m_ProbabilityThreshold != null)
            {
                m_ProbabilityThreshold.PropertyChanged += OnPropertyChanged;
                m_PropertyList.Add(new NotifyPropertyHelper(m_ProbabilityThreshold, PropertyProbabilityThreshold));
            }
        }

        /// <summary>
        /// Called every time the contents of the library reference list changes. 
        /// </summary>
        private void OnLibraryReferencesListChanged(object sender, ListChangedEventArgs e)
        {
            if (m_PropertyChanged != null)
            {
                // The list's ListChangedEventArgs becomes the inner event, with the list as
                // sender.
                var args = new NestedPropertyChangedEventArgs(PropertyLibraryReferences, sender, e);
                m_PropertyChanged(this, args);
            }
        }

        /// <summary>
        /// Reverses Subscribe for whatever objects the fields reference right now; it must run
        /// before those fields are replaced, or the old objects would keep raising into this
        /// instance.
        /// </summary>
        private void Unsubscribe()
        {
            if (m_MolWeight != null)
            {
                m_MolWeight.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                // SingleOrDefault looks for the helper registered for this exact object; a missing
                // helper is tolerated.
                NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault(helper1 => helper1.Property == m_MolWeight);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }

           
            if (m_LibraryReferences != null)
            {
                m_LibraryReferences.ListChanged -= OnLibraryReferencesListChanged;
            }

            if (m_MatchThreshold != null)
            {
                m_MatchThreshold.PropertyChanged -= OnPropertyChanged;
                NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault(helper1 => helper1.Property == m_MatchThreshold);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }

            if (m_ReverseMatchThreshold != null)
            {
                m_ReverseMatchThreshold.PropertyChanged -= OnPropertyChanged;
                NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault(helper1 => helper1.Property == m_ReverseMatchThreshold);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }

            if (m_ProbabilityThreshold != null)
            {
                m_ProbabilityThreshold.PropertyChanged -= OnPropertyChanged;
                NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault(helper1 => helper1.Property == m_ProbabilityThreshold);
                if (helper != null)
                {
                    m_PropertyList.Remove(helper);
                }
            }
        }

        /// <summary>
        /// Finds which property the sending NumericValue belongs to and re-raises under that name.
        /// For example, a change on m_MatchThreshold arrives here and goes out as
        /// NestedPropertyChangedEventArgs named MatchThreshold, wrapping the original args. Senders
        /// without a helper are ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var helper = m_PropertyList.SingleOrDefault(helper1 => helper1.Property == sender);
            if (helper != null)
            {
                var args = new NestedPropertyChangedEventArgs(helper.PropertyName, sender, e);
                NotifyPropertyChanged(args);
            }
        }

        #endregion

        /// <summary>
        /// Named by the KnownTypes string on the class attribute; builds the list on the first call
        /// and returns that same list afterwards.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof (NumericValue)
                };
            }
            return s_KnownTypeList;
        }

        #region IMSLibraryScreening
        
        /// <summary>
        /// Name used for nested list notifications; the list has no setter, so callers edit it in
        /// place.
        /// </summary>
        public static readonly string PropertyLibraryReferences = "LibraryReferences";
        
        public BindingList<IScreeningLibraryReference> LibraryReferences
        {
            get { return m_LibraryReferences; }
        }

        public const string PropertySearchType = "SearchType";
        public MSSearchType SearchType
        {
            get
            {
                return m_SearchType.Value;
            }
            set
            {
                // The guard raises PropertyChanged only on a real change; assigning the current
                // value is silent, and the same holds for the other setters.
                if (m_SearchType.Value != value)
                {
                    m_SearchType.Value = value;
                    NotifyPropertyChanged(PropertySearchType);
                }
            }
        }

        public const string PropertySearchMode = "SearchMode";
        public MSSearchMode SearchMode
        {
            get
            {
                return m_SearchMode.Value;
            }
            set
            {
                if (m_SearchMode.Value != value)
                {
                    m_SearchMode.Value = value;
                    NotifyPropertyChanged(PropertySearchMode);
                }
            }
        }

        public static readonly string PropertyMolWeight = "MolWeight";
        /// <summary>
        /// Upper bound of the molecular-weight range built in InitializeFields.
        /// </summary>
        public static readonly int MaxNistMolWeight = 2000;
        /// <summary>
        /// Read-only reference; edits go through the returned value and reach listeners via
        /// OnPropertyChanged.
        /// </summary>
        public INumericValue MolWeight
        {
            get { return m_MolWeight; }
        }

        public const string PropertySearchWithMolWeight = "SearchWithMolWeight";
        public bool SearchWithMolWeight
        {
            get
            {
                return m_SearchWithMolWeight;
            }
            set
            {
                if (m_SearchWithMolWeight != value)
                {
                    m_SearchWithMolWeight = value;
                    NotifyPropertyChanged(PropertySearchWithMolWeight);
                }
            }
        }

        public const string PropertyReverseSearch = "ReverseSearch";
        public bool ReverseSearch
        {
            get
            {
                return m_ReverseSearch;
            }
            set
            {
                if (m_ReverseSearch != value)
                {
                    m_ReverseSearch = value;
                    NotifyPropertyChanged(PropertyReverseSearch);
                }
            }
        }

        public static readonly string PropertyMatchThreshold = "MatchThreshold";
        public INumericValue MatchThreshold
        {
            get { return m_MatchThreshold; }
        }

        public static readonly string PropertyReverseMatchThreshold = "ReverseMatchThreshold";
        public INumericValue ReverseMatchThreshold
        {
            get { return m_ReverseMatchThreshold; }
        }

        public static readonly string PropertyProbabilityThreshold = "ProbabilityThreshold";
        public INumericValue ProbabilityThreshold
        {
            get { return m_ProbabilityThreshold; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {

            // The accessors combine and remove delegates on the backing field directly, so the
            // raising code can test that field for null.
            add { m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(m_PropertyChanged, value); }
            remove { m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(m_PropertyChanged, value); }
        }

        /// <summary>
        /// Used for forwarded nested changes; the string overload serves this object's own
        /// properties.
        /// </summary>
        private void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            if (m_PropertyChanged != null)
            {
                m_PropertyChanged(this, args);
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (m_PropertyChanged != null)
            {
                m_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Windows API that reads the system profile (win.ini); only GetProfileStringMethod calls
        /// it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetProfileString(
        string lpAppName,
        string lpKeyName,
        string lpDefault,
        StringBuilder lpReturnedValue,
        uint nSize);

        [DllImport("kernel32.DLL", CharSet = CharSet.Unicode)]             
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedValue, uint nSize, string lpFileName);

        /// <summary>
        /// Wraps the native call. On success it returns the count of characters copied into
        /// lpReturnedValue. If the native entry point or library can't be loaded, it passes the
        /// same arguments to ProfileStrings.Read with the system profile path.
        /// </summary>
        public static int GetProfileStringMethod(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedValue, int size)
        {
            try
            {
                return (int)GetProfileString(lpAppName, lpKeyName, lpDefault, lpReturnedValue, (uint)size);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // No system profile functions (Mono outside Windows): the file is read here.
                return ProfileStrings.Read(ProfileStrings.SystemProfilePath, lpAppName, lpKeyName, lpDefault, lpReturnedValue, size);
            }
        }

        /// <summary>
        /// Same pattern for a named profile file; the fallback reads lpFileName directly.
        /// </summary>
        public static int GetPrivateProfileStringMethod(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedValue, int size, string lpFileName)
        {
            try
            {
                return (int)GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, lpReturnedValue, (uint)size, lpFileName);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                return ProfileStrings.Read(lpFileName, lpAppName, lpKeyName, lpDefault, lpReturnedValue, size);
            }
        }
        /// <summary>
        /// Restores the four numeric values and the library list. The order matters: Unsubscribe
        /// detaches the old objects and list, the numeric fields are replaced, the list is cleared
        /// and refilled from sub-sources named MsLibraryReferenceId, and Subscribe then hooks the
        /// new state.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            Unsubscribe();

            m_MolWeight = source.ReadKnownObject<NumericValue>(PropertyMolWeight, true);
            m_MatchThreshold = source.ReadKnownObject<NumericValue>(PropertyMatchThreshold, true);
            m_ReverseMatchThreshold = source.ReadKnownObject<NumericValue>(PropertyReverseMatchThreshold, true);
            m_ProbabilityThreshold = source.ReadKnownObject<NumericValue>(PropertyProbabilityThreshold, true);

            // Clear and the Adds below run while the list is unhooked, so they raise no
            // PropertyChanged on this object.
            m_LibraryReferences.Clear();

            IEnumerable<ICmSerializationSource> referenceSources = source.SubSources;
            foreach (ICmSerializationSource referenceSource in referenceSources)
            {
                if (referenceSource.Name == MsLibraryReferenceId)
                {
                    var reference = referenceSource.ReadKnownObject<ScreeningLibraryReference>(string.Empty, true);
                    m_LibraryReferences.Add(reference);
                }
            }

            Subscribe();
        }

        /// <summary>
        /// Writes the numeric values and both flags under fixed names, then one sub-target per
        /// library reference in list order.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyMolWeight, m_MolWeight);
            target.WriteObject(PropertyMatchThreshold, m_MatchThreshold);
            target.WriteObject(PropertyReverseMatchThreshold, m_ReverseMatchThreshold);
            target.WriteObject(PropertyProbabilityThreshold, m_ProbabilityThreshold);

            target.WriteObject("ReverseSearch", m_ReverseSearch);
            target.WriteObject("SearchWithMolWeight", m_SearchWithMolWeight);

            foreach (IScreeningLibraryReference libraryReference in m_LibraryReferences)
            {
                target.AddSubTarget(MsLibraryReferenceId).WriteObject(string.Empty, libraryReference);
            }
            
        }

        #region ICmFormattedSerializable Members

        /// <summary>
        /// Renders a readable report with the references first, inside a sub-object labelled by a
        /// resource. Each reference is named by its 1-based position; for example, the second is
        /// the SpectraLibraryReference text followed by 2, with the key "2" formatted invariantly.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            ICmFormattedSerializationTarget referenceTarget = target.AddSubObject(ProcessingMethodResources.MsLibraryScreening_LibraryReferences_DisplayName, PropertyLibraryReferences);
            int i = 1;
            foreach (IScreeningLibraryReference libraryReference in LibraryReferences)
            {
                string displayName = string.Format("{0} {1}", ProcessingMethodResources.SpectraLibraryReference, i);
                referenceTarget.WriteObject(displayName, libraryReference as ICmFormattedSerializable, i.ToString(CultureInfo.InvariantCulture));
                i++;
            }

            // Enums are written as localized text, numeric values through their ToString, and
            // booleans as yes/no.
            target.WriteProperty(ProcessingMethodResources.MsLibraryScreening_SearchType_DisplayName, SearchType.ToLocalizedString());
            target.WriteProperty(ProcessingMethodResources.MsLibraryScreening_SearchMode_DisplayName, SearchMode.ToLocalizedString());
            target.WriteProperty(ProcessingMethodResources.MsLibraryScreening_MolWeight_DisplayName, MolWeight.ToString());

            target.WriteYesNo(ProcessingMethodResources.MsLibraryScreening_SearchWithMolWeight_DisplayName, SearchWithMolWeight);
            target.WriteYesNo(ProcessingMethodResources.MsLibraryScreening_ReverseSearch_DisplayName, ReverseSearch);

            target.WriteProperty(ProcessingMethodResources.MsLibraryScreening_MatchThreshold_DisplayName, MatchThreshold.ToString());
            target.WriteProperty(ProcessingMethodResources.MsLibraryScreening_ReverseMatchThreshold_DisplayName, ReverseMatchThreshold.ToString());
            target.WriteProperty(ProcessingMethodResources.MsLibraryScreening_ProbabilityThreshold_DisplayName, ProbabilityThreshold.ToString());
        }

        #endregion

        #endregion


        #region IHashable members

        /// <summary>
        /// Adds the settings to a hash in a fixed order, so reordering these calls changes the
        /// result. Only active references contribute, by Url, so an inactive entry leaves the hash
        /// unchanged.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteUnsorted(from item in LibraryReferences where item.IsActive select item.Url);

            writer.WriteEnum(SearchType);
            writer.WriteEnum(SearchMode);

            writer.WriteDouble(MolWeight.Value);
            writer.WriteBool(SearchWithMolWeight);

            writer.WriteBool(ReverseSearch);

            writer.WriteDouble(MatchThreshold.Value);
            writer.WriteDouble(ReverseMatchThreshold.Value);
            writer.WriteDouble(ProbabilityThreshold.Value);
        }

        #endregion

        #region ICmExtensibleDataObject members
        /// <summary>
        /// Extension data slot for the serializer; this class's own methods neither read nor write
        /// it.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
