using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.RawData;

/// <summary> Provides method to enumerate spectra in
///           the given <see cref="ISpectralField"/>.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Naming",
  "CA1710:IdentifiersShouldHaveCorrectSuffix",
 Justification = "This name is more appropriate than e.g. SpectraCollection." )]
public class NativeSpectralFieldReader : SpectralFieldReader, ISpectralFieldReader
{
  /// <summary> Initializes a new instance of the <see cref="NativeSpectralFieldReader"/> class. </summary>
  /// <param name="spectralField"> The spectral field that should be read. </param>
  /// <exception cref="ArgumentNullException"> Argument is <b>null</b>. </exception>
  public NativeSpectralFieldReader( ISpectralField spectralField )
    : base( spectralField )
  {
  }

  /// <summary> Initializes a new instance of the <see cref="NativeSpectralFieldReader"/> class. </summary>
  /// <param name="metadata"> The meta data of the spetral field that should be read. </param>
  protected NativeSpectralFieldReader(SpectralFieldMetadata metadata) 
    : base(metadata)
  {
  }

  /// <summary> Initializes a new instance of the <see cref="NativeSpectralFieldReader"/> class. </summary>
  /// <param name="sourceReader"> The spectral field Reader that should be Cloned. </param>
  /// <exception cref="ArgumentNullException"> Argument is <b>null</b>. </exception>
  protected NativeSpectralFieldReader( ISpectralFieldReader sourceReader )
    : base( sourceReader )
  {    
  }

  #region ISpectralFieldReader Members

  /// <summary> Returns the zero-based indexed spectrum.
  /// Does not cache the returned spectrum.
  /// </summary>
  /// <param name="index"> The index of the spectrum. </param>
  /// <exception cref="ArgumentOutOfRangeException"> The index is invalid. </exception>
  public override ISpectrum this[int index]
  {
    get
    {
      // Index checking happens here because the storage call below is not relied on to reject bad
      // indexes.
      this.VerifyIndexIsValid( index );

      byte[] encodedSpectrum = this.SpectralField.GetSpectrum( index );
      // Every access decodes again; nothing is cached, so repeated indexing repeats the work.
      return DecodeSpectrumAndUpdateAxesMetadata( encodedSpectrum );
    }
  }

  /// <summary> Reads spectra from the field with specified indexes. Does not cache the returned spectra.
  ///           Returns <b>null</b> if this field hasn't been opened.
  /// </summary>
  /// <param name="indexes"> A set of indexes. </param>
  /// <returns> An array <see cref="ISpectrum"/> (mutable),
  ///           or <b>null</b> if this field hasn't been opened.
  /// </returns>
  /// <exception cref="ArgumentOutOfRangeException">
  ///   At least one of <paramref name="indexes"/> is invalid.
  /// </exception>
  public override IEnumerable<ISpectrum> GetSpectra( IEnumerable<int> indexes )
  {
    IEnumerable<byte[]> spectra = this.SpectralField.GetSpectra( indexes );
    // A null result from the field means it hasn't been opened, and that is passed through as null
    // rather than as an empty list.
    if( spectra != null )
    {
      List<ISpectrum> result = new List<ISpectrum>();
      foreach( var rawBytes in spectra )
      {
        result.Add( this.DecodeSpectrumAndUpdateAxesMetadata( rawBytes ) );
      }
      return result;
    }

    return null;
  }

  #endregion

  #region Utilities

  /// <summary> Takes a compressed spectrum and decodes it to a <see cref="Spectrum"/>. </summary>
  /// <param name="encodedSpectrum"> The encoded spectrum. </param>
  /// <returns> The decoded spectrum. </returns>
  /// <exception cref="ArgumentNullException"> An argument is <b>null</b>. </exception>
  public static Spectrum DecodeSpectrum( byte[] encodedSpectrum )
  {
    if( encodedSpectrum == null )
    {
      throw new ArgumentNullException( "encodedSpectrum" );
    }

    SpectrumPointList points;
    SpectrumMetadata pointsMetadata;
    DecodeSpectrum( encodedSpectrum, out points, out pointsMetadata );
    Spectrum result = new Spectrum( points, pointsMetadata );
    return result;
  }

  #endregion

  #region Protected

  /// <summary> Throws exception if the index is not valid. </summary>
  /// <param name="index"> The index to be verified. </param>
  /// <exception cref="ArgumentOutOfRangeException"> The index is not valid. </exception>
  protected void VerifyIndexIsValid( int index )
  {
    if( index < 0 || index >= this.Count )
    {
      string message = string.Format( CultureInfo.CurrentCulture,
        Properties.Resources.ErrorIndexOutOfRangeFormat, index, this.Count );
      throw new ArgumentOutOfRangeException( "index", message );
    }
  }

  /// <summary> Takes a compressed spectrum and decodes it into points and meta data. </summary>
  /// <param name="encodedSpectrum"> The encoded spectrum. </param>
  /// <param name="points"> The spectrum points. </param>
  /// <param name="spectrumMetadata"> The spectrum metadata. </param>
  private static void DecodeSpectrum( byte[] encodedSpectrum, out SpectrumPointList points, out SpectrumMetadata spectrumMetadata )
  {
    BinaryReader reader;
    RawSpectrumHeader header;

    // The reader is detached before the header is disposed, so disposing the header does not close
    // the stream the point list still has to read. The reader is closed only after the points are
    // consumed.
    using( MemoryStream stream = new MemoryStream( encodedSpectrum ) )
    {
      using( header = new RawSpectrumHeader( true, stream ) )
      {
        header.ReadFromStream();
        reader = header.DetachReader();
      }

      // Without a stored point count, SpectrumPointList reads with the overload that takes no
      // count.
      if( header.PointCount.HasValue )
      {
        points = new SpectrumPointList( header.PointEncoding, reader, header.PointCount.Value );
      }
      else
      {
        points = new SpectrumPointList( header.PointEncoding, reader );
      }
      reader.Close();
    }
    spectrumMetadata = header.Metadata;
  }

  /// <summary>Decodes an encoded spectrum, updates the axes metadata and return the spectrum.</summary>
  /// <param name="encodedSpectrum">encodedSpectrum</param>
  /// <returns>The spectrum.</returns>
  protected Spectrum DecodeSpectrumAndUpdateAxesMetadata( byte[] encodedSpectrum )
  {
    if( encodedSpectrum == null )
    {
      throw new ArgumentNullException( "encodedSpectrum" );
    }

    SpectrumPointList points;
    SpectrumMetadata spectrumMetadata;
    DecodeSpectrum( encodedSpectrum, out points, out spectrumMetadata );

    // The field's axes fill in what the encoded spectrum lacks. This must happen before the
    // Spectrum is built so that its axes are complete.
    this.UpdateAxesMetadata( spectrumMetadata );

    Spectrum result = new Spectrum( points, spectrumMetadata );
    return result;
  }

  /// <summary>Updates the axes metadata.</summary>
  /// <param name="spectrumMetadata">The spectrum's metadata.</param>
  private void UpdateAxesMetadata( SpectrumMetadata spectrumMetadata )
  {
    // A missing axis is replaced by the field's own Axis instance, not a copy. Later changes to
    // that spectrum axis therefore also change the field metadata.
    if( spectrumMetadata.ScanAxis == null )
    {
      spectrumMetadata.ScanAxis = this.Metadata.ScanAxis;
    }
    else
    {
      // A present axis keeps its own values; only an empty unit or quantity is taken from the
      // field axis.
      if( string.IsNullOrEmpty( spectrumMetadata.ScanAxis.Unit ) )
      {
        spectrumMetadata.ScanAxis.Unit = this.Metadata.ScanAxis.Unit;
      }
      if( string.IsNullOrEmpty( spectrumMetadata.ScanAxis.Quantity ) )
      {
        spectrumMetadata.ScanAxis.Quantity = this.Metadata.ScanAxis.Quantity;
      }
    }
    if( spectrumMetadata.SignalAxis == null )
    {
      spectrumMetadata.SignalAxis = this.Metadata.SignalAxis;
    }
    else
    {
      if( string.IsNullOrEmpty( spectrumMetadata.SignalAxis.Unit ) )
      {
        spectrumMetadata.SignalAxis.Unit = this.Metadata.SignalAxis.Unit;
      }
      if( string.IsNullOrEmpty( spectrumMetadata.SignalAxis.Quantity ) )
      {
        spectrumMetadata.SignalAxis.Quantity = this.Metadata.SignalAxis.Quantity;
      }
    }
  }
  #endregion
}
