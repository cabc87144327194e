namespace Mivotor.Chromeleon.Data.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// A kind of child an item type holds (for example a sequence holds injections).
    /// </summary>
    public class ItemRelation
    {
        public ItemRelation(ItemTypeId parentType, ItemTypeId childType)
            : this(parentType, childType, ParentChildRelationType.GeneralChild)
        {
        }

        /// <summary>A relation of its own kind: a parent may hold children of one type in several lists, one a kind.</summary>
        public ItemRelation(ItemTypeId parentType, ItemTypeId childType, ParentChildRelationType relationType)
        {
            ParentType = parentType;
            ChildType = childType;
            RelationType = relationType;
        }

        public ItemTypeId ParentType { get; private set; }

        public ItemTypeId ChildType { get; private set; }

        public ParentChildRelationType RelationType { get; private set; }
    }

    /// <summary>
    /// What the data layer knows of one item type: the interface its items implement, the file
    /// extension its item names carry in item URLs (empty for none), whether it keeps versions of
    /// its own, whether the item cache holds its items as data items (simple items such as
    /// components live inside their parent's data), whether its items are named by their relative
    /// id (ordered items), and the child types it holds.
    /// </summary>
    public class ItemTypeInfo
    {
        internal ItemTypeInfo(ItemTypeId typeId, Type interfaceType, string extension, bool isVersioned, bool isCacheItem)
        {
            TypeId = typeId;
            InterfaceType = interfaceType;
            Extension = extension;
            IsVersioned = isVersioned;
            IsCacheItem = isCacheItem;
            IsOrdered = typeof(IOrderedItem).IsAssignableFrom(interfaceType);
            ChildRelations = new Collection<ItemRelation>();
        }

        public ItemTypeId TypeId { get; private set; }

        public Type InterfaceType { get; private set; }

        public string Extension { get; private set; }

        public bool IsVersioned { get; private set; }

        public bool IsCacheItem { get; private set; }

        public bool IsOrdered { get; private set; }

        public ICollection<ItemRelation> ChildRelations { get; private set; }
    }

    /// <summary>
    /// The item types of the data layer, by type id.
    /// </summary>
    public class ItemTypeInfoCollection : IEnumerable<ItemTypeInfo>
    {
        private readonly Dictionary<ItemTypeId, ItemTypeInfo> m_Types = new Dictionary<ItemTypeId, ItemTypeInfo>();

        private ItemTypeInfoCollection()
        {
            //  type                                   interface                        extension     versioned cache item
            Add(ItemTypeId.RootItem,                  typeof(IRootItem),               "",           false, true);
            Add(ItemTypeId.DataSourceHost,            typeof(IDataSourceHost),         "",           false, true);
            Add(ItemTypeId.DataSource,                typeof(IDataSource),             "",           false, true);
            Add(ItemTypeId.SubFolder,                 typeof(ISubFolder),              "",           false, true);
            Add(ItemTypeId.Sequence,                  typeof(ISequence),               "seq",        true,  true);
            Add(ItemTypeId.Injection,                 typeof(IInjection),              "smp",        false, true);
            Add(ItemTypeId.ProcessingMethod,          typeof(IProcessingMethod),       "procmeth",   true,  true);
            Add(ItemTypeId.Component,                 typeof(IComponent),              "",           false, false);
            Add(ItemTypeId.InstrumentMethod,          typeof(IInstrumentMethod),       "instmeth",   true,  true);
            Add(ItemTypeId.ReportDefinition,          typeof(IReportDefinition),       "report",     true,  true);
            Add(ItemTypeId.SpectraLibrary,            typeof(ISpectraLibrary),         "speclib",    true,  true);
            Add(ItemTypeId.LibrarySpectrum,           typeof(ILibrarySpectrum),        "libspec",    false, true);
            Add(ItemTypeId.Signal,                    typeof(ISignal),                 "channel",    false, true);
            Add(ItemTypeId.Chromatogram,              typeof(IChromatogram),           "chm",        false, true);
            Add(ItemTypeId.DetectionSetting,          typeof(IDetectionSetting),       "",           false, false);
            Add(ItemTypeId.ReferenceSpectrum,         typeof(IReferenceSpectrum),      "spec",       false, true);
            Add(ItemTypeId.UnidentifiedPeakGroup,     typeof(IUnidentifiedPeakGroup),  "",           false, false);
            Add(ItemTypeId.Procedure,                 typeof(IProcedure),              "proc",       true,  true);
            Add(ItemTypeId.SequenceDefinition,        typeof(ISequenceDefinition),     "seqdef",     false, true);
            Add(ItemTypeId.SequenceLayout,            typeof(ISequenceLayout),         "",           false, true);
            Add(ItemTypeId.AssociatedInstrument,      typeof(IAssociatedInstrument),   "",           false, false);
            Add(ItemTypeId.AssociatedFile,            typeof(IAssociatedFile),         "file",       false, true);
            Add(ItemTypeId.ProcedureSample,           typeof(IProcedureSample),        "smp",        false, true);
            Add(ItemTypeId.DataPresentationLayout,    typeof(IDataPresentationLayout), "layout",     true,  true);
            Add(ItemTypeId.SpectralField,             typeof(ISpectralField),          "",           false, true);
            Add(ItemTypeId.AuditTrail,                typeof(IAuditTrail),             "audit",      false, true);
            Add(ItemTypeId.SmartDetectionSetting,     typeof(ISmartDetectionSetting),  "",           false, false);
            Add(ItemTypeId.InjectionQuery,            typeof(IInjectionQueryDataItem), "query",      true,  true);
            Add(ItemTypeId.SystemSuitabilityTest,     typeof(ISystemSuitabilityTest),  "",           false, false);
            Add(ItemTypeId.ElectronicReport,          typeof(IElectronicReport),       "ereport",    true,  true);
            Add(ItemTypeId.ElectronicInjectionReport, typeof(IElectronicInjectionReport), "einjreport", false, true);
            Add(ItemTypeId.MSRawItem,                 typeof(IMSRawItem),              "xraw",       false, true);
            Add(ItemTypeId.CustomRawItem,             typeof(ICustomRawItem),          "raw",        false, true);

            // The child lists of the item interfaces.
            var folderChildren = new[]
            {
                ItemTypeId.SubFolder, ItemTypeId.Sequence, ItemTypeId.InjectionQuery, ItemTypeId.ProcessingMethod,
                ItemTypeId.InstrumentMethod, ItemTypeId.ReportDefinition, ItemTypeId.DataPresentationLayout,
                ItemTypeId.SpectraLibrary, ItemTypeId.AuditTrail, ItemTypeId.AssociatedFile, ItemTypeId.ElectronicReport
            };
            Relate(ItemTypeId.RootItem, ItemTypeId.DataSourceHost);
            Relate(ItemTypeId.DataSourceHost, ItemTypeId.DataSource);
            Relate(ItemTypeId.DataSource, folderChildren.Concat(new[] { ItemTypeId.Procedure }).ToArray());
            Relate(ItemTypeId.SubFolder, folderChildren);
            // A sequence made from a procedure holds it (its original procedure).
            Relate(ItemTypeId.Sequence, ItemTypeId.Injection, ItemTypeId.ProcessingMethod, ItemTypeId.InstrumentMethod,
                ItemTypeId.ReportDefinition, ItemTypeId.DataPresentationLayout, ItemTypeId.SpectraLibrary,
                ItemTypeId.AssociatedFile, ItemTypeId.ElectronicReport, ItemTypeId.Procedure);
            Relate(ItemTypeId.Injection, ItemTypeId.Signal, ItemTypeId.SpectralField, ItemTypeId.MSRawItem,
                ItemTypeId.CustomRawItem, ItemTypeId.AuditTrail);
            Relate(ItemTypeId.Signal, ItemTypeId.Chromatogram);
            Relate(ItemTypeId.ProcessingMethod, ItemTypeId.Component, ItemTypeId.DetectionSetting,
                ItemTypeId.SmartDetectionSetting, ItemTypeId.UnidentifiedPeakGroup, ItemTypeId.SystemSuitabilityTest,
                ItemTypeId.ReferenceSpectrum);
            // The injections a processing method holds, a list a kind: the standards of its fixed
            // calibration (its general children), its fixed blank run and the blank runs of the standards.
            RelateAs(ItemTypeId.ProcessingMethod, ItemTypeId.Injection, ParentChildRelationType.GeneralChild,
                ParentChildRelationType.ProcessingMethodFixedBlankRunInjection, ParentChildRelationType.ProcessingMethodFixedCalibrationBlankRunInjection);
            Relate(ItemTypeId.SpectraLibrary, ItemTypeId.LibrarySpectrum);
            Relate(ItemTypeId.Procedure, ItemTypeId.SequenceDefinition);
            Relate(ItemTypeId.SequenceDefinition, ItemTypeId.AssociatedInstrument, ItemTypeId.AssociatedFile,
                ItemTypeId.SequenceLayout, ItemTypeId.ProcessingMethod, ItemTypeId.InstrumentMethod, ItemTypeId.ReportDefinition,
                ItemTypeId.DataPresentationLayout, ItemTypeId.SpectraLibrary);
            Relate(ItemTypeId.SequenceLayout, ItemTypeId.ProcedureSample);
            Relate(ItemTypeId.ElectronicReport, ItemTypeId.ElectronicInjectionReport);
            Relate(ItemTypeId.InjectionQuery, ItemTypeId.ReportDefinition, ItemTypeId.DataPresentationLayout,
                ItemTypeId.AssociatedFile);
        }

        public static ItemTypeInfoCollection Types { get; } = new ItemTypeInfoCollection();

        /// <summary>Throws KeyNotFoundException for a type id the data layer does not know.</summary>
        public ItemTypeInfo this[ItemTypeId typeId]
        {
            get { return m_Types[typeId]; }
        }

        /// <summary>The type whose items carry the extension (case ignored), or null.</summary>
        public ItemTypeInfo FromExtension(string extension)
        {
            return m_Types.Values.FirstOrDefault(
                info => info.Extension.Length > 0 && string.Equals(info.Extension, extension, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<ItemTypeInfo> GetEnumerator()
        {
            return m_Types.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Add(ItemTypeId typeId, Type interfaceType, string extension, bool isVersioned, bool isCacheItem)
        {
            m_Types.Add(typeId, new ItemTypeInfo(typeId, interfaceType, extension, isVersioned, isCacheItem));
        }

        private void Relate(ItemTypeId parentType, params ItemTypeId[] childTypes)
        {
            foreach (var childType in childTypes)
            {
                m_Types[parentType].ChildRelations.Add(new ItemRelation(parentType, childType));
            }
        }

        private void RelateAs(ItemTypeId parentType, ItemTypeId childType, params ParentChildRelationType[] relationTypes)
        {
            foreach (var relationType in relationTypes)
            {
                m_Types[parentType].ChildRelations.Add(new ItemRelation(parentType, childType, relationType));
            }
        }
    }

    /// <summary>
    /// An item type as the item layer names it: its type id and the interface its items implement.
    /// </summary>
    public class ItemType
    {
        private readonly ItemTypeInfo m_Info;

        internal ItemType(ItemTypeInfo info)
        {
            m_Info = info;
        }

        public ItemTypeId ItemTypeId
        {
            get { return m_Info.TypeId; }
        }

        public Type InterfaceType
        {
            get { return m_Info.InterfaceType; }
        }

        public bool IsVersioned
        {
            get { return m_Info.IsVersioned; }
        }

        public bool IsCacheItem
        {
            get { return m_Info.IsCacheItem; }
        }

        /// <summary>
        /// Whether the items of this type keep an order among their siblings (ordered items such
        /// as injections): their parent stores the order of each list of them.
        /// </summary>
        public bool IsOrdered
        {
            get { return m_Info.IsOrdered; }
        }

        /// <summary>
        /// The name the user sees for an item of this type: the words of the type's name
        /// ("Instrument Method" for InstrumentMethod).
        /// </summary>
        public string Name
        {
            get
            {
                string displayName;
                if (s_DisplayNames.TryGetValue(ItemTypeId, out displayName))
                {
                    return displayName;
                }

                string typeName = Server.DataSetExtensions.FirstNameOf(ItemTypeId);
                var words = new System.Text.StringBuilder(typeName.Length + 4);
                for (int i = 0; i < typeName.Length; i++)
                {
                    char c = typeName[i];
                    // A capital starts a word unless it continues an abbreviation (MS in MSRawFile).
                    bool startsWord = i > 0 && char.IsUpper(c)
                        && (char.IsLower(typeName[i - 1]) || (i + 1 < typeName.Length && char.IsLower(typeName[i + 1]) && char.IsUpper(typeName[i - 1])));
                    if (startsWord)
                    {
                        words.Append(' ');
                    }
                    words.Append(c);
                }
                return words.ToString();
            }
        }

        /// <summary>The names the user sees for the types whose type name is not it.</summary>
        private static readonly Dictionary<ItemTypeId, string> s_DisplayNames = new Dictionary<ItemTypeId, string>
        {
            { ItemTypeId.DataSourceHost, "Data Vault Server" },
            { ItemTypeId.DataSource, "Data Vault" },
            { ItemTypeId.SubFolder, "Folder" },
            { ItemTypeId.RootItem, "Root" },
        };

        /// <summary>The name the user sees for several items of this type ("Instrument Methods").</summary>
        public string PluralName
        {
            get
            {
                string name = Name;
                if (name.EndsWith("y", StringComparison.Ordinal) && name.Length > 1 && "aeiou".IndexOf(name[name.Length - 2]) < 0)
                {
                    return name.Substring(0, name.Length - 1) + "ies";
                }
                if (name.EndsWith("s", StringComparison.Ordinal) || name.EndsWith("x", StringComparison.Ordinal) || name.EndsWith("ch", StringComparison.Ordinal))
                {
                    return name + "es";
                }
                return name + "s";
            }
        }

        /// <summary>
        /// The class that implements items of this type, found by its full name among the loaded
        /// assemblies (the class of most types is named after its interface, in the data namespace),
        /// or loaded from its assembly when a part above the data items defines it. While no
        /// assembly defines it, this is the item interface: it creates no items and brings no mappers.
        /// </summary>
        public Type ClassType
        {
            get
            {
                if (m_ClassType == null)
                {
                    string className;
                    if (!s_ClassNames.TryGetValue(ItemTypeId, out className))
                    {
                        className = InterfaceType.Namespace + "." + InterfaceType.Name.Substring(1);
                    }

                    m_ClassType = AppDomain.CurrentDomain.GetAssemblies()
                        .Select(assembly => assembly.GetType(className, false))
                        .FirstOrDefault(type => type != null && InterfaceType.IsAssignableFrom(type));

                    string assemblyName;
                    if (m_ClassType == null && s_ClassAssemblies.TryGetValue(ItemTypeId, out assemblyName))
                    {
                        m_ClassType = Type.GetType(className + ", " + assemblyName, false);
                    }
                }

                return m_ClassType ?? InterfaceType;
            }
        }

        /// <summary>The classes not named after their interface.</summary>
        private static readonly Dictionary<ItemTypeId, string> s_ClassNames = new Dictionary<ItemTypeId, string>
        {
            { ItemTypeId.SubFolder, "Mivotor.Chromeleon.Data.SubFolder" },
            { ItemTypeId.Chromatogram, "Mivotor.Chromeleon.Evaluation.Chromatogram.Chromatogram" },
        };

        /// <summary>The assemblies of the classes that parts above the data items define.</summary>
        private static readonly Dictionary<ItemTypeId, string> s_ClassAssemblies = new Dictionary<ItemTypeId, string>
        {
            { ItemTypeId.Chromatogram, "Mivotor.Chromeleon.Evaluation.Chromatogram" },
            { ItemTypeId.Procedure, "Mivotor.Chromeleon.Data.Procedures" },
            { ItemTypeId.SequenceDefinition, "Mivotor.Chromeleon.Data.Procedures" },
            { ItemTypeId.SequenceLayout, "Mivotor.Chromeleon.Data.Procedures" },
            { ItemTypeId.ProcedureSample, "Mivotor.Chromeleon.Data.Procedures" },
            { ItemTypeId.AssociatedInstrument, "Mivotor.Chromeleon.Data.Procedures" },
            // The processing method and the simple items it holds (035).
            { ItemTypeId.ProcessingMethod, "Mivotor.Chromeleon.Data.ProcessingMethod" },
            { ItemTypeId.Component, "Mivotor.Chromeleon.Data.ProcessingMethod" },
            { ItemTypeId.DetectionSetting, "Mivotor.Chromeleon.Data.ProcessingMethod" },
            { ItemTypeId.UnidentifiedPeakGroup, "Mivotor.Chromeleon.Data.ProcessingMethod" },
            { ItemTypeId.SmartDetectionSetting, "Mivotor.Chromeleon.Data.ProcessingMethod" },
            { ItemTypeId.SystemSuitabilityTest, "Mivotor.Chromeleon.Data.ProcessingMethod" },
            { ItemTypeId.InjectionQuery, "Mivotor.InjectionQuery" },
        };

        private Type m_ClassType;
    }

    /// <summary>
    /// The known item types, found by type id or by a type their items implement.
    /// </summary>
    public class ItemTypeCollection : IEnumerable<ItemType>
    {
        private readonly Dictionary<ItemTypeId, ItemType> m_Types;

        private ItemTypeCollection()
        {
            m_Types = ItemTypeInfoCollection.Types.ToDictionary(info => info.TypeId, info => new ItemType(info));
        }

        public static ItemTypeCollection KnownTypes { get; } = new ItemTypeCollection();

        public ItemType this[ItemTypeId typeId]
        {
            get { return m_Types[typeId]; }
        }

        /// <summary>The item type of the id; false when no known type has it.</summary>
        public bool TryGetType(ItemTypeId typeId, out ItemType itemType)
        {
            return m_Types.TryGetValue(typeId, out itemType);
        }

        /// <summary>
        /// The item type of an item interface or of a class implementing one: the exact interface
        /// first, else the most derived interface the type implements (a data source is a folder,
        /// but its item type is DataSource). Throws KeyNotFoundException when none matches.
        /// </summary>
        public ItemType this[Type type]
        {
            get
            {
                var exact = m_Types.Values.FirstOrDefault(t => t.InterfaceType == type);
                if (exact != null)
                {
                    return exact;
                }

                var candidates = m_Types.Values.Where(t => t.InterfaceType.IsAssignableFrom(type)).ToList();
                var result = candidates.FirstOrDefault(t => candidates.All(o => o.InterfaceType.IsAssignableFrom(t.InterfaceType)));
                if (result == null)
                {
                    throw new KeyNotFoundException(type.FullName);
                }

                return result;
            }
        }

        public IEnumerator<ItemType> GetEnumerator()
        {
            return m_Types.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
