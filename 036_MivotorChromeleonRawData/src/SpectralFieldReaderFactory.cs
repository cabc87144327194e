using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.RawData;

/// <summary>
/// Factory for creating spectral field reader instances.
/// </summary>
public static class SpectralFieldReaderFactory
{
  /// <summary>
  /// Create a spectral field reader for given spectral field
  /// </summary>
  /// <param name="spectralField">The spectral field.</param>
  /// <returns>The created adapter.</returns>
  public static ISpectralFieldReader CreateReader( ISpectralField spectralField )
  {
    if( spectralField == null )
    {
      throw new ArgumentNullException( "spectralField" );
    }

    // Only SpectralFieldMetadata carries RawSpectraKind, so any other metadata type is rejected.
    SpectralFieldMetadata spectralFieldMetadata = spectralField.Metadata as SpectralFieldMetadata;
    if( spectralFieldMetadata == null )
    {
      throw new ArgumentException( Properties.Resources.Error3DFieldMetadataNotComplete, "spectralField" );
    }

    ISpectralFieldReader result;
    // Every kind, including unknown and unlisted ones, currently gets a NativeSpectralFieldReader.
    switch( spectralFieldMetadata.RawSpectraKind )
    {
      case RawSpectraKind.CompleteSpectra:
        result = new NativeSpectralFieldReader( spectralField );
        break;
      case RawSpectraKind.UnknownEnumValue:
      default:
        result = new NativeSpectralFieldReader( spectralField );
        break;
    }

    return result;
  }
}
