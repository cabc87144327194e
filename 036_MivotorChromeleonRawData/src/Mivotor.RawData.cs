using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime;
using System.Runtime.CompilerServices;

using System;

namespace Mivotor.Chromeleon.RawData {
  /// <summary>Helper class for tagged block encoding and decoding.</summary>
  /**
   *    According to the C# naming convention a compound word, where the
   *    second word starts with a capital like in "TaggedBlock", should
   *    consist of two different words. But here "Block" is an existing
   *    programming term.
   */
  public class TaggedBlockCodec: IDisposable
  {
    #region      Class data members
    /// <summary>Reading mode.</summary>
    public const bool Decode = true;

    /// <summary>Writing mode.</summary>
    public const bool Encode = false;

    /// <summary>Size of the block tag in bytes.</summary>
    protected const long BlockTagSize = sizeof (long);

    /// <summary>Size of the block length number in bytes.</summary>
    protected const long BlockLengthSize = sizeof (long);

    /// <summary>The byte which marks the end of a block in the 7 bit
    /// encoding (a negative sign without value).</summary>
    public const byte EndOfBlock7BitEncoded = 1 << 6;

    private readonly bool m_Decoding;
    private BinaryReader m_Reader;
    private BinaryWriter m_Writer;
    private long? m_BlockTag;
    private long m_BlockStartPosition;
    private long m_BlockLength;
    private bool m_CheckBlockLengthWhenReadingHeader = true;
    #endregion


    #region      Construction / Destruction / Finalization
    /// <summary>Constructor for reading.</summary>
    public TaggedBlockCodec (BinaryReader /* nonnull */ reader)
    {
      if (reader == null)
        throw new ArgumentNullException ("reader");

      m_Decoding = Decode;
      m_Reader = reader;
    }


    /// <summary>Constructor for writing.</summary>
    public TaggedBlockCodec (BinaryWriter /* nonnull */ writer)
    {
      if (writer == null)
        throw new ArgumentNullException ("writer");

      // m_Decoding keeps its default false, which equals Encode.
      m_Writer = writer;
    }


    /// <summary>Constructor for both reading and writing.</summary>
    public TaggedBlockCodec (bool decode,
                             Stream /* nonnull */ stream)
    {
      if (stream == null)
        throw new ArgumentNullException ("stream");

      m_Decoding = decode;
      if (decode) {
        m_Reader = new BinaryReader (stream);
      } else {
        m_Writer = new BinaryWriter (stream);
      }
    }
    #endregion


    #region      Class properties
    /// <summary>Indicates whether the reader is being used.</summary>
    public bool Decoding
    {
      get {
        return m_Decoding;
      }
    }


    /// <summary>Indicates whether the writer is being used.</summary>
    public bool Encoding
    {
      get {
        return ! m_Decoding;
      }
    }


    /// <summary>Gets the binary reader or <c>null</c> if the instance
    /// was created for writing.</summary>
    public BinaryReader Reader
    {
      get {
        return m_Reader;
      }
    }


    /// <summary>Gets the binary writer or <c>null</c> if the instance
    /// was created for reading.</summary>
    public BinaryWriter Writer
    {
      get {
        return m_Writer;
      }
    }


    /// <summary>Gets the base stream or null if there is no reader or
    /// writer.</summary>
    public Stream BaseStream
    {
      get {
        if (m_Reader != null) {
          return m_Reader.BaseStream;
        } else if (m_Writer != null) {
          return m_Writer.BaseStream;
        } else {
          return null;
        }
      }
    }


    /// <summary>True if the reader/writer has reached the end of the
    /// stream.</summary>
    /// <remark>
    ///   Depending on the underlying data reader or writer, it is not
    ///   guaranteed that no more data is written to the end of the stream.
    /// </remark>
    public bool ReachedEndOfStream
    {
      get {
        System.IO.Stream s;
        s = this.BaseStream;
        if (s == null)
          throw new InvalidOperationException (Properties.Resources.ErrorNoStream);
        // Position and Length require a seekable stream.
        return s.Position >= s.Length;
      }
    }


    /// <summary>True if the reader/writer has reached the end of the
    /// current tagged block.</summary>
    /// <remark>
    ///   This property does not move the file pointer resp. the stream
    ///   write pointer.
    /// </remark>
    public bool ReachedEndOfBlock
    {
      get {
        System.IO.Stream s;
        s = this.BaseStream;
        if (s == null)
          throw new InvalidOperationException (Properties.Resources.ErrorNoStream);
        if (! HasOpenBlock)
          throw new InvalidOperationException (Properties.Resources.ErrorNoOpenTaggedBlock);

        // The block end is start + length because the length includes the header. While writing,
        // m_BlockLength is 0 right after StartNewBlock and changes only when UpdateBlockLength
        // runs.
        return s.Position >= m_BlockStartPosition + m_BlockLength;
      }
    }


    /// <summary>Indicates whether a tagged block is open.</summary>
    public bool HasOpenBlock
    {
      get {
        return m_BlockTag.HasValue;
      }
    }


    /// <summary>Gets the tag of the block currently being read or written.
    /// If no block has been started or no block has been read, <c>null</c>
    /// is returned.</summary>
    public long? BlockTag
    {
      get {
        return m_BlockTag;
      }
    }


    /// <summary>Gets the start position (main stream position) of the
    /// current block.</summary>
    public long BlockStartPosition
    {
      get {
        return m_BlockStartPosition;
      }
    }


    /// <summary>Gets the length of the current block in bytes. The return
    /// value includes the block length field itself.</summary>
    public long BlockLength
    {
      get {
        return m_BlockLength;
      }
    }


    /// <summary>Should the block length stored in the block tag be checked
    /// when reading the block header? Normally this is true but just for
    /// some debugging purpose it may be useful to switch it off.</summary>
    protected internal bool CheckBlockLengthWhenReadingHeader
    {
      get {
        return m_CheckBlockLengthWhenReadingHeader;
      }

      set {
        m_CheckBlockLengthWhenReadingHeader = value;
      }
    }
    #endregion


    #region      Class methods
    /// <summary>Moves the file pointer to the first tagged block.</summary>
    /// <remarks>
    ///   A typical usage of this class for reading are the following
    ///   lines of code:
    /// 
    ///     codec.SeekToFirstBlock ();
    /// 
    ///     while (! codec.ReachedEndOfStream) {
    /// 
    ///       codec.ReadBlockHeader ();
    /// 
    ///       codec.CheckBlockTagIs (TagWaveFormHeader);
    /// 
    ///       // Read header fields here.
    /// 
    ///       codec.SeekToNextBlock ();
    /// 
    ///       // Use read data here.
    ///     }
    /// 
    ///   In case of zero size blocks the test for the end of file
    ///   inside the loop is mandatory.
    /// </remarks>
    /// <returns>The tag of the first block or <c>null</c> if the file
    /// is empty.</returns>
    public long? SeekToFirstBlock ()
    {
      if (Encoding)
        throw new InvalidOperationException (Properties.Resources.ErrorOperationOnlyForDecoding);
      if (m_Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      System.IO.Stream fileStream;
      fileStream = (m_Reader.BaseStream);

      if (fileStream.Position != 0)
        fileStream.Seek (0, SeekOrigin.Begin);

      ResetBlockInformation ();

      if (! ReachedEndOfStream) {
        // This check only requires one remaining byte. A file shorter than a header makes the peek
        // throw EndOfStreamException, and the peek's finally has already restored position 0.
        PeekBlockTagAndLength ();
      }

      return m_BlockTag;
    }


    /// <summary>Moves the file pointer to the next block.</summary>
    /// <returns>The tag of the next block or <c>null</c> if either
    /// no further block exists (i.e. we reached end of file) or when
    /// no block was open.</returns>
    /*
     *    There are four alternatives:
     *    * no block open, i.e. m_BlockTag == null
     *    * block length zero
     *    * block length shorter than minimum size
     *    * regular case: block length sufficient
     */
    public long? SeekToNextBlock ()
    {
      if (Encoding)
        throw new InvalidOperationException (Properties.Resources.ErrorOperationOnlyForDecoding);
      if (m_Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      System.IO.Stream fileStream;
      fileStream = (m_Reader.BaseStream);

      // A stored length below the header size would seek back to this block's own tag or before
      // it. A length reaching past the file end cannot be followed. With no block open, the
      // position stays where it is.
      if (HasOpenBlock) {
        // Let's check for a bad block length
        if (m_BlockLength < MinimumBlockHeaderSize // Block too short to contain block header
         || m_BlockStartPosition + m_BlockLength > fileStream.Length) {
          // This is definitely an inconsistency between this codec and
          // the encoder!
          var message = string.Format (CultureInfo.CurrentCulture,
                                       Properties.Resources.ErrorInvalidBlockLengthFormat,
                                       m_BlockLength,
                                       m_BlockTag.Value,
                                       m_BlockStartPosition);
          throw new InvalidDataException (message);
        }

        // Regular position adjustment
        fileStream.Seek (m_BlockStartPosition + m_BlockLength, SeekOrigin.Begin);
      }

      // Block state is cleared first, so when no header is peeked below, the method returns null
      // with no block open.
      ResetBlockInformation ();

      // We must check for End-of-File before reading into m_BlockLength.
      // Because when reading the very last block we need both an inclusive
      // check for the end of the last block while at the same time an
      // exclusive check for reading beyond the file end.
      if (fileStream.Position + BlockTagSize + BlockLengthSize
          <= fileStream.Length) {
        // Fewer bytes left than a tag plus a length field means no further block. A trailing
        // fragment of that size ends the iteration.
        PeekBlockTagAndLength ();
      }

      return m_BlockTag;
    }


    /// <summary>Asserts that the current tagged block has the specified tag.</summary>
    /// <exception cref="InvalidDataException">The current block has a different tag.</exception>
    public void CheckBlockTagIs (long expectedTag)
    {
      if (! BlockTag.HasValue)
        throw new InvalidOperationException (Properties.Resources.ErrorNoOpenTaggedBlock);
      if (BlockTag.Value != expectedTag) {
        string message;
        message
          = string.Format (System.Globalization.CultureInfo.CurrentCulture,
                           Properties.Resources.ErrorWrongBlockTagFormat,
                           BlockTag.Value,
                           expectedTag);
        throw new InvalidDataException (message);
      }
    }


    /// <summary>Writes a 64-bit signed integer in small format to the base
    /// stream of the <see cref="BinaryWriter" /> and advances the current
    /// position of the stream by one to ten bytes depending on the
    /// provided value.</summary>
    /// <remarks>
    ///   This method is similar to the <c>Write7BitEncodedInt</c> method
    ///   of the .NET 2.0 BinaryWriter class. The number type has been
    ///   changed to 64 bits and sign is supported as well. Additionally,
    ///   nullable types are supported. This method is meant for the writing
    ///   of encoded block lengths and frame offsets which are needed by
    ///   both the RawDataStore and the Method Manager for handling large
    ///   real-time data sets. The value is broken into groups of seven bits
    ///   which are written in little-endian order (i.e. the least significant
    ///   bits first). The highest bit of every emitted byte serves as a
    ///   flag for the <c>Read7BitEncodedInt64</c> method, it signals
    ///   whether there's need for additional bytes or not.
    /// 
    ///   The sign of the number is encoded in bit six of the first byte,
    ///   i.e. the second most significant bit of the first byte.
    /// </remarks>
    public void Write7BitEncodedInt64 (long value)
    {
      if (Writer == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryWriterNull);

      unchecked {
        byte cur;
        bool loopEnd;
        ulong work;

        // Encode the sign into bit six of the first byte.
        // Handle minimum integer (0x8000000000000000) specially because it
        // cannot be converted to its positive counterpart without overflow.
        if (value >= 0) {
          // First byte layout: bit 7 is the continuation flag, bit 6 the sign, bits 0 to 5 the
          // lowest six magnitude bits. Examples: 100 gives 0xA4 0x01, -1 gives 0x41, and 0 gives
          // 0x00.
          cur = 0;                  // Zero in bit six
          work = Convert.ToUInt64 (value);
        } else {
          cur = 1 << 6;
          // Convert.ToUInt64 throws OverflowException for a negative argument, and -Int64.MinValue
          // is still Int64.MinValue in an unchecked context. Its magnitude 2^63 is therefore built
          // as MaxValue + 1.
          if (value == Int64.MinValue)
            work = Convert.ToUInt64 (Int64.MaxValue) + 1;
          else
            work = Convert.ToUInt64 (-value);
        }

        // Write the six lowest bits of the value to the first byte
        cur |= Convert.ToByte (work & 0x3F);

        // Remove the six written bits from the value
        work >>= 6;

        // Write the following bytes
        loopEnd = false;
        // At least one byte is always written. Int64.MinValue needs ten bytes, because 6 + 8 × 7 =
        // 62 bits are not enough for 64.
        while (! loopEnd) {
          // Mark this byte with a continuation bit if the value is not empty
          if (work != 0) {
            // The flag is set only while bits remain, so the final byte always has bit 7 clear and
            // the reader's loop stops there.
            cur |= 0x80;
          }

          // Write byte
          Writer.Write (cur);

          loopEnd = (work == 0);
          if (! loopEnd) {
            // Move lowest seven bits of the remaining value into the next
            // byte
            cur = Convert.ToByte (work & 0x7F);
          
            // Remove the seven bits written
            work >>= 7;
          }
        }
      }
    }


    public void Write7BitEncodedInt64 (long? number)
    {
      if (number.HasValue)
        Write7BitEncodedInt64 (number.Value);
      else
        Write7BitEncodedEndOfBlock ();
    }


    public void Write7BitEncodedEndOfBlock ()
    {
      if (Writer == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryWriterNull);

      Writer.Write (EndOfBlock7BitEncoded);
    }


    public long? Read7BitEncodedInt64 ()
    {
      if (Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      unchecked {
        bool negative;
        int extraBytesNeeded;
        byte work;
        ulong workUInt64;

        // Read first byte with sign but without value yet
        work = Reader.ReadByte ();
        // Only the first byte carries the sign; later bytes contribute seven value bits each.
        negative = (work & (1 << 6)) != 0;

        // Reconstruct value from first six bits
        workUInt64 = Convert.ToUInt64 (work & (~0xC0));

        // extraBytesNeeded holds the shift for the next seven-bit group. It is 6 after the first
        // byte, then 13, 20 and so on, so after n continuation bytes it is 6 + 7n.
        extraBytesNeeded = 6;
        while ((work & 0x80) != 0) {
          // Read next byte
          work = Reader.ReadByte ();

          // Copy seven bits into value
          workUInt64 |= Convert.ToUInt64 (work & (~0x80)) << extraBytesNeeded;

          // Increment totally available bits by seven
          extraBytesNeeded += 7;
        }

        // Look for overflow
        if (extraBytesNeeded > 6 + 63
         || (extraBytesNeeded == 6 + 63 && work > 0x02)) {
          // A ten-byte number ends at shift 6 + 63. Its last byte lands at bit 62, so only 0x00 to
          // 0x02 fit, and 0x02 gives 2^63, the magnitude of Int64.MinValue. A longer sequence is
          // read up to its final byte before it is rejected here.
          throw new InvalidDataException (Properties.Resources.Error7BitEncodedNumberTooLarge);
        }

        // Special case: No value but a negative sign which is reserved for
        // terminating block bytes.
        if (negative) {
          // Negative magnitudes may reach 2^63, one more than positive ones.
          if (workUInt64 > (unchecked((ulong) Int64.MaxValue) + 1))
            throw new InvalidDataException (Properties.Resources.Error7BitEncodedNumberTooLarge);
          // A negative sign with zero magnitude is the single byte 0x40. It comes from
          // Write7BitEncodedEndOfBlock and from the nullable overload for null, and it reads back
          // as null.
          if (workUInt64 == 0)
            return null;
          else if (workUInt64 == (unchecked((ulong) Int64.MaxValue) + 1))
            return unchecked (Int64.MinValue);
          else
            return unchecked (-Convert.ToInt64 (workUInt64));
        } else {
          // A positive magnitude of 2^63 passes the length check above but has no Int64 form.
          if (workUInt64 > Int64.MaxValue)
            throw new InvalidDataException (Properties.Resources.Error7BitEncodedNumberTooLarge);

          return unchecked (Convert.ToInt64 (workUInt64));
        }
      }
    }


    /// <summary>Writes a nullable double.</summary>
    /// <remarks>
    ///   This method writes an additional byte with represents the value
    ///   of the <c>HasValue</c> property of the nullable type. After that
    ///   the contained number is written.
    /// </remarks>
    public void WriteNullableDouble (double? number)
    {
      if (Writer == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryWriterNull);

      // Null costs one byte; a value costs one byte plus eight.
      Writer.Write (number.HasValue);
      if (number.HasValue)
        Writer.Write (number.Value);
    }


    /// <summary>Reads a nullable double.</summary>
    public double? ReadNullableDouble ()
    {
      if (Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      // ReadBoolean treats any nonzero byte as true.
      bool hasValue = Reader.ReadBoolean ();
      if (hasValue)
        return Reader.ReadDouble ();
      else
        return null;
    }


    /// <summary>Writes a nullable string.</summary>
    /// <remarks>
    ///   This method writes an additional byte which represents the value
    ///   of the <c>HasValue</c> property of the nullable type. After that
    ///   the string is written.
    /// </remarks>
    public void WriteNullableString (String text)
    {
      const bool HasTextMarker = true;
      const bool HasNoTextMarker = false;

      bool hasText = text != null;
      if (Writer == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryWriterNull);

      // Null writes only the false marker. Otherwise Write(string) follows with a 7-bit length
      // prefix and the text in the writer's encoding, which ReadString reverses.
      Writer.Write (hasText ? HasTextMarker : HasNoTextMarker);
      if (hasText)
        Writer.Write (text);
    }


    /// <summary>Reads a nullable string.</summary>
    public String ReadNullableString ()
    {
      const bool HasTextMarker = true;

      if (Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      bool hasText = Reader.ReadBoolean ();
      if (hasText == HasTextMarker) {
        return Reader.ReadString ();
      } else {
        return null;
      }
    }


    /// <summary>Detaches the binary reader of this instance and passes
    /// it to the caller.</summary>
    /// <remarks>
    ///   The detached reader cannot be used with this instance anymore,
    ///   neither for reading nor for writing.
    /// </remarks>
    /// <returns>The binary reader this instance was using or
    /// <c>null</c> if it was not using a reader.</returns>
    public BinaryReader /* nullable */ DetachReader ()
    {
      BinaryReader result;

      // After detaching, the reading methods throw InvalidOperationException, while Decoding stays
      // true.
      result = m_Reader;
      m_Reader = null;
      return result;
    }


    /// <summary>Detaches the binary writer of this instance and passes
    /// it to the caller.</summary>
    /// <remarks>
    ///   The detached writer cannot be used with this instance anymore,
    ///   neither for reading nor for writing.
    /// </remarks>
    /// <returns>The binary writer this instance was using or
    /// <c>null</c> if it was not using a writer.</returns>
    public BinaryWriter /* nullable */ DetachWriter ()
    {
      BinaryWriter result;

      // After detaching, the writing methods throw InvalidOperationException, and an open block
      // can no longer be finished by this instance.
      result = m_Writer;
      m_Writer = null;
      return result;
    }


    /// <summary>Detaches the base stream of the <see cref="BinaryReader" />
    /// or <see cref="BinaryWriter" /> of this instance and passes it to the
    /// caller.</summary>
    /// <remarks>
    ///   The detached stream cannot be used with this instance anymore,
    ///   neither for reading nor for writing.
    /// </remarks>
    /// <returns>The stream the internal binary reader/writer of this
    /// instance was using or <c>null</c> if it was not using a
    /// reader/writer.</returns>
    public Stream /* nullable */ DetachStream ()
    {
      Stream result;

      // The stream must be taken before detaching, since BaseStream returns null once reader and
      // writer are gone. Afterwards Close and Dispose no longer touch the stream.
      result = this.BaseStream;

      DetachReader ();
      DetachWriter ();

      return result;
    }


    public BinaryWriter /* nullable */ Attach (BinaryWriter /* nonnull */ newWriter)
    {
      BinaryWriter previousWriter = this.m_Writer;

      if (newWriter == null)
        throw new ArgumentNullException ("newWriter");
      if (Decoding)
        throw new InvalidOperationException (Properties.Resources.ErrorOperationOnlyForEncoding);

      if (previousWriter != null && this.HasOpenBlock) {
        // FinishDataBlock patches and flushes through m_Writer, so it must run while the previous
        // writer is still attached.
        FinishDataBlock ();
      } else {
        // With no previous writer, any block state is discarded rather than finished.
        ResetBlockInformation ();
      }

      this.m_Writer = newWriter;

      // The previous writer is neither closed nor disposed; the caller now owns it.
      return previousWriter;
    }
    #endregion
    #region      Properties which should be or are virtual
    /// <summary>
    /// The sum of all block tag fields.
    /// </summary>
    public virtual long MinimumBlockHeaderSize {
      get {
        // This is the lower bound for a block length in SeekToNextBlock and UpdateBlockLength. It
        // is virtual so a derived header can be longer.
        return BlockTagSize + BlockLengthSize;
      }
    }
    #endregion
    #region      Methods which should be or are virtual
    /// <summary>Reads the tag and length of the of the next block.</summary>
    /// <remarks>
    ///   This method should internally use <see cref="ReadBlockTagAndLength" />.
    /// </remarks>
    public virtual void ReadBlockHeader ()
    {
      if (Encoding)
        throw new InvalidOperationException (Properties.Resources.ErrorOperationOnlyForDecoding);

      ReadBlockTagAndLength ();
    }


    /// <summary>Writes the tag and length of the following block.</summary>
    /// <remarks>
    ///   This method should internally use <see cref="StartNewBlock" />.
    /// </remarks>
    public virtual void WriteBlockHeader (long tag)
    {
      if (Decoding)
        throw new InvalidOperationException (Properties.Resources.ErrorOperationOnlyForEncoding);

      StartNewBlock (tag);
    }


    /// <summary>Update header and change internal states accordingly.</summary>
    /// <remarks>
    ///   This method should internally use <see cref="UpdateBlockLength" />.
    /// </remarks>
    public virtual void FinishDataBlock ()
    {
      if (Decoding)
        throw new InvalidOperationException (Properties.Resources.ErrorOperationOnlyForEncoding);
      if (! HasOpenBlock)
        throw new InvalidOperationException (Properties.Resources.ErrorNoOpenTaggedBlock);

      // UpdateBlockLength must run before ResetBlockInformation clears the start position it seeks
      // to. The reset comes before Flush, so Flush sees no open block and does not patch the
      // length a second time.
      UpdateBlockLength ();
      ResetBlockInformation ();
      Flush ();
    }


    /// <summary>Calls the <seealso cref="System.IO.BinaryWriter.Flush" />
    /// method of the currently used <see cref="System.IO.BinaryWriter" />.</summary>
    public virtual void Flush ()
    {
      if (m_Writer != null) {
        if (HasOpenBlock) {
          // An open block gets its current length patched in before flushing, so the flushed bytes
          // carry a header matching the data written so far. The block stays open, and later
          // writes are patched again on the next flush or finish.
          UpdateBlockLength ();
        }
        m_Writer.Flush ();
      }
    }


    /// <summary>Closes the writer or reader and releases any system
    /// resources associated with the reader or writer.</summary>
    /// <remarks>
    ///   Closing the reader or writer and releasing the related system
    ///   resources does not release them for garbage collection. You have
    ///   to call Dispose explicitly to reclaim the memory used by the
    ///   reader or writer. It is an error to free the files unless the
    ///   reader or writer were being used by this class.
    /// 
    ///   But for convenience of the calling routine no exception is
    ///   thrown when both file streams are zero. Instead a debug message
    ///   is issued.
    /// </remarks>
    public virtual void Close ()
    {
      if (m_Reader != null) {
        // A closed reader cannot be encoded anymore, we cannot do any
        // post-processing here.

        m_Reader.Close ();
      } else if (m_Writer != null) {
        if (HasOpenBlock) {
          // Close open block, otherwise the block length is not correct.
          FinishDataBlock ();
        }

        m_Writer.Close ();
      } else {
        // A warning is traced instead of throwing, so Close after detaching or disposing is
        // tolerated.
        Trace.TraceWarning ("TaggedBlockCodec.Close: Reader & writer are already null.");
      }
    }
    #endregion
    #region      Class methods which could be virtual
    /// <summary>Initializes the member variables which comprise the
    /// information about tag, position and length of the current
    /// block.</summary>
    protected virtual void ResetBlockInformation ()
    {
      // A null m_BlockTag is what HasOpenBlock reports as no open block.
      m_BlockTag           = null;
      m_BlockStartPosition = 0;
      m_BlockLength        = 0;
    }
    #endregion


    #region      IDisposable Members
    protected virtual void Dispose (bool disposing)
    {
      if (disposing) {
        // BinaryReader and BinaryWriter close their base stream on dispose unless created with
        // leaveOpen. The ones built by the stream constructor always close it.
        if (m_Reader != null) {
          m_Reader.Dispose ();
          m_Reader = null;
        } else if (m_Writer != null) {
          if (HasOpenBlock) {
            // Patching the length needs seek and write access. When the stream can no longer
            // write, the open block keeps whatever length it last had.
            Stream underlyingStream = m_Writer.BaseStream;

            // A closed or disposed writer cannot be updated anymore
            if (underlyingStream != null && underlyingStream.CanWrite
               )
              // An open block should be fixed at this point
              FinishDataBlock ();
          }
          m_Writer.Dispose ();
          // Clearing the field makes a second Dispose do nothing. Close does not clear the fields.
          m_Writer = null;
        }
      }
    }


    #region IDisposable Members
    public void Dispose ()
    {
      Dispose (disposing: true);
      GC.SuppressFinalize (this);
    }
    #endregion
    #endregion


    #region      Helper methods
    /// <summary>Start reading a new block by reading its header (tag + length).
    /// <remarks>
    ///   Nested blocks are not allowed. If a block is being written an exception
    ///   is thrown as well because this class is also used for retrieving
    ///   the block length.
    /// </remarks>
    protected void ReadBlockTagAndLength ()
    {
      if (m_Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      m_BlockStartPosition = m_Reader.BaseStream.Position;

      // Tag and length are two little-endian Int64 values, matching what StartNewBlock writes.
      m_BlockTag = m_Reader.ReadInt64 ();
      m_BlockLength = m_Reader.ReadInt64 ();

      // The position difference is 16 for a complete header. A smaller stored length, including
      // the 0 of an unfinished block, is rejected unless the check is switched off.
      if (CheckBlockLengthWhenReadingHeader && m_BlockLength < (m_Reader.BaseStream.Position - m_BlockStartPosition)) {
        var message = string.Format (CultureInfo.CurrentCulture,
                                     Properties.Resources.ErrorInvalidBlockLengthFormat,
                                     m_BlockLength,
                                     m_BlockTag.Value,
                                     m_BlockStartPosition);
        throw new InvalidDataException (message);
      }
    }


    /// <summary>Start reading a new block by reading its header without
    /// moving the stream pointer.</summary>
    /// <remarks>
    ///   Nested blocks are not allowed. If a block is being written an exception
    ///   is thrown as well because this class is also used for retrieving
    ///   the block length.
    ///
    ///   This method should be a private one. But it is marked as protected
    ///   for the publicly available transaction view class which is built
    ///   upon this class.
    /// </remarks>
    protected void PeekBlockTagAndLength ()
    {
      if (m_Reader == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryReaderNull);

      m_BlockStartPosition = m_Reader.BaseStream.Position;
      // The finally puts the stream back at the tag even when a read fails, so ReadBlockHeader
      // reads the same header next.
      try {
        m_BlockTag = m_Reader.ReadInt64 ();
        m_BlockLength = m_Reader.ReadInt64 ();

      } finally {
        // Backtrack to block entry
        m_Reader.BaseStream.Seek (m_BlockStartPosition, SeekOrigin.Begin);
      }
    }


    /// <summary>Start writing a new block by writing its header (tag and
    /// preliminary block length field).</summary>
    protected void StartNewBlock (long tag)
    {
      if (m_Writer == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryWriterNull);

      // Blocks do not nest; the open block must be finished before the next one starts.
      if (HasOpenBlock)
        throw new InvalidOperationException (Properties.Resources.ErrorTaggedBlockAlreadyOpen);

      // Debug.Assert exists only in debug builds; release builds accept a zero tag.
      System.Diagnostics.Debug.Assert (tag != 0, "Tag must not be zero.");

      // The block starts at its tag, so the length stored later includes the tag and length
      // fields.
      m_BlockStartPosition = m_Writer.BaseStream.Position;
      m_BlockTag   = tag;
      m_BlockLength = 0;

      // Write preliminary header
      m_Writer.Write (tag);
      // The length field starts as a 0 placeholder that UpdateBlockLength overwrites. Until then
      // SeekToNextBlock and ReadBlockTagAndLength reject this header as too short.
      m_Writer.Write (m_BlockLength);
    }


    /// <summary>Sets the correct block length into the block header.
    /// <remarks>This method does not change the block information.</remarks>
    /// </summary>
    protected void UpdateBlockLength ()
    {
      if (m_Writer == null)
        throw new InvalidOperationException (Properties.Resources.ErrorBinaryWriterNull);

      if (! HasOpenBlock)
        throw new InvalidOperationException (Properties.Resources.ErrorNoOpenTaggedBlock);

      System.IO.Stream stream = m_Writer.BaseStream;

      long lengthNow = stream.Position;
      // Example: a header at 100 followed by 30 payload bytes leaves the position at 146, so the
      // length is 46 and is written at offset 108. Seeking back requires a seekable stream.
      m_BlockLength = lengthNow - m_BlockStartPosition;
      if (m_BlockLength < MinimumBlockHeaderSize) {
        // It is definitely a bug of this class if the block, the size
        // of which is written here, has a wrong length which is
        // shorter than the standard block tag and length fields.
        var message = string.Format (CultureInfo.CurrentCulture,
                                     Properties.Resources.ErrorInvalidBlockLengthFormat,
                                     m_BlockLength,
                                     m_BlockTag.Value,
                                     m_BlockStartPosition);
        throw new InvalidDataException (message);
      }

      // Write correct block length after block tag
      stream.Seek (m_BlockStartPosition + BlockTagSize, SeekOrigin.Begin);
      m_Writer.Write (m_BlockLength);

      // Backtrack to end of block
      stream.Seek (lengthNow, SeekOrigin.Begin);
    }
    #endregion
  }
}
