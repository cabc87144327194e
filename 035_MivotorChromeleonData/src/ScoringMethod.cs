/*
 * Holds a scoring method's type, its Required flag and an ordered parameter list, and reports
 * changes through PropertyChanged. Every constructor chains to the parameterless one, which hooks
 * the parameter list so that any list change is raised as a nested change of ScoringParameters.
 * CopyParameters refills the list with list events muted, then issues one reset, so a refill
 * yields a single notification instead of one per item. ScoringType is fixed at construction;
 * UpdateFrom changes only Required and the parameters. Serialized data, the formatted report and
 * the hash are all built from the Required flag and the parameter list.
 */
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a scoring method.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class ScoringMethod : IScoringMethod, INotifyPropertyChanged, ICmSerializable, ICmExtensibleDataObject, IHashable, ICmFormattedSerializable
    {
        /// <summary>
        /// Construct a default scoring method with the given type and parameters.
        /// </summary>
        /// <param name="scoringType">The type of the scoring method.</param>
        /// <param name="parameters">An optional list of parameters.</param>
        /// <param name="required">Flag if the method is required.</param>
        public ScoringMethod(ScoringType scoringType, IEnumerable<IValue> parameters, bool required)
            : this()
        {
            m_ScoringType = scoringType;
            // Parameters are cloned, so later edits to the caller's values do not reach this
            // method; a null sequence leaves the list empty.
            if (parameters != null)
                CopyParameters(parameters, clone: true);
            m_Required = required;
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        internal ScoringMethod(IScoringMethod other)
            : this()
        {
            // Required and the type are copied as they are, while the parameters are copied as
            // clones.
            m_Required = other.Required;
            m_ScoringType = other.ScoringType;
            if (other.Parameters != null)
                CopyParameters(other.Parameters, clone: true);
        }

        /// <summary>
        /// Gives code in this assembly the live list, so edits through it raise the same nested
        /// change events as any other list change.
        /// </summary>
        internal BindingList<IValue> ParameterList
        {
            get { return m_Parameters; }
        }

        readonly BindingList<IValue> m_Parameters = new BindingList<IValue>();
        public ScoringMethod()
        {
            // Because every constructor chains here first, the handler is already attached when
            // their parameter copies run.
            m_Parameters.ListChanged += OnParametersListChanged;
        }
        internal void UpdateFrom(IScoringMethod method)
        {
            // Assigning through the property raises a Required change only if the flag actually
            // differs.
            Required = method.Required;
            // The current parameters are replaced by clones of the given ones, while the scoring
            // type keeps its constructed value.
            CopyParameters(method.Parameters, clone: true);
        }

        private void OnParametersListChanged(object sender, ListChangedEventArgs e)
        {
            // The list and its ListChangedEventArgs travel inside the event args under the name
            // ScoringParameters, so listeners can see which list change occurred.
            var args = new NestedPropertyChangedEventArgs(PropertyScoringParameters, sender, e);
            NotifyPropertyChanged(args);
        }

        private void CopyParameters(IEnumerable<IValue> parameters, bool clone = true)
        {
            try
            {
                m_Parameters.RaiseListChangedEvents = false;
                m_Parameters.Clear();
                foreach (var param in parameters)
                {
                    // When cloning, a parameter that is not ICloneable, or whose clone is not an
                    // IValue, is skipped; for example, three inputs of which one cannot be cloned
                    // leave two parameters.
                    if (clone)
                    {
                        ICloneable cloneable = param as ICloneable;
                        if (cloneable != null)
                        {
                            IValue param2 = cloneable.Clone() as IValue;
                            if (param2 != null)
                                m_Parameters.Add(param2);
                        }
                    }
                    else
                    {
                        m_Parameters.Add(param);
                    }
                }
            }
            finally
            {
                // The finally block turns events back on even if enumeration throws, and
                // ResetBindings raises one Reset change so listeners reload the whole list once.
                m_Parameters.RaiseListChangedEvents = true;
                m_Parameters.ResetBindings();
            }
        }

        /// <summary>
        /// Flag it method is required to score.
        /// </summary>
        public bool Required
        {
            get { return m_Required; }
            set
            {
                // Assigning the current value raises no event.
                if (m_Required != value)
                {
                    m_Required = value;
                    NotifyPropertyChanged(PropertyRequired);
                }
            }
        }
        /// <summary>
        /// The type of the scoring method.
        /// </summary>
        public ScoringType ScoringType
        {
            get { return m_ScoringType; }
        }

        /// <summary>
        /// An optional, type specific list of parameters.
        /// </summary>
        public IEnumerable<IValue> Parameters
        {
            get { return m_Parameters; }
        }


        /// <summary>
        /// Required is written under the name "Required" by its data-member attribute, while
        /// WriteTo below writes only the parameters.
        /// </summary>
        [CmDataMember(MemberName = PropertyRequired)]
        private bool m_Required;
        private readonly ScoringType m_ScoringType;

        #region CmSerialization

        public const string PropertyRequired = "Required";
        public const string PropertyScoringType = "ScoringType";
        public const string PropertyScoringParameters = "ScoringParameters";

        static List<Type> s_KnownTypeList;
        /// <summary>
        /// Filled once on first call; NumericValue and StringValue are the concrete parameter types
        /// named for reading the parameter list back.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();
                s_KnownTypeList.Add(typeof(NumericValue));
                s_KnownTypeList.Add(typeof(StringValue));
            }
            return s_KnownTypeList;
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // required is false, so data without this entry leaves the current parameters
            // untouched.
            System.Collections.Generic.List<IValue> parameters = source.ReadKnownObject<List<IValue>>(PropertyScoringParameters, required: false);
            if (parameters != null)
                CopyParameters(parameters, clone: false);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // The list is copied into a List<IValue>, the same type that ReadFrom asks for when
            // reading it back.
            target.WriteObject(PropertyScoringParameters, m_Parameters.ToList());
        }

        #endregion
        #region Inolve

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(ProcessingMethodResources.ScoringMethod_Required_Description, Required);
            // Parameters are numbered from 1: with two parameters, the labels end in " 1" and "
            // 2", and each is followed by that parameter's binding text.
            for (int i = 0; i < m_Parameters.Count; ++i)
            {
                string suffix = " " + (i + 1).ToString();
                target.WriteProperty(ProcessingMethodResources.ScoringMethod_Parameter_DisplayName + suffix, m_Parameters[i].BindingValue);
            }
        }
        #endregion

        #region ExtensionStore
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion

        #region IHashable
        /// <summary>
        /// Add member data to the hash.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            // The flag is hashed first and then the parameters in list order, so reordering the
            // parameters changes the hash.
            writer.WriteBool(Required);
            foreach (IValue param in m_Parameters)
            {
                // Parameters that can hash themselves add their own data; any other parameter adds
                // only its binding text.
                IHashable h = param as IHashable;
                if (h != null)
                    writer.WriteObject(h);
                else
                    writer.WriteString(param.BindingValue);
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            // Taking a local copy of the delegate means a subscriber removed between the null test
            // and the call cannot turn the call into a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
