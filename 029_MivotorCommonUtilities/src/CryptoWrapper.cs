/*
 * Encrypts and decrypts XML documents and data-contract objects held in caller-owned streams,
 * using a DES provider set up from a key at construction. Each caller stream is paired with a
 * cached CryptoStream, one dictionary for encrypting and one for decrypting. A cached stream is
 * reused until its final block has been flushed, then replaced by a fresh one. Read methods rewind
 * the stream and parse from the decrypting stream; write methods truncate it, serialize through
 * the encrypting stream and flush the final block. detachWhenDone or the Detach methods drop a
 * stream's cached entry, and Dispose flushes and clears all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;
using Markers;

namespace Mivotor.Common.Utilities
{
    public class CryptoWrapper : IDisposable
    {
        DESCryptoServiceProvider m_Provider;
        bool m_Disposed;
        /// <summary>
        /// Keyed by the caller's stream, so each stream has at most one encrypting CryptoStream at
        /// a time; access is locked on the dictionary itself.
        /// </summary>
        Dictionary<Stream, CryptoStream> m_OutputStream = new Dictionary<Stream, CryptoStream>();
        Dictionary<Stream, CryptoStream> m_InputStream = new Dictionary<Stream, CryptoStream>();

        public CryptoWrapper(string key)
        {
            // A null, empty or shorter-than-eight-character key is rejected before the provider is
            // set up.
            if (String.IsNullOrEmpty(key) || key.Length < 8)
            {
                throw new ArgumentException("key");
            }

            InitializeProvider(key);
        }

        void InitializeProvider(string key)
        {
            // OutputStream, InputStream and Dispose all use m_Provider after this call.
            FourthMarker.Instance.Invoke(this, key);
        }

        CryptoStream OutputStream(Stream stream)
        {
            lock (m_OutputStream)
            {
                // A CryptoStream whose final block is flushed takes no more data, so it is
                // discarded and a new encryptor is wrapped around the same caller stream. For
                // example, a second WriteDocument on one file gets a fresh CryptoStream because
                // the first call flushed its final block.
                if (m_OutputStream.ContainsKey(stream) && m_OutputStream[stream].HasFlushedFinalBlock)
                {
                    m_OutputStream.Remove(stream);
                }

                if (!m_OutputStream.ContainsKey(stream))
                {
                    m_OutputStream.Add(stream, new CryptoStream(stream, m_Provider.CreateEncryptor(), CryptoStreamMode.Write));
                }

                return m_OutputStream[stream];
            }
        }

        CryptoStream InputStream(Stream stream)
        {
            lock (m_InputStream)
            {
                if (m_InputStream.ContainsKey(stream) && m_InputStream[stream].HasFlushedFinalBlock)
                {
                    m_InputStream.Remove(stream);
                }

                if (!m_InputStream.ContainsKey(stream))
                {
                    m_InputStream.Add(stream, new CryptoStream(stream, m_Provider.CreateDecryptor(), CryptoStreamMode.Read));
                }

                return m_InputStream[stream];
            }
        }

        public XDocument ReadDocument(Stream stream, bool detachWhenDone = false)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (!stream.CanRead || !stream.CanSeek)
            {
                throw new ArgumentException("fileStream");
            }

            // Decryption must start at the first ciphertext block, so the stream is rewound
            // whatever its current position.
            stream.Seek(0, SeekOrigin.Begin);

            var cs = InputStream(stream);

            XDocument doc = null;

            // CloseInput false keeps the caller's stream open when the reader is disposed, so the
            // cached CryptoStream can still be flushed afterwards.
            var settings = new XmlReaderSettings
            {
                CloseInput = false,
            };

            using (var xmlReader = XmlReader.Create(cs, settings))
            {
                doc = XDocument.Load(xmlReader);
            }

            // Finishing the decryptor here makes the next read on this stream get a new one. The
            // check is needed because flushing a CryptoStream twice throws.
            if (!cs.HasFlushedFinalBlock)
            {
                cs.FlushFinalBlock();
            }

            if (detachWhenDone)
            {
                DetachInputStream(stream);
            }

            return doc;
        }

        public void WriteDocument(Stream stream, XDocument doc, bool detachWhenDone = false)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (!stream.CanWrite)
            {
                throw new ArgumentException("fileStream");
            }

            // Truncates old ciphertext, so a shorter new document leaves no trailing bytes from
            // the previous one.
            stream.SetLength(0);

            var cs = OutputStream(stream);

            // CloseOutput false keeps the CryptoStream open after the writer is disposed, which
            // FlushFinalBlock on the next step needs.
            var settings = new XmlWriterSettings
            {
                CloseOutput = false
            };

            using (var xmlWriter = XmlWriter.Create(cs, settings))
            {
                doc.Save(xmlWriter);
            }

            // Writes the padded last block; without it the output would end mid-block and fail to
            // decrypt. It also retires this encryptor, so the next write creates another.
            cs.FlushFinalBlock();

            if (detachWhenDone)
            {
                DetachOutputStream(stream);
            }
        }

        public XmlDocument ReadXmlDocument(Stream stream, bool detachWhenDone = false)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (!stream.CanRead || !stream.CanSeek)
            {
                throw new ArgumentException("fileStream");
            }

            stream.Seek(0, SeekOrigin.Begin);

            var cs = InputStream(stream);

            var doc = new XmlDocument();

            var settings = new XmlReaderSettings
            {
                CloseInput = false,
            };

            using (var xmlReader = XmlReader.Create(cs, settings))
            {
                doc.Load(xmlReader);
            }

            if (!cs.HasFlushedFinalBlock)
            {
                cs.FlushFinalBlock();
            }

            if (detachWhenDone)
            {
                DetachInputStream(stream);
            }

            return doc;
        }

        public void WriteXmlDocument(Stream stream, XmlDocument doc, bool detachWhenDone = false)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (!stream.CanWrite)
            {
                throw new ArgumentException("fileStream");
            }

            stream.SetLength(0);

            var cs = OutputStream(stream);

            var settings = new XmlWriterSettings
            {
                CloseOutput = false
            };

            using (var xmlWriter = XmlWriter.Create(cs, settings))
            {
                doc.Save(xmlWriter);
            }

            cs.FlushFinalBlock();

            if (detachWhenDone)
            {
                DetachOutputStream(stream);
            }
        }

        public T ReadDataContractObject<T>(Stream stream, bool detachWhenDone = false) where T: class
        {
            if (stream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            // No CanRead or CanSeek check is made here; Seek itself throws on a stream that cannot
            // seek.
            stream.Seek(0, SeekOrigin.Begin);

            var cs = InputStream(stream);

            var serializer = new DataContractSerializer(typeof(T));

            // Yields null rather than throwing when the decoded object is not a T.
            var value = serializer.ReadObject(cs) as T;

            if (detachWhenDone)
            {
                DetachInputStream(stream);
            }

            return value;
        }

        public void WriteDataContractObject(Stream stream, object value, bool detachWhenDone = false)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            stream.SetLength(0);

            var cs = OutputStream(stream);

            // The serializer is built from the runtime type of value rather than a declared type.
            var serializer = new DataContractSerializer(value.GetType());

            serializer.WriteObject(cs, value);

            cs.FlushFinalBlock();

            if (detachWhenDone)
            {
                DetachOutputStream(stream);
            }
        }

        public void DetachInputStream(Stream stream)
        {
            lock (m_InputStream)
            {
                if (m_InputStream.ContainsKey(stream))
                {
                    var cs = m_InputStream[stream];
                    // A decryptor that is still open has its final block flushed before removal;
                    // entries already flushed are simply removed.
                    if (cs != null && cs.CanRead && !cs.HasFlushedFinalBlock)
                    {
                        cs.FlushFinalBlock();
                    }

                    m_InputStream.Remove(stream);
                }
            }
        }

        public void DetachOutputStream(Stream stream)
        {
            lock (m_OutputStream)
            {
                if (m_OutputStream.ContainsKey(stream))
                {
                    var cs = m_OutputStream[stream];
                    // Flushing an open encryptor before removal writes its padded final block, so
                    // data already written through it ends on a complete block.
                    if (cs != null && cs.CanWrite && !cs.HasFlushedFinalBlock)
                    {
                        cs.FlushFinalBlock();
                    }

                    m_OutputStream.Remove(stream);
                }
            }        
        }

        protected bool Disposed
        {
            get
            {
                // Takes the same lock as Dispose, so the flag is read consistently with it.
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
        public void Dispose()
        {
            lock (this)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Pending final blocks are flushed first. A CryptographicException from any one
                // stream is swallowed so the remaining streams are still processed and the
                // provider still disposed.
                foreach (var value in m_InputStream)
                {
                    try
                    {
                        if (value.Value.CanRead && !value.Value.HasFlushedFinalBlock)
                        {
                            value.Value.FlushFinalBlock();
                        }
                    }
                    catch (CryptographicException)
                    {
                        
                    }
                }

                // The CryptoStreams are dropped without being disposed, so the caller's underlying
                // streams stay open.
                m_InputStream.Clear();

                foreach (var value in m_OutputStream)
                {
                    try
                    {
                        if (value.Value.CanWrite && !value.Value.HasFlushedFinalBlock)
                        {
                            value.Value.FlushFinalBlock();
                        }
                    }
                    catch (CryptographicException)
                    {
                        
                    }
                }

                m_OutputStream.Clear();

                // Disposed last, after every cached stream that used its transforms has been
                // finished.
                m_Provider.Dispose();
            }
        }

        ~CryptoWrapper()
        {
            // Passes false, so the finalizer neither flushes cached streams nor disposes the
            // provider.
            Dispose(false);
        }

        protected void CheckDisposed()
        {
            // Throws only once Dispose has completed, since the flag is set after Dispose(true)
            // returns.
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }
    }
}
