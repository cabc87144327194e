/*
 * Holds one system suitability test definition: a name, channel, condition, injection and peak
 * specifications, an IRC step with pass and fail actions, an unconditional flag and how
 * incomputable values are interpreted. Child objects are registered in m_PropertyList so their
 * change events are re-raised as nested events under the parent property name. Any code that swaps
 * child references must tear that registry down first and rebuild it afterwards, as the
 * constructors and ReadFrom do. The class also provides cloning, keyed serialization with a legacy
 * FailAction fallback, in-place updates, report output, and two hash layouts chosen by hash method
 * version.
 */
namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Properties;
    using Mivotor.Common;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.DataTypes;

    /// <summary>
    /// KnownTypes names the static GetKnownTypes method below, which lists the concrete child types
    /// the serializer may have to create.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class SystemSuitabilityTest : SimpleItem, ISystemSuitabilityTest, ICloneable
    {
        #region Public Constants
        /// <summary>
        /// These constants are the member keys used in ReadFrom and WriteTo and the names reported
        /// in change notifications. Renaming one means data written under the old key is no longer
        /// found by those reads.
        /// </summary>
        public const string PropertyChannelSpecification = "ChannelSpecification";
        public const string PropertyCondition = "Condition";
        public const string PropertyLegacyFailAction = "LegacyFailAction";     
        public const string PropertyIncomputableInterpretation = "IncomputableInterpretation";
        public const string PropertyInjectionSpecification = "InjectionSpecification";
        public const string PropertyPeakSpecification = "PeakSpecification";
        public const string PropertyIsUnconditional = "IsUnconditional";
        public const string PropertyIRCStep = "IRCStep";
        public const string PropertyPassActions = "PassActions";
        public const string PropertyFailActions = "FailActions";

        // needed for Sst Report
        public const string PropertyName = "Name";
        /// <summary>
        /// The Condition_ constants are keys into the report field collection used by the formatted
        /// WriteTo. The three ending in _LocalizedFormula pair with the LocalizedFormula text
        /// written there.
        /// </summary>
        public const string PropertyCondition_Aggregation = "Condition_Aggregation";
        public const string PropertyCondition_Operator = "Condition_Operator";
        public const string PropertyCondition_CompareValueFormula1 = "Condition_CompareValueFormula1_LocalizedFormula";
        public const string PropertyCondition_CompareValueFormula2 = "Condition_CompareValueFormula2_LocalizedFormula";
        public const string PropertyCondition_TestValueFormula = "Condition_TestValueFormula_LocalizedFormula";
        public const string PropertyCondition_NumberOfDecimalPlaces = "Condition_NumberOfDecimalPlaces";
        #endregion
        #region Constructors
        /// <summary>
        /// Initialize creates default children and a new UniqueID, then subscribes to the
        /// children's change events.
        /// </summary>
        public SystemSuitabilityTest()
        {
            Initialize();
        }

        /// <summary>
        /// Chains to the default constructor so m_Name already exists when its Value is assigned;
        /// without the chain m_Name would be null here.
        /// </summary>
        public SystemSuitabilityTest(string name) : this() 
        { 
            m_Name.Value = name;
        }

        /// <summary>
        /// Hands the identity values to the base class, then builds the same default children as
        /// the public constructors.
        /// </summary>
        internal SystemSuitabilityTest(Guid id, Guid copiedId, int relativeId)
          : base(id, copiedId, relativeId)
        {
            Initialize();
        }
        #endregion

        #region CtorHelpers
        /// <summary>
        /// Each entry pairs a child object with the parent property name it is reported under.
        /// OnInnerPropertyChanged searches this list to turn a child event into a named parent
        /// event. The list is initialized at its declaration, so it exists before any constructor
        /// body runs.
        /// </summary>
        private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

        /// <summary>
        /// Copy constructor behind Clone. The base gets a fresh Guid but keeps the source's
        /// CopiedId and RelativeId, and each child is copied through its own Clone method.
        /// </summary>
        internal SystemSuitabilityTest(SystemSuitabilityTest other)
            : base(Guid.NewGuid(), other.CopiedId, other.RelativeId)
        {
            m_ChannelSpecification = other.ChannelSpecification.Clone() as IChannelSpecification;
            m_Condition = other.Condition.Clone() as ITestCondition;
            // This goes through the setter, so a value other than the adapter's initial Imputation
            // raises PropertyChanged while the object is still being constructed.
            IncomputableInterpretation = other.IncomputableInterpretation;
            m_InjectionSpecification = other.InjectionSpecification.Clone() as IInjectionSpecification;
            m_PeakSpecification = other.PeakSpecification.Clone() as IPeakSpecification;
            m_IsUnconditional = other.m_IsUnconditional;
            m_IRCStep = other.IRCStep.Clone() as IRCStep;
            m_Name = other.Name.Clone() as StringValue;
            
            // This must come after every child field is assigned, because each helper captures the
            // child reference it is given at that moment.
            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Only object-valued children are registered here. IncomputableInterpretation raises its
        /// own notification from its setter, and IsUnconditional raises none at all.
        /// </summary>
        private void SetUpPropertyChangedEvents()
        {
            m_PropertyList.Add(new NotifyPropertyHelper(m_ChannelSpecification, PropertyChannelSpecification));
            m_PropertyList.Add(new NotifyPropertyHelper(m_Condition, PropertyCondition));
            m_PropertyList.Add(new NotifyPropertyHelper(m_InjectionSpecification, PropertyInjectionSpecification));
            m_PropertyList.Add(new NotifyPropertyHelper(m_PeakSpecification, PropertyPeakSpecification));
            m_PropertyList.Add(new NotifyPropertyHelper(m_IRCStep, PropertyIRCStep));

            m_PropertyList.Add(new NotifyPropertyHelper(m_Name, PropertyName));

            foreach (var item in m_PropertyList)
            {
                item.Property.PropertyChanged += OnInnerPropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from the current children and empties the registry. Call it before
        /// replacing child references; otherwise the old children keep invoking this handler, and a
        /// later SetUp adds a second entry for every property.
        /// </summary>
        private void TearDownPropertyChangedEvents()
        {
            foreach (var item in m_PropertyList)
            {
                item.Property.PropertyChanged -= OnInnerPropertyChanged;
            }
            m_PropertyList.Clear();
        }

        /// <summary>
        /// Resets every field to its defaults: interpretation Imputation, not unconditional, new
        /// empty specifications, a new IRC step and an empty name. It subscribes to the children
        /// last, once they all exist.
        /// </summary>
        private void Initialize()
        {
            m_UniqueID = Guid.NewGuid();
            m_ChannelSpecification = new ChannelSpecification();
            m_Condition = new TestCondition();
            IncomputableInterpretation = IncomputableInterpretation.Imputation;
            m_InjectionSpecification = new InjectionSpecification();
            m_PeakSpecification = new PeakSpecification();
            m_IsUnconditional = false;
            m_IRCStep = new IRCStep();

            m_Name = new StringValue(new TypeString(255, string.Empty, false, false, true));
            SetUpPropertyChangedEvents();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Created afresh in Initialize and never written by WriteTo, so an object read through
        /// ReadFrom keeps the ID it got when it was constructed.
        /// </summary>
        private Guid m_UniqueID;
        public Guid UniqueID { get { return m_UniqueID; } }

        /// <summary>
        /// Getter only: the reference changes only in the constructors and ReadFrom. Callers change
        /// its content in place, for example through Update.
        /// </summary>
        private IChannelSpecification m_ChannelSpecification;
        [GlobalizedProperty(DisplayNameId = "SST_ChannelSpecification_DisplayName",
            DescriptionId = "SST_ChannelSpecification_Description",
            ShortNameId = "SST_ChannelSpecification_ShortName")]
        [BindingImplementationType(typeof(ChannelSpecification))]
        public IChannelSpecification ChannelSpecification
        {
            get { return m_ChannelSpecification; }
        }

        private ITestCondition m_Condition;
        [GlobalizedProperty(DisplayNameId = "SST_Condition_DisplayName",
            DescriptionId = "SST_Condition_Description",
            ShortNameId = "SST_Condition_ShortName")]
        [BindingImplementationType(typeof(TestCondition))]
        [Bindable(true)]
        public ITestCondition Condition
        {
            get { return m_Condition; }
        }
        /// <summary>
        /// Derived from the IRC step rather than stored. It is Abort when any AbortAction is among
        /// IRCStep.FailActions and Continue otherwise, so fail actions of [Log, Abort] give Abort
        /// and an empty list gives Continue.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "SST_FailAction_DisplayName",
            DescriptionId = "SST_FailAction_Description",
            ShortNameId = "SST_FailAction_ShortName")]
        public FailAction LegacyFailAction
        {
            get { return IRCStep.FailActions.OfType<AbortAction>().Any() ? FailAction.Abort : FailAction.Continue; }
        }

        /// <summary>
        /// The CmDataMember attribute marks this adapter for serialization under that member name;
        /// ReadFrom and WriteTo do not handle it themselves.
        /// </summary>
        [CmDataMember(MemberName = "IncomputableInterpretation")]
        private readonly EnumSerializationAdapter<IncomputableInterpretation> m_IncomputableInterpretation =
            new EnumSerializationAdapter<IncomputableInterpretation>(IncomputableInterpretation.Imputation);

        [GlobalizedProperty(DisplayNameId = "SST_IncomputableInterpretation_DisplayName",
            DescriptionId = "SST_IncomputableInterpretation_Description",
            ShortNameId = "SST_IncomputableInterpretation_ShortName")]
        [Bindable(true)]
        public IncomputableInterpretation IncomputableInterpretation
        {
            get { return m_IncomputableInterpretation.Value; }
            // Notifies only on a real change, so assigning the current value, as Update may do,
            // raises no event.
            set
            {
                if (value != m_IncomputableInterpretation.Value)
                {
                    m_IncomputableInterpretation.Value = value;
                    OnPropertyChanged(PropertyIncomputableInterpretation);
                }
            }
        }


        private IInjectionSpecification m_InjectionSpecification;
        [GlobalizedProperty(DisplayNameId = "SST_InjectionSpecification_DisplayName",
            DescriptionId = "SST_InjectionSpecification_Description",
            ShortNameId = "SST_InjectionSpecification_ShortName")]
        [BindingImplementationType(typeof(InjectionSpecification))]
        public IInjectionSpecification InjectionSpecification
        {
            get { return m_InjectionSpecification; }
        }
        
        private StringValue m_Name;
        [GlobalizedProperty(DisplayNameId = "SST_Name_DisplayName",
            DescriptionId = "SST_Name_Description",
            ShortNameId = "SST_Name_ShortName")]
        [BindingImplementationType(typeof(StringValue))]
        public StringValue Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private IPeakSpecification m_PeakSpecification;
        [GlobalizedProperty(DisplayNameId = "SST_PeakSpecification_DisplayName",
            DescriptionId = "SST_PeakSpecification_Description",
            ShortNameId = "SST_PeakSpecification_ShortName")]
        [BindingImplementationType(typeof(PeakSpecification))]
        public IPeakSpecification PeakSpecification
        {
            get { return m_PeakSpecification; }
        }

        /// <summary>
        /// A plain field: setting it raises no change notification, and it is not in
        /// m_PropertyList.
        /// </summary>
        private bool m_IsUnconditional;
        public bool IsUnconditional
        {
            get { return m_IsUnconditional; }
            set { m_IsUnconditional = value; }
        }

        private IRCStep m_IRCStep;
        [BindingImplementationType(typeof(IRCStep))]
        [GlobalizedProperty(DisplayNameId = "SST_IRCStep_DisplayName",
            DescriptionId = "SST_IRCStep_Description",
            ShortNameId = "SST_IRCStep_ShortName")]
        [Bindable(true)]
        public IRCStep IRCStep
        {
            get { return m_IRCStep; }
        }

        /// <summary>
        /// Computed on every read from IRCStep.PassActions.ToString(). The result is a new
        /// StringValue each time, so editing it does not change the IRC step.
        /// </summary>
        [Bindable(true)]
        [BindingImplementationType(typeof(StringValue))]
        [GlobalizedProperty(DisplayNameId = "SST_PassActions_DisplayName",
            DescriptionId = "SST_PassActions_Description",
            ShortNameId = "SST_PassActions_ShortName")]
        public StringValue PassActions
        {
            get { return new StringValue(new TypeString(100, m_IRCStep.PassActions.ToString())); }
        }

        /// <summary>
        /// Built the same way as PassActions, from IRCStep.FailActions.
        /// </summary>
        [Bindable(true)]
        [BindingImplementationType(typeof(StringValue))]
        [GlobalizedProperty(DisplayNameId = "SST_FailActions_DisplayName",
            DescriptionId = "SST_FailActions_Description",
            ShortNameId = "SST_FailActions_ShortName")]
        public StringValue FailActions
        {
            get { return new StringValue(new TypeString(100, m_IRCStep.FailActions.ToString())); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the name text, so lists and debug views show the test's name.
        /// </summary>
        public override string ToString() { return Name.ToString(); }

        /// <summary>
        /// Wraps the inner sender and its arguments, so listeners see both the parent property name
        /// and the child change that caused it.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName, object innerSender, PropertyChangedEventArgs innerArgs)
        {
            OnPropertyChanged(new NestedPropertyChangedEventArgs(propertyName, innerSender, innerArgs));
        }
        
        /// <summary>
        /// Helper method that attempts to redispatch nested property changed events with 
        /// the correct parent property name (e.g. Object.Child.PropertyName)
        /// </summary>
        void OnInnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The lookup uses reference identity, so two children that compare equal still report
            // under their own names. Senders that are not in the list, such as children detached
            // by TearDown, are ignored.
            var notifyingSender = sender as INotifyPropertyChanged;
            if (notifyingSender != null)
            {
                var helper = m_PropertyList.FirstOrDefault(h => ReferenceEquals(h.Property, notifyingSender));
                if (helper != null)
                {
                    OnPropertyChanged(helper.PropertyName, sender, e);
                }
            }
        }
        #endregion
        #region Cloning
        /// <summary>
        /// Delegates to the copy constructor, which copies each child through its own Clone and
        /// registers change handlers for the copy.
        /// </summary>
        public object Clone() { return new SystemSuitabilityTest(this); }
        #endregion
        #region Serialization
        /// <summary>
        /// Filled on the first call to GetKnownTypes and returned unchanged afterwards; it holds
        /// six types, one per concrete child type.
        /// </summary>
        private static List<Type> m_KnownTypeList;
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(ChannelSpecification));
                m_KnownTypeList.Add(typeof(TestCondition));
                m_KnownTypeList.Add(typeof(InjectionSpecification));
                m_KnownTypeList.Add(typeof(PeakSpecification));
                m_KnownTypeList.Add(typeof(IRCStep));
                m_KnownTypeList.Add(typeof(StringValue));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// The order matters: base data first, then detach handlers from the current children,
        /// replace them with the stored ones, and re-attach at the end so notifications follow the
        /// new objects.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            TearDownPropertyChangedEvents();
            m_ChannelSpecification = source.ReadKnownObject<ChannelSpecification>(PropertyChannelSpecification, true);
            m_Condition = source.ReadKnownObject<TestCondition>(PropertyCondition, true);
            m_InjectionSpecification = source.ReadKnownObject<InjectionSpecification>(PropertyInjectionSpecification, true);
            m_PeakSpecification = source.ReadKnownObject<PeakSpecification>(PropertyPeakSpecification, true);
            source.ReadBoolean(PropertyIsUnconditional, out m_IsUnconditional, false);
            // ReadObject reports whether an IRCStep entry was present; data without one takes the
            // legacy branch below.
            var irc = source.ReadObject<IRCStep>(PropertyIRCStep, m_IRCStep, false, out m_IRCStep);
            if (!irc)
            {
                //Legacy case
                var failAction = source.ReadKnownObject<EnumSerializationAdapter<FailAction>>("FailAction", false);
                if (failAction != null && failAction.Value == FailAction.Abort)
                {
                    m_IRCStep.FailActions.Clear();
                    m_IRCStep.FailActions.Add(new AbortAction());
                }
            }
            
            m_Name = source.ReadKnownObject<StringValue>(PropertyName, true);
            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Writes the same keys that ReadFrom reads. No legacy FailAction entry is written, so data
        /// written here is read through the IRCStep branch.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteObject(PropertyChannelSpecification, m_ChannelSpecification);
            target.WriteObject(PropertyCondition, m_Condition);
            target.WriteObject(PropertyInjectionSpecification, m_InjectionSpecification);
            target.WriteObject(PropertyPeakSpecification, m_PeakSpecification);
            target.WriteBoolean(PropertyIsUnconditional, m_IsUnconditional);
            target.WriteObject(PropertyIRCStep, m_IRCStep);

            target.WriteObject(PropertyName, m_Name);
        }
        #endregion

        #region ISupportUpdate<ISystemSuitabilityTest>
        // Update all properties
        public void Update(ISystemSuitabilityTest other)
        {
            ChannelSpecification.Update(other.ChannelSpecification);
            Condition.Update(other.Condition);
            IncomputableInterpretation = other.IncomputableInterpretation;
            InjectionSpecification.Update(other.InjectionSpecification);

            // The Name is copied through BindingValue so that the subscribed StringValue instance
            // is kept rather than replaced.
            Name.BindingValue = other.Name.BindingValue;

            PeakSpecification.Update(other.PeakSpecification);
            IRCStep.Update(((SystemSuitabilityTest)other).IRCStep);
            m_IsUnconditional = ((SystemSuitabilityTest)other).IsUnconditional;
        }
        #endregion

        #region ISupportFormat Members
        /// <summary>
        /// Report output. Labels come from the short names in
        /// SystemSuitabilityTestList.DefaultFieldCollection, looked up by the constants above, so
        /// every key used here must exist in that collection. The two error actions use resource
        /// strings directly as labels, and the action lists are written as objects rather than
        /// text.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            var fieldCollection = SystemSuitabilityTestList.DefaultFieldCollection;
            //Name
            target.WriteProperty(fieldCollection[PropertyName].ShortName, Name.ToString());
            //ChannelSpecification
            target.WriteProperty(fieldCollection[PropertyChannelSpecification].ShortName, ChannelSpecification.ToString());
            //IncomputableInterpretation
            target.WriteProperty(fieldCollection[PropertyIncomputableInterpretation].ShortName, IncomputableInterpretation.ToLocalizedString());
            //Condition
            target.WriteProperty(fieldCollection[PropertyCondition_Aggregation].ShortName, Condition.Aggregation.ToString());
            target.WriteProperty(fieldCollection[PropertyCondition_Operator].ShortName, Condition.Operator.ToLocalizedString());
            target.WriteProperty(fieldCollection[PropertyCondition_CompareValueFormula1].ShortName, Condition.CompareValueFormula1.LocalizedFormula);
            target.WriteProperty(fieldCollection[PropertyCondition_CompareValueFormula2].ShortName, Condition.CompareValueFormula2.LocalizedFormula);
            //PeakSpecification
            target.WriteProperty(fieldCollection[PropertyPeakSpecification].ShortName, PeakSpecification.ToString());
            //InjectionSpecification
            target.WriteProperty(fieldCollection[PropertyInjectionSpecification].ShortName, InjectionSpecification.ToString());
            //TestValueFormula
            target.WriteProperty(fieldCollection[PropertyCondition_TestValueFormula].ShortName, Condition.TestValueFormula.LocalizedFormula);
            //NumberOfDecimalPlaces
            target.WriteProperty(fieldCollection[PropertyCondition_NumberOfDecimalPlaces].ShortName, Condition.NumberOfDecimalPlaces.ToString());
            //ErrorActionPass
            target.WriteProperty(ProcessingMethodResources.IRC_PassErrorAction, IRCStep.ErrorActionPass.ToLocalizedString());
            //ErrorActionFail
            target.WriteProperty(ProcessingMethodResources.IRC_FailErrorAction, IRCStep.ErrorActionFail.ToLocalizedString());
            //PassActions
            target.WriteObject(fieldCollection[PropertyPassActions].ShortName, IRCStep.PassActions);
            //FailActions
            target.WriteObject(fieldCollection[PropertyFailActions].ShortName, IRCStep.FailActions);
        }
        #endregion
        #region IHashable Members
        /// <summary>
        /// When creating a hash, writes the full layout including the IRC step and records that at
        /// least MethodWithVisibleIrc is needed. When verifying a hash made by an older method, it
        /// reproduces that method's layout through AddTo71Hash so the stored value can still match.
        /// </summary>
        public override void AddToHash(IHashWriter writer)
        {
            if (writer.IsVerifying)
            {
                // Relies on the ordering of the ItemHashMethod values: every method below
                // MethodWithVisibleIrc uses the older layout.
                if (writer.Method < ItemHashMethod.MethodWithVisibleIrc)
                {
                    AddTo71Hash(writer);
                    return;
                }
            }

            base.AddToHash(writer);
            writer.WriteString(m_Name.UncheckedValue);
            writer.WriteEnum(IncomputableInterpretation);
            writer.WriteObject(ChannelSpecification);
            writer.WriteObject(Condition);
            writer.WriteObject(InjectionSpecification);
            writer.WriteObject(PeakSpecification);
            writer.WriteObject(IRCStep);

            // Only a newly created hash records the minimum method; verification must not raise
            // the requirement.
            if (!writer.IsVerifying)
            {
                writer.NeedAtLeast(ItemHashMethod.MethodWithVisibleIrc);
            }
        }

        /// <summary>
        /// The older layout writes LegacyFailAction where the full layout writes the IRC step,
        /// placed between the name and the interpretation. The order of writes must stay exactly as
        /// it is or older hashes stop verifying. For example, an IRC step whose fail actions
        /// include an AbortAction is hashed as Abort.
        /// </summary>
        private void AddTo71Hash(Chromeleon.Common.IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteString(m_Name.UncheckedValue);
            writer.WriteEnum(LegacyFailAction);
            writer.WriteEnum(IncomputableInterpretation);
            writer.WriteObject(ChannelSpecification);
            writer.WriteObject(Condition);
            writer.WriteObject(InjectionSpecification);
            writer.WriteObject(PeakSpecification);
        }

        #endregion
    }
}
