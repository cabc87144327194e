/*
 * Describes which channel is meant. It is either the predefined channel, shown as the localized
 * mode name in angle brackets, or a custom channel given by a string name. ToString writes the
 * bracketed form or the bare name, and Parse reads either one back, so BindingValue round-trips
 * through the two methods. The name value is registered with the base class for change handling
 * and is re-registered when ReadFrom replaces it. Clone copies the mode and name into a new
 * instance, and Update copies them into an existing one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    class ChannelSpecification : NotifyPropertyChangedImplementation, IChannelSpecification
    {
        #region Construction

        public ChannelSpecification()
        {
            // Starts as Predefined with an empty name.
            m_ChromelType = new ChannelSpecificationType(this, false, false);

            Mode = ChannelSpecificationMode.Predefined;
            m_Name = new StringValue(new TypeString(255, string.Empty, false, false, true));

            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Copy used by Clone: the type and the name are cloned, so the copy's name can change
        /// without affecting this instance.
        /// </summary>
        protected ChannelSpecification(ChannelSpecification other)
        {
            m_ChromelType = other.ChromeleonType.Clone() as IType;

            Mode = other.Mode;
            m_Name = other.Name.Clone() as StringValue;

            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Only the name is a registered child; Mode raises its own PropertyChanged from its
        /// setter.
        /// </summary>
        void SetUpPropertyChangedEvents()
        {
            Add(m_Name, PropertyName);

            HookPropertyChanged();
        }

        void TearDownPropertyChangedEvents()
        {
            UnHookPropertyChanged();

            Clear();
        }


        #endregion

        #region Public API

        public ChannelSpecificationMode Mode
        {
            get
            {
                return m_Mode.Value;
            }

            set
            {
                if (value != m_Mode.Value)
                {
                    m_Mode.Value = value;
                    OnPropertyChanged(PropertyMode);
                }
            }
        }

        [Browsable(false)]
        public IStringValue Name
        {
            get
            {
                return m_Name;
            }
        }

        #endregion // Public API

        #region IValue Members

        /// <summary>
        /// Setting parses the text with the current default format. The bracketed localized
        /// Predefined name selects Predefined, and text without brackets becomes a custom name.
        /// </summary>
        [Bindable(true)]
        public string BindingValue
        {
            get
            {
                return ToString();
            }
            set
            {
                Parse(value, DefaultFormatInfo);
            }
        }

        public IType ChromeleonType
        {
            get
            {
                return m_ChromelType;
            }
        }

        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        public FormatInfo DefaultFormatInfo
        {
            get
            {
                return m_FormatInfo;
            }
            set
            {
                m_FormatInfo = value;
            }
        }

        public void Parse(string text)
        {
            Parse(text, m_FormatInfo);
        }

        public void Parse(string text, FormatInfo formatInfo)
        {
            // Null or empty text resets to Predefined with an empty name.
            if (string.IsNullOrEmpty(text))
            {
                Mode = ChannelSpecificationMode.Predefined;
                m_Name.Value = string.Empty;
            }
            else
            {
                // The pattern has one capture group, so a successful match has two groups: the
                // whole text and the part between the angle brackets.
                Match match = m_ParsePattern.Match(text);

                if (match.Success && match.Groups.Count == 2)
                {
                    string name = match.Groups[1].Value;

                    // Compared against the localized Predefined name, ignoring case under the
                    // current culture; this is the same text that ToString places inside the
                    // brackets, so ToString's output parsed back here restores Predefined.
                    if (string.Equals(name, ChannelSpecificationMode.Predefined.ToLocalizedString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        Mode = ChannelSpecificationMode.Predefined;
                        // In the Predefined case the name is cleared.
                        m_Name.Value = string.Empty;
                    }
                }
                else
                {
                    // Text that is not wrapped in angle brackets is taken as a custom channel
                    // name. The name is parsed first, and only then is the mode switched to
                    // Custom.
                    m_Name.Parse(text);
                    Mode = ChannelSpecificationMode.Custom;
                }
            }
        }

        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
            set
            {
                m_ReadOnly = value;
            }
        }

        public string ToString(FormatInfo formatInfo)
        {
            string mode;

            // Predefined shows as the localized mode name in angle brackets, the form that Parse
            // recognizes; Custom shows the name's own binding text.
            if (Mode == ChannelSpecificationMode.Predefined)
            {
                mode = string.Format("<{0}>", Mode.ToLocalizedString());
            }
            else
            {
                mode = m_Name.BindingValue;
            }

            return mode;
        }

        /// <summary>
        /// Checks against the current Mode, not the mode the text would produce. In Custom mode,
        /// empty text is an error with the empty-channel-name message; otherwise the name value's
        /// own validation decides.
        /// </summary>
        public ParseResult Validate(string text)
        {
            if(Mode == ChannelSpecificationMode.Custom && string.IsNullOrEmpty(text))
            {
                return new ParseResult(ParseError.Other, ProcessingMethodResources.EmptyChannelNameError);
            }

            return (m_Name.Validate(text));
        }

        /// <summary>
        /// Orders by text form, so a predefined channel and a custom one whose name equals the
        /// bracketed text compare as 0. Null and non-IChannelSpecification arguments throw.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            IChannelSpecification channelSpecification = obj as IChannelSpecification;
            
            if (channelSpecification == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIValue, obj.GetType().ToString()));
            }

            return string.Compare(ToString(), channelSpecification.ToString());
        }

        #endregion IValue Members

        #region Object overloads

        public override string ToString()
        {
            return ToString(DefaultFormatInfo);
        }

        #endregion // Object overloads

        private ParseResult TryParse(string text, out object result, FormatInfo formatInfo)
        {
            result = null;

            return ParseResult.Successful;
        }

        #region ICloneable Members

        public object Clone()
        {
            return new ChannelSpecification(this);
        }

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Created on the first call and reused; StringValue is the only child type the serializer
        /// needs here.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();

                m_KnownTypeList.Add(typeof(StringValue));
            }

            return m_KnownTypeList;
        }

        /// <summary>
        /// Replaces the name with the one deserialized under the key Name. The old registration is
        /// unhooked first and the new object registered afterwards.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            TearDownPropertyChangedEvents();

            m_Name = source.ReadKnownObject<StringValue>(PropertyName, true);

            SetUpPropertyChangedEvents();
        }

        /// <summary>
        /// Only the name is written here; Mode and ReadOnly are fields marked CmDataMember.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyName, m_Name);
        }

        #endregion

        #region ISupportUpdate<IChannelSpecification> Members

        /// <summary>
        /// Mode is set before the name text. The name is copied as binding text into the existing
        /// StringValue, so its registration stays in place.
        /// </summary>
        public void Update(IChannelSpecification other)
        {
            Mode = other.Mode;
            Name.BindingValue = other.Name.BindingValue;
        }

        #endregion

        #region ICmExtensibleDataObject

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region IHashable

        /// <summary>
        /// Hashes the mode, the ReadOnly flag and the name, in this order.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteEnum(Mode);
            writer.WriteBool(ReadOnly);
            writer.WriteObject(m_Name);
        }

        #endregion

        #region Data Members

        [CmDataMember(MemberName = "Mode")] private EnumSerializationAdapter<ChannelSpecificationMode> m_Mode = new EnumSerializationAdapter<ChannelSpecificationMode>(ChannelSpecificationMode.Predefined);

        private StringValue m_Name;
        [CmDataMember(MemberName = "ReadOnly")] private bool m_ReadOnly;

        private IType m_ChromelType;
        private FormatInfo m_FormatInfo = new FormatInfo();

        /// <summary>
        /// Anchored at both ends: it matches only when the whole text starts with '&lt;' and ends
        /// with '&gt;', and it captures everything in between, which may be empty.
        /// </summary>
        private Regex m_ParsePattern = new Regex(@"^<(.*)>$");

        private static List<Type> m_KnownTypeList;

        public const string PropertyMode = "Mode";
        public const string PropertyName = "Name";

        #endregion
    }
}
