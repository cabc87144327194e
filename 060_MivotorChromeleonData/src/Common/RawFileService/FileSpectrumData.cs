using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
  /// <summary>
  /// Members are tagged for both DataContract and protobuf-net, so the protobuf field numbers 1 and
  /// 2 must stay fixed for existing peers.
  /// </summary>
  [DataContract(Namespace = RawFileServiceDiscovery.Namespace)]
  [ProtoContract]
  public class FileSpectrumData
  {
    private double m_RetentionTime;

    /// <summary>
    /// The actual spectrum data. They are typically compressed.
    /// This may not be <code>null</code>.
    /// It may be changed using the <see cref="Data"/> property.
    /// </summary>
    private byte[] m_Data;

    /// <summary>
    /// Private constructor
    /// </summary>
    FileSpectrumData()
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="FileSpectrumData"/>.
    /// </summary>
    /// <param name="retentionTime">The retention time of the spectrum in seconds.</param>
    /// <param name="data">The actual spectrum data. This may not be <code>null</code></param>
    public FileSpectrumData( double retentionTime, byte[] data )
    {
      // The data argument is stored without a null check here; only the Data setter rejects null.
      m_RetentionTime = retentionTime;
      m_Data = data;
    }

    /// <summary>
    /// The retention time of this spectrum.
    /// It is in seconds.
    /// </summary>
    [ProtoMember( 1 )]
    [DataMember]
    public double RetentionTime
    {
      get
      {
        return m_RetentionTime;
      }
      set
      {
        m_RetentionTime = value;
      }
    }

    /// <summary>
    /// The actual spectrum data. They are typically compressed.
    /// This may not be <code>null</code>.
    /// </summary>
    [ProtoMember( 2 )]
    [DataMember]
    public byte[] Data
    {
      get
      {
        return m_Data;
      }
      set
      {
        // Keeps the rule that Data is never replaced by null once the object exists.
        if ( value == null )
        {
          throw new ArgumentNullException( "value" );
        }
        m_Data = value;
      }
    }
  }
}
