/*
 * Writes and reads an object either as protobuf through ProtoBufImpl or as DataContractSerializer
 * text XML, chosen by useBinary. The reader must use the same flag and type T as the writer, or
 * the data will not read back. The XML reader lifts its size limits, so large chunked payloads are
 * not rejected.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Mivotor.Common.Serialization.ProtoBuf;

namespace Mivotor.Chromeleon.Common.TxpCreation.Data
{
    public static class SerializationHelper
    {
        public static void SerializeToStream<T>(this T o, Stream output, bool useBinary)  where T : class
        {
            if (useBinary)
            {
                ProtoBufImpl.Serialize(output, o);
            }
            else
            {
                // Closing the writer flushes the XML. With this overload it also closes output,
                // and ToByteArray still works because MemoryStream.ToArray is allowed on a closed
                // stream.
                var writer = XmlDictionaryWriter.CreateTextWriter(output);
                var ser = new DataContractSerializer(typeof(T));
                ser.WriteObject(writer, o);
                writer.Close();
            }
        }
         

        public static T ReadFromStream<T>(Stream stream, bool useBinary) where T : class 
        {
            T ret;
            if (useBinary)
            {
                ret = ProtoBufImpl.Deserialize<T>(stream);
            }
            else
            { 
                // The default reader quotas are low enough to reject large arrays and strings, so
                // every limit is raised to Int32.MaxValue.
                var quotas = new XmlDictionaryReaderQuotas();
                quotas.MaxArrayLength = Int32.MaxValue;
                quotas.MaxBytesPerRead = Int32.MaxValue;
                quotas.MaxDepth = Int32.MaxValue;
                quotas.MaxStringContentLength = Int32.MaxValue;
                quotas.MaxNameTableCharCount = Int32.MaxValue;
                var reader = XmlDictionaryReader.CreateTextReader(stream, quotas);
                var ser = new DataContractSerializer(typeof(T));
                // The as cast gives null instead of throwing if the XML holds some other type.
                ret = ser.ReadObject(reader) as T;
                reader.Close();
            }

            return ret;
        } 
    }
}
