/*
 * Holds a peak-measurement setting made of a type, an option and an ISTD-exclusion flag, and
 * converts it to and from localized display text. Parse runs TryParse, which builds a fresh
 * instance from the text, then copies its three values into this one through Update; ToString and
 * BindingValue produce text in the same form from the current values. Between BeginEdit and
 * EndEdit the three value properties read and write a backup copy, and EndEdit copies that backup
 * back in through Update. Each value setter raises change notifications for its own name and for
 * BindingValue, and Update merges the BindingValue ones into a single event.
 */
namespace Mivotor.Chromeleon.Data
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Text;

	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.Common.DataTypes;
	using Mivotor.Chromeleon.Data.Utilities;
	using Mivotor.Chromeleon.Data.Properties;
	using Mivotor.Common.Globalization;
	using Mivotor.Common.Serialization;
	
	/// <summary>
	/// Determines how peaks are measured. There are two types of 
	/// peak measurements: peak area (concentration) and peak height. 
	/// Also, there are two representation: as an absolute value or 
	/// as a percentage of all peaks. This allows for the creation of 
	/// six different peak measurements.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
	public class Integration : IIntegration, IValue, INotifyPropertyChanged, IComparable, IEditableObject, IUpdatableObject, IHashable
	{
		#region Public Constants

		/// <summary>
		/// Property names passed in change notifications; PropertyBindingValue is also the one name
		/// that the suppression flag can silence.
		/// </summary>
		public const string PropertyType = "Type";
		public const string PropertyOption = "Option";
		public const string PropertyExcludeISTDComponents = "ExcludeISTDComponents";
		public const string PropertyBindingValue = "BindingValue";

		#endregion public constants

		#region Private Fields

		/// <summary>
		/// Serialized under the member name "Type"; the initial default value is replaced by Area
		/// in both constructors.
		/// </summary>
		[CmDataMember(MemberName = "Type")]
		private EnumSerializationAdapter<IntegrationType> m_Type = new EnumSerializationAdapter<IntegrationType>(default(IntegrationType));

		[CmDataMember(MemberName = "Option")]
		private EnumSerializationAdapter<IntegrationOption> m_Option = new EnumSerializationAdapter<IntegrationOption>(default(IntegrationOption));

		/// <summary>
		/// Only written out as text for the two relative types, but it is still stored, compared
		/// and hashed for every type.
		/// </summary>
		[CmDataMember(MemberName = "ExcludeISTDComponents")]
		private bool m_ExcludeISTDComponents = false; 

		/// <summary>
		/// Serialized and hashed, but neither Update nor the internal copy constructor copies it,
		/// so parsed or copied values keep this instance's own format settings.
		/// </summary>
		[CmDataMember(MemberName = "FormatInfo")]
		private FormatInfo m_FormatInfo = new FormatInfo();

		/// <summary>
		/// Working copy that receives all property reads and writes while m_Editing is true; it is
		/// null outside an edit.
		/// </summary>
		private Integration m_Backup;
		/// <summary>
		/// Set by BeginEdit and cleared by EndEdit or CancelEdit; it routes the property accessors
		/// to m_Backup.
		/// </summary>
		private bool m_Editing;
		private GenericChromeleonType<Integration> m_ChromelType;
		private event PropertyChangedEventHandler m_PropertyChanged;
		private PropertyEventNotificationHelper m_EventNotificationHelper;
		/// <summary>
		/// Localized names loaded once per instance; TryParse matches against them and ToString
		/// writes them, so text round-trips only under the same resource culture.
		/// </summary>
		private readonly string Area = CellValueResources.Integration_Area;
		private readonly string Height = CellValueResources.Integration_Height;
		private readonly string RelativeHeight = CellValueResources.Integration_RelativeHeight;
		private readonly string RelativeArea = CellValueResources.Integration_RelativeArea;
		private readonly string CEArea = CellValueResources.Integration_CEArea;
		private readonly string AllPeaks = CellValueResources.Integration_AllPeaks;
		private readonly string IdentifiedPeaksOnly = CellValueResources.Integration_IdentifiedPeaksOnly;
		private readonly string NoISTD = CellValueResources.Integration_NoISTD;
		/// <summary>
		/// Built lazily by GetKnownTypes and shared by all instances.
		/// </summary>
		private static List<Type> m_KnownTypeList;

		/// <summary>
		/// While false, NotifyPropertyChanged drops events for PropertyBindingValue only; Update
		/// clears it so its three setter calls don't each announce a BindingValue change.
		/// </summary>
		private bool m_FireNotifyBindingValueChangedEvent = true;

		#endregion private fields

		#region Constructors

		/// <summary>
		/// Starts as Area with AllPeaks and no ISTD exclusion; events from the notification helper
		/// are forwarded through NotifyPropertyChanged, so they obey the same BindingValue
		/// suppression.
		/// </summary>
		public Integration()
		{
			m_ChromelType = new GenericChromeleonType<Integration>(this, false, false);
			this.m_Type.Value = IntegrationType.Area;
			this.m_Option.Value = IntegrationOption.AllPeaks;
			m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
			m_EventNotificationHelper.PropertyChanged += new PropertyChangedEventHandler(OnEventNotificationHelper_PropertyChanged);
			m_EventNotificationHelper.HookEventNotifications();
		}
		/// <summary>
		/// Copies through the other instance's getters, so an instance in the middle of an edit
		/// hands over its pending backup values; the format info is not copied and stays a new
		/// default.
		/// </summary>
		internal Integration(Integration other)
		{
			m_ChromelType = new GenericChromeleonType<Integration>(this, false, false);
			this.m_Type.Value = other.Type;
			this.m_Option.Value = other.Option;
			this.m_ExcludeISTDComponents = other.ExcludeISTDComponents;
			m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
			m_EventNotificationHelper.PropertyChanged += new PropertyChangedEventHandler(OnEventNotificationHelper_PropertyChanged);
			m_EventNotificationHelper.HookEventNotifications();
		}
		#endregion constructors

		
        #region Private Methods

        /// <summary>
		/// Try to create a Integration from a String. If the first word is matching to one 
		/// of the IntegrationTypes, try to parse the other parts 
		/// inside the ( ). The format is IntegrationType(IntegrationOption, ExcludeISTDComponents).
		/// </summary>
		private ParseResult TryParse(string text, out Object result, FormatInfo formatInfo)
		{
			// A fresh instance, so a failed parse leaves this object untouched and an omitted ISTD
			// part defaults to false.
			Integration integration = new Integration();
			result = null;
			text = text.Trim();
			// Lowercasing is redundant with the case-insensitive comparisons below, but it also
			// normalizes the parts cut out for the option and ISTD checks.
			text = text.ToLower(CultureInfo.CurrentCulture);

			if (text.Length == 0)
			{
				return new ParseResult(ParseError.Error, ProcessingMethodResources.ParseERR_EmptyStringNotAllowed);
			}

			// get the first word.
			string firstWord;
			// An opening parenthesis at index 0 is treated like none: the whole text becomes the
			// first word.
			int parenthesesIndex = text.IndexOf("(");

			if (parenthesesIndex <= 0)
			{ 
				firstWord = text;
			}
			else
			{	
				// A first word with parentheses is possible. E.g. "rel. area (all peaks)" 
				// In this case, we remove the parentheses and its string and trim the result.
				firstWord = text.Substring(0, parenthesesIndex).Trim();
			}

			// For a text of the form name(option,istd), only the part before "(" is matched here,
			// after trimming.
			if (firstWord.Equals(Area, System.StringComparison.CurrentCultureIgnoreCase))
			{
				integration.Type = IntegrationType.Area;
			}
			else if (firstWord.Equals(Height, System.StringComparison.CurrentCultureIgnoreCase))
			{
				integration.Type = IntegrationType.Height;
			}
			else if (firstWord.Equals(RelativeArea, System.StringComparison.CurrentCultureIgnoreCase))
			{
                integration.Type = IntegrationType.RelativeArea;
			}
			else if (firstWord.Equals(RelativeHeight, System.StringComparison.CurrentCultureIgnoreCase))
			{
				integration.Type = IntegrationType.RelativeHeight;
			}
			else if (firstWord.Equals(CEArea, System.StringComparison.CurrentCultureIgnoreCase))
			{
                integration.Type = IntegrationType.CollectedPeakArea;
			}
            else
            {
                // Any word that matches none of the five localized type names is rejected before
                // options are looked at.
                return new ParseResult(ParseError.CantParseAsType,
                    Resources.UnknownIntegrationType);
            }

			//integration Option only matters for RelArea & RelHeight
			if (integration.Type == IntegrationType.RelativeArea || integration.Type == IntegrationType.RelativeHeight)
			{
				// The relative types require an option, so a bare relative name without
				// parentheses fails.
				if (parenthesesIndex < 0)
				{
					return new ParseResult(ParseError.CantParseAsType,
						ProcessingMethodResources.ParseERR_Integration_OptionCouldNotParsed);
				}
				// The option ends at the first comma after "(", or at the first ")" when there is
				// no comma; for name(option) the delimiter is the ")".
				int delimiter = text.IndexOf(",", parenthesesIndex);
				if (delimiter < 0)
				{
					delimiter = text.IndexOf(")", parenthesesIndex);
				}
				if (delimiter < 0)
				{
					return new ParseResult(ParseError.CantParseAsType,
						ProcessingMethodResources.ParseERR_Integration_OptionCouldNotParsed);
				}
				// Example: in "n(ab,cd)" with "(" at 1 and "," at 4, this takes the text from
				// index 2 with length 4-1-1=2, which is "ab", then trims it.
				string integrationOption = text.Substring(parenthesesIndex + 1, delimiter - parenthesesIndex - 1).Trim();
				if (integrationOption.Equals(AllPeaks, System.StringComparison.CurrentCultureIgnoreCase))
				{
					integration.Option = IntegrationOption.AllPeaks;
				}
				else if (integrationOption.Equals(IdentifiedPeaksOnly, System.StringComparison.CurrentCultureIgnoreCase))
				{
					integration.Option = IntegrationOption.IdentifiedPeaksOnly;
				}
				else
				{
					return new ParseResult(ParseError.CantParseAsType,
						ProcessingMethodResources.ParseERR_Integration_OptionCouldNotParsed);
				}

				// True only when the delimiter is the first comma in the whole text, i.e. a third
				// part follows the option.
				if (delimiter == text.IndexOf(","))
				{
					// A missing closing parenthesis is accepted; the ISTD part then runs to the
					// end of the text.
					int endOfString = text.IndexOf(")");
					if (endOfString < 0) 
					{
						endOfString = text.Length;
					}

					// For "n(ab,cd)" with "," at 4 and ")" at 7, this takes "cd" from index 5 with
					// length 7-4-1=2.
					string excludeISTDComponents = text.Substring(delimiter + 1, endOfString - delimiter - 1).Trim() ;

					// Only an exact match of the localized no-ISTD keyword sets the flag; any
					// other text, including empty, leaves it false without an error.
					if (excludeISTDComponents.Equals(NoISTD, System.StringComparison.CurrentCultureIgnoreCase))
					{
						integration.ExcludeISTDComponents = true;
					}
					else
					{
						integration.ExcludeISTDComponents = false;
					}
				}
			}
			else if (parenthesesIndex > 0)
			{
				// Area, height and collected peak area accept no parenthesized part at all.
				return new ParseResult(ParseError.CantParseAsType,
					string.Format(CultureInfo.CurrentCulture, ProcessingMethodResources.ParseERR_Integration_TypeMayNotHaveOptions, firstWord));
			}
			// Only a successful parse returns an instance; on every error path result stays null.
			result = integration;
			
			return new ParseResult(ParseError.Success, string.Empty);
		}
		#endregion private methods

        #region Public Properties

        [GlobalizedProperty(ShortNameId = "Integration_Type_ShortName",
		DisplayNameId = "Integration_Type_DisplayName",
		DescriptionId = "Integration_Type_Description")]
		[Bindable(true)]
		public IntegrationType Type
		{
			// During an edit this returns the pending backup value, so ToString, CompareTo and
			// AddToHash also see the pending value.
			get 
			{
				if (m_Editing)
				{
					return m_Backup.Type;
				}
				else
				{
					return m_Type.Value;
				}
			}
			set 
			{
				// During an edit the new value goes to the backup only and this instance raises no
				// notification; EndEdit later applies it with notifications.
				if(m_Editing)
				{
					m_Backup.Type = value;
				}
				else
				{
					// set the value
					m_Type.Value = value;
					// Raised on every assignment, even when the value is unchanged.
					NotifyPropertyChanged(PropertyType);
					NotifyPropertyChanged(PropertyBindingValue);
				}
			}
		}
		
		[GlobalizedProperty(ShortNameId = "Integration_Option_ShortName",
		DisplayNameId = "Integration_Option_DisplayName",
		DescriptionId = "Integration_Option_Description")]
		[Bindable(true)]
		public IntegrationOption Option
		{
			// Same editing routing as Type.
			get 
			{
				if (m_Editing)
				{
					return m_Backup.Option;
				}
				else
				{
					return m_Option.Value;
				}
			}
			set 
			{
				// Same editing routing and notification order as the Type setter.
				if(m_Editing)
				{
					m_Backup.Option = value;
				}
				else
				{
					// set the value
					m_Option.Value = value;
					NotifyPropertyChanged(PropertyOption);
					NotifyPropertyChanged(PropertyBindingValue);
				}
			}
		}

		[GlobalizedProperty(ShortNameId = "Integration_ExcludeISTDComponents_ShortName",
		DisplayNameId = "Integration_ExcludeISTDComponents_DisplayName",
		DescriptionId = "Integration_ExcludeISTDComponents_Description")]
		[Bindable(true)]
		public bool ExcludeISTDComponents
		{
			// Same editing routing as Type.
			get 
			{
				if (m_Editing)
				{
					return m_Backup.ExcludeISTDComponents;
				}
				else
				{
					return m_ExcludeISTDComponents;
				}
			}
			set 
			{
				// Same editing routing and notification order as the Type setter.
				if (m_Editing)
				{
					m_Backup.ExcludeISTDComponents = value;
				}
				else
				{
					// set the value
					m_ExcludeISTDComponents = value;
					NotifyPropertyChanged(PropertyExcludeISTDComponents);
					NotifyPropertyChanged(PropertyBindingValue);
				}
			}
		}
		#endregion properties

        #region Public Methods

        /// <summary>
        /// Uses the instance's own format info, which ToString(FormatInfo) does not currently
        /// consult.
        /// </summary>
        public override string ToString()
		{
			return this.ToString(DefaultFormatInfo);
		}
		#endregion

		#region PropertyChanged support

		private void OnEventNotificationHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(e);
		}

		[Bindable(true)]
		public string BindingValue
		{
			// Reads and writes go through ToString and Parse, so setting an invalid text throws
			// ParseException from the setter.
			get { return ToString(); }
			set { Parse(value, DefaultFormatInfo); }
		}
		#endregion PropertyChanged support


        #region ITextFormattable Members

        /// <summary>
        /// On success the parsed values are copied in with Update, which raises one BindingValue
        /// notification; on failure nothing changes and the ParseResult is carried by the
        /// exception.
        /// </summary>
        public void Parse(string text, FormatInfo formatInfo)
		{
			object result;
			ParseResult r = TryParse(text, out result, formatInfo);
			if (!r.Success)
			{
				throw new Mivotor.Chromeleon.Common.DataTypes.ParseException(r);
			}
			else
			{
				((IUpdatableObject)this).Update(result);
			}
		}

		public void Parse(string text)
		{
			Parse(text, m_FormatInfo);
		}

		/// <summary>
		/// Converts the provider with FormatInfo.From before storing it.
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

		/// <summary>
		/// Relative types produce name(option) or name(option,no-ISTD) without spaces; TryParse
		/// trims around each part, so this output parses back to the same values.
		/// </summary>
		public string ToString(FormatInfo formatInfo)
		{
			StringBuilder sb = new StringBuilder();

			if ( Type == IntegrationType.Area)
			{
				sb.Append(this.Area);
			}
			else if (Type == IntegrationType.Height)
			{
                sb.Append(this.Height);
			}
			else if (Type == IntegrationType.RelativeArea )
			{
				sb.Append(this.RelativeArea);
			}
			else if (Type == IntegrationType.RelativeHeight)
			{
				sb.Append(this.RelativeHeight);
			}
			else if (Type == IntegrationType.CollectedPeakArea)
			{
				sb.Append(this.CEArea);
			}

			// If it's one of the two relative options, append option
			// and possibly "no istd" keyword.
			if (Type == IntegrationType.RelativeArea || Type == IntegrationType.RelativeHeight)
			{
				sb.Append("(");
				if(Option == IntegrationOption.AllPeaks)
				{
					sb.Append(AllPeaks);
				}
				else if(Option == IntegrationOption.IdentifiedPeaksOnly)
				{
					sb.Append(IdentifiedPeaksOnly);
				}
				
				// The keyword follows the comma directly, matching the third part that TryParse
				// reads after the first comma.
				if(ExcludeISTDComponents)
				{
					sb.Append(",");
					sb.Append(NoISTD);
				}
				sb.Append(")");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Runs the same parse as Parse but discards the built instance, so this object is never
		/// changed.
		/// </summary>
		public ParseResult Validate(string text)
		{
			object result;
			return TryParse(text, out result, DefaultFormatInfo);
		}
		#endregion


        #region IValue Members

        /// <summary>
        /// Returns the CmType describing this IValue
        /// </summary>
        public IType ChromeleonType
		{
			// Created in the constructors with this instance as its value.
			get { return m_ChromelType; }
		}
		#endregion IValue Members


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Handlers added or removed during an edit are attached to or detached from this instance,
        /// as outside an edit.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
		{
			// Both branches attach to the same backing delegate, so subscriptions do not depend on
			// the edit state.
			add
			{
				if (m_Editing)
				{
					m_PropertyChanged += value;
				}
				else
				{
					m_PropertyChanged += value; 
				}
			}
			remove
			{
				if (m_Editing)
				{
					m_PropertyChanged -= value;
				}
				else
				{
					m_PropertyChanged -= value;
				}
			}
		}

		private void NotifyPropertyChanged(string info)
		{
			if (m_PropertyChanged != null)
			{
				// BindingValue events are dropped while Update is copying values; every other
				// property name always passes.
				if (info != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent)
				{
					m_PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
			}
		}

		private void NotifyPropertyChanged(PropertyChangedEventArgs e)
		{
			if (m_PropertyChanged != null)
			{
				// Same filter as above, applied to events forwarded from the notification helper.
				if (e.PropertyName != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent)
				{
					m_PropertyChanged(this, e);
				}
			}
		}
		#endregion

		#region IComparable Members
		/// <summary>
		/// Compares this instance with another object.
		/// </summary>
		/// <param name="obj">The Integration object that will be compared with this instance.</param>
		/// <returns>a value indicating the relative order of the comparands.</returns>
		public int CompareTo(object obj)
		{
			// Only another Integration is accepted; anything else throws instead of being ordered.
			if (obj == null) throw new ArgumentNullException("obj");
			Integration other = obj as Integration;
			if (other == null) throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.UnknownIntegrationType, obj.GetType().ToString()));
			// Orders by the localized display text under the current culture, so the order can
			// differ between cultures.
			return this.ToString().CompareTo(other.ToString());
		}

		/// <summary>
		/// check if two Integration equals.
		/// 
		/// We can't write the general .CompareTo() here, because we want to know 
		/// if two methods have the same Integration. The CompareTo() function would 
		/// only tell us, which idx is smaller than the other. 
		/// </summary>
		public static bool CompareIntegration( Integration integrationA, Integration integrationB )
		{
            if (integrationA == null) throw new ArgumentNullException("integrationA");
            if (integrationB == null) throw new ArgumentNullException("integrationB");

            // Compares the three values directly, so two relative settings that print alike but
            // differ in a hidden field count as different, and format info is ignored.
            if ( (integrationA.ExcludeISTDComponents == integrationB.ExcludeISTDComponents) &&
                    (integrationA.Option == integrationB.Option) &&
                    (integrationA.Type == integrationB.Type) )
            {
                return true;
            }
            else
            {
                return false;
            }
		}

        #endregion

        #region IEditableObject Members

        public void BeginEdit()
		{
			if (!m_Editing)
			{
				// Update runs while m_Editing is still false, so the backup receives this
				// instance's real current values.
				m_Backup = new Integration();
				((IUpdatableObject)m_Backup).Update(this);
				m_Editing = true;
			}
		}

		public void CancelEdit()
		{
			// Dropping the backup discards every change made since BeginEdit; the stored fields
			// were never touched.
			m_Editing = false;
			m_Backup = null;
		}

		public void EndEdit()
		{
			if (m_Editing)
			{
				// Must be cleared before Update so that the setters write the real fields instead
				// of the backup, and the getters on m_Backup return its pending values.
				m_Editing = false;
				((IUpdatableObject)this).Update(m_Backup);
			}
		}
		#endregion

		#region IUpdatableObject Members

		void IUpdatableObject.Update(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			IIntegration v = value as IIntegration;
			if (v == null)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidIValue, value.GetType().ToString()));
			}

			try
			{
				// Each setter still raises its own property name here; only the BindingValue
				// events are held back.
				m_FireNotifyBindingValueChangedEvent = false;
				this.Type = v.Type;
				this.Option = v.Option;
				this.ExcludeISTDComponents = v.ExcludeISTDComponents;
			}
			finally
			{
				// Runs even if a setter throws, so the flag is restored and one BindingValue event
				// is raised after the copy.
				m_FireNotifyBindingValueChangedEvent = true;
				NotifyPropertyChanged(PropertyBindingValue);
			}
		}
		#endregion
		
		#region IKnownTypes

		/// <summary>
		/// This method returns Integration's known types for the serializer.
		/// </summary>
		private static IEnumerable<Type> GetKnownTypes()
		{
			// The list is created on first use and reused on every later call.
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add(typeof(FormatInfo));
			}
			return m_KnownTypeList;
		}
		#endregion IKnownTypes

		#region IHashable Members

		public void AddToHash(IHashWriter writer)
		{

			// The write order is part of the hash, so reordering these calls changes the hash
			// value; during an edit the pending backup values are hashed.
			writer.WriteEnum(this.Type);
			writer.WriteEnum(this.Option);
			writer.WriteBool(this.ExcludeISTDComponents);
			writer.WriteObject(DefaultFormatInfo);
		}

		#endregion
	}
}
