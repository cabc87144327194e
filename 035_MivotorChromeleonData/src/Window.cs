using System;
using System.Collections;
using System.Collections.Generic;

using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Class for storing Window for peak identification.
    /// The window width is stored as a NumericValue.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [DataContractAttribute(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    [KnownType(typeof(Mivotor.Chromeleon.Common.DataTypes.NumericValue))]
    public class Window : IWindow, IValue, INotifyPropertyChanged, IComparable, IEditableObject, IUpdatableObject, ICmSerializable, IHashable
    {
        #region Constants
        /// <summary> 
        /// Use to reference the CheckBestHitsOnly property of Window.
        /// </summary>
        public const string PropertyCheckBestHitsOnly = "CheckBestHitsOnly";
        /// <summary> 
        /// Use to reference the CheckMassRatio property of Window.
        /// </summary>
        public const string PropertyCheckMassRatio = "CheckMassRatio";
        /// <summary>
        /// Use to reference the Interpretation property of Window.
        /// </summary>
        public const string PropertyInterpretation = "Interpretation";
        /// <summary>
        /// Use to reference the ComponentMatch property of Window.
        /// </summary>
        public const string PropertyComponentMatch = "ComponentMatch";
        /// <summary>
        /// Use to reference the Width property of Window.
        /// </summary>
        public const string PropertyWidth = "Width";
        /// <summary>
        /// Use to reference the Parent property of Window.
        /// </summary>
        public const string PropertyParent = "Parent";
        /// <summary>
        /// Use to reference the BindingValue property of Window.
        /// </summary>
        public const string PropertyBindingValue = "BindingValue";

        #endregion Constants

        #region Members
        [CmDataMember(MemberName="CheckBestHitsOnly")]
        [DataMemberAttribute]
        private bool m_CheckBestHitsOnly = false;
        [CmDataMember(MemberName="CheckMassRatio")]
        [DataMemberAttribute]
        private bool m_CheckMassRatio = false;
        [DataMemberAttribute]
        private NumericValue m_Width = null;
        [CmDataMember(MemberName="ReadOnly")]
        [DataMemberAttribute]
        private bool m_ReadOnly = false;

        private IComponent m_Parent = null;

        private Window m_Backup = null;
        private bool m_Editing = false;

        private readonly string Absolute = Properties.CellValueResources.Window_Absolute;
        private readonly string Relative = Properties.CellValueResources.Window_Relative;
        private readonly string First = Properties.CellValueResources.Window_First;
        private readonly string Greatest = Properties.CellValueResources.Window_Greatest;
        private readonly string Nearest = Properties.CellValueResources.Window_Nearest;
        private readonly string Spectrum = Properties.CellValueResources.Window_Spectrum;
        private readonly string SpectrumTime = Properties.CellValueResources.Window_SpectrumTime;

        private GenericChromeleonType<Window> m_ChromelType = null;

        private event PropertyChangedEventHandler m_PropertyChanged;

        [CmDataMember(MemberName="Interpretation")]
        [DataMemberAttribute]
        private EnumSerializationAdapter<WindowInterpretation> m_Interpretation
            = new EnumSerializationAdapter<WindowInterpretation>(WindowInterpretation.Absolute);

        [CmDataMember(MemberName="ComponentMatch")]
        [DataMemberAttribute]
        private EnumSerializationAdapter<ComponentMatch> m_ComponentMatch
            = new EnumSerializationAdapter<ComponentMatch>(ComponentMatch.First);

        [CmDataMember(MemberName = "FormatInfo")]
        [DataMemberAttribute]
        private FormatInfo m_FormatInfo = new NumericFormatInfo();

        private PropertyEventNotificationHelper m_EventNotificationHelper = null;

        private bool m_FireNotifyBindingValueChangedEvent = true;

        #endregion Members

        /// <summary>
        /// Initializes a new empty instance of a Window.
        /// </summary>
        private Window()
        {
            m_ChromelType = new GenericChromeleonType<Window>(this, false, false);
            m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
            m_EventNotificationHelper.PropertyChanged += new PropertyChangedEventHandler(OnEventNotificationHelper_PropertyChanged);
        }

        internal Window(IComponent parent, IFieldCollection fieldCollection)
            : this()
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            // A parent that has its own parent supplies the field collection. It overrides the
            // argument passed in.
            if (parent.Parent != null)
            {
                fieldCollection = parent.Parent.FieldCollection;
            }
            m_Parent = parent;
            // The width type starts as Absolute to match the default value of m_Interpretation.
            m_Width = new NumericValue(ProcessingMethod.GetChromelType("Window", "Window.Width.Absolute",
                fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);

            // Hooking comes after m_Width exists. The private constructor only creates the helper.
            m_EventNotificationHelper.HookEventNotifications();
		}

        /// <summary>
        /// Initializes a new empty instance of a Window with the specified parameter.
        /// </summary>
        /// <param name="parent">The parent of the Window being instantiated.</param>
        public Window(IComponent parent)
            : this(parent, null)
        {
        }

        internal Window(Window other, IComponent parent)
            : this()
        {
            // These values are read through the other window's accessors. If the other window is
            // in an edit, they come from its backup.
            this.m_CheckBestHitsOnly = other.CheckBestHitsOnly;
            this.m_CheckMassRatio = other.CheckMassRatio;

            this.m_Width = other.Width.Clone() as NumericValue;

            this.m_Interpretation.Value = other.Interpretation;
            this.m_ComponentMatch.Value = other.ComponentMatch;
            this.m_ReadOnly = other.ReadOnly;
            this.m_FormatInfo = other.m_FormatInfo.Clone() as FormatInfo;

            m_Parent = parent;

            m_EventNotificationHelper.HookEventNotifications();
        }
        #region Public Properties
        /// <summary>
        /// Gets or sets whether all data system peaks that fall within the peak window are using any
        /// compound evaluation that may be in the current processing method or whether the nearest
        /// neighbour window is to be accepted blindly.
        /// </summary>
        [Bindable(true)]
        public bool CheckBestHitsOnly
        {
            get
            {
                // While an edit is open, every accessor reads and writes the backup. This instance
                // keeps its values until EndEdit.
                if (m_Editing)
                {
                    return m_Backup.m_CheckBestHitsOnly;
                }
                return m_CheckBestHitsOnly;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.CheckBestHitsOnly = value;
                    return;
                }
                if (value != m_CheckBestHitsOnly)
                {
                    m_CheckBestHitsOnly = value;
                    NotifyPropertyChanged(PropertyCheckBestHitsOnly);
                    NotifyPropertyChanged(PropertyBindingValue);
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the mass selective detector ratio of masses are to be used for peak identification.
        /// The mass selective detector usually is a single quadruple MS in Chromeleon.
        /// </summary>
        [Bindable(true)]
        public bool CheckMassRatio
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.m_CheckMassRatio;
                }
                return m_CheckMassRatio;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.CheckMassRatio = value;
                    return;
                }
                if (value != m_CheckMassRatio)
                {
                    m_CheckMassRatio = value;
                    NotifyPropertyChanged(PropertyCheckMassRatio);
                    NotifyPropertyChanged(PropertyBindingValue);
                }
            }
        }
        /// <summary>
        /// Gets the value of the Width.
        /// If Interpretation is "Relative" then the value is interpreted as a percentage of the theoretical peak width.
        /// If Interpretation is "Absolute" then the value is interpreted in the unit of the processed channel (mostly minutes).
        /// </summary>
        public NumericValue Width
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.m_Width;
                }
                return m_Width;
            }
        }

        /// <summary>
        /// Gets or sets the interpretation.
        /// If "Relative" then the value is interpreted as a percentage of the theoretical peak width.
        /// If "Absolute" then the value is interpreted in the unit of the processed channel (mostly minutes).
        /// </summary>
        [Bindable(true)]
        public WindowInterpretation Interpretation
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.Interpretation;
                }
                return m_Interpretation.Value;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.Interpretation = value;
                    return;
                }
                if (value != m_Interpretation.Value)
                {
                    // Each step below would raise its own BindingValue event, so they are
                    // suppressed for the whole switch. The flag is put back just before the final
                    // BindingValue notification, so listeners get exactly one. The finally block
                    // restores it if a step throws.
                    bool oldFireNotifyBindingValueChanged = m_FireNotifyBindingValueChangedEvent;
                    try
                    {
                        m_FireNotifyBindingValueChangedEvent = false;
                        m_Interpretation.Value = value;

                        // A window whose parent has no parent gets a null field collection, so the
                        // width type comes from the defaults alone.
                        IFieldCollection fieldCollection = null;
                        if (m_Parent != null && m_Parent.Parent != null)
                        {
                            fieldCollection = m_Parent.Parent.FieldCollection;
                        }
                        // Take the copy before m_Width is replaced, so the current number can be
                        // carried into the new type below.
                        NumericValue oldWidth = m_Width.Clone() as NumericValue;
                        if (value == WindowInterpretation.Absolute)
                        {
                            // Unhook the old width before replacing it, so its change events stop
                            // reaching this window. Then hook the new width under the Width
                            // property name.
                            m_EventNotificationHelper.UnhookEventNotification(m_Width);
                            m_Width = new NumericValue(ProcessingMethod.GetChromelType("Window", "Window.Width.Absolute",
                                fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
                            m_EventNotificationHelper.HookEventNotification(PropertyWidth, m_Width);
                        }
                        else if (value == WindowInterpretation.Relative)
                        {
                            m_EventNotificationHelper.UnhookEventNotification(m_Width);
                            m_Width = new NumericValue(ProcessingMethod.GetChromelType("Window", "Window.Width.Relative",
                                fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
                            m_EventNotificationHelper.HookEventNotification(PropertyWidth, m_Width);
                        }
                        // The old number is kept only if it passes the new type's validation.
                        // Otherwise the new width keeps the default from the field definitions.
                        if ((m_Width.Validate(oldWidth.ToString())).Success)
                        {
                            m_Width.Value = oldWidth.Value;
                        }

                        NotifyPropertyChanged(PropertyInterpretation);
                        m_FireNotifyBindingValueChangedEvent = oldFireNotifyBindingValueChanged;
                        NotifyPropertyChanged(PropertyBindingValue);
                    }
                    finally
                    {
                        m_FireNotifyBindingValueChangedEvent = oldFireNotifyBindingValueChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the First Component, the Greatest Component, Nearest Component, or a Spectrum Match should be used. 
        /// </summary>
        [Bindable(true)]
        public ComponentMatch ComponentMatch
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.ComponentMatch;
                }
                return m_ComponentMatch.Value;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.ComponentMatch = value;
                    return;
                }
                if (value != m_ComponentMatch.Value)
                {
                    m_ComponentMatch.Value = value;
                    NotifyPropertyChanged(PropertyComponentMatch);
                    NotifyPropertyChanged(PropertyBindingValue);
                }
            }
        }
        /// <summary>
        /// Gets a reference to the Component.
        /// </summary>
        [Browsable(false)]
        public IComponent Parent
        {
            get
            {
                return m_Parent;
            }
            internal set
            {
                // Assigning the current parent again does nothing. A different, null parent
                // throws.
                if (!Object.ReferenceEquals(value, m_Parent))
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    m_Parent = value;
                    if (value != null && value.Parent != null)
                    {
                        // Re-types the width from the new list's field definitions and checks the
                        // existing value against them.
                        ApplyParentList(value.Parent, false, true);
                    }
                }
            }
        }

        #endregion Public Properties

        #region Methods

        private ParseResult TryParse(string text, out object result, FormatInfo formatInfo)
        {
            // Parsing works on a fresh window, so this instance is untouched unless Parse applies
            // the result through Update.
            IWindow window = new Window(this.m_Parent);
            result = null;
            // When no keyword is present, the whole original text, untrimmed and in its original
            // case, goes to the numeric parser.
            string numericText = text;
            text = text.Trim();
            text = text.ToUpper(CultureInfo.CurrentCulture);
            if (text.Length == 0)
            {
                return new ParseResult(ParseError.EmptyString, ProcessingMethodResources.ParseERR_EmptyStringNotAllowed);
            }

            // The keywords are searched with Contains, which is ordinal and case-sensitive,
            // against the upper-cased text. So they can only match if the resource strings are
            // themselves upper case. Without an interpretation keyword, the match keyword is not
            // searched, and the window keeps its defaults, Absolute and First.
            if ((text.Contains(Absolute)) || (text.Contains(Relative)))
            {
                if (text.Contains(Absolute))
                {
                    // The number is the text before the interpretation keyword, as ToString writes
                    // it. For example, a string built as width, space, absolute keyword, first
                    // keyword yields the width plus the trailing space.
                    numericText = text.Substring(0, text.IndexOf(Absolute, 0, StringComparison.OrdinalIgnoreCase));
                    // Setting Interpretation first gives the temporary window the width type that
                    // the number is parsed against.
                    window.Interpretation = WindowInterpretation.Absolute;
                }
                else
                {
                    numericText = text.Substring(0, text.IndexOf(Relative, 0, StringComparison.OrdinalIgnoreCase));
                    window.Interpretation = WindowInterpretation.Relative;
                }
                // When an interpretation keyword is present, a match keyword is required. The
                // keywords are tested in this order, and the first one found wins.
                if (text.Contains(First))
                {
                    window.ComponentMatch = ComponentMatch.First;
                }
                else if (text.Contains(Greatest))
                {
                    window.ComponentMatch = ComponentMatch.Greatest;
                }
                else if (text.Contains(Nearest))
                {
                    window.ComponentMatch = ComponentMatch.Nearest;
                }
                else if (text.Contains(Spectrum))
                {
                    window.ComponentMatch = ComponentMatch.Spectrum;
                }
                else if (text.Contains(SpectrumTime))
                {
                    window.ComponentMatch = ComponentMatch.SpectrumTime;
                }
                else
                {
                    return new ParseResult(ParseError.ComponentMatchMissing, Resources.UnknownWindowComponentMatch);
                }
            }

            double? numericResult = null;
            ITypeNumeric tempChromelType = window.Width.ChromeleonType as ITypeNumeric;
            ParseResult parseResult = tempChromelType.TryParse(numericText, out numericResult, formatInfo);
            if (parseResult.Success)
            {
                window.Width.Value = numericResult;
            }
            // result is set even when the number fails to parse. Callers must check the returned
            // ParseResult.
            result = window;

            return parseResult;
        }

        /// <summary>
        /// Updates the ChromelType of the Width property depending on the current Interpretation.
        /// </summary>
        internal void ApplyParentList(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            IFieldCollection fieldCollection = null;
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }
            // An Interpretation other than Absolute or Relative leaves the width type unchanged.
            if (this.Interpretation == WindowInterpretation.Absolute)
            {
                m_Width.ChangeType(ProcessingMethod.GetChromelType("Window", "Window.Width.Absolute",
                    fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            }
            else if (this.Interpretation == WindowInterpretation.Relative)
            {
                m_Width.ChangeType(ProcessingMethod.GetChromelType("Window", "Window.Width.Relative",
                    fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            }
        }

        internal bool IsValid(IPeakIdentificationList list)
        {
            // While data is being loaded, validation is skipped and the window counts as valid.
            if (Component.IsInLoadDataMode(list))
            {
                return true;
            }
            IFieldCollection fieldCollection = null;
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }
            IType chromType = null;
            ParseResult validationResult = null;

            if (this.Interpretation == WindowInterpretation.Absolute)
            {
                chromType = ProcessingMethod.GetChromelType("Window", "Window.Width.Absolute",
                    fieldCollection, ComponentDefaults.Instance, false);
            }
            else if (this.Interpretation == WindowInterpretation.Relative)
            {
                chromType = ProcessingMethod.GetChromelType("Window", "Window.Width.Relative",
                    fieldCollection, ComponentDefaults.Instance, false);
            }

            // Validation uses the invariant culture on both sides, so the result does not depend
            // on the user's number format.
            validationResult = chromType.Validate(m_Width.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);

            if (!validationResult.Success)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns the string representation of this instance using the default format info.
        /// </summary>
        /// <returns>A new System.String containing this component's value and unit.</returns>
        public override string ToString()
        {
            return ToString(DefaultFormatInfo);
        }

        /// <summary>
        /// Forwards change events raised by the hooked width, filtered the same way as this
        /// window's own events.
        /// </summary>
        private void OnEventNotificationHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e);
        }

		#endregion Methods

        #region IValue Members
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

        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        public FormatInfo DefaultFormatInfo
        {
            get { return m_FormatInfo; }
            set { m_FormatInfo = value; }
        }

        public ParseResult Validate(string text)
        {
            object validatedObject;
            return TryParse(text, out validatedObject, DefaultFormatInfo);
        }

        public void Parse(string text, FormatInfo formatInfo)
        {
            object validatedObject;
            ParseResult parseResult = TryParse(text, out validatedObject, formatInfo);
            if (!parseResult.Success)
            {
                // Nothing is applied on failure. On success, Update copies the parsed values and
                // raises one BindingValue notification.
                throw new ParseException(parseResult);
            }
            ((IUpdatableObject)this).Update(validatedObject);
        }

        public void Parse(string text)
        {
            Parse(text, m_FormatInfo);
        }

        public string ToString(FormatInfo formatInfo)
        {
            // The format is width, a space, the interpretation keyword, and then the match keyword
            // with no separator between them. TryParse relies on the number coming before the
            // interpretation keyword.
            StringBuilder text = new StringBuilder(this.Width.ToString(formatInfo));
            text.Append(" ");
            if (this.Interpretation == WindowInterpretation.Absolute)
            {
                text.Append(Absolute);
            }
            else
            {
                text.Append(Relative);
            }
            if (this.ComponentMatch == ComponentMatch.First)
            {
                text.Append(First);
            }
            else if (this.ComponentMatch == ComponentMatch.Greatest)
            {
                text.Append(Greatest);
            }
            else if (this.ComponentMatch == ComponentMatch.Nearest)
            {
                text.Append(Nearest);
            }
            else if (this.ComponentMatch == ComponentMatch.Spectrum)
            {
                text.Append(Spectrum);
            }
            else if (this.ComponentMatch == ComponentMatch.SpectrumTime)
            {
                text.Append(SpectrumTime);
            }
            return text.ToString();
        }

        /// <summary>
        /// Gets or sets the User Interface value of the object typically display through a binding.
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
                // Invalid text throws ParseException and leaves the window unchanged.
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

        /// <summary>
        /// This event is raised when a member of the type is about to change or changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Handlers added or removed while editing go to this instance's event, as outside
                // an edit.
                m_PropertyChanged += value;
            }
            remove
            {
                m_PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Notifies when a property changed.
        /// </summary>
        /// <param name="info">The name of the changed property.</param>
        private void NotifyPropertyChanged(string info)
        {
            if (m_PropertyChanged != null)
            {
                // Events for other property names always pass. Only BindingValue is subject to the
                // suppression flag.
                if ((info != PropertyBindingValue) || m_FireNotifyBindingValueChangedEvent)
                {
                    m_PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
        }

        /// <summary>
        /// Notifies when a property changed.
        /// </summary>
        /// <param name="e">The event arguments holding the name of the changed property.</param>
        private void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (m_PropertyChanged != null)
            {
                if ((e.PropertyName != PropertyBindingValue) || m_FireNotifyBindingValueChangedEvent)
                {
                    m_PropertyChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Use to compare two Window objects with each other.
        /// </summary>
        /// <param name="obj">A Window to compare with this instance or a null reference (Nothing in Visual Basic).</param>
        /// <returns>
        /// Less than zero. This instance precedes <paramref name="obj">obj</paramref> in the sort order. 
        /// Zero. This instance occurs in the same position in the sort order as <paramref name="obj">obj</paramref>.
        /// Greater than zero. This instance follows <paramref name="obj">obj</paramref> in the sort order. 
        /// </returns>
        /// <exception cref="ArgumentNullException">When <paramref name="obj">obj</paramref> is null.</exception>
        /// <exception cref="ArgumentException">When <paramref name="obj">obj</paramref> is not of the type Window.</exception>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            IWindow peakWindow = obj as Window;
            if (peakWindow == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIValue, obj.GetType().ToString()));
            }
            // Ordering is by the formatted text, compared with the current culture. For example, a
            // width of 10 sorts before a width of 9, and the display format affects the result.
            return (this.ToString().CompareTo(peakWindow.ToString()));
        }

        /// <summary>
        /// Compare two Window objects with each other.
        /// </summary>
        /// <param name="windowA">Object to examine.</param>
        /// <param name="windowB">Object to compare with <paramref name="windowA">windowA</paramref>.</param>
        /// <param name="compareParent">true to include the Parent when comparing.</param>
        /// <param name="compareDeep"><see langword="true"/> if a deep comparison is required otherwise <see langword="false"/>.</param>
        /// <returns><see langword="true"/> if the windows are equal otherwise <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="windowA">windowA</paramref> or <paramref name="windowB">windowB</paramref> is null.</exception>
        public static bool CompareWindow(Window windowA, Window windowB, bool compareParent, bool compareDeep)
        {
            if (windowA == null)
            {
                throw new ArgumentNullException("windowA");
            }
            if (windowB == null)
            {
                throw new ArgumentNullException("windowB");
            }
            // Parents are compared by reference. DefaultFormatInfo takes no part in equality.
            if (compareParent && windowA.Parent != windowB.Parent)
            {
                return false;
            }
            return windowA.CheckBestHitsOnly == windowB.CheckBestHitsOnly
                && windowA.CheckMassRatio == windowB.CheckMassRatio
                && windowA.ComponentMatch == windowB.ComponentMatch
                && windowA.Interpretation == windowB.Interpretation
                && windowA.ReadOnly == windowB.ReadOnly
                && TypeSystemUtilities.CompareNumericValue(windowA.Width, windowB.Width, compareDeep);
        }

        #endregion IValue Members

        #region IEditableObject Members

        /// <summary>
        /// Begins an edit on an object.
        /// All change notificatins are surpressed, including bindings.
        /// </summary>
        public void BeginEdit()
        {
            // The backup must be filled while m_Editing is still false. Otherwise the reads of
            // this instance inside Update would be redirected to the backup being built. A second
            // BeginEdit during an edit does nothing.
            if (!m_Editing)
            {
                m_Backup = new Window(Parent);
                ((IUpdatableObject)m_Backup).Update(this);
                m_Editing = true;
            }
        }

        /// <summary>
        /// Discards changes since the last Edit call and restores the original values.
        /// </summary>
        public void CancelEdit()
        {
            // Clearing the flag makes the accessors read this instance's own fields again. Changes
            // made while editing only ever reached the backup, so dropping it discards them.
            m_Editing = false;
            Width.CancelEdit();
            m_Backup = null;
        }

        /// <summary>
        /// Pushes changes since the last Edit call to the original object.
        /// </summary>
        public void EndEdit()
        {
            if (m_Editing)
            {
                // Clear the flag before Update, so the setters write to this instance and not back
                // into the backup.
                m_Editing = false;
                Width.EndEdit();
                ((IUpdatableObject)this).Update(m_Backup);
            }
        }

        #endregion IEditableObject Members

        #region IUpdatableObject Members

        void IUpdatableObject.Update(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // ReadOnly and DefaultFormatInfo are not copied. Only the five values below are.
            IWindow other = value as IWindow;
            if (other == null)
            {
                throw new ArgumentException(Resources.InvalidIValue);
            }
            try
            {
                // This suppresses the BindingValue event of each setter below. The finally block
                // then raises a single one, even when a setter throws. The flag is set to true at
                // the end, not restored to its earlier value.
                m_FireNotifyBindingValueChangedEvent = false;
                // Interpretation must be set before Width. The Interpretation setter replaces
                // m_Width with a width of the other type, which would discard a value assigned
                // earlier.
                Interpretation = other.Interpretation;
                Width.Value = other.Width.Value;
                ComponentMatch = other.ComponentMatch;
                CheckMassRatio = other.CheckMassRatio;
                CheckBestHitsOnly = other.CheckBestHitsOnly;
            }
            finally
            {
                m_FireNotifyBindingValueChangedEvent = true;
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        #endregion IUpdatableObject Members

        #region ICmSerializable Members

        private static List<Type> m_KnownTypeList = null;
        /// <summary>
        /// The list is built on the first call and then shared by all windows.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericValue));
                m_KnownTypeList.Add(typeof(NumericFormatInfo));
            }
            return m_KnownTypeList;
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Unhook before replacing the width, so the old instance stops forwarding events. Then
            // hook the width that was just read.
            m_EventNotificationHelper.UnhookEventNotifications();
            m_Width = source.ReadKnownObject<NumericValue>(PropertyWidth, true);
            m_EventNotificationHelper.HookEventNotifications();
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyWidth, m_Width);
        }
        #endregion ICmSerializable Members

        public void AddToHash(IHashWriter writer)
        {
            // The order of these writes defines the hash. Reordering them, or adding writes,
            // changes the hash of every existing window.
            writer.WriteBool(CheckBestHitsOnly);
            writer.WriteBool(CheckMassRatio);
            writer.WriteEnum(Interpretation);
            // UncheckedValue is used here, not the checked Value.
            writer.WriteDouble(Width.UncheckedValue);
            writer.WriteEnum(ComponentMatch);
            writer.WriteBool(ReadOnly);
            writer.WriteObject(DefaultFormatInfo);
        }
    }
}
