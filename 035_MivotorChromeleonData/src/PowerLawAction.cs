using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using System.Collections.Specialized;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// The PowerLawAction calculates a specified power (PowerFactor) of all data points.
  /// </summary>
  [CmDataContractAttribute( KnownTypes =  "GetKnownTypes")]
  public class PowerLawAction : IRCAction, IActionChannelHelper
  {
    # region Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public PowerLawAction()
    {
      // The default constructor assigns through the setters, so each assignment raises
      // PropertyChanged and PowerFactor goes through its range check.
      OriginalChannel = new StringValue();
      // 1.1 lies inside the accepted range of 0.05 to 3.00; a default outside it would make
      // construction throw.
      PowerFactor = 1.1;
      ResultChannel = new StringValue();
    }

    /// <summary>
    /// Constructor specifies the channel of the IRC action, power factor and result channel.
    /// </summary>
    /// <param name="originalChannel"> Channel the power has to be computed for. </param>
    /// <param name="resultChannel"> Channel the computed power is placed in. </param>
    /// <param name="powerFactor"> Specified power value. </param>
    public PowerLawAction(StringValue originalChannel, StringValue resultChannel, double powerFactor)
    {
      OriginalChannel = originalChannel;
      ResultChannel = resultChannel;
      PowerFactor = powerFactor;
    }
    # endregion

    # region Properties

    /// <summary>
    /// The OriginalChannel stores the name of the channel for which the power will be calculated.
    /// </summary>
    public StringValue OriginalChannel
    {
      get
      {
        return m_OriginalChannel;
      }

      set
      {
        // A null on either side always counts as a change, so assigning null stores it and still
        // raises PropertyChanged; two channels with equal Value are treated as unchanged and the
        // old instance is kept.
        if ( m_OriginalChannel == null
          || value == null
          || m_OriginalChannel.Value != value.Value)
        {
          m_OriginalChannel = value;
          this.OnPropertyChanged( "OriginalChannel" );
        }
      }
    }
    StringValue m_OriginalChannel;

    /// <summary>
    /// The ResultChannel stores the name of the channel where Chromeleon will store the 
    /// power result.
    /// </summary>
    public StringValue ResultChannel
    {
      get
      {
        return m_ResultChannel;
      }

      set
      {
        if ( m_ResultChannel == null
          || value == null
          || m_ResultChannel.Value != value.Value )
        {
          m_ResultChannel = value;
          this.OnPropertyChanged( "ResultChannel" );
        }
      }
    }
    StringValue m_ResultChannel;

    /// <summary>
    /// The PowerFactor stores the factor values used to compute the power of all data points 
    /// for the specified channel.
    /// </summary>
    public double PowerFactor
    {
      get 
      {
        return this.m_PowerFactor; 
      }

      set
      {
        // An equal value returns before the range check, so re-assigning the current factor never
        // throws.
        if ( this.m_PowerFactor != value )
        {
          // Bounds are inclusive: 0.05 and 3.00 are accepted, 0.049 or 3.01 throw and leave the
          // stored factor unchanged.
          if ( ( value >= 0.05 ) && ( value <= 3.00 ) )
          {
            this.m_PowerFactor = value;
          }
          else
          {
            // The message resource is used as is, whatever range its name suggests; the accepted
            // range is the one tested above.
            throw new ArgumentOutOfRangeException(String.Format("{0}", "ARG0"), ProcessingMethodResources.IRCActionError_PowerFactorBetween1and2);
          }
          this.OnPropertyChanged( "PowerFactor" );
        }
      }
    }
    double m_PowerFactor;

    # endregion

    # region CmDataContract

    /// <summary>
    /// Get types used in serialization that are not known to this type.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      // Built lazily on first call and cached; there is no locking, so two threads arriving first
      // may each build a list.
      if (m_KnownTypeList == null)
      {
        m_KnownTypeList = new List<Type>();
        m_KnownTypeList.Add( typeof(StringValue) );
      }

      return m_KnownTypeList;
    }
    static List<Type> m_KnownTypeList;

    #endregion

    # region Overridden properties

    /// <summary>
    /// Gets the IRC action name.
    /// </summary>
    public override StringValue Name
    {
      get 
      {
        return new StringValue( new TypeString( 255, ProcessingMethodResources.IRCActionName_PowerLaw, false, true ) ); 
      }
    }

    /// <summary>
    /// Gets the IRC action type.
    /// </summary>
    public override IRCActionType ActionType
    {
      get
      { 
        return IRCActionType.PowerLaw; 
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
        newDictionary[ProcessingMethodResources.IRC_OriginalChannel] = new IRCDisplayProperties( OriginalChannel );
        newDictionary[ProcessingMethodResources.IRC_ResultChannel] = new IRCDisplayProperties( ResultChannel );
        newDictionary[ProcessingMethodResources.IRC_PowerFactor] = new IRCDisplayProperties( PowerFactor );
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
      target.WriteProperty( ProcessingMethodResources.IRC_OriginalChannel, this.OriginalChannel );
      target.WriteProperty( ProcessingMethodResources.IRC_ResultChannel, this.ResultChannel );
      // The formatted output uses the default ToString, so the decimal separator follows the
      // current culture.
      target.WriteProperty( ProcessingMethodResources.IRC_PowerFactor, this.PowerFactor.ToString() );
    }
    
    /// <summary>
    /// Reads this <see cref="IRCAction"/> from a <see cref="ICmSerializationSource"/>
    /// </summary>
    /// <param name="source">The source where to read the object from.</param>
    public override void ReadFrom( ICmSerializationSource source )
    {
      base.ReadFrom( source );
      this.OriginalChannel = source.ReadKnownObject<StringValue>( "OriginalChannel" );
      this.ResultChannel = source.ReadKnownObject<StringValue>( "ResultChannel" );
      double PowerFactorValue;
      // Assigning through the property means a stored factor outside 0.05 to 3.00 makes ReadFrom
      // throw instead of loading it.
      source.ReadDouble( "PowerFactor", out PowerFactorValue );
      this.PowerFactor = PowerFactorValue;
    }

    /// <summary>
    /// Writes this <see cref="IRCAction"/> to an <see cref="ICmSerializationTarget"/>.
    /// </summary>
    /// <param name="target">The target for the serialization/</param>
    public override void WriteTo( ICmSerializationTarget target )
    {
      base.WriteTo( target );
      target.WriteObject( "OriginalChannel", this.OriginalChannel );
      target.WriteObject( "ResultChannel", this.ResultChannel );
      target.WriteDouble( "PowerFactor", this.PowerFactor );
    }

    /// <summary>
    /// Computes a hash of all properties of this PowerLawAction.
    /// </summary>
    /// <param name="writer">The writer used to compute hash.</param>
    public override void AddToHash( IHashWriter writer )
    {
      // The localized name is hashed first, so the hash also depends on the display language.
      writer.WriteObject( this.Name );
      writer.WriteObject( this.OriginalChannel );
      writer.WriteObject( this.ResultChannel );
      writer.WriteDouble( this.PowerFactor );
    }

    /// <summary>
    /// Clones this PowerLawAction instance.
    /// </summary>
    /// <returns> A deep copy of this PowerLawAction instance. </returns>
    public override object Clone()
    {
      // Clone copies the channel values, while Update below shares the other action's instances;
      // Clone throws if either channel is null.
      return new PowerLawAction( this.OriginalChannel.Clone() as StringValue, 
        this.ResultChannel.Clone() as StringValue, this.PowerFactor );
    }

    /// <summary>
    /// Updates this PowerLawAction according to the other PowerLawAction.
    /// After calling this function this PowerLawAction has exactly the same property values as the other PowerLawAction.
    /// </summary>
    /// <param name="other">
    /// The other IRC action that should be applied to this PowerLawAction.
    /// If this parameter is a PowerLawAction this methods applies the properties to this PowerLawAction.
    /// Otherwise this method does nothing.
    /// </param>
    public override void Update( IRCAction other )
    {
      if ( ( other as PowerLawAction ) != null )
      {
        this.OriginalChannel = ( other as PowerLawAction ).OriginalChannel;
        this.ResultChannel = ( other as PowerLawAction ).ResultChannel;
        this.PowerFactor = ( other as PowerLawAction ).PowerFactor;
      }
    }
    # endregion 

    # region IActionChannelHelper implementation

    /// <summary>
    /// Creates a string list of all channel names that take part in this action.
    /// </summary>
    /// <returns>The lists containing the channel names</returns>
    public List<string> GetActionChannelList()
    {
      List<string> Channels = new List<string>();
      // Adds StringValue instances to a List of string, which relies on a conversion from
      // StringValue to string.
      Channels.Add( this.OriginalChannel );
      Channels.Add( this.ResultChannel );
      return Channels;
    }
    #endregion
  }
}
