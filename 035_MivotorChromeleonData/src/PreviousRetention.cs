/*
 * Holds a previous-retention setting and converts it to and from localized display text: an on/off
 * flag, a mode (all injections or standards only), and an option (last value, global average, or
 * average over a numeric count of injections). Text reaches the object through Parse or the
 * BindingValue setter. Both go through TryParse, which builds a separate instance that
 * IUpdatableObject.Update then copies in, raising a single BindingValue notification. Between
 * BeginEdit and EndEdit, every property read and write is redirected to a backup copy, and EndEdit
 * copies that backup back. The numeric count takes its type from the field collection of the
 * parent's parent list, and that type is applied again when the parent changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [DataContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public class PreviousRetention : IPreviousRetention, IValue, INotifyPropertyChanged, IComparable, IEditableObject, IUpdatableObject, ICmSerializable, IHashable
    {
        /// <summary>
        /// Localized texts read from resources. ToString writes them and TryParse matches them, so
        /// the formatted form of a value can be parsed back.
        /// </summary>
        private readonly string UsePreviousRetention = CellValueResources.PreviousRetention_UsePreviousRetention;
        private readonly string NotUsePreviousRetention = CellValueResources.PreviousRetention_NotUsePreviousRetention;

        private readonly string AllInjections = CellValueResources.PreviousRetention_AllInjections;
        private readonly string StandardsOnly = CellValueResources.PreviousRetention_StandardsOnly;
        private readonly string LastValue = CellValueResources.PreviousRetention_LastValue;
        private readonly string GlobalAverage = CellValueResources.PreviousRetention_GlobalAverage;
        private readonly string AverageValue = CellValueResources.PreviousRetention_AverageValue;

        /// <summary>
        /// Property names used in change notifications. PropertyBindingValue is also the name
        /// filtered by m_FireNotifyBindingValueChangedEvent, and
        /// PropertyNumberOfInjectionsForAverageValue is the key used by ReadFrom and WriteTo.
        /// </summary>
        public const string PropertyNumberOfInjectionsForAverageValue = "NumberOfInjectionsForAverageValue";
        public const string PropertyOption = "Option";
        public const string PropertyMode = "Mode";
        public const string PropertyEnabled = "Enabled";
        public const string PropertyBindingValue = "BindingValue";

        [DataMember]
        [CmDataMember(MemberName = "Enabled")]
        private bool m_Enabled;

        /// <summary>
        /// Enum values are held in serialization adapters; until they are set, the defaults are all
        /// injections and last value.
        /// </summary>
        [CmDataMember(MemberName = "Mode")]
        [DataMember]
        private EnumSerializationAdapter<PreviousRetentionMode> m_Mode = new EnumSerializationAdapter<PreviousRetentionMode>(PreviousRetentionMode.AllInjections);

        [DataMember]
        [CmDataMember(MemberName = "Option")]
        private EnumSerializationAdapter<PreviousRetentionOption> m_Option = new EnumSerializationAdapter<PreviousRetentionOption>(PreviousRetentionOption.LastValue);

        /// <summary>
        /// Created in the constructors rather than at declaration, because its numeric type depends
        /// on the field collection of the parent list.
        /// </summary>
        [DataMember]
        private NumericValue m_NumberOfInjectionsForAverageValue;

        [CmDataMember(MemberName = "FormatInfo")]
        [DataMember]
        private FormatInfo m_FormatInfo = new FormatInfo();

        /// <summary>
        /// Owning component. Its Parent supplies the field collection, and TryParse uses it to
        /// build temporary instances.
        /// </summary>
        private IComponent m_Parent = null;

        /// <summary>
        /// Holds the edited values between BeginEdit and EndEdit; null before the first edit and
        /// after CancelEdit.
        /// </summary>
        private PreviousRetention m_Backup = null;

        /// <summary>
        /// While true, Enabled, Mode, Option and NumberOfInjectionsForAverageValue read and write
        /// m_Backup instead of this object's fields.
        /// </summary>
        private bool m_Editing = false;

        private GenericChromeleonType<PreviousRetention> m_ChromelType;

        /// <summary>
        /// Relays change events through OnEventNotificationHelper_PropertyChanged to this object's
        /// subscribers. Constructors and ReadFrom call HookEventNotifications only after
        /// m_NumberOfInjectionsForAverageValue has been assigned.
        /// </summary>
        private PropertyEventNotificationHelper m_EventNotificationHelper;

        #region private PropertyChanged member

        /// <summary>
        /// Backing delegate for PropertyChanged; both NotifyPropertyChanged overloads raise it.
        /// </summary>
        private event PropertyChangedEventHandler m_PropertyChanged;
        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // While an edit is open, subscriptions go to this object as outside an edit; the
                // changes made during the edit reach them when EndEdit applies them here.
                m_PropertyChanged += value;
            }
            remove
            {
                m_PropertyChanged -= value;
            }
        }
        #endregion

        private PreviousRetention()
        {
            // Shared setup that the other constructors chain to, so the type object and the
            // notification helper exist before any field is filled.
            m_ChromelType = new GenericChromeleonType<PreviousRetention>(this, false, false);
            m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
            m_EventNotificationHelper.PropertyChanged += new PropertyChangedEventHandler(
                OnEventNotificationHelper_PropertyChanged);
        }


        #region public constructors

        internal PreviousRetention(IComponent parent, IFieldCollection fieldCollection) : this()
        {
            #region sanity checks

            if (parent == null)
                throw new ArgumentNullException("parent");

            #endregion

            // When the parent already sits in a list, that list's field collection replaces the
            // argument, so the passed collection only counts for a parent whose Parent is null.
            if (parent.Parent != null)
            {
                fieldCollection = parent.Parent.FieldCollection;
            }
            // The count gets the numeric type looked up for this field in the chosen collection;
            // false means the type is not cloned, as in ApplyParentList.
            m_NumberOfInjectionsForAverageValue = new NumericValue(ProcessingMethod.GetChromelType("PreviousRetention", "PreviousRetention.NumberOfInjectionsForAverageValue", fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);

            m_Parent = parent;

            //hook event handler 
            m_EventNotificationHelper.HookEventNotifications();
        }

        public PreviousRetention(IComponent parent)
            : this(parent, null)
        {
        }

        /// <summary>
        /// Reads other's public properties, so if other has an edit open the values come from its
        /// backup. The count and the format info are Clone results rather than other's own
        /// instances.
        /// </summary>
        internal PreviousRetention(PreviousRetention other, IComponent parent)
            : this()
        {
            #region sanity checks
            #endregion

            //Properties
            this.m_Enabled = other.Enabled;
            this.m_Mode.Value = other.Mode;
            this.m_Option.Value = other.Option;
            this.m_NumberOfInjectionsForAverageValue = other.NumberOfInjectionsForAverageValue.Clone() as NumericValue;
            this.m_FormatInfo = other.m_FormatInfo.Clone() as FormatInfo;

            m_Parent = parent;

            //hook event handler 
            m_EventNotificationHelper.HookEventNotifications();
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Builds a new instance from text and returns it in result on success, leaving this object
        /// unchanged. Accepted forms are the use or not-use text alone, or a mode text followed by
        /// an option in parentheses, with the average option followed by a space and a count.
        /// </summary>
        private ParseResult TryParse(string text, out Object result, FormatInfo formatInfo)
        {
            PreviousRetention para;
            // With a parent, the temporary instance comes from the public constructor. Without
            // one, the count type is looked up with no field collection and hooks are set by hand,
            // mirroring what that constructor does.
            if (m_Parent != null)
            {
                para = new PreviousRetention(m_Parent);
            }
            else
            {
                para = new PreviousRetention();
                para.m_NumberOfInjectionsForAverageValue = new NumericValue(ProcessingMethod.GetChromelType("PreviousRetention", "PreviousRetention.NumberOfInjectionsForAverageValue", null, ComponentDefaults.Instance, false) as ITypeNumeric);
                para.m_EventNotificationHelper.HookEventNotifications();
            }

            result = null;

            // Text is trimmed before the empty check, so input made only of whitespace gives
            // EmptyStringNotAllowed.
            text = text.Trim();

            text = text.ToLower(CultureInfo.CurrentCulture);

            if (text.Length == 0)
            {
                return new ParseResult(Mivotor.Chromeleon.Common.DataTypes.ParseError.EmptyStringNotAllowed, ProcessingMethodResources.ParseERR_EmptyStringNotAllowed);
            }

            // The plain on and off texts set only Enabled, so para keeps its default Mode
            // AllInjections and Option LastValue.
            if (text.Equals(UsePreviousRetention, StringComparison.CurrentCultureIgnoreCase))
            {
                para.Enabled = true;
            }
            else if (text.Equals(NotUsePreviousRetention, StringComparison.CurrentCultureIgnoreCase))
            {
                para.Enabled = false;
            }
            else
            {
                // pos of -1 means there is no parenthesis, and 0 means the text starts with one
                // and has no mode text; both fail.
                int pos = text.IndexOf("(");

                if (pos <= 0)
                {
                    return new ParseResult(Mivotor.Chromeleon.Common.DataTypes.ParseError.CouldNotParse, ProcessingMethodResources.ParseERR_PreviousRetention_CouldNotParsed);
                }

                // The mode is everything before the first parenthesis, trimmed, so a space before
                // it is accepted even though ToString writes none.
                string modeStr = text.Substring(0, pos).Trim();

                if (modeStr.Equals(AllInjections, StringComparison.CurrentCultureIgnoreCase))
                {
                    para.Mode = PreviousRetentionMode.AllInjections;
                }
                else if (modeStr.Equals(StandardsOnly, StringComparison.CurrentCultureIgnoreCase))
                {
                    para.Mode = PreviousRetentionMode.StandardsOnly;
                }
                else
                {
                    return new ParseResult(Mivotor.Chromeleon.Common.DataTypes.ParseError.CouldNotParse, ProcessingMethodResources.ParseERR_PreviousRetention_ModeCouldNotParsed);
                }

                // All parentheses are removed from the remainder, so the text still parses when
                // the closing one is missing.
                string optionStr = text.Substring(pos + 1);
                optionStr = optionStr.Replace("(", string.Empty);

                optionStr = optionStr.Replace(")", string.Empty);

                optionStr = optionStr.Trim();

                if (optionStr.Equals(LastValue, StringComparison.CurrentCultureIgnoreCase))
                {
                    para.Option = PreviousRetentionOption.LastValue;
                }
                else if (optionStr.Equals(GlobalAverage, StringComparison.CurrentCultureIgnoreCase))
                {
                    para.Option = PreviousRetentionOption.GlobalAverage;
                }
                else
                {
                    // The average form splits at the first space: the word before it must match
                    // the AverageValue text and the rest is the count. For example, an option text
                    // of "X 5" splits into "X" and "5".
                    int pos2 = optionStr.IndexOf(" ");

                    if (pos2 <= 0)
                    {
                        return new ParseResult(Mivotor.Chromeleon.Common.DataTypes.ParseError.CouldNotParse, ProcessingMethodResources.ParseERR_PreviousRetention_OptionCouldNotParsed);
                    }

                    string subOptionStr = optionStr.Substring(0, pos2).Trim();

                    if (subOptionStr.Equals(AverageValue, StringComparison.CurrentCultureIgnoreCase))
                    {
                        string avgStr = optionStr.Substring(pos2 + 1);

                        // The count is validated against its numeric type first, so an invalid
                        // count returns that validation result and Option is not set.
                        ParseResult pr3 = para.NumberOfInjectionsForAverageValue.Validate(avgStr);
                        if (pr3.Success)
                        {
                            para.Option = PreviousRetentionOption.AverageValue;
                            para.NumberOfInjectionsForAverageValue.Parse(avgStr, this.DefaultFormatInfo);
                        }
                        else
                        {
                            return pr3;
                        }
                    }
                    else
                    {
                        return new ParseResult(Mivotor.Chromeleon.Common.DataTypes.ParseError.CouldNotParse, ProcessingMethodResources.ParseERR_PreviousRetention_OptionCouldNotParsed);
                    }
                }

                // Any mode and option that parse successfully turn the setting on.
                para.Enabled = true;
            }

            // Enabling is refused by exception rather than by a failed result when a retention
            // time standard interpretation is in use, so Validate also throws for such input.
            if (para.Enabled)
            {
                this.AssureRetentionStandardInterpretationNotUsed();
            }

            result = para;

            return new ParseResult(Mivotor.Chromeleon.Common.DataTypes.ParseError.Success, string.Empty);
        }

        /// <summary>
        /// Checks whether the RetentionStandardInterpretation is in use.
        /// </summary>
        private void AssureRetentionStandardInterpretationNotUsed()
        {
            // Only checked when the parent's name is not a GUID. The list consulted is the
            // parent's own Parent, and a ParseException is thrown if that list uses the
            // interpretation.
            if (this.Parent != null && !RetentionTimeStandardHelper.IsGuid(this.Parent.Name))
            {
                IComponentList list = this.Parent.Parent as IComponentList;
                if (RetentionTimeStandardHelper.IsRetentionTimeStandardInterpretationUsed(list))
                    throw new ParseException(new ParseResult(ParseError.EmptyStringNotAllowed, ProcessingMethodResources.RetentionStandardInUse_PreviousRetentionNotAllowed));
            }

        }

        /// <summary>
        /// Re-types the count with the type looked up from the list's field collection, or with no
        /// collection when list is null; cloneTypes and checkValues are passed through.
        /// </summary>
        internal void ApplyParentList(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            IFieldCollection fieldCollection = null;
            if (list != null)
                fieldCollection = list.FieldCollection;
            m_NumberOfInjectionsForAverageValue.ChangeType(ProcessingMethod.GetChromelType("PreviousRetention", "PreviousRetention.NumberOfInjectionsForAverageValue", fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
        }

        /// <summary>
        /// Returns true without checking while the list is in load-data mode. Otherwise it formats
        /// the count in the invariant culture and validates that text against the type for the
        /// list, returning false when validation fails.
        /// </summary>
        internal bool IsValid(IPeakIdentificationList list)
        {
            if (Mivotor.Chromeleon.Data.Component.IsInLoadDataMode(list))
            {
                return true;
            }

            IFieldCollection fieldCollection = null;

            if (list != null)
                fieldCollection = list.FieldCollection;

            //check NumberOfInjectionsForAverageValue value
            IType prmType = null;
            ParseResult pr = null;

            prmType = ProcessingMethod.GetChromelType("PreviousRetention", "PreviousRetention.NumberOfInjectionsForAverageValue", fieldCollection, ComponentDefaults.Instance, false);
            pr = prmType.Validate(this.m_NumberOfInjectionsForAverageValue.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!pr.Success)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region properties

        /// <summary>
        /// During an edit the value goes to and from m_Backup and no notification fires here.
        /// Outside an edit, a set raises Enabled and then BindingValue, even when the value did not
        /// change.
        /// </summary>
        [Bindable(true)]
        public bool Enabled
        {
            get
            {
                if (m_Editing)
                    return m_Backup.Enabled;

                return this.m_Enabled;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.Enabled = value;
                    return;
                }

                m_Enabled = value;

                NotifyPropertyChanged(PropertyEnabled);
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        /// <summary>
        /// Uses the same edit redirection and notification order as Enabled, with Option as the
        /// property name.
        /// </summary>
        [Bindable(true)]
        public PreviousRetentionOption Option
        {
            get
            {
                if (m_Editing)
                    return m_Backup.Option;

                return this.m_Option.Value;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.Option = value;
                    return;
                }

                m_Option.Value = value;

                NotifyPropertyChanged(PropertyOption);
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        /// <summary>
        /// Uses the same edit redirection and notification order as Enabled, with Mode as the
        /// property name.
        /// </summary>
        [Bindable(true)]
        public PreviousRetentionMode Mode
        {
            get
            {
                if (m_Editing)
                    return m_Backup.Mode;

                return this.m_Mode.Value;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.Mode = value;
                    return;
                }

                m_Mode.Value = value;

                NotifyPropertyChanged(PropertyMode);
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        /// <summary>
        /// Read-only. During an edit the backup's instance is returned, so changes made through it
        /// land in the backup.
        /// </summary>
        public NumericValue NumberOfInjectionsForAverageValue
        {
            get
            {
                if (m_Editing)
                    return m_Backup.NumberOfInjectionsForAverageValue;

                return this.m_NumberOfInjectionsForAverageValue;
            }
        }

        [Browsable(false)]
        public IComponent Parent
        {
            get
            {
                return m_Parent;
            }
            internal set
            {
                // Assigning the same reference does nothing, so null is only accepted when the
                // parent is already null. A new parent that sits in a list re-types the count from
                // that list, with checkValues set.
                if (!ReferenceEquals(value, m_Parent))
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    m_Parent = value;

                    if (value != null && value.Parent != null)
                        ApplyParentList(value.Parent, false, true);
                }
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Formats with this object's own FormatInfo.
        /// </summary>
        public override string ToString()
        {
            return ToString(m_FormatInfo);
        }

        private void OnEventNotificationHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.NotifyPropertyChanged(e);
        }


        /// <summary>
        /// Text form for data binding. Reads go through ToString and writes through Parse, so
        /// setting invalid text throws ParseException.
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
                Parse(value, this.DefaultFormatInfo);
            }
        }

        public void Parse(string text, FormatInfo formatInfo)
        {
            // The plain on and off texts change only Enabled on this object and keep its Mode,
            // Option and count. Any other text is parsed into a new instance, and all four values
            // are then copied in.
            if (text.Equals(UsePreviousRetention, StringComparison.CurrentCultureIgnoreCase))
            {
                // The standard check runs before the assignment, so if it throws, Enabled is left
                // unchanged.
                AssureRetentionStandardInterpretationNotUsed();
                this.Enabled = true;
                return;
            }
            else if (text.Equals(NotUsePreviousRetention, StringComparison.CurrentCultureIgnoreCase))
            {
                this.Enabled = false;
                return;
            }

            Object obj;
            ParseResult pr = TryParse(text, out obj, formatInfo);
            if (!pr.Success)
                throw new ParseException(pr);

            ((IUpdatableObject)this).Update(obj);
        }

        public void Parse(string text)
        {
            Parse(text, m_FormatInfo);
        }

        /// <summary>
        /// IValue accepts any IFormatProvider and stores it after converting it with
        /// FormatInfo.From.
        /// </summary>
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

        public string ToString(FormatInfo formatInfo)
        {
            #region sanity checks
            #endregion

            StringBuilder sb = new StringBuilder();

            // A disabled value prints only the not-use text, hiding mode and option. Example:
            // enabled, StandardsOnly, AverageValue with count 5 prints the StandardsOnly text,
            // "(", the AverageValue text, a space, 5, then ")".
            if (!this.Enabled)
            {
                sb.Append(NotUsePreviousRetention);
            }
            else
            {
                if (this.Mode == PreviousRetentionMode.AllInjections)
                {
                    sb.Append(AllInjections);
                }
                else if (this.Mode == PreviousRetentionMode.StandardsOnly)
                {
                    sb.Append(StandardsOnly);
                }

                if (this.Option == PreviousRetentionOption.LastValue)
                {
                    sb.Append("(");
                    sb.Append(LastValue);
                    sb.Append(")");
                }
                else if (this.Option == PreviousRetentionOption.GlobalAverage)
                {
                    sb.Append("(");
                    sb.Append(GlobalAverage);
                    sb.Append(")");
                }
                else if (this.Option == PreviousRetentionOption.AverageValue)
                {
                    sb.Append("(");
                    sb.Append(AverageValue);
                    sb.Append(" ");
                    // Only the count is formatted with the caller's formatInfo; the other parts
                    // are fixed resource texts.
                    sb.Append(this.NumberOfInjectionsForAverageValue.ToString(formatInfo));
                    sb.Append(")");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Runs the full parse into a throwaway instance and leaves this one unchanged; like
        /// TryParse, it can throw for enabled input when the retention standard is in use.
        /// </summary>
        public ParseResult Validate(string text)
        {
            object obj;
            return TryParse(text, out obj, this.DefaultFormatInfo);
        }

        public IType ChromeleonType
        {
            get
            {
                return m_ChromelType;
            }
        }

        /// <summary>
        /// Orders by formatted text using the string's culture-sensitive CompareTo, so two values
        /// with the same display text compare as 0. Only another PreviousRetention is accepted.
        /// </summary>
        public int CompareTo(Object obj)
        {
            #region sanity checks

            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            PreviousRetention pr = obj as PreviousRetention;
            if (pr == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.InvalidIValue, obj.GetType().ToString()));
            }

            #endregion

            return ToString().CompareTo(pr.ToString());
        }

        #endregion

        #region private methods

        private void NotifyPropertyChanged(string info)
        {
            if (m_PropertyChanged != null)
            {
                // BindingValue events are dropped while m_FireNotifyBindingValueChangedEvent is
                // false; every other name passes through whenever there are subscribers.
                if (info != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent)
                {
                    m_PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
        }

        /// <summary>
        /// Events relayed from the helper pass through the same BindingValue filter.
        /// </summary>
        private void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (m_PropertyChanged != null)
            {
                if (e.PropertyName != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent)
                {
                    m_PropertyChanged(this, e);
                }
            }
        }
        #endregion

        #region public static methods

        /// <summary>
        /// Returns true when Enabled, Mode, Option and the count all match and, if compareParent is
        /// set, both share the same parent reference. FormatInfo is not compared, and compareDeep
        /// is passed on to the count comparison.
        /// </summary>
        public static bool ComparePreviousRetention(PreviousRetention previousRetentionA, PreviousRetention previousRetentionB, bool compareParent, bool compareDeep)
        {
            #region sanity checks

            if (previousRetentionA == null)
                throw new ArgumentNullException("previousRetentionA");

            if (previousRetentionB == null)
                throw new ArgumentNullException("previousRetentionB");

            #endregion

            if (!compareParent || previousRetentionA.Parent == previousRetentionB.Parent)
            {
                if (previousRetentionA.Enabled == previousRetentionB.Enabled &&
                    previousRetentionA.Mode == previousRetentionB.Mode &&
                    TypeSystemUtilities.CompareNumericValue(previousRetentionA.NumberOfInjectionsForAverageValue, previousRetentionB.NumberOfInjectionsForAverageValue, compareDeep) &&
                    previousRetentionA.Option == previousRetentionB.Option)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region IEditable
        public void BeginEdit()
        {
            //nested transactions are not supported, see DD, chapter.9
            if (!m_Editing)
            {
                // The backup is a fresh instance for the same parent that is then given the
                // current values. A second BeginEdit during an edit is ignored and keeps the first
                // backup.
                m_Backup = new PreviousRetention(this.Parent);

                ((IUpdatableObject)m_Backup).Update(this);
                m_Editing = true;
            }
        }

        public void CancelEdit()
        {
            // Leaving edit mode makes the properties read this object's fields again; the setters
            // did not touch those fields during the edit.
            m_Editing = false;

            this.NumberOfInjectionsForAverageValue.CancelEdit();

            m_Backup = null;
        }

        /// <summary>
        /// m_Editing is cleared before the copy, so Update's setters write this object's fields and
        /// raise notifications instead of forwarding to the backup. Calling this outside an edit
        /// does nothing.
        /// </summary>
        public void EndEdit()
        {
            if (m_Editing)
            {
                m_Editing = false;

                this.NumberOfInjectionsForAverageValue.EndEdit();

                ((IUpdatableObject)this).Update(m_Backup);
            }
        }
        #endregion

        #region IUpdatableObject
        /// <summary>
        /// Copies the four values from any IPreviousRetention through the property setters, so edit
        /// redirection and change notifications apply to each one.
        /// </summary>
        void IUpdatableObject.Update(Object value)
        {
            #region sanity checks
            if (value == null)
                throw new ArgumentNullException("value");

            IPreviousRetention pr = value as IPreviousRetention;
            if (pr == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.InvalidIValue, value.GetType().ToString()));
            }
            #endregion

            try
            {
                // BindingValue notifications from each setter are suppressed, and one is raised in
                // finally even if a setter throws. Example: copying raises Enabled, Mode and
                // Option once each, but BindingValue once instead of three times.
                m_FireNotifyBindingValueChangedEvent = false;

                Enabled = pr.Enabled;
                Mode = pr.Mode;
                Option = pr.Option;
                // The count's value is copied into the existing instance instead of replacing it,
                // so the object held in the field stays the same.
                NumberOfInjectionsForAverageValue.Value = pr.NumberOfInjectionsForAverageValue.Value;
            }
            finally
            {
                m_FireNotifyBindingValueChangedEvent = true;
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        private static List<Type> m_KnownTypeList;
        /// <summary>
        /// Known types for the serializer, named in the CmDataContract attribute; the list is built
        /// on the first call and reused afterwards.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {

            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericValue));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Gate read by both NotifyPropertyChanged overloads; Update sets it to false while copying
        /// and restores it in finally.
        /// </summary>
        private bool m_FireNotifyBindingValueChangedEvent = true;

        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Only the count is read here. Because it is replaced by a new instance, the helper is
        /// unhooked first and hooked again after the assignment.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            m_EventNotificationHelper.UnhookEventNotifications();

            m_NumberOfInjectionsForAverageValue = source.ReadKnownObject<NumericValue>
                (PropertyNumberOfInjectionsForAverageValue, true);

            m_EventNotificationHelper.HookEventNotifications();
        }

        /// <summary>
        /// Writes only the count, under the same key that ReadFrom reads.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyNumberOfInjectionsForAverageValue, m_NumberOfInjectionsForAverageValue);
        }

        #endregion

        #region IHashable Members
        /// <summary>
        /// Values are read through the properties, so an open edit hashes the backup's values. The
        /// write order is fixed and the hash depends on it; format info is included.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteBool(this.Enabled);
            writer.WriteEnum(this.Option);
            writer.WriteEnum(this.Mode);
            writer.WriteDouble(this.NumberOfInjectionsForAverageValue.UncheckedValue);
            writer.WriteObject(DefaultFormatInfo);
        }
        #endregion

    }
}
