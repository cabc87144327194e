using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Class to contain all serialized sequence definition data
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class SequenceDefinitionExtensibleData : ExtensibleItemData, ICmSerializable, INotifyPropertyChanged
    {
        [CmDataMember(MemberName="NotificationSettings")]
        public NotificationSettings NotificationSettings{ get; set; }

        #region Persisted Data Members

        /// <summary>
        /// SingleInjection and the formula list have no CmDataMember attribute. They are saved only
        /// through ReadFrom and WriteTo, while the attributed fields below are saved by the
        /// attribute.
        /// </summary>
        private const string PropertySingleInjection = "SingleInjection";
        private SingleInjection m_SingleInjection;

        private const string PropertyEnableSmartStartup = "EnableSmartStartup";
        [CmDataMember]
        private bool m_EnableSmartStartup;

        private const string PropertyUseDefaultDataVault = "UseDefaultDataVault";
        [CmDataMember]
        private bool m_UseDefaultDataVault;

        private const string PropertyCustomFormulasList = "CustomFormulasList";
        private BindingList<CustomFormula> m_CustomFormulas;

        private const string PropertySaveLinkToPreferredReportDefinition = "SaveLinkToPreferredReportDefinition";
        [CmDataMember]
        private bool m_SaveLinkToPreferredReportDefinition;

        private const string PropertySaveLinkToPreferredDataPresentationLayout = "SaveLinkToPreferredDataPresentationLayout";
        [CmDataMember]
        private bool m_SaveLinkToPreferredDataPresentationLayout;
        #endregion

        #region Constructor

        public SequenceDefinitionExtensibleData()
        {
            // Instantiate persisted properties
            m_SingleInjection = new SingleInjection();
            m_CustomFormulas = new BindingList<CustomFormula>();

            // Subscribe events
            SubscribeEvents();
        }

        internal SequenceDefinitionExtensibleData(SequenceDefinitionExtensibleData other)
            : base(other)
        {
            // copy all persisted properties
            m_SingleInjection = new SingleInjection(other.SingleInjection);
            m_CustomFormulas = new BindingList<CustomFormula>();
            m_EnableSmartStartup = other.EnableSmartStartup;
            m_UseDefaultDataVault = other.UseDefaultDataVault;
            m_SaveLinkToPreferredReportDefinition = other.SaveLinkToPreferredReportDefinition;
            m_SaveLinkToPreferredDataPresentationLayout = other.SaveLinkToPreferredDataPresentationLayout;

            // Copy formulas from the other to this
            CustomFormulas = CopyCustomFormulas(other.CustomFormulas);
            NotificationSettings = other.NotificationSettings;

            // Subscribe events
            SubscribeEvents();
        }

        /// <summary>
        /// This is a copy through the copy constructor, with a new SingleInjection and new formula
        /// items, not a shared reference to this instance's data.
        /// </summary>
        public override object Clone()
        {
            return new SequenceDefinitionExtensibleData(this);
        }

        #endregion

        #region Event subscriptions
        private void SubscribeEvents()
        {
            SingleInjection.PropertyChanged += OnSingleInjectionPropertyChanged;
            CustomFormulas.ListChanged += OnCustomFormulasListChanged;
        }

        private void UnsubscribeEvents()
        {
            SingleInjection.PropertyChanged -= OnSingleInjectionPropertyChanged;
            CustomFormulas.ListChanged -= OnCustomFormulasListChanged;
        }

        /// <summary>
        /// Never returns null. A null input gives an empty list, and otherwise there is one new
        /// CustomFormula per source item, in the same order.
        /// </summary>
        internal BindingList<CustomFormula> CopyCustomFormulas(IEnumerable<CustomFormula> other)
        {
            // in the case of null, return an empty binding list
            BindingList<CustomFormula> otherFormulas = new BindingList<CustomFormula>();
            if (other == null) return otherFormulas;

            foreach (var formula in other)
            {
                var newFormula = new CustomFormula(formula);
                otherFormulas.Add(newFormula);
            }

            return otherFormulas;
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Any change inside SingleInjection is reported under the single name "SingleInjection",
        /// whatever inner property changed.
        /// </summary>
        private void OnSingleInjectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // notify whenever something changes in any of the single injection elements.
            // This is necessary because we don't want to make the UI code subscribe events to each
            // element in a collection.
            NotifyPropertyChanged(PropertySingleInjection);
        }

        private void OnCustomFormulasListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            // notify whenever something changes in the list of custom formulas
            // This is necessary because we don't want to make the UI code subscribe events to each
            // element in a collection.
            NotifyPropertyChanged(PropertyCustomFormulasList);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the object that contains all the single injection properties
        /// <para><c>NOTE</c>: This class implements <see cref="INotifyPropertyChanged"/>. You must subscribe
        /// to this class's PropertyChanged event to get notification of changes to properties in the single injection.
        /// If you, at runtime, change something in the returned <see cref="ISingleInjection"/> instance then your changes
        /// will be lost.</para>
        /// </summary>
        public ISingleInjection SingleInjection
        {
            get
            {
                return m_SingleInjection;
            }
        }

        public bool EnableSmartStartup
        {
            get { return m_EnableSmartStartup; }
            set
            {
                // The event is raised only on a real change. Setting the same value is silent, and
                // the other flag setters follow the same rule.
                if (value != m_EnableSmartStartup)
                {
                    m_EnableSmartStartup = value;
                    NotifyPropertyChanged(PropertyEnableSmartStartup);
                }
            }
        }

        public bool UseDefaultDataVault
        {
            get { return m_UseDefaultDataVault; }
            set
            {
                if (value != m_UseDefaultDataVault)
                {
                    m_UseDefaultDataVault = value;
                    NotifyPropertyChanged(PropertyUseDefaultDataVault);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the list of custom formulas associated with this sequence.
        /// <para><c>NOTE</c>: This class implements <see cref="INotifyPropertyChanged"/>. You must subscribe
        /// to this class's PropertyChanged event to get notification of changes to the list of formulas in 
        /// this sequence. This property returns the binding list stored within this class. This means callers
        /// do not need to assign the return binding list back in order for changes to the list to be persisted.
        /// HOWEVER, if the caller assigns a new binding list to this property, PropertyChanged event is raised. 
        /// If the caller changing something in the returned <see cref="BindingList{CustomFormula}"/> instance 
        /// without subscribing to this class's PropertyChanged event, then your changes will be lost.</para>
        /// </summary>
        public BindingList<CustomFormula> CustomFormulas
        {
            get { return m_CustomFormulas; }
            set
            {
                // This compares references, so assigning the instance already held raises no event
                // and keeps the current subscription.
                if (m_CustomFormulas != value)
                {
                    // The handler moves from the old list to the new one, so edits to a list that
                    // was replaced no longer raise CustomFormulasList.
                    if (m_CustomFormulas != null)
                    {
                        CustomFormulas.ListChanged -= OnCustomFormulasListChanged;
                    }

                    m_CustomFormulas = value;

                    if (m_CustomFormulas != null)
                    {
                        CustomFormulas.ListChanged += OnCustomFormulasListChanged;
                    }

                    // raise the PropertyChange event to notify others that we're replacing the whole list. This is necessary
                    // because we're no longer raising events caused by other list events.
                    NotifyPropertyChanged(PropertyCustomFormulasList);
                }
            }
        }

        public bool SaveLinkToPreferredReportDefinition
        {
            get { return m_SaveLinkToPreferredReportDefinition; }
            set
            {
                if (value != m_SaveLinkToPreferredReportDefinition)
                {
                    m_SaveLinkToPreferredReportDefinition = value;
                    NotifyPropertyChanged(PropertySaveLinkToPreferredReportDefinition);
                }
            }
        }

        public bool SaveLinkToPreferredDataPresentationLayout
        {
            get { return m_SaveLinkToPreferredDataPresentationLayout; }
            set
            {
                if (value != m_SaveLinkToPreferredDataPresentationLayout)
                {
                    m_SaveLinkToPreferredDataPresentationLayout = value;
                    NotifyPropertyChanged(PropertySaveLinkToPreferredDataPresentationLayout);
                }
            }
        }

        #endregion

        #region De/serialization
        //Need to ensure that any new persisted data is added to the KnownTypes below. 
        private static List<Type> s_KnownTypeList = null;
        /// <summary>
        /// The CmDataContract attribute names this method by string, so a rename must also change
        /// "GetKnownTypes" there. The list is built on first call and reused after that.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(SingleInjection),
                    typeof(CustomFormula),
                    typeof(NotificationSettings)
                };
            }

            return s_KnownTypeList;
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // unsubscribe events to prevent event code from running while we're updating the persisted data.
            UnsubscribeEvents();
            
            //read single injection data
            var singleInjection = source.ReadKnownObject<SingleInjection>(PropertySingleInjection, false) ?? new SingleInjection();
            // The old instance's handler was removed by UnsubscribeEvents, and SubscribeEvents
            // below attaches it to this new instance.
            m_SingleInjection = singleInjection;

            //read custom formula list
            List<CustomFormula> customFormulas = source.ReadKnownObject<List<CustomFormula>>("CustomFormulas", false);
            // This goes through the setter, so listeners always get a CustomFormulasList change
            // here, because a new list never equals the old one. SingleInjection above is assigned
            // to the field directly and raises nothing.
            CustomFormulas = (customFormulas == null) ? new BindingList<CustomFormula>() : new BindingList<CustomFormula>(customFormulas);

            //re-subscribe events
            SubscribeEvents();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Write the serializable properties to the given target.
            target.WriteObject(PropertySingleInjection, SingleInjection);

            // An empty list is not written at all. On reading, the missing key gives null, which
            // becomes an empty list, so empty still comes back as empty.
            if (CustomFormulas.Any())
            {
                target.WriteObject("CustomFormulas", CustomFormulas.ToList());
            }
        }



        #endregion
        
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #endregion
    }
}
