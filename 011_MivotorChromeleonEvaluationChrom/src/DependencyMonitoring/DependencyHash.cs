using System;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring {
  /// <summary>
  /// A hash value that represents the state of a raw data file or file system object.
  /// </summary>
  /// <remarks>
  /// For compatibility span all Chromeleon versions this hash is stored in a database table.
  /// The table column size limits the maximum size of the hash data in bytes (see DependencyHashProvider::MaxHashDataDeclaredSize).
  /// </remarks>
  internal class DependencyHash {
    /// <summary>
    /// Initialize new instance of DependencyHash class.
    /// </summary>
    /// <param name="version">The version of the hash algorithm used to compute this hash value.</param>
    /// <param name="bytes">The hash value bytes.</param>
    public DependencyHash( Version version, byte[] bytes ) {
      if ( version == null ) {
        throw new ArgumentNullException( "version" );
      }
      if ( bytes == null ) {
        throw new ArgumentNullException( "bytes" );
      }

      m_Version = version;
      // The array is stored without copying, so a caller that later mutates it changes this hash's
      // value and its hash code.
      m_Bytes = bytes;
    }

    /// <summary>
    /// Gets the version of the hash algorithm used to compute this hash value.
    /// </summary>
    public Version Version {
      get {
        return m_Version;
      }
    }

    /// <summary>
    /// Gets the consolidated hash value bytes.
    /// </summary>
    public byte[] Bytes {
      get {
        return m_Bytes;
      }
    }

    /// <summary>
    /// Gets the empty hash which is used to initialize a new tree hash computation.
    /// </summary>
    public static DependencyHash Empty {
      get {
        // The lazy initialization is not synchronized, so concurrent first calls may build
        // separate Empty instances. That is harmless only because equality compares by value,
        // never by reference.
        if ( s_Empty == null ) {
          s_Empty = new DependencyHash(
            DependencyHashProvider.InitialHashAlgorithmVersion,
            new byte[ 0 ] );
        }

        return s_Empty;
      }
    }

    /// <summary>
    /// Returns the hash code of the hash value based on the hash algorithm version and the hash value bytes.
    /// </summary>
    /// <returns>
    /// A 32-bit signed integer that is the hash code of
    /// the hash value based on the hash algorithm version and the hash value bytes.
    /// </returns>
    public override int GetHashCode() {
      // Summing byte hash codes ignores byte order, so permuted arrays collide; this is allowed
      // because Equals still compares bytes position by position. Equal hashes must keep equal
      // codes, so this must change whenever Equals does.
      return
        m_Version.GetHashCode() +
        m_Bytes.Sum( b => b.GetHashCode() );
    }

    /// <summary>
    /// Determines whether this instance and a specified object,
    /// which must also be a DependencyHash object, have the same value.
    /// </summary>
    /// <param name="obj">The DependencyHash to compare to this instance.</param>
    /// <returns>
    /// true if obj is a DependencyHash object and its value is the same as this instance;
    /// otherwise, false.
    /// </returns>
    public override bool Equals( object obj ) {
      var other = obj as DependencyHash;
      // Version equality goes through System.Version's == operator, so two different Version
      // instances with the same components still compare equal. A hash computed by another
      // algorithm version never matches, even when the bytes agree.
      if ( other == null || other.Version != Version ) {
        return false;
      }

      // Arrays of different lengths are unequal, so the empty hash never equals a non-empty one of
      // the same version.
      if ( other.Bytes.Length != Bytes.Length ) {
        return false;
      }

      for ( var i = 0; i < Bytes.Length; ++i ) {
        if ( other.Bytes[ i ] != Bytes[ i ] ) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Determines whether two specified DependencyHash objects have the same value.
    /// </summary>
    /// <param name="hash1">A DependencyHash to compare.</param>
    /// <param name="hash2">A DependencyHash to compare.</param>
    /// <returns>
    /// true if the value of hash1 is the same as the value of hash2; otherwise, false.
    /// </returns>
    public static bool operator == ( DependencyHash hash1, DependencyHash hash2 ) {
      // Object.Equals handles null on either side before calling the virtual Equals, so two null
      // hashes compare equal and a null never equals a non-null hash.
      return Object.Equals( hash1, hash2 );
    }

    /// <summary>
    /// Determines whether two specified DependencyHash objects have different values.
    /// </summary>
    /// <param name="hash1">A DependencyHash to compare.</param>
    /// <param name="hash2">A DependencyHash to compare.</param>
    /// <returns>
    /// true if the value of hash1 is different from the value of hash2; otherwise, false.
    /// </returns>
    public static bool operator != ( DependencyHash hash1, DependencyHash hash2 ) {
      return !Object.Equals( hash1, hash2 );
    }

    /// <summary>
    /// Returns the string representation of the hash value.
    /// </summary>
    /// <returns>
    /// A string that represents the hash value.
    /// </returns>
    public override string ToString() {
      // Braces are doubled to print literally; for version 1.0 and bytes {0x0a,0xff} this yields
      // "DependencyHash(1.0;{ 0a,ff })".
      return string.Format(
        "DependencyHash({0};{{ {1} }})",
        m_Version,
        string.Join( ",", m_Bytes.Select( b => b.ToString( "x2" ) ) ) );
    }

    /// <summary>
    /// The hash that is used to initialize computation for a new tree hash.
    /// </summary>
    private static DependencyHash s_Empty;

    /// <summary>
    /// The version of the hash algorithm used to compute this hash value.
    /// </summary>
    private readonly Version m_Version;

    /// <summary>
    /// The hash value bytes.
    /// </summary>
    private readonly byte[] m_Bytes;
  }
}
