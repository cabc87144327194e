using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.RawData;
using System.Collections.Specialized;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// The SmoothChannelAction smooths out variations in the specified CHROMATOGRAM channel.
  /// </summary>
  [CmDataContractAttribute]
  public class SmoothChannelAction : IRCAction, IActionChannelHelper
  {
    # region Constructors
    /// <summary>
    /// Default constructor.
    /// </summary>
    public SmoothChannelAction()
    {
      // Setters run here, so FilterSize goes through its at-least-one check and each change raises
      // PropertyChanged.
      OriginalChannel = new StringValue();
      FilterType = SmoothingAlgorithm.WeightedCentralMean;
      FilterSize = 5;
      ResultChannel = new StringValue();
      Derivative = 0;
    }

    /// <summary>
    /// Constructor specifies the channel of the IRC action which will be smoothed, the result
    /// channel in which the smoothed data will be written and the smoothing algorithm used for the
    /// IRC action.
    /// </summary>
    /// <param name="originalChannel"> Channel the data will be smoothed out. </param>
    /// <param name="resultChannel"> Channel the smoothed data will be stored in. </param>
    /// <param name="filterType"> Smoothing algorithm. </param>
    /// <param name="filterSize"> Size of the smoothing filter in data points. </param>
    public SmoothChannelAction(StringValue originalChannel, StringValue resultChannel, SmoothingAlgorithm filterType, int filterSize)
    {
      OriginalChannel = originalChannel;
      ResultChannel = resultChannel;
      FilterType = filterType;
      FilterSize = filterSize;
      // Derivative is 0 for a plain smoothing action; only the DerivativeAction constructor sets
      // it otherwise.
      Derivative = 0;
    }

    /// <summary>
    /// Convenience constructor for internal transformation
    /// <param name="action"> Derivative Action to transform into Smoothing Action. </param>
    /// </summary>
    public SmoothChannelAction( DerivativeAction action )
    {
      OriginalChannel = action.OriginalChannel;
      ResultChannel = action.ResultChannel;
      FilterType = SmoothingAlgorithm.DerivativeCentralMean;
      // Derivative 1 gives a 9-point filter; any other value, such as 2, gives 15.
      FilterSize = (action.Derivative == 1) ? 9 : 15;  //first derivative uses 9 points, otherwise 15
      Derivative = action.Derivative;
    }
    # endregion

    # region Properties

    /// <summary>
    /// The OriginalChannel stores the name of the channel that will be smoothed out.
    /// </summary>
    public StringValue OriginalChannel
    {
      get
      {
        return m_OriginalChannel;
      }

      set
      {
        if ( m_OriginalChannel == null
          || value == null
          || m_OriginalChannel.Value != value.Value )
        {
          m_OriginalChannel = value;
          this.OnPropertyChanged( "OriginalChannel" );
        }
      }
    }
    StringValue m_OriginalChannel;

    /// <summary>
    /// The ResultChannel stores the name of the channel where Chromeleon will store the channel with
    ///  smoothed out data.
    /// </summary>
    public StringValue ResultChannel
    {
      get
      {
        return m_ResultChannel;
      }

      set
      {
        if (m_ResultChannel == null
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
    /// The smoothing algorithm to be used after data acquisition.
    /// </summary>
    public SmoothingAlgorithm FilterType
    {
      get 
      { 
        return m_FilterType.Value;
      }

      set
      {
        if ( m_FilterType.Value != value )
        {
          m_FilterType.Value = value;
          OnPropertyChanged( "FilterType" );
        }
      }
    }
    /// <summary>
    /// The adapter starts at RunningMean, but every constructor then assigns its own filter type.
    /// </summary>
    EnumSerializationAdapter<SmoothingAlgorithm> m_FilterType = new EnumSerializationAdapter<SmoothingAlgorithm>(SmoothingAlgorithm.RunningMean);
    /// <summary>
    /// The number of data points that will be used to compute the smoothing. The filter size must be
    /// at least 1.
    /// </summary>
    public int FilterSize
    {
      get 
      { 
        return this.m_FilterSize; 
      }

      set
      {
        if ( this.m_FilterSize != value )
        {
          // Sizes of 1 or more are accepted; 0 or a negative size throws and leaves the stored
          // size unchanged.
          if ( value >= 1 )
          {
            this.m_FilterSize = value;
            OnPropertyChanged( "FilterSize" );
          }
          else
          {
            throw new ArgumentOutOfRangeException(String.Format("{0}", "ARG0"), ProcessingMethodResources.IRCActionError_FilterSizeAtLeast1);
          }
        }
      }
    }
    int m_FilterSize;

    /// <summary>
    /// Derivative is not written, read, hashed, cloned, updated or shown by any of this class's
    /// methods.
    /// </summary>
    public int Derivative{ get; set; } 

    # endregion

    # region CmDataContract

    /// <summary>
    /// Get types used in serialization that are not known to this type.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (m_KnownTypeList == null)
      {
        m_KnownTypeList = new List<Type>
        {
          typeof(StringValue)
        };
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
        return new StringValue( new TypeString( 255, ProcessingMethodResources.IRCActionName_SmoothChannel, false, true ) ); 
      }
    }

    /// <summary>
    /// Gets the IRC action type.
    /// </summary>
    public override IRCActionType ActionType
    {
      get
      { 
        return IRCActionType.SmoothChannel; 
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
        newDictionary[ProcessingMethodResources.IRC_FilterType] = new IRCDisplayProperties( FilterType );
        newDictionary[ProcessingMethodResources.IRC_FilterSize] = new IRCDisplayProperties( FilterSize );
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
      target.WriteProperty( ProcessingMethodResources.IRC_FilterType, this.FilterType.ToLocalizedString());
      target.WriteProperty( ProcessingMethodResources.IRC_FilterSize, this.FilterSize.ToString() );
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

      // Replaces the whole adapter instance and raises no PropertyChanged for FilterType.
      this.m_FilterType = source.ReadKnownObject<EnumSerializationAdapter<SmoothingAlgorithm>>( "FilterType" );
      // Reads straight into the field, so a stored size below 1 is accepted without the setter's
      // check.
      source.ReadInteger( "FilterSize", out this.m_FilterSize );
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
      // The adapter itself is written, so ReadFrom has to read it back as the same adapter type.
      target.WriteObject( "FilterType", this.m_FilterType );
      target.WriteInteger( "FilterSize", this.m_FilterSize );
    }
    /// <summary>
    /// Computes a hash of all properties of this SmoothChannelAction.
    /// </summary>
    /// <param name="writer">The writer used to compute hash.</param>
    public override void AddToHash( IHashWriter writer )
    {
      writer.WriteObject( this.Name );
      writer.WriteObject( this.OriginalChannel );
      writer.WriteObject( this.ResultChannel );
      writer.WriteObject( this.FilterType );
      writer.WriteInt( this.FilterSize );
    }

    /// <summary>
    /// Clones this SmoothChannelAction instance.
    /// </summary>
    /// <returns> A deep copy of this SmoothChannelAction instance. </returns>
    public override object Clone()
    {
      // The four-argument constructor resets Derivative to 0, so a clone of a converted derivative
      // action loses its derivative order.
      return new SmoothChannelAction( this.OriginalChannel.Clone() as StringValue, 
        this.ResultChannel.Clone() as StringValue, this.FilterType, this.FilterSize );
    }

    /// <summary>
    /// Updates this SmoothChannelAction according to the other SmoothChannelAction.
    /// After calling this function this SmoothChannelAction has exactly the same property values as the other SmoothChannelAction.
    /// </summary>
    /// <param name="other">
    /// The other IRC action that should be applied to this SmoothChannelAction.
    /// If this parameter is a SmoothChannelAction this methods applies the properties to this SmoothChannelAction.
    /// Otherwise this method does nothing.
    /// </param>
    public override void Update( IRCAction other )
    {
      if ( ( other as SmoothChannelAction ) != null )
      {
        this.OriginalChannel = ( other as SmoothChannelAction ).OriginalChannel;
        this.ResultChannel = ( other as SmoothChannelAction ).ResultChannel;
        this.FilterType = ( other as SmoothChannelAction ).FilterType;
        this.FilterSize = ( other as SmoothChannelAction ).FilterSize;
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
      Channels.Add( this.OriginalChannel );
      Channels.Add( this.ResultChannel );
      return Channels;
    }

    #endregion
  }
}
