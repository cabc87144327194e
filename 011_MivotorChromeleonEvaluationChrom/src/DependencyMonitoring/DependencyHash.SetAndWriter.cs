/*
 * Builds and groups dependency hashes. DependencyHashSet holds five non-null hashes for blank run,
 * delay time, peak list, primary results and component match, and reports whether they all share
 * one version. HashWriter turns typed values into a SHA-256 digest: each Write pushes bytes
 * through a BinaryWriter into a CryptoStream, and GetHash finalizes that stream and returns a
 * DependencyHash tagged with the writer's version. All writes must come before GetHash, and
 * Dispose comes last.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring
{
    using System;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.RawData;

    /// <summary>
    /// The constructor rejects nulls and the fields are readonly, so none of the getters below can
    /// return null.
    /// </summary>
    internal class DependencyHashSet
    {
        private readonly DependencyHash m_BlankRunHash;
        private readonly DependencyHash m_DelayTimeHash;
        private readonly DependencyHash m_PeakListHash;
        private readonly DependencyHash m_PrimaryResultsHash;
        private readonly DependencyHash m_ComponentMatchHash;

        public DependencyHashSet(DependencyHash blankRunHash, DependencyHash delayTimeHash, DependencyHash peakListHash, DependencyHash primaryResultsHash, DependencyHash componentMatchHash)
        {
            if (blankRunHash == null)
            {
                throw new ArgumentNullException("blankRunHash");
            }

            if (delayTimeHash == null)
            {
                throw new ArgumentNullException("delayTimeHash");
            }

            if (peakListHash == null)
            {
                throw new ArgumentNullException("peakListHash");
            }

            if (primaryResultsHash == null)
            {
                throw new ArgumentNullException("primaryResultsHash");
            }

            if (componentMatchHash == null)
            {
                throw new ArgumentNullException("componentMatchHash");
            }
            
            m_BlankRunHash = blankRunHash;
            m_DelayTimeHash = delayTimeHash;
            m_PeakListHash = peakListHash;
            m_PrimaryResultsHash = primaryResultsHash;
            m_ComponentMatchHash = componentMatchHash;
        }

        public DependencyHash BlankRunHash
        {
            get
            {
                return m_BlankRunHash;
            }
        }

        public DependencyHash DelayTimeHash
        {
            get
            {
                return m_DelayTimeHash;
            }
        }

        public DependencyHash PeakListHash
        {
            get
            {
                return m_PeakListHash;
            }
        }

        public DependencyHash PrimaryResultsHash
        {
            get
            {
                return m_PrimaryResultsHash;
            }
        }

        public DependencyHash ComponentMatchHash
        {
            get
            {
                return m_ComponentMatchHash;
            }
        }

        /// <summary>
        /// The result is true only when all five versions compare equal; each is compared to the
        /// blank run hash's version. For example, four hashes at 1.0 and one at 2.0 gives false.
        /// </summary>
        public bool IsSingleVersionOnly
        {
            get
            {
                return BlankRunHash.Version == PeakListHash.Version &&
                    BlankRunHash.Version == PrimaryResultsHash.Version &&
                    BlankRunHash.Version == DelayTimeHash.Version &&
                    BlankRunHash.Version == ComponentMatchHash.Version;
            }
        }
    }

    /// <summary>
    /// The CryptoStream sits over Stream.Null, so written data is discarded and only the running
    /// hash state is kept.
    /// </summary>
    internal class HashWriter : IDisposable
    {
        private readonly System.IO.BinaryWriter m_Writer;
        private readonly System.Security.Cryptography.CryptoStream m_CryptoStream;
        private readonly System.Security.Cryptography.HashAlgorithm m_HashAlgorithm;
        private readonly System.Version m_Version;

        public HashWriter(System.Version version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }

            m_Version = version;

            m_HashAlgorithm = System.Security.Cryptography.SHA256.Create();
            m_CryptoStream = new System.Security.Cryptography.CryptoStream(System.IO.Stream.Null, m_HashAlgorithm, System.Security.Cryptography.CryptoStreamMode.Write);
            // The chain is writer, then crypto stream, then hash algorithm. Bytes enter the hash
            // in call order, so the same values written in another order give a different digest.
            m_Writer = new System.IO.BinaryWriter(m_CryptoStream);

            // The version is the first input, so two writers with different versions produce
            // different digests for identical later data.
            Write(version);
        }

        public System.Version Version
        {
            get
            {
                return m_Version;
            }
        }

        /// <summary>
        /// Closing the BinaryWriter also closes the crypto stream it wraps; the stream and the
        /// algorithm are then disposed explicitly.
        /// </summary>
        public void Dispose()
        {
            m_Writer.Close();

            m_CryptoStream.Dispose();
            m_HashAlgorithm.Dispose();
        }

        internal void Write(int value)
        {
            m_Writer.Write(value);
        }

        internal void Write(double value)
        {
            m_Writer.Write(value);
        }

        internal void Write(DataPoint point)
        {
            m_Writer.Write(point.X);
            m_Writer.Write(point.Y);
        }

        /// <summary>
        /// A presence flag comes first, so null and a value hash differently. Null writes one false
        /// byte; 2.5 writes a true byte followed by eight bytes.
        /// </summary>
        internal void Write(double? value)
        {
            m_Writer.Write(value.HasValue);
            if (value.HasValue)
            {
                m_Writer.Write(value.Value);
            }
        }

        internal void Write(NumericValue numericValue)
        {
            Write((INumericValue)numericValue);
        }

        /// <summary>
        /// Only Value is hashed, so no other member of the numeric value affects the digest.
        /// </summary>
        internal void Write(INumericValue numericValue)
        {
            Write(numericValue.Value);
        }

        /// <summary>
        /// The flag goes through the bool overload, so null and "" hash differently. BinaryWriter
        /// then writes the string with a length prefix.
        /// </summary>
        internal void Write(string value)
        {
            Write(value != null);
            if (value != null)
            {
                m_Writer.Write(value);
            }
        }

        internal void Write(bool value)
        {
            m_Writer.Write(value);
        }

        internal void Write(System.Version version)
        {
            m_Writer.Write(version.Major);
            m_Writer.Write(version.Minor);
            m_Writer.Write(version.Build);
            m_Writer.Write(version.Revision);
        }

        internal void Write(Guid guid)
        {
            m_Writer.Write(guid.ToByteArray());
        }

        /// <summary>
        /// Ticks are the clock-time ticks of the DateTimeOffset. The offset ticks are added only
        /// when the time zone is known, so an unknown zone hashes the clock time alone.
        /// </summary>
        internal void Write(IDateTimeOffsetValue dateTimeOffsetValue)
        {
            DateTimeOffset? value = dateTimeOffsetValue.Value;
            m_Writer.Write(value.HasValue);
            if (value.HasValue)
            {
                m_Writer.Write(value.Value.Ticks);
                if (!dateTimeOffsetValue.UnknownTimeZone)
                {
                    m_Writer.Write(value.Value.Offset.Ticks);
                }
            }
        }

        /// <summary>
        /// An enum is hashed as a four-byte integer of its numeric value; Convert.ToInt32 throws
        /// OverflowException when the underlying value is outside the Int32 range.
        /// </summary>
        internal void Write(System.Enum value)
        {
            m_Writer.Write(Convert.ToInt32(value));
        }

        /// <summary>
        /// The maximum is written before the minimum, and swapping that order changes the digest.
        /// </summary>
        internal void Write(INumericRange range)
        {
            Write(range.MaximumValue);
            Write(range.MinimumValue);
        }

        /// <summary>
        /// A nested hash contributes its version and then its bytes, which chains the dependency's
        /// digest into this one.
        /// </summary>
        internal void Write(DependencyHash hash)
        {
            Write(hash.Version);
            Write(hash.Bytes);
        }

        /// <summary>
        /// BinaryWriter writes the array raw, with no length prefix.
        /// </summary>
        internal void Write(byte[] bytes)
        {
            m_Writer.Write(bytes);
        }

        /// <summary>
        /// FlushFinalBlock completes the SHA-256 computation, after which no further write can go
        /// into the digest. Hash is cloned so the returned DependencyHash holds its own array.
        /// </summary>
        internal DependencyHash GetHash()
        {
            m_CryptoStream.FlushFinalBlock();

            byte[] hashBytes = (byte[])(m_HashAlgorithm.Hash.Clone());
            return new DependencyHash(Version, hashBytes);
        }
    }
}
