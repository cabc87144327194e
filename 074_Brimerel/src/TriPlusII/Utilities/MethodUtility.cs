/*
 * Persists device method objects as gzip-compressed XML produced by XmlSerializer. Targets are OLE
 * compound storage (a Data stream inside a sub-storage), plain files, byte arrays, or a raw file
 * handle with a 300-byte size header. Read and the stream Write are the core that every other load
 * or save calls, and both hold m_Lock while building and using the serializer. A readable text
 * form from the object's GetMethodText result can be written as UTF-16 lines. Failures are logged
 * and turned into default values, new objects, null or false, except in Read and Deserialize,
 * which throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.IO.Compression;
using Brimerel.GCMS.IO;
using Brimerel.GCMS.Win32;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// Utilites to load and save device Method into and from their persentiation media
    /// Made by Xml serializer
    /// </summary>
    public class MethodUtility
    {
        private static object m_Lock = new object();
        /// <summary>
        /// Shared by all calls and rebuilt for the requested type each time, so it is only touched
        /// under m_Lock.
        /// </summary>
        private static XmlSerializer m_serializer;
        /// <summary>
        /// Opens the file's root storage, then the sub-storage named by devicekey, then its Data
        /// stream. Any failure, such as a missing key, is logged and gives default(T).
        /// </summary>
        public static T Load<T>(string filename, string devicekey)
        {
            T t; t = default(T);
            try
            {
                using (OLEStorage r = new OLEStorage(filename, StgMode.ShareExclusive))
                {
                    using (OLEStorage s = r.OpenStorage(devicekey, StgMode.ShareExclusive))
                    {
                        using (Stream stream = new OLEStream(s, "Data", StgMode.ShareExclusive))
                        {
                            t = Read<T>(stream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                t = default(T);
            }
            return t;
        }

        /// <summary>
        /// Has no catch, so a corrupt or empty stream throws to the caller.
        /// </summary>
        public static T Read<T>(Stream stream)
        {
            lock (m_Lock)
            {
                m_serializer = new XmlSerializer(typeof(T));
                // leaveOpen is true, so disposing the GZip wrapper leaves the caller's stream open
                // for it to close.
                using (Stream gzip = new GZipStream(stream, CompressionMode.Decompress, true))
                {
                    return (T)m_serializer.Deserialize(gzip);
                }
            }
        }
        /// <summary>
        /// Reads gzip-compressed XML from a byte array, the format Serialize produces.
        /// </summary>
        public static T Deserialize<T>(byte[] serializedMethod)
        {
            using (MemoryStream m = new MemoryStream(serializedMethod))
            {
                return Read<T>(m);
            }
        }

        public static bool Write<T>(Object data, string filename, string devicekey)
        {
            try
            {
                // The lock is taken here and again by the inner Write. Monitor locks are
                // re-entrant on one thread, so this does not deadlock and keeps the whole storage
                // write in one critical section.
                lock (m_Lock)
                {
                    m_serializer = new XmlSerializer(typeof(T));
                    using (OLEStorage r = new OLEStorage(filename, StgMode.ReadWrite | StgMode.ShareExclusive | StgMode.Create))
                    {
                        using (OLEStorage s = r.OpenStorage(devicekey, StgMode.ReadWrite | StgMode.ShareExclusive | StgMode.Create))
                        {
                            using (Stream stream = new OLEStream(s, "Data", StgMode.ReadWrite | StgMode.ShareExclusive | StgMode.Create))
                            {
                                Write<T>(data, stream);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return true;
        }

        public static bool Write<T>(Object data, Stream stream)
        {
            try
            {
                lock (m_Lock)
                {
                    m_serializer = new XmlSerializer(typeof(T));


                    // Disposing the GZip wrapper writes out the last compressed block; the
                    // underlying stream stays open and positioned after the data.
                    using (Stream gzip = new GZipStream(stream, CompressionMode.Compress, true))
                    {
                        m_serializer.Serialize(gzip, data);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return true;

        }

        public static bool WriteText<T>(T data, Stream stream)
        {
            try
            {
                // Gets the text by invoking the object's GetMethodText through
                // DataAccessorUtility. If the result isn't an IList<string>, nothing is written
                // and true is still returned.
                var textLines = DataAccessorUtility.ExecuteMethod(data, "GetMethodText") as IList<string>;

                if (textLines != null)
                {
                    foreach (string line in textLines)
                    {
                        // Each line plus '\n' is encoded as UTF-16 little-endian without a byte
                        // order mark, e.g. "ab" becomes 6 bytes.
                        byte[] arr = System.Text.Encoding.Unicode.GetBytes(line + '\n');
                        stream.Write(arr, 0, arr.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return true;

        }


        /// <summary>
        /// Returns the compressed XML bytes. The array is taken after the inner Write has disposed
        /// its GZip wrapper, so it holds the complete data.
        /// </summary>
        public static byte[] Serialize<T>(object data)
        {
            using (MemoryStream m = new MemoryStream())
            {
                try
                {

                    Write<T>(data, m);
                    // ToArray copies exactly the bytes written (Length).
                    return m.ToArray();
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
            return null;
        }


        /// <summary>
        /// Reads the Data stream of an already opened storage; on failure a freshly constructed T
        /// is returned instead of null.
        /// </summary>
        public static T LoadMethod<T>(Brimerel.GCMS.Win32.IStorage storage) where T : class, new()
        {
            T method = new T();
            try
            {
                using (Stream stream = new OLEStream(storage, "Data", Brimerel.GCMS.Win32.StgMode.ShareExclusive))
                {
                    method = Read<T>(stream);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return method;
        }

        /// <summary>
        /// Writes the compressed XML into the Data stream of the given storage and returns the
        /// stream Write's result, or false if opening the stream throws.
        /// </summary>
        public static bool SaveMethod<T>(Brimerel.GCMS.Win32.IStorage storage, T data)
        {
            try
            {
                using (Stream stream = new OLEStream(storage, "Data", Brimerel.GCMS.Win32.StgMode.ReadWrite | Brimerel.GCMS.Win32.StgMode.ShareExclusive | Brimerel.GCMS.Win32.StgMode.Create))
                {
                    bool isSuccessful = Write<T>(data, stream);
                    if (!isSuccessful)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Like SaveMethod, but writes the UTF-16 text form into a stream named Text.
        /// </summary>
        public static bool SaveMethodText<T>(Brimerel.GCMS.Win32.IStorage storage, T data)
        {
            try
            {

                using (Stream stream = new OLEStream(storage, "Text", Brimerel.GCMS.Win32.StgMode.ReadWrite | Brimerel.GCMS.Win32.StgMode.ShareExclusive | Brimerel.GCMS.Win32.StgMode.Create))
                {
                    bool isSuccessful = WriteText<T>(data, stream);
                    if (!isSuccessful)
                    {
                        return false;
                    }
                }
                return true;
            }

            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }



        /// <summary>
        /// Loads the specified handle.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="handle">The handle.</param>
        /// <returns></returns>
        public static T Load<T>(IntPtr handle) where T : class, new()
        {
            T data = new T();
            FileStream fileStream = null;
            try
            {
                // ownsHandle is false and the handle is marked invalid in finally, so this
                // FileStream does not close the caller's handle.
                fileStream = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read);
                byte[] dataBuffer = new byte[300];
                fileStream.Read(dataBuffer, 0, dataBuffer.Length);
                // The header is read as a gzip XML int; the zero padding after it fills the rest
                // of the 300 bytes.
                int expectedSize = Deserialize<int>(dataBuffer);
                byte[] inDataBuffer = new byte[expectedSize];
                fileStream.Read(inDataBuffer, 0, inDataBuffer.Length);
                data = Deserialize<T>(inDataBuffer);
                // A null result falls back to a new T; any exception is logged and also leaves a
                // new T.
                if (data == null)
                {
                    data = new T();
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.SafeFileHandle.SetHandleAsInvalid();
            }
            return data;
        }

        /// <summary>
        /// Measures the compressed size by writing into memory; returns 0 if that throws.
        /// </summary>
        public static int GetNumberOfBytesInStream<T>(object data)
        {
            using (MemoryStream m = new MemoryStream())
            {
                try
                {

                    Write<T>(data, m);
                    return (int)m.Length;
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
            return 0;

        }
        public static bool Save<T>(IntPtr handle, T data)
        {
            FileStream fileStream = null;
            bool retValue = true;
            try
            {
                fileStream = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.ReadWrite);
                // Layout: a compressed int holding the payload size, zero bytes up to offset 300,
                // then the payload. If the size header takes n bytes, 300 − n zeros follow. The
                // size is measured by a separate serialization, so the payload is compressed
                // twice.
                int sizeOfData = GetNumberOfBytesInStream<T>(data);
                Write<int>(sizeOfData, fileStream);
                int sizeOfSizeOfData = GetNumberOfBytesInStream<int>(sizeOfData);
                int sizeOfLeft = 300 - sizeOfSizeOfData;
                byte[] temp = new byte[sizeOfLeft];
                fileStream.Write(temp, 0, sizeOfLeft);
                retValue = Write<T>(data, fileStream);
                fileStream.Flush();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                retValue = false;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.SafeFileHandle.SetHandleAsInvalid();
            }
            return retValue;
        }

        /// <summary>
        /// Loads the specified loaded file name.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName">Name of the loaded file.</param>
        /// <param name="isSucceeded">if set to <c>true</c> [is succeeded].</param>
        /// <returns></returns>
        public static T Load<T>(string fileName, ref bool isSucceeded) where T : class, new()
        {
            T data = new T();
            isSucceeded = true;
            try
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    data = Read<T>(fileStream);
                    if (data == default(T))
                    {
                        data = new T();
                        isSucceeded = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                isSucceeded = false;
            }
            return data;
        }

        /// <summary>
        /// Saves the specified file name.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static bool Save<T>(string fileName, T data)
        {
            try
            {
                // FileMode.Create overwrites an existing file, so a failed write can leave the old
                // content gone.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    bool isSuccessful = Write<T>(data, fileStream);
                    if (!isSuccessful)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Saves the specified file name.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static bool SaveText<T>(string fileName, T data)
        {
            try
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    bool isSuccessful = WriteText<T>(data, fileStream);
                    if (!isSuccessful)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }
            return true;
        }
    }
}
