/*
 * Defines a sequence definition data item that holds descriptive settings, custom fields, custom
 * formulas and five kinds of associated items: instrument methods, processing methods, report
 * definitions, data presentation layouts and spectral libraries. Each kind is stored in two
 * places, a self-contained child list and a URL shortcut list, and is exposed as one association
 * list that is built on first use. Three reentrancy flags let the change handlers of these three
 * lists copy an edit into the other lists without the copy coming back as a new edit. Setters
 * write to the backing data, call SetChanged and raise a property change, and the type version
 * used for saving depends on which extended settings are in use.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Transactions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.Notifications;

using Debug = System.Diagnostics.Debug;

namespace Mivotor.Chromeleon.Data
{
    internal delegate void ExtraDataCopiedInfoCallback(IDataItem[] list);

    /// <summary>
    /// The serializer contract gets its known types from the static GetKnownTypes method named in
    /// the attribute. The persisted state of the item lives in a SequenceDefinitionData instance
    /// reached through Data. Child items, such as self-contained methods and the single sequence
    /// layout, live in Children.
    /// </summary>
    [CmDataContract( KnownTypes = "GetKnownTypes" )]
    public class SequenceDefinition : ParentItem<SequenceDefinitionData>, ISequenceDefinition, ICmExtensibleDataObject, ICustomFormulaSource
    {   
        #region Public Property Strings
        /// <summary> Description (String) </summary> 
        public const String PropertyDescription                                      = "Description";
        /// <summary> Sequence Location (String) </summary> 
        public const String PropertySequenceLocation                                 = "SequenceLocation";
        /// <summary> Sequence Name (String) </summary> 
        public const String PropertySequenceName                                     = "SequenceName";        
        /// <summary> Preferred Channel (String) </summary> 
        public const String PropertyPreferredChannel                                 = "PreferredChannel"; 
        /// <summary> Preferred Report Definition (String) </summary> 
        public const String PropertyPreferredReportDefinition                        = "PreferredReportDefinition";
        /// <summary> Save Link To Preferred Report Definition (Boolean) </summary> 
        public const String PropertySaveLinkToPreferredReportDefinition              = "SaveLinkToPreferredReportDefinition";
        /// <summary> Preferred Data Presentation Layout(String) </summary> 
        public const String PropertyPreferredDataPresentationLayout                  = "PreferredDataPresentationLayout";
        /// <summary> Save Link To Preferred Data Presentation Layout (Boolean) </summary> 
        public const String PropertySaveLinkToPreferredDataPresentationLayout        = "SaveLinkToPreferredDataPresentationLayout";
        /// <summary> Designated Signature States (SignatureStatus) </summary> 
        public const String PropertyDesignatedSignatureStates                        = "DesignatedSignatureStates";
        /// <summary> Associated Files As Shortcut (AssociatedFileList) </summary> 
        public const String PropertyAssociatedFilesAsShortcut                        = "AssociatedFilesAsShortcut";

        /// <summary> Associated Processing Methods</summary> 
        public const String PropertyAssociatedProcessingMethods                      = "AssociatedProcessingMethods";
        /// <summary> Associated Instrument Methods </summary> 
        public const String PropertyAssociatedInstrumentMethods                      = "AssociatedInstrumentMethods";
        /// <summary> Associated Report Definitions </summary> 
        public const String PropertyAssociatedReportDefinitions                      = "AssociatedReportDefinitions";
        /// <summary> Associated Data Presentation Layouts </summary> 
        public const String PropertyAssociatedDataPresentationLayouts                = "AssociatedDataPresentationLayouts";
        /// <summary> Associated Spectral Libraries </summary> 
        public const String PropertyAssociatedSpectralLibraries                      = "AssociatedSpectralLibraries";
        /// <summary> Associated Files </summary> 
        public const string PropertyAssociatedFiles                                  = "AssociatedFiles";

        /// <summary> Single Injection (ISingleInjection) </summary> 
        public const string PropertySingleInjection                                  = "SingleInjection";

        /// <summary> Layout (ISequenceLayout) </summary>
        public const string PropertyLayout                                           = "Layout";

        /// <summary> Enable Smart Startup(Bool) </summary>
        public const string PropertyEnableSmartStartup                               = "EnableSmartStartup";

        /// <summary> Use Default Data Vault(Bool) </summary>
        public const string PropertyUseDefaultDataVault                              = "UseDefaultDataVault";

        /// <summary> Custom Formulas</summary>
        public const string PropertyCustomFormulas                                   = "CustomFormulas";

        /// <summary> Notification Settings </summary>
        public const string PropertyNotificationSettings                            = "NotificationSettings";

        #endregion

        #region Fields
        /// <summary>
        /// Used by <see cref="HandleAssociatedMethodListChanged{T}"/> and <see cref="HandleShortcutMethodListChanged{T}"/>
        /// </summary>
        private bool m_AssociatedListChanging = false;
        /// <summary>
        /// Used by <see cref="OnShortcutMethodsListChanged"/> and <see cref="OnShortcutListCleared"/>
        /// </summary>
        private bool m_ShortcutListChanging = false;
        /// <summary>
        /// Used by  <see cref="OnAssociatedMethodsListChanged"/>
        /// </summary>
        private bool m_SelfContainedListChanging = false;
        /// <summary>
        /// Associated Instrumet Methods cache (see <see cref="AssociatedInstrumentMethods"/>)
        /// </summary>
        private IExtendedBindingList<IAssociatedMethod<IInstrumentMethod>> m_AssociatedInstrumentMethods;
        /// <summary>
        /// Associated Processing Methods cache (see <see cref="AssociatedProcessingMethods"/>)
        /// </summary>
        private IExtendedBindingList<IAssociatedMethod<IProcessingMethod>> m_AssociatedProcessingMethods;
        /// <summary>
        /// Associated Report Definitions cache (see <see cref="AssociatedReportDefinitions"/>)
        /// </summary>
        private IExtendedBindingList<IAssociatedMethod<IReportDefinition>> m_AssociatedReportDefinitions;
        /// <summary>
        /// Associated Spectra Library cache (see <see cref="AssociatedSpectralLibraries"/>)
        /// </summary>
        private IExtendedBindingList<IAssociatedMethod<ISpectraLibrary>> m_AssociatedSpectralLibraries;
        /// <summary>
        /// Associated Data Presentation Layouts cache (see <see cref="AssociatedDataPresentationLayouts"/>)
        /// </summary>
        private IExtendedBindingList<IAssociatedMethod<IDataPresentationLayout>> m_AssociatedDataPresentationLayouts;
        /// <summary>
        /// CustomFormulas cache (see <see cref="CustomFormulas"/>)
        /// </summary>
        private ObservableCollection<ICustomFormula> m_CustomFormulas;

        /// <summary>
        /// KnownTypes cache (see <see cref="GetKnownTypes"/>)
        /// </summary>
        private static List<Type> m_KnownTypeList = null;

        /// <summary>
        /// Type version that supports electronic signatures
        /// </summary>
        internal static readonly Version TypeVersionWithElectronicSignature = Common.SchemaVersions.VersionWithElectronicSignature;
        /// <summary>
        /// Type version that supports the single injection workflow
        /// </summary>
        internal static readonly Version TypeVersionWithSingleInjection = Common.SchemaVersions.VersionWithSingleInjectionWorkflow;
        #endregion

        #region Construction
        /// <summary>
        /// Construction with an empty name. Like the public constructor, it creates the data,
        /// requires the sequence layout child list to exist and seeds it with one layout. Layout
        /// only answers when exactly one layout is present, so it returns this layout for a new
        /// item.
        /// </summary>
        private SequenceDefinition()
            : base( String.Empty )
        {
            CreateData();
            if ( Children.SequenceLayouts == null )
            {
                throw new InvalidOperationException();
            }
            Children.SequenceLayouts.Add( new SequenceLayout( "SequenceLayout" ) );
        }

        /// <summary>
        /// Initializes a new instance of the SequenceDefinition class. 
        /// Initializes Name, Owner, Data and CreationDate properties. 
        /// </summary>
        /// <param name="name">The name of the SequenceDefinition instance.</param>
        /// <exception cref="System.ArgumentNullException">when name is null</exception>
        public SequenceDefinition( string name )
            : base( name )
        {
            // This check runs after the base constructor has already received the name, so a null
            // name reaches the base before ArgumentNullException is thrown here.
            if ( name == null )
            {
                throw new ArgumentNullException( "name" );
            }

            // Data must be created before Children is inspected. Without a layout list there is
            // nowhere to put the required layout, so construction stops with
            // InvalidOperationException.
            CreateData();
            if ( Children.SequenceLayouts == null )
            {
                throw new InvalidOperationException();
            }
            Children.SequenceLayouts.Add( new SequenceLayout( "SequenceLayout" ) );
        }

        /// <summary>
        /// Copies every child, because the predicate accepts all items. It forwards to the overload
        /// that also supplies a progress callback returning true for every item and a new
        /// CopyAborted instance.
        /// </summary>
        internal SequenceDefinition( SequenceDefinition other, string name, IParentItem parent )
            : this(other, name, parent, child => true)
        {
        }

        //"parent" can be null
        internal SequenceDefinition( SequenceDefinition other, string name, IParentItem parent, Predicate<IDataItem> copyChild )
            : this( other, name, parent, copyChild, item => true, new DataItem.CopyAborted() )
        {
        }

        //"parent" can be null
        private SequenceDefinition( SequenceDefinition other, string name, IParentItem parent, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted )
            : base( other, name )
        {
            // The steps run in a fixed order: clone the data, copy the children that copyChild
            // accepts (reporting through progressCallback and copyAborted), then move the new item
            // under parent. The performance timer and the update flag scope wrap all three steps
            // and are disposed when the block ends. A null parent is passed on to MoveToInternal
            // unchanged.
            using (new Common.PerformanceTimer("SequenceDefinition.Copy", other.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, other))
            {
                CloneData( other );

                CopyChildren( other, copyChild, progressCallback, copyAborted );

                MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
            }
        }

        //"parent" can be null
        internal SequenceDefinition( SequenceDefinition other, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo )
            : base( other, id, name, versionInfo )
        {
            // Version copy with an explicit id and version info. Only the data is cloned and the
            // item is placed under parent. Unlike the copy constructor above, no CopyChildren call
            // is made here.
            using (new Common.PerformanceTimer("SequenceDefinition.Copy", other.ToString(), DataItem.PerformanceLog))
            using (new UpdateFlagCopyScope(this, other))
            {
                CloneData( other );
                MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
            }
        }

        internal SequenceDefinition( SequenceDefinition other, long versionTransactionNumber, IParentItem parent )
            : base( other, versionTransactionNumber )
        {
            // Copy for a given version transaction number. It clones the data and moves the item
            // like the version copy above, but without an UpdateFlagCopyScope around the steps.
            using (new Common.PerformanceTimer("SequenceDefinition.Copy", other.ToString(), DataItem.PerformanceLog))
            {
                CloneData( other );
                MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
            }
        }

        //"parent" cannot be null
        //this creates an "all child section's are in the database" procedure
        internal SequenceDefinition
            (
            ItemCache cache,
            Guid id,
            Guid copiedId,
            long versionTransactionNumber,
            string name,
            IParentItem parent,
            int relativeId,
            ParentChildRelationType relationType
            )
            : base( cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType )
        {
        }
        #endregion

        #region Properties

        #region Public Properties
        /// <summary>
        /// Gets the extension type of the sequenceprocedure.
        /// </summary>
        /// <returns>The extension type for the sequenceprocedure</returns>
        public override String Extension { get { return "seqdef"; } }

        /// <summary>
        /// True when any of three settings stored in Data.Extensions is active: appending single
        /// injection results to an existing sequence, smart startup, or the default data vault.
        /// CurrentTypeVersion uses this to choose the single injection type version. A null
        /// SingleInjection counts as not requiring extensible data.
        /// </summary>
        private bool IsExtensibleDataRequired
        {
            get
            {
                // Check if expression requires extensible data
                if (SingleInjection != null && SingleInjection.AppendToExistingSequence )
                    return true;

                if (EnableSmartStartup == true)
                    return true;

                if (UseDefaultDataVault == true)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns the current TypeVersion of the object
        /// </summary>
        public override Version CurrentTypeVersion
        {
            // Chooses the save version in priority order, and the first check that matches wins.
            // Example: the stored version is not newer than TypeVersionWithSingleInjection,
            // EnableSmartStartup is true and DesignatedSignatureStates is also set. The second
            // check matches, so TypeVersionWithSingleInjection is returned and the signature check
            // is never reached. With no extended setting and SignatureStatus.None, the result is
            // MinimumTypeVersion.
            get
            {
                // If there is a different type version saved in the database, we should saved it with that type version so 
                // that newer client won't break.
                if (BaseData.StoredTypeVersion > TypeVersionWithSingleInjection)
                    return BaseData.StoredTypeVersion;

                if (IsExtensibleDataRequired)
                    return TypeVersionWithSingleInjection;

                // Check if DesignatedSignatureStates is set
                if (DesignatedSignatureStates != SignatureStatus.None)
                    return TypeVersionWithElectronicSignature;

                return MinimumTypeVersion;
            }
        }

        /// <summary>
        /// Gets or sets the legacy description.
        /// </summary>
        /// <value>Arbitrary string (256 characters max.)</value>
        public String Description
        {
            get
            {
                return Data.Description;
            }
            set
            {
                // An equal value is ignored, so assigning the current description neither marks
                // the item changed nor raises PropertyChanged. SetChanged runs before the data is
                // written and the notification is raised last. The other simple setters in this
                // class use the same order.
                if ( Data.Description != value )
                {
                    SetChanged();
                    Data.Description = value;
                    OnPropertyChanged( PropertyDescription );
                }
            }
        }

        /// <summary>
        /// Gets or sets the legacy Sequence location
        /// </summary>
        /// <value>One of ('Embedded', 'Chromeleon Sequence File', 'Add Later')</value>
        public string SequenceLocation
        {
            get
            {
                return Data.SequenceLocation;
            }
            set
            {
                if ( Data.SequenceLocation != value )
                {
                    SetChanged();
                    Data.SequenceLocation = value;
                    OnPropertyChanged( PropertySequenceLocation );
                }
            }
        }

        /// <summary>
        /// Gets or sets the legacy Sequence name
        /// </summary>
        /// <value>Arbitrary string</value>
        public string SequenceName
        {
            get
            {
                return Data.SequenceName;
            }
            set
            {
                if ( Data.SequenceName != value )
                {
                    SetChanged();
                    Data.SequenceName = value;
                    OnPropertyChanged( PropertySequenceName );
                }
            }
        }

        /// <summary>
        /// Gets or sets the legacy Channel info
        /// </summary>
        /// <value>Arbitrary string</value>
        public string PreferredChannel
        {
            get
            {
                return Data.PreferredChannel;
            }
            set
            {
                if ( Data.PreferredChannel != value )
                {
                    SetChanged();
                    Data.PreferredChannel = value;
                    OnPropertyChanged( PropertyPreferredChannel );
                }
            }
        }

        /// <summary>
        /// Gets or sets the preferred report definition
        /// </summary>
        /// <value>Arbitrary reportdefinition name</value>
        public string PreferredReportDefinition
        {
            get
            {
                return Data.PreferredReportDefinition;
            }
            set
            {
                // An empty name is always accepted and clears the preference. Any other name must
                // equal, case-sensitively, the Name of an entry in AssociatedReportDefinitions,
                // which is built on first access if needed. Example: with associations named
                // "Default" and "Short", setting "short" throws InvalidOperationException and
                // leaves the stored value unchanged.
                if ( Data.PreferredReportDefinition != value )
                {
                    if (ValidatedPreferredMethod( value, AssociatedReportDefinitions ) )
                    {
                        SetChanged();
                        Data.PreferredReportDefinition = value;
                        OnPropertyChanged( PropertyPreferredReportDefinition );
                    }
                    else
                    {
                        throw new InvalidOperationException( "The desired report definition doesn't belong to the associated report definitions" );
                    } 
                }
            }
        }

        /// <summary>
        /// Gets or sets the save link to preferred report definition info
        /// </summary>
        public bool SaveLinkToPreferredReportDefinition
        {
            get
            {
                return Data.SaveLinkToPreferredReportDefinition;
            }
            set
            {
                if ( Data.SaveLinkToPreferredReportDefinition != value )
                {
                    SetChanged();
                    Data.Extensions.SaveLinkToPreferredReportDefinition = value;
                    OnPropertyChanged( PropertySaveLinkToPreferredReportDefinition );
                }
            }
        }

        /// <summary>
        /// Gets or sets the preferred data presentation layout
        /// </summary>
        /// <value>Arbitrary data presentation layout name</value>
        public string PreferredDataPresentationLayout
        {
            get
            {
                return Data.PreferredDataPresentationLayout;
            }
            set
            {
                if ( Data.PreferredDataPresentationLayout != value )
                {
                    // Same rule as PreferredReportDefinition, checked against
                    // AssociatedDataPresentationLayouts. A rejected name throws before SetChanged,
                    // so a failed assignment marks nothing as changed.
                    if (ValidatedPreferredMethod( value, AssociatedDataPresentationLayouts ) )
                    {
                        SetChanged();
                        Data.PreferredDataPresentationLayout = value;
                        OnPropertyChanged( PropertyPreferredDataPresentationLayout );
                    }
                    else
                    {
                        throw new InvalidOperationException( "The desired data presentation layout doesn't belong to the associated data presentation layouts" );
                    } 
                }
            }
        }

        /// <summary>
        /// Gets or sets the save link to preferred data presentaion layout info
        /// </summary>
        public bool SaveLinkToPreferredDataPresentationLayout
        {
            get
            {
                return Data.SaveLinkToPreferredDataPresentationLayout;
            }
            set
            {
                if ( Data.SaveLinkToPreferredDataPresentationLayout != value )
                {
                    SetChanged();
                    Data.Extensions.SaveLinkToPreferredDataPresentationLayout = value;
                    OnPropertyChanged( PropertySaveLinkToPreferredDataPresentationLayout );
                }
            }
        }

        /// <summary>
        /// Gets or sets the designated signature states for this SequenceDefinition
        /// </summary>
        /// <value>Any combinations of signing states</value>
        public SignatureStatus DesignatedSignatureStates
        {
            get
            {
                return Data.DesignatedSignatureStates;
            }
            set
            {
                // Any value other than SignatureStatus.None raises CurrentTypeVersion to at least
                // TypeVersionWithElectronicSignature, unless the stored version or the extended
                // settings take precedence.
                if ( Data.DesignatedSignatureStates != value )
                {
                    SetChanged();
                    Data.DesignatedSignatureStates = value;
                    OnPropertyChanged( PropertyDesignatedSignatureStates );
                }
            }
        }

        /// <summary>
        /// Gets a collection of AssociatedInstrument
        /// </summary>
        public IAssociatedInstrumentList AssociatedInstruments
        {
            get { return Data.AssociatedInstruments; }
        }
        
        /// <summary>
        /// Gets the list of associated file references
        /// </summary>
        public IAssociatedFileList AssociatedFiles
        {
            get
            {
                // Returns null instead of throwing when the child collection is not available.
                return Children == null ? null : Children.AssociatedFiles;
            }
        }

        /// <summary>
        /// Gets the list of associated instrument methods for this procedure. 
        /// This is a union of Associated-"InstrumentMethod" and "Shortcut"-InstrumentMethod
        /// </summary>
        [ForwardNestedChangedEvents( false )]
        public IExtendedBindingList<IAssociatedMethod<IInstrumentMethod>> AssociatedInstrumentMethods
        {
            get
            {
                // Built once and then cached. The self-contained child methods and the shortcut
                // URLs from Data are merged into a new AssociatedMethodList. From then on, the
                // change handlers that InitializeAssociatedMethod subscribes keep the three lists
                // in step. ReloadImplementation and HandleDispose clear the cache, so the next
                // access rebuilds it from current data.
                if ( m_AssociatedInstrumentMethods == null )
                {
                    ItemList<IInstrumentMethod> selfContained = Children.InstrumentMethods as ItemList<IInstrumentMethod>;
                    INotifyingList<Uri> shortcut = Data.ShortcutInstrumentMethods;

                    m_AssociatedInstrumentMethods = new AssociatedMethodList<IInstrumentMethod>();
                    InitializeAssociatedMethod<IInstrumentMethod>( m_AssociatedInstrumentMethods, shortcut, selfContained );
                }
                return m_AssociatedInstrumentMethods;
            }
        }

        /// <summary>
        /// Gets the list of associated processing methods for this procedure. 
        /// This is a union of Associated-"ProcessingMethod" and "Shortcut"-ProcessingMethod
        /// </summary>
        [ForwardNestedChangedEvents( false )]
        public IExtendedBindingList<IAssociatedMethod<IProcessingMethod>> AssociatedProcessingMethods
        {
            get
            {
                if ( m_AssociatedProcessingMethods == null )
                {
                    // Same lazy merge as AssociatedInstrumentMethods, using the processing method
                    // children and Data.ShortcutProcessingMethods.
                    ItemList<IProcessingMethod> selfContained = Children.ProcessingMethods as ItemList<IProcessingMethod>;
                    INotifyingList<Uri> shortcut = Data.ShortcutProcessingMethods;

                    m_AssociatedProcessingMethods = new AssociatedMethodList<IProcessingMethod>();
                    InitializeAssociatedMethod<IProcessingMethod>( m_AssociatedProcessingMethods, shortcut, selfContained );
                }
                return m_AssociatedProcessingMethods;
            }
        }

        /// <summary>
        /// Gets the list of associated report definitions for this procedure. 
        /// This is a union of Associated-"ReportDefinition" and "Shortcut"-ReportDefinition
        /// </summary>
        [ForwardNestedChangedEvents( false )]
        public IExtendedBindingList<IAssociatedMethod<IReportDefinition>> AssociatedReportDefinitions
        {
            get
            {
                if ( m_AssociatedReportDefinitions == null )
                {
                    // Same lazy merge, using the report definition children and
                    // Data.ShortcutReportDefinitions. PreferredReportDefinition validates against
                    // this list.
                    ItemList<IReportDefinition> selfContained = Children.ReportDefinitions as ItemList<IReportDefinition>;
                    INotifyingList<Uri> shortcut = Data.ShortcutReportDefinitions;

                    m_AssociatedReportDefinitions = new AssociatedMethodList<IReportDefinition>();
                    InitializeAssociatedMethod<IReportDefinition>( m_AssociatedReportDefinitions, shortcut, selfContained );
                }
                return m_AssociatedReportDefinitions;
            }
        }

        /// <summary>
        /// Gets the list of associated data presentation layouts for this procedure. 
        /// This is a union of Associated-"DataPresentationLayouts" and "Shortcut"-DataPresentationLayouts
        /// </summary>
        [ForwardNestedChangedEvents( false )]
        public IExtendedBindingList<IAssociatedMethod<IDataPresentationLayout>> AssociatedDataPresentationLayouts
        {
            get
            {
                if ( m_AssociatedDataPresentationLayouts == null )
                {
                    // Same lazy merge, using the data presentation layout children and
                    // Data.ShortcutDataPresentationLayouts. PreferredDataPresentationLayout
                    // validates against this list.
                    ItemList<IDataPresentationLayout> selfContained = Children.DataPresentationLayouts as ItemList<IDataPresentationLayout>;
                    INotifyingList<Uri> shortcut = Data.ShortcutDataPresentationLayouts;

                    m_AssociatedDataPresentationLayouts = new AssociatedMethodList<IDataPresentationLayout>();
                    InitializeAssociatedMethod<IDataPresentationLayout>( m_AssociatedDataPresentationLayouts, shortcut, selfContained );
                }
                return m_AssociatedDataPresentationLayouts;
            }
        }

        /// <summary>
        /// Gets the list of associated spectral libraries for this procedure. 
        /// This is a union of Associated - SpectralLibraries and "Shortcut"-SpectralLibraries
        /// </summary>
        [ForwardNestedChangedEvents( false )]
        public IExtendedBindingList<IAssociatedMethod<ISpectraLibrary>> AssociatedSpectralLibraries
        {
            get
            {
                if ( m_AssociatedSpectralLibraries == null )
                {
                    // Same lazy merge, using the spectral library children and
                    // Data.ShortcutSpectralLibraries.
                    ItemList<ISpectraLibrary> selfContained = Children.SpectraLibraries as ItemList<ISpectraLibrary>;
                    INotifyingList<Uri> shortcut = Data.ShortcutSpectralLibraries;

                    m_AssociatedSpectralLibraries = new AssociatedMethodList<ISpectraLibrary>();
                    InitializeAssociatedMethod<ISpectraLibrary>( m_AssociatedSpectralLibraries, shortcut, selfContained );
                }
                return m_AssociatedSpectralLibraries;
            }
        }

        /// <summary>
        /// Gets the instance of sequence layout for this sequencedefinition
        /// </summary>
        [ForwardNestedChangedEvents( false )]
        public ISequenceLayout Layout
        {
            get
            {
                // Only a single layout counts. With no child collection, no layout list, zero
                // layouts or more than one, the property returns null instead of picking one.
                if ( Children != null && Children.SequenceLayouts != null && Children.SequenceLayouts.Count == 1 )
                {
                    Debug.Assert( Children.SequenceLayouts.Count == 1 );
                    return Children.SequenceLayouts[ 0 ];
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the collection of custom field values for this method
        /// </summary>
        public ICustomFieldValueCollection CustomFieldValues
        {
            get 
            {
                return Data.CustomFieldValues;
            }
        }

        /// <summary>
        /// Gets the collection of custom field definitions for this method
        /// </summary>
        public ICustomFieldCollection CustomFields
        {
            get
            {
                return Data.CustomFields;
            }
        }

        /// <summary>
        /// Gets or sets extended data, which contains single injection setting, enable smart scquenece startup, etc
        /// </summary>
        public ISingleInjection SingleInjection
        {
            // Only a getter exists. The object lives in Data.Extensions, and its
            // AppendToExistingSequence flag feeds IsExtensibleDataRequired.
            get { return Data.Extensions.SingleInjection; }
        }

        /// <summary>
        /// Gets or sets EnableSmartStartup flag
        /// </summary>
        /// <remarks>This flag indicates that this procedure is a smart sequence</remarks>
        public bool EnableSmartStartup
        {
            get { return Data.Extensions.EnableSmartStartup; }
            set
            {
                // Turning this on makes IsExtensibleDataRequired true, so the next save uses at
                // least TypeVersionWithSingleInjection.
                if ( Data.Extensions.EnableSmartStartup != value )
                {
                    SetChanged();
                    Data.Extensions.EnableSmartStartup = value;
                    OnPropertyChanged( PropertyEnableSmartStartup );
                }
            }
        }

        /// <summary>
        /// Gets or sets UseDefaultDataVault flag
        /// </summary>
        /// <remarks>This flag indicates whether the sequence uses the instrument's default Data Vault</remarks>
        public bool UseDefaultDataVault
        {
            get { return Data.Extensions.UseDefaultDataVault; }
            set
            {
                // Turning this on also makes IsExtensibleDataRequired true, with the same effect
                // on CurrentTypeVersion as EnableSmartStartup.
                if ( Data.Extensions.UseDefaultDataVault != value )
                {
                    SetChanged();
                    Data.Extensions.UseDefaultDataVault = value;
                    OnPropertyChanged( PropertyUseDefaultDataVault );
                }
            }
        }

        /// <summary>
        /// Gets the list of custom formulas for this sequence
        /// </summary>
        public IList<ICustomFormula> CustomFormulas
        {
            get
            {
                // The observable list is created on first access as a snapshot of
                // Data.Extensions.CustomFormulas. Only additions to this list are pushed back into
                // the data, through OnCustomFormulasCollectionChanged. Formulas that are later
                // added, removed or replaced through the public methods do not appear in this
                // cached list.
                if( m_CustomFormulas == null )
                {
                    InitializeCustomFormulas();
                }
                return m_CustomFormulas;
            }
        }

        /// <summary>
        /// Gets or sets the collection of notification settings
        /// </summary>
        public NotificationSettings NotificationSettings
        {
            get
            {
                // Returns null while the data or its extensions are not present.
                if( Data != null && Data.Extensions != null )
                    return Data.Extensions.NotificationSettings;
                return null;
            }
            set
            {
                // This setter has no equality check. Every assignment made while data is present
                // marks the item changed and raises the notification. With no data present, the
                // value is dropped without an error.
                if( Data != null && Data.Extensions != null )
                {
                    SetChanged();
                    Data.Extensions.NotificationSettings = value;
                    OnPropertyChanged( PropertyNotificationSettings );
                }                
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Marks the item as changed after the notification settings have been modified.
        /// </summary>
        public void NotificationSettingsChanged()
        {
            // For callers that edit the settings object in place instead of assigning a new one.
            // This call marks the item changed and notifies listeners.
            SetChanged();
            OnPropertyChanged( PropertyNotificationSettings );
        }

        #region Event Handlers

        /// <summary>
        /// A CustomFormulaFunction has been finally added.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCustomFormulasCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Only Add actions are handled, and only the first entry of NewItems, which matches
            // ObservableCollection.Add raising one event per item. AddCustomFormula skips a name
            // that is already present regardless of case, but PropertyCustomFormulas is raised
            // either way.
            if( e.Action == NotifyCollectionChangedAction.Add )
            {
                ICustomFormula newFunction = e.NewItems[0] as ICustomFormula;
                if( newFunction != null )
                {
                    AddCustomFormula( newFunction );
                    OnPropertyChanged( PropertyCustomFormulas );
                }
            }
        }

        /// <summary>
        /// Changes in the shortcut methods lists are not coming from the associatedMethods
        /// List. This event makes sure that the association list will get updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnShortcutListCleared( object sender, EventArgs e )
        {
            // The sender is matched by reference to one of the five shortcut lists in Data, and
            // any other sender throws ArgumentException. The flag is set before the shortcut
            // entries are removed from the matching association list. This stops
            // HandleAssociatedMethodListChanged from trying to remove each URL again from the
            // shortcut list that has just been cleared.
            m_ShortcutListChanging = true;

            if ( object.ReferenceEquals( sender, Data.ShortcutInstrumentMethods ) )
            {
                HandleShortcutListCleared<IInstrumentMethod>(m_AssociatedInstrumentMethods);
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutProcessingMethods ) )
            {
                HandleShortcutListCleared<IProcessingMethod>(m_AssociatedProcessingMethods);
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutReportDefinitions ) )
            {
                HandleShortcutListCleared<IReportDefinition>( m_AssociatedReportDefinitions );
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutDataPresentationLayouts ) )
            {
                HandleShortcutListCleared<IDataPresentationLayout>( m_AssociatedDataPresentationLayouts );
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutSpectralLibraries ) )
            {
                HandleShortcutListCleared<ISpectraLibrary>( m_AssociatedSpectralLibraries );
            }
            else
            {
                throw new ArgumentException( "This type is currently not supported" );
            }            
            m_ShortcutListChanging = false;
        }


        /// <summary>
        /// Associated methods changes are caught and handled here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAssociatedMethodsListChanged( object sender, ListChangedEventArgs e )
        {
            // Dispatch is by reference to the five cached association lists. For the matching
            // kind, the change is copied into that kind's child list or shortcut list, and then
            // the property change named after the association list is raised. Example: removing a
            // shortcut entry from AssociatedReportDefinitions removes its URL from
            // Data.ShortcutReportDefinitions and raises PropertyAssociatedReportDefinitions.
            if ( object.ReferenceEquals( sender, m_AssociatedInstrumentMethods ) )
            {
                ItemList<IInstrumentMethod> selfContained = Children.InstrumentMethods as ItemList<IInstrumentMethod>;
                HandleAssociatedMethodListChanged(e, selfContained, m_AssociatedInstrumentMethods, Data.ShortcutInstrumentMethods);

                OnPropertyChanged(PropertyAssociatedInstrumentMethods);
            }
            else if ( object.ReferenceEquals( sender, m_AssociatedProcessingMethods ) )
            {
                ItemList<IProcessingMethod> selfContained = Children.ProcessingMethods as ItemList<IProcessingMethod>;
                HandleAssociatedMethodListChanged(e, selfContained, m_AssociatedProcessingMethods, Data.ShortcutProcessingMethods);

                OnPropertyChanged(PropertyAssociatedProcessingMethods);
            }
            else if ( object.ReferenceEquals( sender, m_AssociatedReportDefinitions ) )
            {
                ItemList<IReportDefinition> selfContained = Children.ReportDefinitions as ItemList<IReportDefinition>;
                HandleAssociatedMethodListChanged(e, selfContained, m_AssociatedReportDefinitions, Data.ShortcutReportDefinitions);

                OnPropertyChanged(PropertyAssociatedReportDefinitions);
            }
            else if ( object.ReferenceEquals( sender, m_AssociatedDataPresentationLayouts ) )
            {
                ItemList<IDataPresentationLayout> selfContained = Children.DataPresentationLayouts as ItemList<IDataPresentationLayout>;
                HandleAssociatedMethodListChanged( e, selfContained, m_AssociatedDataPresentationLayouts, Data.ShortcutDataPresentationLayouts );

                OnPropertyChanged( PropertyAssociatedDataPresentationLayouts );
            }
            else if ( object.ReferenceEquals( sender, m_AssociatedSpectralLibraries ) )
            {
                ItemList<ISpectraLibrary> selfContained = Children.SpectraLibraries as ItemList<ISpectraLibrary>;
                HandleAssociatedMethodListChanged( e, selfContained, m_AssociatedSpectralLibraries, Data.ShortcutSpectralLibraries );

                OnPropertyChanged( PropertyAssociatedSpectralLibraries );
            }
            else
            {
                throw new ArgumentException( "This type is currently not supported" );
            }
        }

        /// <summary>
        /// Changes in self contained methods list are handled here. (only 'Delete' events)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMethodsListChanged( object sender, ListChangedEventArgs e )
        {
            // Runs when a self-contained child list changes. The sender is compared with each of
            // the five child lists of Children, and the matching association cache is updated.
            // HandleSelfContainedListChanged acts on deletions, resets and additions.
            if ( object.ReferenceEquals( sender, Children.InstrumentMethods ) )
            {
                ItemList<IInstrumentMethod> selfContained = Children.InstrumentMethods as ItemList<IInstrumentMethod>;
                HandleSelfContainedListChanged(e, selfContained, m_AssociatedInstrumentMethods, Data.ShortcutInstrumentMethods);
            }
            else if ( object.ReferenceEquals( sender, Children.ProcessingMethods ) )
            {
                ItemList<IProcessingMethod> selfContained = Children.ProcessingMethods as ItemList<IProcessingMethod>;
                HandleSelfContainedListChanged(e, selfContained, m_AssociatedProcessingMethods, Data.ShortcutProcessingMethods);
            }
            else if ( object.ReferenceEquals( sender, Children.ReportDefinitions ) )
            {
                ItemList<IReportDefinition> selfContained = Children.ReportDefinitions as ItemList<IReportDefinition>;
                HandleSelfContainedListChanged(e, selfContained, m_AssociatedReportDefinitions, Data.ShortcutReportDefinitions);
            }
            else if ( object.ReferenceEquals( sender, Children.DataPresentationLayouts ) )
            {
                ItemList<IDataPresentationLayout> selfContained = Children.DataPresentationLayouts as ItemList<IDataPresentationLayout>;
                HandleSelfContainedListChanged( e, selfContained, m_AssociatedDataPresentationLayouts, Data.ShortcutDataPresentationLayouts );
            }
            else if ( object.ReferenceEquals( sender, Children.SpectraLibraries ) )
            {
                ItemList<ISpectraLibrary> selfContained = Children.SpectraLibraries as ItemList<ISpectraLibrary>;
                HandleSelfContainedListChanged( e, selfContained, m_AssociatedSpectralLibraries, Data.ShortcutSpectralLibraries );
            }
            else
            {
                throw new ArgumentException( "This type is currently not supported" );
            }
        }

        /// <summary>
        /// Handles changes in the sharedtemplate lists
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnShortcutMethodsListChanged( object sender, NotifyingListChangedEventArgs<Uri> e )
        {
            // Runs when a shortcut URL list in Data changes. For example, when a URL is added
            // directly to Data.ShortcutProcessingMethods, the matching association list gains a
            // shortcut entry for it.
            if ( object.ReferenceEquals( sender, Data.ShortcutInstrumentMethods ) )
            {
                ItemList<IInstrumentMethod> selfContained = Children.InstrumentMethods as ItemList<IInstrumentMethod>;
                HandleShortcutMethodListChanged(e, selfContained, m_AssociatedInstrumentMethods, Data.ShortcutInstrumentMethods);
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutProcessingMethods ) )
            {
                ItemList<IProcessingMethod> selfContained = Children.ProcessingMethods as ItemList<IProcessingMethod>;
                HandleShortcutMethodListChanged(e, selfContained, m_AssociatedProcessingMethods, Data.ShortcutProcessingMethods);
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutReportDefinitions ) )
            {
                ItemList<IReportDefinition> selfContained = Children.ReportDefinitions as ItemList<IReportDefinition>;
                HandleShortcutMethodListChanged( e, selfContained, m_AssociatedReportDefinitions, Data.ShortcutReportDefinitions );
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutDataPresentationLayouts ) )
            {
                ItemList<IDataPresentationLayout> selfContained = Children.DataPresentationLayouts as ItemList<IDataPresentationLayout>;
                HandleShortcutMethodListChanged( e, selfContained, m_AssociatedDataPresentationLayouts, Data.ShortcutDataPresentationLayouts );
            }
            else if ( object.ReferenceEquals( sender, Data.ShortcutSpectralLibraries ) )
            {
                ItemList<ISpectraLibrary> selfContained = Children.SpectraLibraries as ItemList<ISpectraLibrary>;
                HandleShortcutMethodListChanged( e, selfContained, m_AssociatedSpectralLibraries, Data.ShortcutSpectralLibraries );
            }
            else
            {
                throw new ArgumentException( "This type is currently not supported" );
            }
        }
        #endregion

        #region Private Helper Functions
        /// <summary>
        /// Removes every shortcut entry from the association list and leaves the self-contained
        /// entries. The loop walks backwards so that RemoveAt does not shift entries still to be
        /// checked. Example: with [A shortcut, B self, C shortcut], index 2 and then index 0 are
        /// removed, leaving [B].
        /// </summary>
        private void HandleShortcutListCleared<T>( IExtendedBindingList<IAssociatedMethod<T>> associationList ) where T : IDataItem 
        {
            m_ShortcutListChanging = true;

            // Remove all shortcuts
            for ( int i = associationList.Count - 1; i >= 0; i-- )
            {
                if ( associationList[ i ].Shortcut )
                {
                    associationList.RemoveAt( i );
                }
            }

            m_ShortcutListChanging = false;
        }

        /// <summary>
        /// Generic function to handle changes in the association methods lists
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="args"></param>
        /// <param name="selfContainedList"></param>
        /// <param name="associationList"></param>
        /// <param name="shortcutList"></param>
        private void HandleAssociatedMethodListChanged<T>( ListChangedEventArgs args, ItemList<T> selfContainedList, IExtendedBindingList<IAssociatedMethod<T>> associationList, INotifyingList<Uri> shortcutList )
            where T : class, IDataItem
        {
            // m_AssociatedListChanging stays true while this method changes the shortcut list or
            // the child list. The handlers of those lists see the flag and do not add or remove
            // the same entry in the association list again. Trace: adding a shortcut entry with
            // URL u adds u to shortcutList. Its change event reaches
            // HandleShortcutMethodListChanged, which sees the flag and does nothing. Then
            // SetChanged marks the item.
            m_AssociatedListChanging = true;

            if ( args.ListChangedType == ListChangedType.ItemAdded )
            {
                // The entry is read back by index, because ListChangedEventArgs carries only its
                // position.
                IAssociatedMethod<T> newItem = associationList[ args.NewIndex ];
                if ( newItem.Shortcut )
                {
                    //should this be added to the shortcutlist/update
                    if ( !m_ShortcutListChanging )
                    {
                        // A URL already present in the shortcut list is rejected with
                        // InvalidOperationException. By then the duplicate entry is already in the
                        // association list, since it was read from there at NewIndex.
                        if ( !ContainsUrl( shortcutList, newItem.MethodUrl ) )
                        {
                            shortcutList.Add( newItem.MethodUrl );
                            SetChanged();
                        }
                        else
                        {
                            throw new InvalidOperationException( "Item already exists" );
                        }
                    }
                }
                else
                {
                    //here it should be optimistically straight away added to the selfContainedlist
                    if ( !m_SelfContainedListChanging )
                    {
                        // Self-contained entries are matched by Id through ContainsItem, and the
                        // method object itself is added to the child list. Unlike the shortcut
                        // branch, this branch does not call SetChanged.
                        if ( !ContainsItem(selfContainedList, newItem.Method ) )
                        {
                            selfContainedList.Add( newItem.Method );
                        }
                        else
                        {
                            throw new InvalidOperationException( "Item already exists" );
                        }
                    }
                }
            }
            else if ( args.ListChangedType == ListChangedType.ItemDeleted )
            {
                // The removed entry is taken from the extended deletion args, because after
                // removal it can no longer be read by index.
                var extArgs = args as ExtendedItemDeletedArgs<IAssociatedMethod<T>>;
                var item = extArgs.AffectedItem;
                if ( item.Shortcut )
                {
                    if ( !m_ShortcutListChanging )
                    {
                        shortcutList.Remove( item.MethodUrl );
                        SetChanged();
                    }
                }
                else
                {
                    if ( !m_SelfContainedListChanging )
                    {
                        selfContainedList.Remove( item.Method );
                    }
                }
            }
            // The flag is reset only after all copying is done, so every nested event raised above
            // has already been filtered by it.
            m_AssociatedListChanging = false;
        }

        /// <summary>
        /// Generic function to handle changes in the self contained lists
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="args"></param>
        /// <param name="selfContainedList"></param>
        /// <param name="associationList"></param>
        /// <param name="shortcutList"></param>
        private void HandleSelfContainedListChanged<T>( ListChangedEventArgs args, ItemList<T> selfContainedList, IExtendedBindingList<IAssociatedMethod<T>> associationList, INotifyingList<Uri> shortcutList )
            where T : class, IDataItem
        {
            // Marks the child list as the origin of the change, so
            // HandleAssociatedMethodListChanged does not push the resulting association edits back
            // into the child list. Each branch also requires m_AssociatedListChanging to be false,
            // so a child list change that was itself caused by an association edit is not copied
            // back.
            m_SelfContainedListChanging = true;

            if ( args.ListChangedType == ListChangedType.ItemDeleted && !m_AssociatedListChanging )
            {
                // A deleted child is matched against association entries by Id, and every matching
                // entry is removed. The loop walks backwards so indices stay valid, and entries
                // whose Method is null are skipped.
                var itemData = args as ItemListItemDeletedArgs<T>;
                if ( itemData != null )
                {
                    // Remove in reverse order from associatedMethodList also
                    for ( int i = associationList.Count - 1; i >= 0; i-- )
                    {
                        if ( associationList[ i ].Method != null )
                        {
                            if ( associationList[ i ].Method.Id == itemData.Item.Id )
                            {
                                associationList.RemoveAt( i );
                            }
                        }
                    }
                }
            }
            // On a reset, every entry whose URL is not in the shortcut list is dropped, which
            // removes the self-contained entries and keeps the shortcuts. Example: entries [P1
            // self, U2 shortcut] with shortcutList [U2] leave [U2]. The list is not refilled from
            // the new child contents here.
            if ( args.ListChangedType == ListChangedType.Reset && !m_AssociatedListChanging )
            {
                // Remove in reverse order from associatedMethodList also
                for ( int i = associationList.Count - 1; i >= 0; i-- )
                {
                    if ( !shortcutList.Contains( associationList[ i ].MethodUrl ) )
                    {
                        associationList.RemoveAt( i );
                    }
                }
            }

            if ( args.ListChangedType == ListChangedType.ItemAdded && !m_AssociatedListChanging )
            {
                // The new child is compared by Url with the existing entries. A match throws
                // InvalidOperationException, after the child has already been added to its own
                // list. Otherwise a non-shortcut entry that wraps the child is appended. That add
                // reaches HandleAssociatedMethodListChanged, where m_SelfContainedListChanging
                // stops it from adding the child again.
                T newItem = selfContainedList[ args.NewIndex ];

                bool alreadyExists = false;
                foreach ( IAssociatedMethod<T> am in associationList )
                {
                    if ( am.MethodUrl != null && am.MethodUrl.Equals( newItem.Url ) )
                    {
                        //already added into the associated list
                        alreadyExists = true;
                    }
                }

                if ( !alreadyExists )
                {
                    var associatedMethod = new AssociatedMethod<T>( newItem, false, false );
                    associationList.Add( associatedMethod );
                }
                else
                {
                    throw new InvalidOperationException( "Item already exists" );
                }
            }

            m_SelfContainedListChanging = false;
        }

        /// <summary>
        /// Generic function to handle changes in the Shortcut lists
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="args"></param>
        /// <param name="selfContainedList"></param>
        /// <param name="associationList"></param>
        /// <param name="shortcutList"></param>
        private void HandleShortcutMethodListChanged<T>(
            NotifyingListChangedEventArgs<Uri> args,
            ItemList<T> selfContainedList,
            IExtendedBindingList<IAssociatedMethod<T>> associationList,
            INotifyingList<Uri> shortcutList )
            where T : class, IDataItem
        {
            // The flag is set for the duration of this method, so the association edits below are
            // not written back into the shortcut list by HandleAssociatedMethodListChanged.
            m_ShortcutListChanging = true;

            // A deleted URL removes every association entry with an equal MethodUrl. The URL comes
            // from the args because it is no longer in the list.
            if ( args.ChangeType == CollectionChanged.ItemDeleted && !m_AssociatedListChanging )
            {
                // Remove in reverse order from associatedMethodList also
                for ( int i = associationList.Count - 1; i >= 0; i-- )
                {
                    if ( associationList[ i ].MethodUrl != null && associationList[ i ].MethodUrl.Equals( args.AffectedItem ) )
                    {
                        associationList.RemoveAt( i );
                    }
                }
            }

            // A new URL becomes a shortcut entry unless an entry with the same MethodUrl already
            // exists. That check covers both shortcut and self-contained entries, and a match
            // throws InvalidOperationException.
            if ( args.ChangeType == CollectionChanged.ItemAdded && !m_AssociatedListChanging )
            {
                bool alreadyExists = false;
                Uri newItem = shortcutList[ args.AffectedIndex ];

                foreach ( IAssociatedMethod<T> am in associationList )
                {
                    if ( am.MethodUrl != null && am.MethodUrl.Equals( newItem ) )
                    {
                        alreadyExists = true;
                    }
                }

                if ( !alreadyExists )
                {
                    var associatedMethod = new AssociatedMethod<T>( newItem, true );
                    associationList.Add( associatedMethod );
                }
                else
                {
                    throw new InvalidOperationException( "Item already exists" );
                }
            }
            m_ShortcutListChanging = false;
        }

        /// <summary>
        /// Fills the new list with self-contained entries first and shortcut entries second, before
        /// any handler is attached. If the handlers were attached first, each initial add would be
        /// copied back into the child or shortcut list, which already holds the item, and would
        /// throw "Item already exists". Handlers are then subscribed on all three lists, and
        /// HandleDispose removes them. A null association list throws ArgumentNullException.
        /// </summary>
        private void InitializeAssociatedMethod<T>( IExtendedBindingList<IAssociatedMethod<T>> associationList, INotifyingList<Uri> shortcutList, ItemList<T> selfContainedList )
            where T : class, IDataItem
        {
            if ( associationList == null )
            {
                throw new ArgumentNullException( "association list" );
            }

            //merge the two lists tbh
            foreach ( T selfContained in selfContainedList )
            {
                associationList.Add( new AssociatedMethod<T>( selfContained, false, false ) );
            }

            foreach ( Uri shortcutUrl in shortcutList )
            {
                associationList.Add( new AssociatedMethod<T>( shortcutUrl, true, false ) );
            }

            //Listen to all changes in the selfContained list
            selfContainedList.ListChanged += OnMethodsListChanged;

            //shortcutlist changes
            shortcutList.ListChanged += OnShortcutMethodsListChanged;
            shortcutList.ListCleared += OnShortcutListCleared;

            //Listen to all association list changes
            associationList.ListChanged += OnAssociatedMethodsListChanged;
        }

        /// <summary>
        /// The handler is attached only after the snapshot has been copied in, so the existing
        /// formulas are not added to Data.Extensions a second time.
        /// </summary>
        private void InitializeCustomFormulas()
        {
            m_CustomFormulas = new ObservableCollection<ICustomFormula>();

            IEnumerable<ICustomFormula> formulas = GetCustomFormulas();
            foreach ( ICustomFormula f in formulas)
            {
                m_CustomFormulas.Add( f );
            }

            m_CustomFormulas.CollectionChanged += OnCustomFormulasCollectionChanged;
        }

        /// <summary>
        /// Compares by Id, not by reference, so a different instance with the same Id counts as
        /// present. A null list or item throws ArgumentNullException.
        /// </summary>
        private bool ContainsItem<T>( ItemList<T> list, T item ) where T : IDataItem
        {
            if ( item == null || list == null )
                throw new ArgumentNullException();

            foreach ( T i in list )
            {
                if ( i.Id == item.Id )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An empty name means no preference and always passes. Otherwise the name passes if any
        /// entry's Name equals it exactly, and both self-contained and shortcut entries count.
        /// </summary>
        private bool ValidatedPreferredMethod<T>( string preferredMethodName, IExtendedBindingList<IAssociatedMethod<T>> list ) where T : IDataItem
        {
            if ( preferredMethodName.Length == 0 )
                return true;

            foreach ( IAssociatedMethod<T> i in list )
            {
                if ( i.Name == preferredMethodName )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses Uri.Equals on each entry. A null list or URL throws ArgumentNullException.
        /// </summary>
        private bool ContainsUrl( INotifyingList<Uri> list, Uri newItem )
        {
            if ( list == null || newItem == null )
                throw new ArgumentNullException();

            foreach ( Uri x in list )
            {
                if ( x.Equals( newItem ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only when both children and data are loaded, because the unsubscriptions below
        /// reach into Children and Data. It detaches, for all five kinds, the handlers that
        /// InitializeAssociatedMethod attached, and then drops the caches so a later access
        /// rebuilds them. Both DisposeChildCollection and DisposeData call it.
        /// </summary>
        private void HandleDispose()
        {
            if ( ChildrenLoaded && DataLoaded )
            {
                //If memory data in the lists, some events were registered and must be removed
                if ( m_AssociatedProcessingMethods != null )
                    m_AssociatedProcessingMethods.ListChanged -= OnAssociatedMethodsListChanged;

                Children.ProcessingMethods.ListChanged -= OnMethodsListChanged;
                Data.ShortcutProcessingMethods.ListChanged -= OnShortcutMethodsListChanged;
                Data.ShortcutProcessingMethods.ListCleared -= OnShortcutListCleared;

                if ( m_AssociatedInstrumentMethods != null )
                    m_AssociatedInstrumentMethods.ListChanged -= OnAssociatedMethodsListChanged;

                Children.InstrumentMethods.ListChanged -= OnMethodsListChanged;
                Data.ShortcutInstrumentMethods.ListChanged -= OnShortcutMethodsListChanged;
                Data.ShortcutInstrumentMethods.ListCleared -= OnShortcutListCleared;

                if ( m_AssociatedReportDefinitions != null )
                    m_AssociatedReportDefinitions.ListChanged -= OnAssociatedMethodsListChanged;

                Children.ReportDefinitions.ListChanged -= OnMethodsListChanged;
                Data.ShortcutReportDefinitions.ListChanged -= OnShortcutMethodsListChanged;
                Data.ShortcutReportDefinitions.ListCleared -= OnShortcutListCleared;


                if ( m_AssociatedDataPresentationLayouts != null )
                    m_AssociatedDataPresentationLayouts.ListChanged -= OnAssociatedMethodsListChanged;

                Children.DataPresentationLayouts.ListChanged -= OnMethodsListChanged;
                Data.ShortcutDataPresentationLayouts.ListChanged -= OnShortcutMethodsListChanged;
                Data.ShortcutDataPresentationLayouts.ListCleared -= OnShortcutListCleared;

                if ( m_AssociatedSpectralLibraries != null )
                    m_AssociatedSpectralLibraries.ListChanged -= OnAssociatedMethodsListChanged;

                Children.SpectraLibraries.ListChanged -= OnMethodsListChanged;
                Data.ShortcutSpectralLibraries.ListChanged -= OnShortcutMethodsListChanged;
                Data.ShortcutSpectralLibraries.ListCleared -= OnShortcutListCleared;

                //Finally remove the lists
                m_AssociatedDataPresentationLayouts = null;
                m_AssociatedProcessingMethods = null;
                m_AssociatedReportDefinitions = null;
                m_AssociatedInstrumentMethods = null;
                m_AssociatedSpectralLibraries = null;
            }

        }
        #endregion

        #region DataItem Overrides
        /// <inheritdoc />
        protected override void ReloadImplementation( ItemReloadOptions options )
        {
            // After the base reload, the association caches are cleared so the next access merges
            // the reloaded child and shortcut lists again. The custom formula cache is not cleared
            // here.
            base.ReloadImplementation( options );

            m_AssociatedProcessingMethods = null;
            m_AssociatedInstrumentMethods = null;
            m_AssociatedDataPresentationLayouts = null;
            m_AssociatedSpectralLibraries = null;
            m_AssociatedReportDefinitions = null;
        }

        /// <inheritdoc />
        protected override void DisposeChildCollection()
        {
            // Handlers are detached before the base disposes the children, while Children is still
            // reachable.
            HandleDispose();
            base.DisposeChildCollection();
        }

        /// <inheritdoc />
        internal override void DisposeData()
        {
            // The custom field handler added in RegisterComplexPropertyEvents is removed only when
            // data is loaded. HandleDispose then runs before the base releases the data.
            if ( DataLoaded )
            {
                CustomFieldValues.CustomFieldValueChanged -= CustomFieldValueChangedHandler;
            }

            HandleDispose();
            base.DisposeData();
        }

        /// <inheritdoc />
        protected override bool NestedEventChangesItem( string changedProperty, object innerObject, EventArgs innerArgs )
        {
            // A change of the Available property reported from inside an object that implements
            // IAssociatedInstrumentList does not mark this item as changed. The interface is
            // looked up by its simple name. The base class decides every other nested change.
            if ( innerObject.GetType().GetInterface( typeof( IAssociatedInstrumentList ).Name ) != null )
            {
                var listChangedEventArgs = innerArgs as NestedPropertyListChangedEventArgs;
                if ( listChangedEventArgs != null && listChangedEventArgs.PropertyChangedEventArgs != null && listChangedEventArgs.PropertyChangedEventArgs.PropertyName.Equals( "Available" ) )
                {
                    return false;
                }
            }

            return base.NestedEventChangesItem( changedProperty, innerObject, innerArgs );
        }

        /// <inheritdoc />
        protected override IEnumerable<ItemList> FirstCopiedChildLists
        {
            get
            {
                // Gives the base copy logic the general-child list of sequence layouts as the list
                // to copy first.
                ChildCollection children = Children as ChildCollection;
                yield return children.GetList( typeof( ISequenceLayout ), ParentChildRelationType.GeneralChild );
            }
        }

        /// <inheritdoc />
        internal override bool CanAbortCopyOperation
        {
            get
            {
                // Reports that a copy of this item cannot be aborted.
                return false;
            }
        }

        /// <inheritdoc />
        internal override DataItem CopyItemNoVersions( IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted )
        {
            // Copy without versions. It goes to the private constructor that clones the data,
            // copies the children accepted by copyChild and moves the copy under parent.
            return new SequenceDefinition( this, name, parent, copyChild, progressCallback, copyAborted );
        }

        /// <inheritdoc />
        protected override IDataItem CopyVersion( Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo )
        {
            // Versioned copy with a new id. It copies the data only, through the matching
            // constructor.
            return new SequenceDefinition( this, id, name, parent, versionInfo );
        }

        /// <inheritdoc />
        protected override IDataItem CopyVersion( long versionTransactionNumber, IParentItem parent )
        {
            // Versioned copy for a transaction number. It also copies the data only.
            return new SequenceDefinition( this, versionTransactionNumber, parent );
        }

        /// <inheritdoc />
        protected override void InitDataAfterLoadOrCreate()
        {
            // After the base initialisation, registers the custom field change handler and binds
            // the custom fields to their values through CustomPropertiesHelper. The helper
            // instance is not kept in a field.
            base.InitDataAfterLoadOrCreate();

            RegisterComplexPropertyEvents();
            new CustomPropertiesHelper( CustomFields, CustomFieldValues, this ); // Custom Properties
        }

        /// <inheritdoc />
        protected override void RegisterComplexPropertyEvents()
        {
            base.RegisterComplexPropertyEvents();
            
            // Custom field value changes are forwarded as nested property changes through
            // CustomFieldValueChangedHandler. DisposeData removes this handler again.
            CustomFieldValues.CustomFieldValueChanged += CustomFieldValueChangedHandler;
        }

        /// <summary>
        /// Abstract wrapper to create concrete Data instance for this object type.
        /// <exception cref="System.InvalidOperationException">when more that one instance of data should be created.</exception>
        /// </summary>
        protected override SequenceDefinitionData NewData()
        {
            // Creates the data object bound to this item. CreateData in the constructors relies on
            // this override.
            return new SequenceDefinitionData( this );
        }

        /// <inheritdoc />
        internal override IList<SharedItemAuditTrailEntry> GetNewAuditTrailEntries( CacheTransactionBase committingTransaction )
        {
            // Adds one Modify entry, with an empty path and IProcedure as source type, linked to
            // the parent. It does so only when audit entries are enabled, a parent exists, this
            // item was updated, the parent was not, and this item was neither inserted nor
            // deleted. Example: editing only this definition inside a procedure adds the entry;
            // also editing the procedure adds none here.
            IList<SharedItemAuditTrailEntry> auditTrailList = base.GetNewAuditTrailEntries( committingTransaction );

            DataItem parent = Parent as DataItem;

            Type relationSourceItemType = typeof( IProcedure );

            //Create an entry if we are updating the section procedure from within an public procedure
            if ( ShallCreateAuditTrailEntries && parent != null )
            {
                // The relation to the parent is built once and copied into the new entry through
                // the relation's copy constructor.
                SharedItemAuditTrailEntryRelation relationToParent
                    = new SharedItemAuditTrailEntryRelation( Parent, String.Empty );
                

                if ( Updated && !parent.Updated && !Inserted && !Deleted )
                {
                    var path = String.Empty;
                    SharedItemAuditTrailEntry newEntry = new SharedItemAuditTrailEntry( ItemOperation.Modify, path, relationSourceItemType );
                    newEntry.Relations.Add( new SharedItemAuditTrailEntryRelation( relationToParent ) );

                    auditTrailList.Add( newEntry );
                }
            }

            return auditTrailList;
        }

        /// <inheritdoc />
        protected override string CreateAuditTrailRelationPath(IDataItem ancestor )
        {
            // The relation path runs between the ancestor's current Url and this item's current
            // Url.
            return SharedItemAuditTrailEntryRelation.CreateRelationPath( Url, ancestor.Url );
        }

        /// <inheritdoc />
        protected override string CreateOldAuditTrailRelationPath( IDataItem ancestor )
        {
            // Uses the old URLs on both sides. The ancestor is cast to DataItem to reach OldUrl.
            return SharedItemAuditTrailEntryRelation.CreateRelationPath( OldUrl, ( ancestor as DataItem ).OldUrl );
        }
        #endregion

        #region Implementation of ISerializable
        /// <inheritdoc />
        public override void ReadFrom( ICmSerializationSource source )
        {
            // Child and complex property events are unregistered for the whole read and registered
            // again at the end. Each object is read into the instance its property returns, so
            // reading builds any association cache that does not exist yet. The layout, which
            // requires exactly one child layout, is read first.
            UnregisterChildEvents();
            UnregisterComplexPropertyEvents();

            base.ReadFrom( source );

            source.ReadObject<ISequenceLayout>( PropertyLayout, Layout, true );
            source.ReadObject<IAssociatedFileList>( PropertyAssociatedFiles, AssociatedFiles, false );
            source.ReadObject<IExtendedBindingList<IAssociatedMethod<IInstrumentMethod>>>( PropertyAssociatedInstrumentMethods, AssociatedInstrumentMethods, false );
            source.ReadObject<IExtendedBindingList<IAssociatedMethod<IProcessingMethod>>>( PropertyAssociatedProcessingMethods, AssociatedProcessingMethods, false );
            source.ReadObject<IExtendedBindingList<IAssociatedMethod<IReportDefinition>>>( PropertyAssociatedReportDefinitions, AssociatedReportDefinitions, false );

            source.ReadObject<IExtendedBindingList<IAssociatedMethod<IDataPresentationLayout>>>( PropertyAssociatedDataPresentationLayouts, AssociatedDataPresentationLayouts, false );
            source.ReadObject<IExtendedBindingList<IAssociatedMethod<ISpectraLibrary>>>( PropertyAssociatedSpectralLibraries, AssociatedSpectralLibraries, false );

            RegisterComplexPropertyEvents();
            RegisterChildEvents();
        }

        /// <inheritdoc />
        public override void WriteTo( ICmSerializationTarget target )
        {
            // Writes after the base data. ReadFrom finds each object by the same property name
            // string.
            base.WriteTo( target );

            target.WriteObject( PropertyAssociatedProcessingMethods, AssociatedProcessingMethods );
            target.WriteObject( PropertyAssociatedInstrumentMethods, AssociatedInstrumentMethods );
            target.WriteObject( PropertyAssociatedReportDefinitions, AssociatedReportDefinitions );
            target.WriteObject( PropertyAssociatedDataPresentationLayouts, AssociatedDataPresentationLayouts );
            target.WriteObject( PropertyAssociatedSpectralLibraries, AssociatedSpectralLibraries );
            target.WriteObject( PropertyLayout, Layout );
            target.WriteObject( PropertyAssociatedFiles, AssociatedFiles );
            target.WriteObject( PropertyNotificationSettings, NotificationSettings );
        }


        /// <inheritdoc />
        internal override void WriteDataToHashStream( IHashWriter writer )
        {
            // The hash covers the base contribution followed by the whole Data object.
            base.WriteDataToHashStream( writer );
            writer.WriteObject( Data );  
        }


        /// <summary>
        /// Adds known types to serializer
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Named in the CmDataContract attribute. The list is built on the first call, and the
            // same static instance is returned afterwards and shared by all instances.
            if ( m_KnownTypeList == null )
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add( typeof( AssociatedMethodList<ProcessingMethod> ) );
                m_KnownTypeList.Add( typeof( AssociatedMethodList<InstrumentMethod> ) );
                m_KnownTypeList.Add( typeof( AssociatedMethodList<ReportDefinition> ) );
                m_KnownTypeList.Add( typeof( AssociatedMethodList<DataPresentationLayout> ) );
                m_KnownTypeList.Add( typeof( AssociatedMethodList<ISpectraLibrary> ) );
                m_KnownTypeList.Add( typeof( SequenceLayout ) );
                m_KnownTypeList.Add( typeof( AssociatedFileList ) );
            }
            return m_KnownTypeList;

        }
    
        #endregion //implementation of ISerializable


        /// <inheritdoc />
        public CmExtensionDataObject ExtensionData { get; set; }

        #region Private Methods

        private void CustomFieldValueChangedHandler( object sender, PropertyChangedEventArgs e )
        {
            // Reports the custom field value change as a nested change of this item, with the
            // value collection as the inner object.
            OnNestedPropertyChanged( e.PropertyName, sender, e );
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add a CustomFormula.
        /// Formula name will be ignored in the case insensitive way
        /// </summary>
        /// <param name="formula">Function source</param>
        public bool AddCustomFormula( ICustomFormula formula )
        {
            // Names are compared ordinally, ignoring case. With "Area" stored, adding "AREA"
            // returns false and leaves the data and events untouched. A new CustomFormula is built
            // from the argument before it is stored. On success the item is marked changed and
            // SourceChanged fires with "add".
            if( !Data.Extensions.CustomFormulas.Any( f => string.Equals( f.Name, formula.Name, StringComparison.OrdinalIgnoreCase ) ) )
            {
                this.Data.Extensions.CustomFormulas.Add( new CustomFormula( formula ) );
                SetChanged();
                OnSourceChanged("add");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get CustomFormula
        /// </summary>
        /// <param name="name">Formula name</param>
        /// <returns>CustomFormula or NULL if it does not exist</returns>
        public ICustomFormula GetCustomFormula( string name )
        {
            // Returns the first formula whose name matches ignoring case, or null when there is
            // none.
            return Data.Extensions.CustomFormulas.FirstOrDefault( f => string.Equals( f.Name, name, StringComparison.OrdinalIgnoreCase ) );
        }

        /// <summary>
        /// Get All CustomFormulas
        /// </summary>
        /// <returns>list of CustomFormula</returns>
        public IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            // Returns the collection held by Data.Extensions, the same one the other formula
            // methods change.
            return Data.Extensions.CustomFormulas;
        }

        /// <summary>
        /// Removed CustomFormula associated with name.
        /// </summary>
        /// <param name="name">name of custom formula</param>
        public bool RemoveCustomFormula( string name )
        {
            // Removes every entry whose name matches the found formula's name ignoring case, not
            // just the first. The matches are copied into a list first, so the collection is not
            // changed while the query is enumerating it. When no formula matches, it returns false
            // and raises no events.
            var formula = GetCustomFormula( name );
            if( formula != null )
            {
                var pdmindex = from p in Data.Extensions.CustomFormulas where String.Equals( p.Name, formula.Name, StringComparison.OrdinalIgnoreCase ) select p;
                var objectsList = pdmindex.ToList<CustomFormula>();
                foreach( var i in objectsList )
                {
                    this.Data.Extensions.CustomFormulas.Remove( i );
                }

                SetChanged();
                OnSourceChanged("remove");
                return true;
            }
            return false;
        }
        #endregion

        #region ICustomFormulaSource Members
        /// <summary>
        /// Formula sources identify themselves by this item's extension ("seqdef") and by its name.
        /// </summary>
        public string SourceExtension
        {
            get { return Extension; }
        }

        public string SourceName
        {
            get { return Name; }
        }

        /// <summary>
        /// Replaces the first formula whose name matches ignoring case, at the same index, so the
        /// order is kept and the stored name takes the casing of the argument. Example: with "area"
        /// at index 2, updating with "Area" puts a new CustomFormula "Area" at index 2 and fires
        /// SourceChanged with "update". Returns false when no name matches.
        /// </summary>
        public bool UpdateCustomFormula( ICustomFormula formula )
        {
            var shouldBeRemovedFormula = GetCustomFormula( formula.Name );
            if( shouldBeRemovedFormula != null )
            {
                var objectsList = Data.Extensions.CustomFormulas.First( p => String.Equals( p.Name, shouldBeRemovedFormula.Name, StringComparison.OrdinalIgnoreCase ) );
                var index = Data.Extensions.CustomFormulas.IndexOf( objectsList );

                Data.Extensions.CustomFormulas[index] = new CustomFormula( formula );
                SetChanged();
                OnSourceChanged("update");
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raised by AddCustomFormula, RemoveCustomFormula and UpdateCustomFormula, with the
        /// actions "add", "remove" and "update".
        /// </summary>
        public event CustomFormulaSourceChangedEventHandler SourceChanged;

        private void OnSourceChanged(string action)
        {
            // No event is raised when nothing is subscribed.
            if( SourceChanged != null )
            {
                SourceChanged( this, new CustomFormulaSourceChangedEventArgs( action ) );
            }
        }

        #endregion
    }
}
