/*
 * Base for codecs that read and write data points stored in tagged blocks. Subclasses supply the
 * block tag, the encoding and the per-point read. ReadAndTransformAllPoints walks consecutive
 * blocks while the tag matches. For each block, ReadAndTransformBlockPoints reads the header and
 * then pulls points until a result other than Success. The Verify methods check the direction, the
 * reader or writer and the open block before point I/O.
 */
namespace Mivotor.Chromeleon.RawData
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    public abstract class DataPointCodec : TaggedBlockCodec
    {
        protected DataPointCodec(BinaryReader reader) : base(reader)
        {
        }

        protected DataPointCodec(BinaryWriter writer) : base(writer)
        {
        }

        protected DataPointCodec(bool decode, Stream stream) : base(decode, stream)
        {
        }

        /// <summary>
        /// Defaults to 0; subclasses can override it.
        /// </summary>
        public virtual int CompressionAlgorithm
        {
            get
            {
                return 0;
            }
        }

        public abstract DataPointEncoding PointEncoding { get; }

        public abstract long DataPointBlockTag { get; }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification="The method should return a read result and a data point without the need of a special struct just for this purpose. Especially the read result should not be overlooked.")]
        public abstract void ReadAndTransformPoint(out ReadResult result, out DataPoint point);

        /// <summary>
        /// Appends to the caller's collection without clearing it. Reading stops at the first block
        /// whose tag differs, or at the end of the stream.
        /// </summary>
        public void ReadAndTransformAllPoints(ICollection<DataPoint> dataPoints)
        {
            if (dataPoints == null)
            {
                throw new ArgumentNullException("dataPoints");
            }
            // An open block is only accepted when the stream still sits at its start, so no points
            // are skipped or read twice.
            if (this.HasOpenBlock && (base.BaseStream.Position != base.BlockStartPosition))
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorOperationOnlyAtBlockStart);
            }
            if (!this.HasOpenBlock)
            {
                this.SeekToNextBlock();
            }
            // The tag is checked before each block is read, so a trailing block of another kind is
            // left unread rather than rejected.
            while ((base.BlockTag == this.DataPointBlockTag) && !this.ReachedEndOfStream)
            {
                this.ReadAndTransformBlockPoints(dataPoints);
                if (!this.ReachedEndOfStream)
                {
                    this.SeekToNextBlock();
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification="The function creates the data point list and does not store a reference to it. Therefore there is no reason to return only a collection interface. With a collection interface the whole list must be copied again to create a data point list.")]
        public DataPointList ReadAndTransformAllPoints(int initialListCapacity)
        {
            // A capacity of 0 uses the default list; any other value, such as 5000, preallocates
            // that many entries.
            DataPointList list = (initialListCapacity == 0) ? new DataPointList() : new DataPointList(initialListCapacity);
            this.ReadAndTransformAllPoints(list);
            return list;
        }

        protected virtual void ReadAndTransformBlockPoints(ICollection<DataPoint> dataPoints)
        {
            // When the recorded block length is 0, the header length check is switched off before
            // ReadBlockHeader runs for that block.
            if (base.BlockLength == 0L)
            {
                base.CheckBlockLengthWhenReadingHeader = false;
            }
            this.ReadBlockHeader();
            // The starting value is overwritten on each call through the out parameter.
            ReadResult endOfDataBlock = ReadResult.EndOfDataBlock;
            do
            {
                DataPoint point;
                this.ReadAndTransformPoint(out endOfDataBlock, out point);
                // The point that comes with the terminating result is dropped, so only real points
                // reach the collection.
                if (endOfDataBlock == ReadResult.Success)
                {
                    dataPoints.Add(point);
                }
            }
            while (endOfDataBlock == ReadResult.Success);
        }

        public override void ReadBlockHeader()
        {
            base.ReadBlockHeader();
            // A header with a tag other than DataPointBlockTag fails here, after the base header
            // has been read.
            base.CheckBlockTagIs(this.DataPointBlockTag);
        }

        public void VerifyReadyToReadPoint()
        {
            if (base.Encoding)
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorOperationOnlyForDecoding);
            }
            if (base.Reader == null)
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorBinaryReaderNull);
            }
            if (!base.HasOpenBlock)
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorNoOpenTaggedBlock);
            }
            Stream baseStream = base.BaseStream;
            // The stream must have passed the block start plus MinimumBlockHeaderSize; for
            // example, with a start of 200 and a size of 16, any position below 216 means the
            // header has not been read.
            if (baseStream.Position < (base.BlockStartPosition + MinimumBlockHeaderSize))
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorBlockHeaderNotRead);
            }
        }

        public void VerifyReadyToWritePoint()
        {
            if (base.Decoding)
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorOperationOnlyForEncoding);
            }
            if (base.Writer == null)
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorBinaryWriterNull);
            }
            if (!base.HasOpenBlock)
            {
                throw new InvalidOperationException(RawData.Properties.Resources.ErrorNoOpenTaggedBlock);
            }
        }

        public virtual void WriteBlockHeader()
        {
            // Writes a header carrying the subclass's own block tag, which ReadBlockHeader later
            // requires.
            this.WriteBlockHeader(this.DataPointBlockTag);
        }
    }
}
