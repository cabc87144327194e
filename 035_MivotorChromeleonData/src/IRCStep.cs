using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using System.ComponentModel;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// An <see cref="IRCStep"/> evaluates all <see cref="IRCAction"/>s in the <see cref="PassActions"/>
  /// or <see cref="FailActions"/> <see cref="IRCActionList"/> if the state variable matches the specified state.
  /// </summary>
  [CmDataContractAttribute( KnownTypes="GetKnownTypes" )]
  [GlobalizedType( BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
  public class IRCStep : NotifyPropertyChangedImplementation, ICmSerializable, ICmFormattedSerializable, ICmExtensibleDataObject, IHashable, ICloneable 
  , ISupportUpdate<IRCStep>
  {
    # region Constructors

    /// <summary>
    /// Default contructor.
    /// </summary>
    public IRCStep()
    {
      this.Initialize();
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="other"> Other <see cref="IRCStep"/> to copy from. </param>
    internal IRCStep( IRCStep other )
    {
      // The lists must exist before Update, which copies into them rather than replacing them.
      m_PassActions = new IRCActionList();
      m_FailActions = new IRCActionList();

      // The copy gets a UniqueID of its own.
      m_UniqueID = Guid.NewGuid();
      this.Update( other );
      // Subscribed after Update, so the copy's list changes do not raise events during
      // construction.
      SetUpPropertyChangedEvents();
    }

    #endregion

    # region Property Change

    private void SetUpPropertyChangedEvents()
    {
      PassActions.ListChanged += OnListChanged;
      FailActions.ListChanged += OnListChanged;
    }

    private void TearDownPropertyChangedEvents()
    {
      PassActions.ListChanged -= OnListChanged;
      FailActions.ListChanged -= OnListChanged;
    }

    /// <summary>
    /// Initializes this IRC step.
    /// </summary>
    void Initialize()
    {
      m_PassActions = new IRCActionList();
      m_FailActions = new IRCActionList();
      m_ErrorActionPass = IRCErrorActionType.NoError;
      // A new step defaults to NoError for the pass actions and Pause for the fail actions.
      m_ErrorActionFail = IRCErrorActionType.Pause;
      m_UniqueID = Guid.NewGuid();
      SetUpPropertyChangedEvents();
    }
    #endregion

    # region Properties
    /// <summary>
    /// Gets an <see cref="IRCActionList"/> with the list of actions that will be
    /// executed if the state variable matches the specified value.
    /// </summary>
    public IRCActionList PassActions
    {
      get
      {
        return this.m_PassActions;
      }
    }

    /// <summary>
    /// Gets an <see cref="IRCActionList"/> with the list of actions that 
    /// will be executed if the state variable didn't match the specified value.
    /// </summary>
    public IRCActionList FailActions
    {
      get
      {
        return this.m_FailActions;
      }
    }

    /// <summary>
    /// Defines how Chromeleon should handle an error if it occurred during the evaluation of
    /// the actions in <see cref="PassActions"/>.
    /// </summary>
    public IRCErrorActionType ErrorActionPass
    {
      get
      {
        return m_ErrorActionPass;
      }

      set
      {
        if (m_ErrorActionPass != value)
        {
          m_ErrorActionPass = value;
          this.OnPropertyChanged(PropertyErrorActionPass);
        }
      }
    }

    /// <summary>
    /// Defines how Chromeleon should handle an error if it occurred during the evaluation of
    /// the actions in <see cref="FailActions"/>.
    /// </summary>
    public IRCErrorActionType ErrorActionFail
    {
      get
      {
        return m_ErrorActionFail;
      }

      set
      {
        if (m_ErrorActionFail != value)
        {
          m_ErrorActionFail = value;
          this.OnPropertyChanged(PropertyErrorActionFail);
        }
      }
    }
    private void OnListChanged(object sender, ListChangedEventArgs e)
    {
      // The property name raised is the ListChangedType name, such as ItemAdded, not a property of
      // this class.
      this.OnPropertyChanged(e.ListChangedType.ToString());
    }
    /// <summary>
    /// Gets UniqueID
    /// </summary>
    public Guid UniqueID
    {
      get
      {
        return m_UniqueID;
      }
    }

    #endregion

    # region CmDataContract

    /// <summary>
    /// Get types used in serialization that are not known to this type.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (m_KnownTypeList == null)
      {
        m_KnownTypeList = new List<Type>();
        m_KnownTypeList.Add( typeof(Mivotor.Chromeleon.Common.DataTypes.StringValue) );
        // Every concrete action that a step list may hold has to be listed here, or it cannot be
        // read back.
        m_KnownTypeList.Add( typeof(AbortAction) );
        m_KnownTypeList.Add( typeof(ArithmeticProcessingAction) );
        m_KnownTypeList.Add( typeof(AutoDilutionAction) );
        m_KnownTypeList.Add( typeof(CopyChannelAction) );
        m_KnownTypeList.Add( typeof(DerivativeAction) );
        m_KnownTypeList.Add( typeof(ExtractFrom3DAction) );
        m_KnownTypeList.Add( typeof(ExtractMSChannelAction) );
        m_KnownTypeList.Add( typeof(ExtractOptIntChannelAction) );
        m_KnownTypeList.Add( typeof(InsertInjectionAction) );
        m_KnownTypeList.Add( typeof(PauseAction) );
        m_KnownTypeList.Add( typeof(PowerLawAction) );
        m_KnownTypeList.Add( typeof(ReInjectAction) );
        m_KnownTypeList.Add( typeof(SmoothChannelAction) );

      }

      return m_KnownTypeList;
    }
    #endregion

    #region Overridden methods

    /// <summary>
    /// Reads this <see cref="ICmSerializable"/> from a <see cref="ICmSerializationSource"/>
    /// </summary>
    /// <param name="source">The source where to read the object from.</param>
    public void ReadFrom( ICmSerializationSource source )
    {
      // Unsubscribes while loading, so the actions added below do not each raise PropertyChanged.
      this.TearDownPropertyChangedEvents();

      try
      {
        int tempInt;
        source.ReadInteger( PropertyErrorActionPass, out tempInt );
        ErrorActionPass = (IRCErrorActionType)tempInt;
      }
      catch( CmSerializationException )
      {
        // When this value is missing or unreadable it falls back to Pause, not to the constructor
        // default of NoError.
        this.ErrorActionPass = IRCErrorActionType.Pause;
      }

      try
      {
        int tempInt;
        source.ReadInteger( PropertyErrorActionFail, out tempInt );
        ErrorActionFail = (IRCErrorActionType)tempInt;
      }
      catch( CmSerializationException )
      {
        this.ErrorActionFail = IRCErrorActionType.Pause;
      }

      // Each action has its own sub-source, so pass and fail actions are appended in stored order;
      // existing actions are kept, not cleared.
      foreach ( ICmSerializationSource subSource in source.SubSources )
      {
        if ( subSource.Name == PropertyPassActions )
        {
          IRCAction passAction = subSource.ReadKnownObject<IRCAction>( PropertyPassAction );
          this.PassActions.Add( passAction );
        }

        if ( subSource.Name == PropertyFailActions )
        {
          IRCAction failAction = subSource.ReadKnownObject<IRCAction>( PropertyFailAction );
          this.FailActions.Add( failAction );
        }
      }

      // Resubscribes even if reading an action threw earlier, but only when ReadFrom completes
      // normally.
      SetUpPropertyChangedEvents();
    }


    /// <summary>
    /// Writes this <see cref="ICmSerializable"/> to an <see cref="ICmSerializationTarget"/>.
    /// </summary>
    /// <param name="target">The target for the serialization/</param>
    public void WriteTo( ICmSerializationTarget target )
    {
      target.WriteInteger( PropertyErrorActionPass, (int)this.ErrorActionPass );
      target.WriteInteger( PropertyErrorActionFail, (int)this.ErrorActionFail );

      foreach ( IRCAction passAction in this.PassActions )
      {
        // One sub-target per action, matching the one-action-per-sub-source loop in ReadFrom.
        ICmSerializationTarget subTarget = target.AddSubTarget( PropertyPassActions );
        subTarget.WriteObject( PropertyPassAction, passAction );
      }

      foreach ( IRCAction failAction in this.FailActions )
      {
        ICmSerializationTarget subTarget = target.AddSubTarget( PropertyFailActions );
        subTarget.WriteObject( PropertyFailAction, failAction );
      }
    }

    /// <summary>
    /// Updates this <see cref="IRCStep"/> instance to provide the same property values as the other <see cref="IRCStep"/> instance.
    /// </summary>
    /// <param name="other">Other <see cref="IRCStep"/>.</param>
    public void Update( IRCStep other )
    {
      this.ErrorActionPass = other.ErrorActionPass;
      this.ErrorActionFail = other.ErrorActionFail;
      // The existing lists are updated in place, so handlers attached to them stay attached.
      this.PassActions.Update( other.PassActions );
      this.FailActions.Update( other.FailActions );
    }

    /// <summary>
    /// Writes this <see cref="ICmSerializable"/> to a <see cref="ICmFormattedSerializationTarget"/>
    /// </summary>
    /// <param name="target">The target for the serialization.</param>
    public void WriteTo( ICmFormattedSerializationTarget target )
    {
      target.WriteProperty( ProcessingMethodResources.IRC_PassErrorAction, this.ErrorActionPass.ToLocalizedString() );
      target.WriteProperty( ProcessingMethodResources.IRC_FailErrorAction, this.ErrorActionFail.ToLocalizedString() );
      target.WriteObject( ProcessingMethodResources.SST_PassActions_Description, this.PassActions );
      target.WriteObject( ProcessingMethodResources.SST_FailActions_Description, this.FailActions );
    }

    /// <summary>
    /// Adds this <see cref="IRCStep"/>'s properties to a <see cref="IHashWriter"/>
    /// </summary>
    /// <param name="writer">Hash writer.</param>
    public void AddToHash( IHashWriter writer )
    {
      writer.WriteEnum( this.ErrorActionPass );
      writer.WriteEnum( this.ErrorActionFail );

      // compute hash for PassActions and FailActions
      writer.WriteObject( this.PassActions );
      writer.WriteObject( this.FailActions );
    }
    #endregion
    
    #region Serialization strings, member variables

    // name of the information, i.e. element name in serialized XML 
    public const string PropertyPassActions = "PassActions";
    public const string PropertyPassAction = "PassAction";
    public const string PropertyFailActions = "FailActions";
    public const string PropertyFailAction = "FailAction";
    public const string PropertyErrorActionPass = "ErrorActionPass";
    public const string PropertyErrorActionFail = "ErrorActionFail";

    /// <summary>
    /// The <see cref="IRCActionList"/> that will be executed if the state variable 
    /// matches the specified value.
    /// </summary>
    IRCActionList m_PassActions;

    /// <summary>
    /// The <see cref="IRCActionList"/> that will be executed if the state variable
    /// didn't match the specified value.
    /// </summary>
    IRCActionList m_FailActions;

    /// <summary>
    /// The action to be performed when an error occurs in the pass actions.
    /// </summary>
    IRCErrorActionType m_ErrorActionPass;

    /// <summary>
    /// The action to be performed when an error occurs in the fail actions.
    /// </summary>
    IRCErrorActionType m_ErrorActionFail;
    #endregion

    #region ExtensionData
    /// <summary>
    /// Extension data container used with external serializers
    /// </summary>
    public CmExtensionDataObject ExtensionData
    {
      get;
      set;
    }
    #endregion

    # region Member Variables

    /// <summary>
    /// GUID for this IRCStep
    /// </summary>
    private Guid m_UniqueID;

    static List<Type> m_KnownTypeList;
    # endregion

    #region ICloneable

    /// <summary>
    /// Clones an <see cref="IRCStep"/> including all its <see cref="IRCAction"/>s.
    /// </summary>
    /// <returns>Deep clone of this <see cref="IRCStep"/>.</returns>
    public object Clone()
    {
      // The copy constructor gives the clone its own action lists.
      return new IRCStep( this );
    }
    #endregion
  }
}
