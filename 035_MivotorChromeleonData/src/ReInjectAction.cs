using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using System.Collections.Specialized;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Defines an <see cref="IRCAction"/> that reinjects a vial.
  /// </summary>
  [CmDataContractAttribute]
  [GlobalizedTypeAttribute( BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
  public class ReInjectAction : IRCAction
  {
    # region Constructors

    /// <summary>
    /// Default constructor initializes this <see cref="ReInjectAction"/> with ExtendRun and 1 reinjection.
    /// </summary>
    public ReInjectAction()
    {
      // Set through the properties, so the default count of 1 passes the at-least-one check.
      this.ReinjectionType = IRCReinjectionType.ExtendRun;
      this.SampleType = SampleType.Unknown;
      this.NumberOfReInjections = 1;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="type">Defines how the vial is re-injected into the sequence.</param>
    /// <param name="sampleType">The sample whose vial should be re-injected.</param>
    /// <param name="numberOfReInjections">How many reinections will be performed.</param>
    public ReInjectAction( IRCReinjectionType type, SampleType sampleType, int numberOfReInjections )
    {
      this.ReinjectionType = type;
      this.SampleType = sampleType;
      this.NumberOfReInjections = numberOfReInjections;
    }
    # endregion

    # region Properties

    /// <summary>
    /// Gets or sets an <see cref=" IRCReinjectionType"/> that defines how the vial is reinjected.
    /// </summary>
    public IRCReinjectionType ReinjectionType
    {
      get
      {
        return this.m_ReinjectionType;
      }

      set
      {
        if ( this.m_ReinjectionType != value )
        {
          this.m_ReinjectionType = value;
          this.OnPropertyChanged( "ReinjectionType" );
        }
      }
    }

    /// <summary>
    /// Gets the localized <see cref="ReinjectionType"/> string.
    /// </summary>
    public string ReinjectionTypeString
    {
      get
      {
        TypeConverter converter = TypeDescriptor.GetConverter( typeof( IRCReinjectionType ) );
        return converter.ConvertToString( this.ReinjectionType );
      }
    }

    /// <summary>
    /// Gets or sets the sample whose vial should be reinjected.
    /// </summary>
    public SampleType SampleType
    {
      get
      {
        return this.m_SampleType;
      }

      set
      {
        if ( this.m_SampleType != value )
        {
          this.m_SampleType = value;
          this.OnPropertyChanged( "SampleType" );
        }
      }
    }

    /// <summary>
    /// Gets the localized <see cref="SampleType"/> string.
    /// </summary>
    public string SampleTypeString
    {
      get
      {
        TypeConverter converter = TypeDescriptor.GetConverter( typeof( SampleType ) );
        return converter.ConvertToString( this.SampleType );
      }
    }

    /// <summary>
    /// Gets or sets how many reinjections should be performed.
    /// </summary>
    public int NumberOfReInjections
    {
      get
      {
        return this.m_NumberOfReInjections;
      }

      set
      {
        if ( this.m_NumberOfReInjections != value )
        {
          // Zero and negative counts throw; the check only runs when the value differs from the
          // current one.
          if ( value < 1 )
          {
            throw new ArgumentOutOfRangeException( String.Format( "{0}", "ARG0" ), ProcessingMethodResources.IRCActionError_AtLeast1Reinjection );
          }

          this.m_NumberOfReInjections = value;
          this.OnPropertyChanged( "NumberOfReInjections" );
        }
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
        m_KnownTypeList.Add( typeof(StringValue) );
        m_KnownTypeList.Add( typeof(NumericValue) );
        m_KnownTypeList.Add( typeof( IRCReinjectionType ) );
        m_KnownTypeList.Add( typeof( SampleType ) );
      }

      // Shares the lazy, unlocked build pattern of the other actions.
      return m_KnownTypeList;
    }

    # endregion

    # region Overridden properties
    /// <summary>
    /// Gets the <see cref="IRCAction"/>'s name.
    /// </summary>
    public override StringValue Name
    {
      get 
      {
        return new StringValue( new TypeString( 255, ProcessingMethodResources.IRCActionName_Reinject, false, true ) ); 
      }
    }

    /// <summary>
    /// Gets the <see cref="IRCAction"/>'s <see cref="IRCActionType"/>.
    /// </summary>
    public override IRCActionType ActionType
    {
      get
      { 
        return IRCActionType.ReInject; 
      }
    }

    /// <summary>
    /// Gets an <see cref="OrderedDictionary"/> containing the string to display for this object.
    /// </summary>
    public override OrderedDictionary DisplayProperties
    {
      get
      {
        OrderedDictionary newDictionary = new OrderedDictionary();
        newDictionary[ProcessingMethodResources.IRC_ReinjectionType] = new IRCDisplayProperties( this.ReinjectionTypeString );
        
        // The sample to reinject from is only shown for AddAndExtended and AddToList; the other
        // reinjection types omit that row.
        if( this.ReinjectionType == IRCReinjectionType.AddAndExtended ||
            this.ReinjectionType == IRCReinjectionType.AddToList )
        {
          newDictionary[ProcessingMethodResources.IRC_SampleToReinjectFrom] = new IRCDisplayProperties( this.SampleTypeString );
        }

        newDictionary[ProcessingMethodResources.IRC_NumberOfReinjections] = new IRCDisplayProperties( this.NumberOfReInjections );
        return newDictionary;
      }
    }
    #endregion

    #region Overridden methods
    
    /// <summary>
    /// Writes this <see cref="IRCAction"/> to a <see cref="ICmFormattedSerializationTarget"/>
    /// </summary>
    /// <param name="target">The target for the serialization.</param>
    public override void WriteTo( ICmFormattedSerializationTarget target )
    {
      base.WriteTo(target);
      target.WriteProperty( ProcessingMethodResources.IRC_ReinjectionType, this.ReinjectionType.ToLocalizedString() );
      // The formatted output always writes the sample type, even for reinjection types whose
      // display leaves it out.
      target.WriteProperty( ProcessingMethodResources.IRC_SampleToReinjectFrom, this.SampleType.ToLocalizedString() );
      target.WriteProperty( ProcessingMethodResources.IRC_NumberOfReinjections, this.NumberOfReInjections.ToString() );
    }
    
    /// <summary>
    /// Reads this <see cref="IRCAction"/> from a <see cref="ICmSerializationSource"/>
    /// </summary>
    /// <param name="source">The source where to read the object from.</param>
    public override void ReadFrom( ICmSerializationSource source )
    {
      base.ReadFrom( source );
      int tempInt;
      source.ReadInteger( "ReinjectionType", out tempInt );
      // The integer is cast without range checking, so an unknown stored value becomes an
      // undefined enum member.
      this.ReinjectionType = (IRCReinjectionType)tempInt;

      source.ReadInteger( "SampleType", out tempInt );
      this.SampleType = (SampleType)tempInt;

      // Reads straight into the field, bypassing the at-least-one check and raising no
      // PropertyChanged for the count.
      source.ReadInteger( "NumberOfReInjections", out this.m_NumberOfReInjections );
    }

    /// <summary>
    /// Writes this <see cref="IRCAction"/> to an <see cref="ICmSerializationTarget"/>.
    /// </summary>
    /// <param name="target">The target for the serialization/</param>
    public override void WriteTo( ICmSerializationTarget target )
    {
      base.WriteTo( target );
      target.WriteInteger( "ReinjectionType", (int)this.ReinjectionType );
      target.WriteInteger( "SampleType", (int)this.SampleType );
      target.WriteInteger( "NumberOfReInjections", this.NumberOfReInjections );
    }

    /// <summary>
    /// Computes a hash of all properties of this IRCAction.
    /// </summary>
    /// <param name="writer">The writer used to compute hash.</param>
    public override void AddToHash( IHashWriter writer )
    {
      // The localized name is part of the hash, so it varies with the display language.
      writer.WriteObject( this.Name );
      writer.WriteEnum( this.ReinjectionType );
      writer.WriteEnum( this.SampleType );
      writer.WriteInt( this.NumberOfReInjections );
    }

    /// <summary>
    /// Clones this ReInjectAction instance.
    /// </summary>
    /// <returns> A deep copy of this ReInjectAction instance. </returns>
    public override object Clone()
    {
      return new ReInjectAction( this.ReinjectionType, this.SampleType, this.NumberOfReInjections );
    }

    /// <summary>
    /// Updates this ReInjectAction according to the other ReInjectAction.
    /// After calling this function this ReInjectAction has exactly the same property values as the other ReInjectAction.
    /// </summary>
    /// <param name="other">
    /// The other IRC action that should be applied to this ReInjectAction.
    /// If this parameter is a ReInjectAction this methods applies the properties to this ReInjectAction.
    /// Otherwise this method does nothing.
    /// </param>
    public override void Update( IRCAction other )
    {
      if ( ( other as ReInjectAction ) != null )
      {
        this.SampleType = ( other as ReInjectAction ).SampleType;
        this.ReinjectionType = ( other as ReInjectAction ).ReinjectionType;
        this.NumberOfReInjections = ( other as ReInjectAction ).NumberOfReInjections;
      }
    }

    #endregion 

    # region Member Variables

    /// <summary>
    /// Stores how the vial is reinjected.
    /// </summary>
    IRCReinjectionType m_ReinjectionType;

    /// <summary>
    /// Stores the sample whose vial should be reinjected.
    /// </summary>
    SampleType m_SampleType;

    /// <summary>
    /// Stores how many reinjections should be performed.
    /// </summary>
    int m_NumberOfReInjections;

    static List<Type> m_KnownTypeList;
    #endregion
  }
}
