using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Xml.Schema;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using System.Collections;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents the standard method that is stored in every component of the component table.
	/// </summary>
	[ KnownType( typeof( StringValue ) ) ]
	[ CmDataContract( KnownTypes = @"GetKnownTypes" ) ]
	[ DataContract( Namespace = @"http://www.mivotor.example/namespaces/chromeleon" ) ]
	public class StandardMethod : IStandardMethod, IValue, INotifyPropertyChanged, IComparable,
		IEditableObject, IUpdatableObject, ICmSerializable, IHashable
	{
		/// <summary>
		/// The labels come from localized resources, so formatted text parses back only under the
		/// same UI culture.
		/// </summary>
		private readonly string External = CellValueResources.StandardMethod_External;
		private readonly string Internal = CellValueResources.StandardMethod_Internal;
		private readonly string InternalExternal = CellValueResources.StandardMethod_InternalExternal;
		private readonly string VariableInternal = CellValueResources.StandardMethod_VariableInternal;
		private readonly string VariableInternalExternal = CellValueResources.StandardMethod_VariableInternalExternal;
		private readonly string ISTD = CellValueResources.StandardMethod_ISTD;
		private readonly string ISTDInternal = CellValueResources.StandardMethod_ISTDInternal;
		private readonly string ISTDInternalExternal = CellValueResources.StandardMethod_ISTDInternalExternal;
		private readonly string ISTDVariableInternal = CellValueResources.StandardMethod_ISTDVariableInternal;
		private readonly string ISTDVariableInternalExternal = CellValueResources.StandardMethod_ISTDVariableInternalExternal;

		#region Property names

		/// <summary>
		/// The name of the <see cref="MethodType"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "MethodType". 
		/// </remarks>
		public const string PropertyMethodType = "MethodType";

		/// <summary>
		/// The name of the <see cref="InternalStandardType"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "InternalStandardType". 
		/// </remarks>
		public const string PropertyInternalStandardType = "InternalStandardType";

		/// <summary>
		/// The name of the <see cref="AssociatedISTDComponent"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "AssociatedISTDComponent". 
		/// </remarks>
		public const string PropertyAssociatedISTDComponent = "AssociatedISTDComponent";

		/// <summary>
		/// The name of the <see cref="IsISTDComponent"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "IsISTDComponent". 
		/// </remarks>
		public const string PropertyIsISTDComponent = "IsISTDComponent";

		/// <summary>
		/// The name of the <see cref="UseChannel"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "UseChannel". 
		/// </remarks>
		public const string PropertyUseChannel = "UseChannel";

		/// <summary>
		/// The name of the <see cref="Channel"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "Channel". 
		/// </remarks>
		public const string PropertyChannel = "Channel";

		/// <summary>
		/// The name of the <see cref="BindingValue"/> property.
		/// </summary>
		/// <remarks>
		/// The value of this property is "BindingValue". 
		/// </remarks>
		public const string PropertyBindingValue = "BindingValue";

		#endregion Property names

		#region Data members

		[ DataMember ]
		[ CmDataMember( MemberName = @"MethodType" ) ]
		private EnumSerializationAdapter< StandardMethodType > m_MethodType = new EnumSerializationAdapter< StandardMethodType >( default( StandardMethodType ) );

		[ DataMember ]
		[ CmDataMember( MemberName = @"InternalStandardType" ) ]
		private EnumSerializationAdapter< InternalStandardType > m_InternalStandardType = new EnumSerializationAdapter< InternalStandardType >( default( InternalStandardType ) );

		/// <summary>
		/// This field has no CmDataMember; the channel is written and read explicitly in WriteTo
		/// and ReadFrom.
		/// </summary>
		[ DataMember ]
		private StringValue m_Channel;

		[ DataMember ]
		[ CmDataMember( MemberName = @"IsISTDComponent" ) ]
		private bool m_IsISTDComponent;

		[ DataMember ]
		[ CmDataMember( MemberName = @"UseChannel" ) ]
		private bool m_UseChannel;

		[ DataMember ]
		[ CmDataMember( MemberName = @"FormatInfo" ) ]
		private FormatInfo m_FormatInfo = new FormatInfo();

		private const string AssociatedISTComponentCopiedIdID =
			@"AssociatedISTDComponentCopiedId";

		/// <summary>
		/// The copied id is what persists, compares and hashes. The reference below is resolved
		/// from it.
		/// </summary>
		private Guid? m_AssociatedISTDComponentCopiedId = null;
		private IComponent m_AssociatedISTDComponent = null;

		#endregion Data members

		#region Events

		private event PropertyChangedEventHandler m_PropertyChanged;

		#endregion Events

		#region Member variables

		private IComponent m_Parent;
		private StandardMethod m_Backup;
		/// <summary>
		/// This is set only during Update, and while set it makes LoadDataMode true.
		/// </summary>
		private bool m_Updating;
		private bool m_Editing;
		private GenericChromeleonType< StandardMethod > m_ChromelType;
		/// <summary>
		/// When false, BindingValue notifications are dropped, so that a compound change raises it
		/// once.
		/// </summary>
		private bool m_FireNotifyBindingValueChangedEvent = true;
		#endregion

		#region Construction and cloning

		/// <summary>
		/// Constructs a new <see cref="StandardMethod"/> object.
		/// </summary>
		private StandardMethod()
		{
			// New objects start as External with internal standard type Internal. Changes reported
			// by the helper are re-raised as this object's own.
			m_ChromelType = new GenericChromeleonType< StandardMethod >( this, false, false );
			m_MethodType.Value = StandardMethodType.External;
			m_InternalStandardType.Value = InternalStandardType.Internal;
			m_EventNotificationHelper = new PropertyEventNotificationHelper( this );
			m_EventNotificationHelper.PropertyChanged +=
				OnEventNotificationHelper_PropertyChanged;
		}

		/// <summary>
		/// Constructs a new <see cref="StandardMethod"/> object.
		/// </summary>
		public StandardMethod( IComponent parent ) : this( parent, null ) {}


		/// <summary>
		/// Constructs a new <see cref="StandardMethod"/> object.
		/// </summary>
		/// <param name="parent">The parent that this object belongs to.</param>
		/// <param name="fieldCollection">only used when loaded of clipboard</param>
		internal StandardMethod( IComponent parent, IFieldCollection fieldCollection ) : this()
		{
			if( parent == null )
			{
				throw new ArgumentNullException( @"parent" );
			}
			// When the parent already belongs to a table, the table's field collection replaces
			// the argument.
			if( parent.Parent != null )
			{
				fieldCollection = parent.Parent.FieldCollection;
			}

			m_Parent = parent;
			m_Channel = new StringValue(
				ProcessingMethod.GetChromelType(
					@"StandardMethod", @"StandardMethodChannel",
					fieldCollection,
					ComponentDefaults.Instance,
					false ) as ITypeString );
			m_EventNotificationHelper.HookEventNotifications();
		}

		/// <summary>
		/// The association is copied only as its copied id. The reference stays null until
		/// ApplyParentList resolves it.
		/// </summary>
		internal StandardMethod( StandardMethod other, IComponent parent ) : this()
		{
			m_MethodType.Value = other.MethodType;
			m_InternalStandardType.Value = other.InternalStandardType;
			m_Channel = other.Channel.Clone() as StringValue;
			m_IsISTDComponent = other.IsISTDComponent;
			m_UseChannel = other.UseChannel;
			m_FormatInfo = other.m_FormatInfo.Clone() as FormatInfo;
			m_AssociatedISTDComponentCopiedId = other.m_AssociatedISTDComponentCopiedId;
			m_Parent = parent;
			m_EventNotificationHelper.HookEventNotifications();
		}
		#endregion Construction and cloning

		#region Public properties


		/// <summary>
		/// Gets and sets the standard method type.
		/// </summary>
		/// <value>
		/// Can be one of the values in <see cref="StandardMethodType"/>.
		/// </value>
		/// <exception cref="ArgumentException">The value was invalid.</exception>
		/// <remarks>
		/// <para>
		/// If the method type is <see cref="StandardMethodType.Internal"/>, the property 
		/// <see cref="AssociatedISTDComponent"/> must not be a <b>null</b> reference. If the method type is
		/// <see cref="StandardMethodType.External"/>, the property <see cref="AssociatedISTDComponent"/> must be a 
		/// <b>null</b> reference.
		/// </para>
		/// </remarks>
		[ Bindable( true ) ]
		public StandardMethodType MethodType
		{
			get
			{
				if( m_Editing )
				{
					return m_Backup.MethodType;
				}

				return ( m_MethodType.Value );
			}

			set
			{
				if( m_Editing )
				{
					m_Backup.MethodType = value;
				}
				else
				{
					if( value != ( m_MethodType.Value ) )
					{
						bool FireNotifyBindingValueChangedEventOld = m_FireNotifyBindingValueChangedEvent;
						try
						{
							// Nested setters save and restore this flag as false. Only the
							// outermost setter raises BindingValue, and it does so once, after all
							// related properties have changed.
							m_FireNotifyBindingValueChangedEvent = false;
							IComponent ISTDComponentDefault=null;
							// Outside loading, switching to Internal without an association picks
							// the first available ISTD component. With no candidate the switch is
							// refused with ArgumentException and the type stays unchanged.
							if( !LoadDataMode && m_AssociatedISTDComponent == null)
							{
								if(value==StandardMethodType.Internal)
								{
									if( m_Parent == null)
										throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.MissingParent,@"standard method",@"component"));
									if(m_Parent.Parent==null)
										throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.MissingParent,"standard method","component table"));
									IList<IComponent> alISTDComponents = GetAvailableISTDComponents();
									if(alISTDComponents.Count>0)
										ISTDComponentDefault=alISTDComponents[0];
									else
										throw new ArgumentException(Resources.NoISTDComponentAvailable);
								}
							}

							// The field is written before the default ISTD is assigned. The nested
							// AssociatedISTDComponent setter therefore already sees Internal and
							// does not call back into this setter.
							m_MethodType.Value = value;
							if(ISTDComponentDefault!=null)
								AssociatedISTDComponent=ISTDComponentDefault;

							

							if (m_MethodType.Value == StandardMethodType.External)
							{
								// The fields are cleared directly rather than through the
								// AssociatedISTDComponent setter, so no separate
								// AssociatedISTDComponent notification is raised. The handler on
								// the old component is removed first.
								if(m_AssociatedISTDComponent!=null)
								{
									this.UnhookReferenceComponentEventNotification();
									m_AssociatedISTDComponent = null;
									m_AssociatedISTDComponentCopiedId = null;
								}
							}

							NotifyPropertyChanged( PropertyMethodType );
							m_FireNotifyBindingValueChangedEvent = FireNotifyBindingValueChangedEventOld;

							NotifyPropertyChanged( PropertyBindingValue );
						}
						finally
						{
							m_FireNotifyBindingValueChangedEvent = FireNotifyBindingValueChangedEventOld;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the internal standard type. 
		/// </summary>
		/// <value>
		/// Can be one of the values in <see cref="InternalStandardType"/>.
		/// </value>
		[ Bindable( true ) ]
		public InternalStandardType InternalStandardType
		{
			get
			{
				if( m_Editing )
				{
					return m_Backup.InternalStandardType;
				}

				return ( m_InternalStandardType.Value );
			}

			set
			{
				if( m_Editing )
				{
					m_Backup.InternalStandardType = value;
				}
				else
				{
					if( value != ( m_InternalStandardType.Value ) )
					{
						m_InternalStandardType.Value = value;
						NotifyPropertyChanged(
							PropertyInternalStandardType );
						NotifyPropertyChanged( PropertyBindingValue );
					}
				}
			}
		}

		[ Browsable( false ) ]
		public IComponent AssociatedISTDComponent
		{
			get
			{
				if( m_Editing )
				{
					return m_Backup.AssociatedISTDComponent;
				}

				return m_AssociatedISTDComponent;
			}

			set
			{
				if( m_Editing )
				{
					m_Backup.AssociatedISTDComponent = value;
				}
				else
				{
					if( value != m_AssociatedISTDComponent )
					{
						bool FireNotifyBindingValueChangedEventOld = m_FireNotifyBindingValueChangedEvent;
						try
						{
							m_FireNotifyBindingValueChangedEvent = false;
							if( !LoadDataMode )
							{
								// An ISTD component may not reference an ISTD itself. A non-null
								// value must be another component of the same table that is
								// flagged as ISTD.
								if(IsISTDComponent && (value!=null) )
								{
									throw new ArgumentException("The component is defined as ISTD component. So an assignment of a ISTD component is not allowed");
								}
								if( value != null)
								{
									if( m_Parent==null )
										throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.MissingParent,@"standard method",@"component"));
									if( m_Parent.Parent ==  null)
										throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.MissingParent,"standard method","component table"));
									if(GetAvailableISTDComponents().Contains(value)==false)
									{
										throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.ISTDComponentNotFound,value.Name));
									}
								}
							}
							// Unhook before replacing and hook after, so that exactly one
							// name-change handler is attached, and only to the current component.
							UnhookReferenceComponentEventNotification();
							m_AssociatedISTDComponent = value;
							this.HookReferenceComponentEventNotification();
							// The association and the type are kept consistent: a component forces
							// Internal and null forces External. The copied id is stored because
							// it, not the reference, survives serialization and cloning.
							if (value  != null)
							{
								if (MethodType != StandardMethodType.Internal)
								{
									MethodType = StandardMethodType.Internal;
								}
								m_AssociatedISTDComponentCopiedId = value.CopiedId;
							}
							else
							{
								if (MethodType != StandardMethodType.External)
								{
									MethodType = StandardMethodType.External;
								}
								m_AssociatedISTDComponentCopiedId = null;
							}

							NotifyPropertyChanged(
								PropertyAssociatedISTDComponent );
							m_FireNotifyBindingValueChangedEvent = FireNotifyBindingValueChangedEventOld;

							NotifyPropertyChanged( PropertyBindingValue );
						}
						finally
						{
							m_FireNotifyBindingValueChangedEvent = FireNotifyBindingValueChangedEventOld;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the <see cref="m_IsISTDComponent"/> property.
		/// </summary>
		/// <value>
		/// The default value is <b>false</b>.
		/// </value>
		[ Bindable( true ) ]
		public bool IsISTDComponent
		{
			get
			{
				if( m_Editing )
				{
					return m_Backup.IsISTDComponent;
				}

				return m_IsISTDComponent;
			}

			set
			{
				if( m_Editing )
				{
					m_Backup.IsISTDComponent = value;
				}
				else
				{
					if( value != m_IsISTDComponent )
					{
						bool FireNotifyBindingValueChangedEventOld = m_FireNotifyBindingValueChangedEvent;
						try
						{
							m_FireNotifyBindingValueChangedEvent = false;
							// Clearing the ISTD flag is refused while any other component of the
							// table still uses this component as its ISTD.
							if(!this.LoadDataMode && (value == false))
							{
								if(m_Parent != null && m_Parent.Parent != null)
								{
									foreach(IComponent component in m_Parent.Parent)
									{
										if(component.StandardMethod.AssociatedISTDComponent == this.Parent)
										{
											if(component != this.Parent)
											{
												throw new ArgumentException( string.Format(CultureInfo.CurrentCulture,ProcessingMethodResources.StandardMethod_ErrorSetIsISTDComponent,component.Name));
											}
										}
									}
								}
							}

							m_IsISTDComponent = value;


							// An ISTD component cannot have an association. Any existing one is
							// cleared, which also switches the type to External.
							if (value)
							{
								AssociatedISTDComponent = null;
							}
							NotifyPropertyChanged(
								PropertyIsISTDComponent );
							m_FireNotifyBindingValueChangedEvent = FireNotifyBindingValueChangedEventOld;

							NotifyPropertyChanged( PropertyBindingValue );
						}
						finally
						{
							m_FireNotifyBindingValueChangedEvent = FireNotifyBindingValueChangedEventOld;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the use channel value.
		/// </summary>
		/// <value>
		/// If set to <b>true</b> the channel property is exported to the processing method. Default is <b>false</b>.
		/// </value>
		/// <exception cref="ArgumentException">The value was invalid.</exception>
		[ Bindable( true ) ]
		public bool UseChannel
		{
			get
			{
				if( m_Editing )
				{
					return m_Backup.UseChannel;
				}

				return m_UseChannel;
			}

			set
			{
				if( m_Editing )
				{
					m_Backup.UseChannel = value;
				}
				else
				{
					if( value != m_UseChannel )
					{
						// Outside loading, turning the channel on while the channel is empty
						// pre-fills the first available channel. When none is available the
						// channel stays empty and the flag is still set.
						if(!this.LoadDataMode && string.IsNullOrEmpty(Channel.Value) )
						{
							if( value == true)
							{
								if( m_Parent == null)
									throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.MissingParent,@"standard method",@"component"));
								if(m_Parent.Parent==null)
									throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,Resources.MissingParent,@"standard method","component table"));
								IList<string> alChannels = GetAvailableChannels();
								if(alChannels.Count>0)
									Channel.Value = alChannels[0];
							}
						}
						m_UseChannel = value;

						NotifyPropertyChanged(PropertyUseChannel);

						NotifyPropertyChanged(PropertyBindingValue);
					}
				}
			}
		}

		/// <summary>
		/// Gets the IDefaultStringValue for the channel. 
		/// </summary>
		/// <value>
		/// This property can never be a <b>null</b> reference.
		/// </value>
		/// <remarks>
		/// The value of the string value may be an empty string.
		/// </remarks>
		public StringValue Channel
		{
			get
			{
				if( m_Editing )
				{
					return m_Backup.Channel;
				}

				return ( m_Channel );
			}
		}


		/// <summary>
		/// Gets and sets the parent to which this object belongs. 
		/// </summary>
		[ Browsable( false ) ]
		public IComponent Parent
		{
			get
			{ 
				return ( m_Parent ); 
			}

			internal set
			{
				if( !ReferenceEquals( value, m_Parent ) )
				{
					// A null parent is refused. Moving into a table re-resolves the ISTD reference
					// and the channel type for that table.
					if( value == null ) 
					{
						throw new ArgumentNullException( @"value" );
					}
					m_Parent = value;

					if( value != null && value.Parent != null )
					{
						this.ApplyParentList(value.Parent, false, true );
					}
				}
			}
		}

		#endregion Public properties

		internal Guid? AssociatedISTDComponentId
		{
			get
			{
				return( m_AssociatedISTDComponentCopiedId );
			}
		}

		private bool LoadDataMode
		{
			get
			{
				if( m_Updating )
				{
					return ( true );
				}

				// Load mode comes from the owning processing method. The casts are unchecked, so
				// the list must be a ComponentList and its parent a ProcessingMethod.
				return ( Parent != null &&
					Parent.Parent != null &&
					( ( ComponentList )Parent.Parent ).Parent != null &&
					( ( ProcessingMethod )( ( ComponentList )Parent.Parent ).Parent ).LoadDataMode );
			}
		}

		#region Public methods


		#region IFormatableObject implementation
		#region ToString
		/// <summary>
		/// Returns the component standard method in the string format.
		/// </summary>
		/// <returns>
		/// The internal standard type and the name of the associated ISTD component,
		/// e.g. ' (Internal) Name of the associated ISTD component (Channel Name)'.<br></br>
		/// If it is an external method returns 'External'.
		/// </returns>
		public override string ToString()
		{
			return ( ToString( DefaultFormatInfo ) );
		}

		#endregion ToString

		#region Parse
		/// <summary>
		/// Sets the standard method with values from a range of strings.
		/// </summary>
		/// <param name="text">Is a string that represents the value of the property <see cref="MethodType"/>.</param>
		/// <param name="formatInfo"> A reference to a <see cref="FormatInfo"/> object that provides information about the format of the string.</param>
		/// <exception cref="ParseException">The string was invalid.</exception>
		public void Parse( string text, FormatInfo formatInfo )
		{
			object o;

			ParseResult pr = TryParse( text, out o, formatInfo );

			if(!pr.Success)
			{
				throw (new ParseException(pr));
			}
			( ( IUpdatableObject )this ).Update( o );
		}

		/// <summary>
		/// Sets the standard method with values from a range of strings.
		/// </summary>
		/// <param name="text">Is a string that represents the value of the property <see cref="MethodType"/>.</param>
		/// <exception cref="ParseException">The string was invalid.</exception>
		public void Parse( string text )
		{
			this.Parse( text , m_FormatInfo );
		}
		#endregion Parse

		#region DefaultFormatInfo

		/// <summary>
		/// Gets and sets the default format info used for the standard method.
		/// </summary>
		IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

		public FormatInfo DefaultFormatInfo
		{
			get
			{
				return ( m_FormatInfo );
			}

			set
			{
				m_FormatInfo = value;
			}
		}

		#endregion DefaultFormatInfo

		/// <summary>
		/// Returns the component standard method in the string format.
		/// </summary>
		/// <returns>
		/// The internal standard type and the name of the associated ISTD component,
		/// e.g. ' (Internal) Name of the associated ISTD component (Channel Name)'.<br></br>
		/// If it is an external method returns 'External'.
		/// </returns>
		public  string ToString( FormatInfo formatInfo )
		{
			StringBuilder sb = new StringBuilder();
			// An ISTD component shows the label for its own type. An Internal component shows the
			// label for its ISTD's type, a space, the ISTD name and, when UseChannel is set and
			// the channel is not empty, " (channel)", e.g. "L Comp A (Ch1)". This is the form
			// TryParse reads back.
			if( this.IsISTDComponent == false)
			{
				if (MethodType == StandardMethodType.External)
				{
					sb.Append( this.External );
				}
				else if (MethodType == StandardMethodType.Internal )
				{
					// With no association only the channel part can appear, and it then starts
					// with a space.
					if( this.AssociatedISTDComponent != null)
					{
						if( this.AssociatedISTDComponent.StandardMethod.InternalStandardType == InternalStandardType.Internal )
						{
							sb.Append( this.Internal );
						}
						else if( this.AssociatedISTDComponent.StandardMethod.InternalStandardType == InternalStandardType.InternalExternal )
						{
							sb.Append( this.InternalExternal );
						}
						else if( this.AssociatedISTDComponent.StandardMethod.InternalStandardType == InternalStandardType.VariableInternal )
						{
							sb.Append( this.VariableInternal );
						}
						else if( this.AssociatedISTDComponent.StandardMethod.InternalStandardType == InternalStandardType.VariableInternalExternal )
						{
							sb.Append( this.VariableInternalExternal );
						}
						sb.Append( " " );
						sb.Append( this.AssociatedISTDComponent.Name );
					}

					if(!string.IsNullOrEmpty(this.Channel.Value) &&(UseChannel))
					{
						sb.Append( " " );
						sb.Append( "(" );
						sb.Append( this.Channel.Value );
						sb.Append( ")" );
					}
				}
			}
			else
			{
				if( InternalStandardType == InternalStandardType.Internal )
				{
					sb.Append( this.ISTDInternal );
				}
				else if( InternalStandardType == InternalStandardType.InternalExternal )
				{
					sb.Append( this.ISTDInternalExternal );
				}
				else if( InternalStandardType == InternalStandardType.VariableInternal )
				{
					sb.Append( this.ISTDVariableInternal );
				}
				else if( InternalStandardType == InternalStandardType.VariableInternalExternal )
				{
					sb.Append( this.ISTDVariableInternalExternal );
				}
			}
			return ( sb.ToString() );
		}

		/// <summary>
		/// Validates the value of this object against another string.
		/// </summary>
		/// <param name="text">The string to validate this object against.</param>
		/// <returns>Returns the result of the check.</returns>
		public ParseResult Validate( string text )
		{
			object value;
			return ( TryParse( text, out value, DefaultFormatInfo ) );
		}

		/// <summary>
		/// Gets and sets binding value. Allows all standard method properties to be bound
		/// in a single string, which simplifies interaction with spread sheet controls.
		/// </summary>
		[ Bindable( true )]
		public string BindingValue
		{
			get
			{
				return ( ToString() );
			}
			set
			{
				this.Parse( value, DefaultFormatInfo );
			}
		}

		#endregion IFormatableObject implementation

		#region IChromeleonType implementation

		public IType ChromeleonType
		{
			get
			{
				return ( m_ChromelType );
			}
		}

		#endregion IChromeleonType implementation

		#region INotifyPropertyChanged methods

		/// <summary>
		/// Adds a <see cref="PropertyChangedEventHandler"></see>
		/// to the <see cref="PropertyChanged"></see> event.
		/// </summary>
		/// <remarks>
		/// <para>
		/// In edit mode (see <see cref="BeginEdit"/>) as outside it, the event handler
		/// <paramref name="value" /> is added to the <see cref="PropertyChanged" /> event
		/// of this object.
		/// </para>
		/// </remarks>
		public event PropertyChangedEventHandler PropertyChanged
		{
			// While editing, handlers attach to this object, as outside an edit.
			add
			{
				m_PropertyChanged += value;
			}

			remove
			{
				m_PropertyChanged -= value;
			}
		}

		/// <summary>
		/// Notifies about the change of a property value.
		/// </summary>
		/// <param name="info">Indicates the property that was changed.</param>
		/// <remarks>
		/// This method has no effect if no event handlers were attached to the <see cref="PropertyChanged"></see> event.
		/// </remarks>
		private void NotifyPropertyChanged( string info )
		{
			if( m_PropertyChanged != null )
			{
				// BindingValue is dropped while the flag is false; other property names always
				// pass through.
				if( info != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent )
				{
					m_PropertyChanged(
						this, new PropertyChangedEventArgs( info ) );
				}
			}
		}

		private void NotifyPropertyChanged( PropertyChangedEventArgs e )
		{
			if( m_PropertyChanged != null )
			{
				if( e.PropertyName != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent )
				{
					m_PropertyChanged(
						this, e );
				}
			}
		}
		#endregion INotifyPropertyChanged methods

		#region IComparable methods

		/// <summary>
		/// Compares this <see cref="IValue"/> object with the specified object.
		/// </summary>
		/// <remarks>
		/// This method compares the string representations of the objects. 
		/// </remarks>
		/// <param name="obj">The object to which this object is to be compared.</param>
		/// <returns>
		/// <b>0</b> if the objects are equal, less than <b>0</b> if this object is less than
		/// the specified object, greater that <b>0</b> if this object is greater that the specified
		/// object. 
		/// </returns>
		/// <exception cref="ArgumentException">Thrown if the object that is passed has an
		/// invalid type.</exception>
		public int CompareTo( object obj )
		{
			if( obj == null )
			{
				throw new ArgumentNullException( @"obj" );
			}
			StandardMethod Method = obj as StandardMethod;
			if( Method == null )
			{
				throw new ArgumentException(
					string.Format( CultureInfo.CurrentCulture, Resources.InvalidIValue,
					obj.GetType().ToString() ) );
			}

			// Ordering follows the formatted text using culture-sensitive comparison. Null throws
			// instead of sorting first.
			return ( ToString().CompareTo( Method.ToString() ) );
		}

		#endregion IComparable methods

		#region Comparison

		static public bool CompareStandardMethod( StandardMethod standardMethodA, StandardMethod standardMethodB,
			bool compareParent,
			bool compareDeep )
		{
			if( standardMethodA == null )
			{
				throw new ArgumentNullException( @"standardMethodA" );
			}
			if( standardMethodB == null )
			{
				throw new ArgumentNullException( @"standardMethodB" );
			}

			// The association is compared by copied id, not by reference. FormatInfo is not
			// compared, and Parent is compared only by reference and only when compareParent is
			// set.
			if(
				( ( compareParent == false ) || ( standardMethodA.Parent == standardMethodB.Parent ) ) &&
				( standardMethodA.m_AssociatedISTDComponentCopiedId == standardMethodB.m_AssociatedISTDComponentCopiedId ) &&
				TypeSystemUtilities.CompareStringValue(
					standardMethodA.Channel, standardMethodB.Channel, compareDeep ) &&
				( standardMethodA.InternalStandardType == standardMethodB.InternalStandardType ) &&
				( standardMethodA.IsISTDComponent == standardMethodB.IsISTDComponent ) &&
				( standardMethodA.MethodType == standardMethodB.MethodType ) &&
				( standardMethodA.UseChannel == standardMethodB.UseChannel ) )
			{
				return ( true );
			}

			return ( false );
		}
		#endregion Comparison

		#region IEditableObject methods

		/// <summary>
		/// Starts the editing of the current object instance. This puts the instance in the
		/// editing mode. While the instance is in editing mode any changes to the object are
		/// applied to a backup object. These changes only become effective when <see cref="EndEdit"/>
		/// is called. If <see cref="CancelEdit"/> is called all pending changes are discarded.
		/// </summary>
		/// <remarks>
		/// The backup of the current instance that is used to implement the edit functionality
		/// is created within this method.
		/// </remarks>
		public void BeginEdit( )
		{
			if( !m_Editing )
			{
				// create the backup
				m_Backup = new StandardMethod( Parent);
				( m_Backup as IUpdatableObject ).Update( this );
				// enable edit mode
				m_Editing = true;
			}
		}

		/// <summary>
		/// Stops the editing of the current object instance. This puts the instance in the
		/// normal (not editing) mode. All pending changes that were performed during the
		/// editing are discarded.
		/// </summary>
		public void CancelEdit( )
		{
			// Pending edits live only in the backup, so dropping it discards them.
			m_Editing = false;
			Channel.CancelEdit();

			// dispose the backup given the garbage collector a hint
			m_Backup = null;
		}

		/// <summary>
		/// Stops the editing of the object by applying all changes to the edited object instance.
		/// </summary>
		public void EndEdit( )
		{
			if( m_Editing )
			{
				// disable edit mode
				m_Editing = false;

				Channel.EndEdit();

				// update from cloned copy
				( ( IUpdatableObject )this ).Update( m_Backup );
			}
		}
		#endregion

		#endregion Public methods

		#region Internal methods

		internal void ApplyParentList(IPeakIdentificationList list, bool cloneTypes, bool checkValues )
		{
			IFieldCollection fieldCollection = null;
			if( list != null )
			{
				fieldCollection = list.FieldCollection;
			}

			IComponentList clist = list as IComponentList;
			if (clist != null)
			{
				// Only the copied id is carried across lists, and the reference is resolved again
				// from it. Without an id, or when no component in the list has it, the type falls
				// back to External. That fallback is written to the field directly, without
				// validation or notification.
				if (m_AssociatedISTDComponentCopiedId == null)
				{
					this.UnhookReferenceComponentEventNotification();
					m_AssociatedISTDComponent = null;
					if (MethodType != StandardMethodType.External)
					{
						m_MethodType.Value = StandardMethodType.External;
					}
				}
				else
				{
					foreach (IComponent comp in clist)
					{
						if (comp.CopiedId == m_AssociatedISTDComponentCopiedId)
						{
							this.UnhookReferenceComponentEventNotification();
							m_AssociatedISTDComponent = comp;
							HookReferenceComponentEventNotification();
							break;
						}
					}
					if (m_AssociatedISTDComponent == null)
					{
						m_AssociatedISTDComponentCopiedId = null;
						if (MethodType != StandardMethodType.External)
						{
							m_MethodType.Value = StandardMethodType.External;
						}
					}
				}
			}

			m_Channel.ChangeType(
				ProcessingMethod.GetChromelType(
					@"StandardMethod", @"StandardMethodChannel",
					fieldCollection,
					ComponentDefaults.Instance,
					cloneTypes ), true, checkValues );

		}

		internal bool IsValid( IPeakIdentificationList list )
		{
			// In load mode everything is accepted. Otherwise only the channel text is checked, in
			// invariant culture, against the channel type.
			if(Component.IsInLoadDataMode( list) == true)
			{
				return( true );
			}

			IFieldCollection fieldCollection = null;
			if( list != null )
			{
				fieldCollection = list.FieldCollection;
			}

			ParseResult result = null;

			IType stringValueChromelType=ProcessingMethod.GetChromelType(
					@"StandardMethod", @"StandardMethodChannel",
					fieldCollection,
					ComponentDefaults.Instance,
					false);

			result = stringValueChromelType.Validate( m_Channel.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
			
			if( result.Success == false )
			{
				return(false);
			}


			return( true );
		}

		#endregion

		#region IUpdatableObject

		void IUpdatableObject.Update( object value )
		{
			if( value == null )
			{
				throw ( new ArgumentNullException( @"value" ) );
			}
			StandardMethod other = value as StandardMethod;
			if( other == null )
			{
				throw ( new ArgumentException(
					string.Format( CultureInfo.CurrentCulture, Resources.InvalidIValue, value.GetType().ToString() ) ) );
			}

			if( other.Parent == null && Parent != null )
			{
				other.Parent = Parent;
			}

			try
			{
				m_FireNotifyBindingValueChangedEvent = false;
				// With m_Updating set, LoadDataMode is true, so the setters below neither validate
				// nor pick a default ISTD component or channel.
				m_Updating = true;
				// The order matters here. The association is copied first because its setter
				// forces MethodType, and MethodType is then copied over that result.
				// IsISTDComponent comes after both, because setting it true clears the association
				// again and turns the type to External.
				AssociatedISTDComponent = other.AssociatedISTDComponent;
				MethodType = other.MethodType;
				IsISTDComponent = other.IsISTDComponent;
				InternalStandardType = other.InternalStandardType;
				Channel.Value = other.Channel.Value;
				UseChannel = other.UseChannel;

				// An ISTD component keeps no group. This line requires Parent to be non-null.
				if (IsISTDComponent && !string.IsNullOrEmpty( Parent.Group.Value ) )
				{
					Parent.Group.Value = string.Empty;
				}
			}
			finally
			{
				// The flag is reset to true, not to its previous value. One BindingValue
				// notification is raised even when a copy step threw.
				m_FireNotifyBindingValueChangedEvent = true;
				m_Updating = false;
				NotifyPropertyChanged( PropertyBindingValue );
			}
		}

		#endregion IUpdatableObject

		#region Serialization methods

		#region known types
		private static IEnumerable<Type> GetKnownTypes()
		{
			if( m_KnownTypeList == null )
			{
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add( typeof( StringValue ) );
				m_KnownTypeList.Add( typeof( FormatInfo ) );
			}
			return ( m_KnownTypeList );
		}

		private static List<Type> m_KnownTypeList = null;
		#endregion known types

		#region ICmSerializable methods

		/// <summary>
		/// Reads the data from the source.
		/// </summary>
		/// <param name="source">The source to read the data from.</param>
		public void ReadFrom(
			ICmSerializationSource source )
		{
			// Notifications are unhooked while m_Channel is replaced and hooked again afterwards.
			m_EventNotificationHelper.UnhookEventNotifications();
			m_Channel = source.ReadKnownObject< StringValue >(
										 PropertyChannel, true );

			string componentRelativeId =
				source.ReadKnownObject< string >( PropertyAssociatedISTDComponent, true );

			Guid? astdComponentCopiedID;
			Guid CopiedID;
			// The copied-id Guid is preferred; otherwise the relative id string is converted. A
			// non-numeric string makes Convert.ToInt32 throw FormatException. Only the id is
			// restored here, and ApplyParentList resolves it to a component.
			if(
				source.ReadGuid(
					AssociatedISTComponentCopiedIdID, out CopiedID ) )
			{
				astdComponentCopiedID = CopiedID;
			}
			else if( !string.IsNullOrEmpty(componentRelativeId) )
			{
				int RelativeID = Convert.ToInt32( componentRelativeId );
				astdComponentCopiedID =
					CopiedIdConversions.RelativeId2CopiedId(RelativeID);
			}
			else
			{
				astdComponentCopiedID = null;
			}
			m_AssociatedISTDComponentCopiedId = astdComponentCopiedID;
			m_EventNotificationHelper.HookEventNotifications();
		}

		/// <summary>
		/// Writes the data to the target.
		/// </summary>
		/// <param name="target">The target to write the data to.</param>
		public void WriteTo(
			ICmSerializationTarget target )
		{
			target.WriteObject(PropertyChannel, m_Channel);

			// The relative id is always written, empty when there is no association. The Guid is
			// written only when there is one, which is why ReadFrom treats it as optional.
			string AssociatedISTDRelativeId = string.Empty;
			if(AssociatedISTDComponent != null)
			{
				AssociatedISTDRelativeId =
					Convert.ToString(AssociatedISTDComponent.RelativeId);
				target.WriteGuid(
					AssociatedISTComponentCopiedIdID,
					AssociatedISTDComponent.CopiedId);
			}
			target.WriteString(PropertyAssociatedISTDComponent,
				AssociatedISTDRelativeId);
		}

		#endregion

		#region Hash methods
		public void AddToHash(IHashWriter writer)
		{
			// The copied id is hashed rather than the component, so the hash follows the identity
			// kept across copies, not object references.
			writer.WriteEnum( this.MethodType);
			writer.WriteEnum( this.InternalStandardType);
			writer.WriteBool( this.IsISTDComponent);
			writer.WriteBool( this.UseChannel);
			writer.WriteString( this.Channel.UncheckedValue);
			writer.WriteObject( this.DefaultFormatInfo);
			// ignore reference to associatedISTDComponent
			writer.WriteGuid(m_AssociatedISTDComponentCopiedId);
		}

		#endregion
		#endregion Serialization methods

		/// <summary>
		/// Parses the specified string and sets all properties accordingly. Parsing works in a flexible way,
		/// specifying only the fields that should be changed is allowed, e.g. for name only it is allowed to type <b>Name 1234</b>,
		/// leaving open to be changed by subsequent parse operations. Additionaly localized formats may be used.
		/// </summary>
		/// <param name="text">The text to be parsed.</param>
		/// <param name="result">The parsed standard method, or <b>null</b> if parsing failed.</param>
		/// <param name="formatInfo">The format info that defines the format to be used for all the values in the string.</param>
		/// <returns>The result of the parse operation.</returns>
		private ParseResult TryParse(string text, out object result, FormatInfo formatInfo)
		{
			// The temporary object needs a parent. Without one the constructor throws here,
			// outside the try, instead of returning a failed result.
			StandardMethod tmpStandardMethod = new StandardMethod(this.m_Parent);
			// Copying the flag keeps the setters' ISTD rules in force. For an ISTD component the
			// Internal branch fails: assigning an association throws, and the catch turns that
			// into InvalidFormat.
			tmpStandardMethod.IsISTDComponent = this.IsISTDComponent;

			Component tmpComponent = null;
			result = null;

			try
			{
				// Null text throws here and comes back as InvalidFormat with the exception
				// message. Empty or blank text gives NullString.
				text = text.Trim();
				if( text.Length == 0 )
				{
					return ( new ParseResult( ParseError.NullString, ProcessingMethodResources.ParseERR_EmptyStringNotAllowed ) );
				}

				// The ISTD prefix is tested before the other labels, so text starting with it
				// never reaches them. The rest must then equal one whole ISTD label, ignoring
				// case.
				if ( text.StartsWith( ISTD, StringComparison.CurrentCultureIgnoreCase) )
				{
					int indexProcessingMethodType = text.IndexOf( ISTD, 0, StringComparison.OrdinalIgnoreCase);
					string s = text.Substring( indexProcessingMethodType ).Trim();
					tmpStandardMethod.IsISTDComponent = true;
					if ( s.Equals(ISTDInternal, StringComparison.CurrentCultureIgnoreCase) )
					{
						tmpStandardMethod.InternalStandardType = InternalStandardType.Internal;
					}
					else if ( s.Equals(ISTDInternalExternal, StringComparison.CurrentCultureIgnoreCase) )
					{
						tmpStandardMethod.InternalStandardType = InternalStandardType.InternalExternal;
					}
					else if ( s.Equals(ISTDVariableInternal, StringComparison.CurrentCultureIgnoreCase) )
					{
						tmpStandardMethod.InternalStandardType = InternalStandardType.VariableInternal;
					}
					else if ( s.Equals(ISTDVariableInternalExternal, StringComparison.CurrentCultureIgnoreCase) )
					{
						tmpStandardMethod.InternalStandardType = InternalStandardType.VariableInternalExternal;
					}
					else
					{
						return ( new ParseResult( ParseError.InvalidFormat,
							ProcessingMethodResources.ParseERR_StandardMethod_InternalStandardTypeCouldNotParsed) );
					}
				}
				else if( text.StartsWith( External, StringComparison.CurrentCultureIgnoreCase) )
				{
					tmpStandardMethod.IsISTDComponent = false;
					tmpStandardMethod.MethodType = StandardMethodType.External;
				}
				else if(
					text.StartsWith( Internal, StringComparison.CurrentCultureIgnoreCase) ||
					text.StartsWith( InternalExternal, StringComparison.CurrentCultureIgnoreCase) ||
					text.StartsWith( VariableInternal, StringComparison.CurrentCultureIgnoreCase) ||
					text.StartsWith( VariableInternalExternal, StringComparison.CurrentCultureIgnoreCase) )
				{
					// The matched label does not set the internal standard type. The displayed
					// type comes from the associated ISTD component's own type.
					if(this.Parent.Parent == null)
					{
						return ( new ParseResult( ParseError.NullString, @"Component has no parent" ) );
					}

					tmpStandardMethod.MethodType = StandardMethodType.Internal;
					// The name runs from the first space to the first "(" after it, and the
					// channel runs to the next ")" or to the end. With a one-word label L, "L Comp
					// A (Ch1)" gives the name "Comp A" and the channel "Ch1", while "L Comp A"
					// gives no channel. Text with no space fails.
					int indexAssociatedISTDCompName = text.IndexOf( @" ");
					if( indexAssociatedISTDCompName > 0 )
					{
						int indexChannel = text.IndexOf( @"(", indexAssociatedISTDCompName + 1 );
						string istdCompName = "";
						if( indexChannel > 0 )
						{
							istdCompName = text.Substring( indexAssociatedISTDCompName, indexChannel - indexAssociatedISTDCompName );
						}
						else
						{
							istdCompName = text.Substring( indexAssociatedISTDCompName );
						}
						istdCompName = istdCompName.Trim();
						// get the component to that it points
						IList<IComponent> istdComponents = GetAvailableISTDComponents();

						foreach(Component component in istdComponents)
						{
							if( istdCompName.Equals( component.Name.Value, StringComparison.CurrentCultureIgnoreCase ) )
							{
								tmpComponent = component;
								break;
							}
						}
						if (tmpComponent == null )
						{
							return ( new ParseResult( ParseError.InvalidFormat, ProcessingMethodResources.ParseERR_StandardMethod_AssociateISTDComponentWasNotFound ) );
						}
						tmpStandardMethod.AssociatedISTDComponent = tmpComponent;
						if( indexChannel > 0 )
						{
							int indexChannelEnd = text.IndexOf( @")", indexChannel + 1 );
							if( indexChannelEnd > 0 )
							{
								istdCompName = text.Substring( indexChannel + 1, indexChannelEnd - indexChannel - 1 );
							}
							else
							{
								istdCompName = text.Substring( indexChannel + 1 );
							}
							tmpStandardMethod.Channel.Value = istdCompName;
							// UseChannel is only turned on for a non-empty channel, so "L Comp A
							// ()" leaves it off.
							if(!string.IsNullOrEmpty(tmpStandardMethod.Channel.Value))
							{
								tmpStandardMethod.UseChannel = true;
							}

						}
					}
					else
					{
						return ( new ParseResult( ParseError.InvalidFormat, ProcessingMethodResources.ParseERR_StandardMethod_AssociateISTDComponentWasNotFound) );
					}
				}
				else
				{
					return ( new ParseResult( ParseError.InvalidFormat, ProcessingMethodResources.ParseERR_StandardMethodCouldNotParsed ) );
				}
				result = tmpStandardMethod;
				return ( new ParseResult( default( ParseError ), string.Empty ) );
			}

			catch(Exception ex)
			{
				// Any exception from the setters, such as an unknown or disallowed component,
				// becomes an InvalidFormat result carrying its message.
				return ( new ParseResult( ParseError.InvalidFormat, ex.Message ) );
			}
		}

		/// <summary>
		/// Returns a list of the components which are defined as ISTD components.
		/// </summary>
		/// <remarks>
		/// The access to the instance of <see cref="StandardMethod" /> should be made
		/// over a component, This is necessary because some behavior need a parent.
		/// E.g. To access to the <see cref="m_Parent" />, you want to use the Standard Method
		/// of the first component of the component table 
		/// (an IList &lt;IComponent> x = <see cref="m_Parent.StandardMethod.GetAvailableISTDComponents" />).
		/// </remarks>
		/// <returns>A list filled with all ISTD components avaible in the component table.</returns>
		public IList<IComponent> GetAvailableISTDComponents()
		{
			IList<IComponent> alComponents = new List<IComponent>();
			foreach(Component tmpComp in this.m_Parent.Parent)
			{
				// This component itself is excluded. Both a parent and a table are required, and
				// every entry must be a Component.
				if(tmpComp != m_Parent && (tmpComp.StandardMethod.IsISTDComponent == true))
				{
					alComponents.Add(tmpComp);
				}
			}
			return( alComponents );
		}

		/// <summary>
		/// Returns a list of all available channel for the type.
		/// </summary>
		/// <remarks>
		/// It makes only sense to use this method for non internal/external standard method type.
		/// If you use it for internal standard method you will get a result, but this is not defined
		/// whether the result is right.
		/// </remarks>
		/// <returns>All available channels for this standard method type.</returns>
		public IList<string> GetAvailableChannels()
		{
			List<string> avChannels = new List<string>();
			IComponentList componentList = this.m_Parent.Parent as IComponentList;
			if( componentList != null && AssociatedISTDComponent!=null)
			{
				// "All_Channels" on the ISTD means every evaluated signal name across the
				// sequence's injections. Otherwise the result is the channels of same-named
				// components, skipping empty ones and the marker. Both lists hold no duplicates,
				// and the result is empty without a table or an association.
				if(AssociatedISTDComponent.Channel.Value.Equals("All_Channels"))
				{
					IProcessingMethod processingMethod = componentList.Parent;
					if( processingMethod != null )
					{
						ISequence sequence = processingMethod.Parent as ISequence;
						if( sequence != null )
						{
							foreach(IInjection injection in sequence.Injections)
							{
								foreach(ISignal signal in injection.Signals)
								{
									if(!avChannels.Contains(signal.Name) && signal.Metadata.IsEvaluated)
										avChannels.Add(signal.Name);
								}
							}
						}
					}
				}
				else
				{
					foreach(IComponent component in componentList)
					{
						if(component.Name.Value.Equals(AssociatedISTDComponent.Name.Value) &&
							!string.IsNullOrEmpty(component.Channel.Value) &&
							!component.Channel.Value.Equals("All_Channels") &&
							!avChannels.Contains(component.Channel.Value) )
							avChannels.Add(component.Channel.Value);
					}
				}
			}
			return( avChannels );
		}


		private PropertyEventNotificationHelper m_EventNotificationHelper;

		private void HookReferenceComponentEventNotification()
		{
			if( m_AssociatedISTDComponent != null)
				m_AssociatedISTDComponent.PropertyChanged +=
					OnAssociatedISTDComponent_PropertyChanged;
		}

		private void UnhookReferenceComponentEventNotification()
		{
			if (m_AssociatedISTDComponent != null)
				m_AssociatedISTDComponent.PropertyChanged -=
					OnAssociatedISTDComponent_PropertyChanged;
		}

		private void OnEventNotificationHelper_PropertyChanged(
			Object sender, PropertyChangedEventArgs e)
		{
			this.NotifyPropertyChanged(e);
		}

		private
		void OnAssociatedISTDComponent_PropertyChanged(
			Object sender, PropertyChangedEventArgs e)
		{
			// Renaming the ISTD changes this component's display text, so BindingValue is raised.
			if (e.PropertyName == "Name")
			{
				this.NotifyPropertyChanged(StandardMethod.PropertyBindingValue);
			}
		}
	}
}
