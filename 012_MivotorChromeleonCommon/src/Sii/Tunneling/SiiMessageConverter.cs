/*
 * Converts SiiMessage objects to and from a string: DataContractSerializer XML prefixed with a
 * version signature. The serializer is built once under a lock and cached. Its known types are
 * found by reflection over a type named IWcfInstrument in a loaded assembly named
 * Mivotor.InstrumentServerInterfaces, covering method parameter, return and fault detail types. A
 * fixed set of WCF, timeout and tunnel exception types is added to these. This is needed because
 * SiiMessage.Parameters and ReturnValue are typed object. Both directions wrap any failure in
 * SiiTunnelException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;
using Mivotor.Chromeleon.Common.Properties;


namespace Mivotor.Chromeleon.Common.Sii.Tunneling
{
    internal class SiiMessageConverter
    {
        /// <summary>
        /// The signature of SII messages that are serialized by DataContractSerializer 1.0.
        /// </summary>
        private const string DataContractSerializerVersion1 = "DataContractSerializer 1.0:";

        /// <summary>
        /// Null until the interface assembly has been found. Once built, the same instance is
        /// returned on every later call.
        /// </summary>
        private DataContractSerializer m_dataContractSerializer;

        /// <summary>
        /// Guards the lazy build of m_dataContractSerializer.
        /// </summary>
        private object m_syncObject = new object();

        public SiiMessageConverter()
        {
            // Tries an early build. If the interface assembly is not loaded yet, the cache stays
            // null and later calls search again.
            GetDataContractSerializer();
        }

        /// <summary>
        /// Serializes the specified message into a string
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        /// <exception cref="SiiTunnelException">Thrown if serialization fails for any reason</exception>
        public string Serialize(SiiMessage message)
        {
            if(message == null)
            {
                // A null message gives a null string, not an exception.
                return null;
            }

            try
            {
                var result = new StringBuilder();

                using(var writer = XmlWriter.Create(result))
                {
                    // If no serializer could be built, the call on null throws here and is
                    // rethrown below as SiiTunnelException.
                    GetDataContractSerializer().WriteObject(writer, message);
                }

                // The result is the signature text immediately followed by the XML document.
                // Deserialize relies on this prefix to accept the content.
                return DataContractSerializerVersion1 + result;
            }
            catch(Exception e)
            {
                // The message Type and Name go into the resource error text to identify which
                // message failed.
                var error = string.Format(Resources.SiiMessageSerializationFailed, message.Type, message.Name);
                throw new SiiTunnelException(error, e);
            }
        }

        /// <summary>
        /// Deserializes the specified content into a SiiMessage
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        /// <exception cref="SiiTunnelException">Thrown if deserialization fails for any reason</exception>
        public SiiMessage Deserialize(string content)
        {
            try
            {
                // Content that is null or lacks the signature skips the try block. It reaches the
                // unknown-format exception at the end, not the deserialization-failed one.
                if(content != null && content.StartsWith(DataContractSerializerVersion1))
                {
                    // The signature is cut off so that only the XML reaches the reader.
                    using(var result = new StringReader(content.Substring(DataContractSerializerVersion1.Length)))
                    {
                        // The as cast gives null rather than an exception if the object read is
                        // not a SiiMessage.
                        return GetDataContractSerializer().ReadObject(XmlReader.Create(result)) as SiiMessage;
                    }
                }
            }
            catch(Exception e)
            {
                throw new SiiTunnelException(Resources.SiiMessageDeserializationFailed, e);
            }

            // Reached only for null content or content without the signature.
            throw new SiiTunnelException(Resources.SiiMessageUnknownFormat);
        }

        /// <summary>
        /// Gets the already cached DataContractSerializer. If it is not cached it creates one.
        /// </summary>
        /// <returns></returns>
        private DataContractSerializer GetDataContractSerializer()
        {
            // Concurrent first calls are serialized here, so at most one serializer is ever
            // cached.
            lock (m_syncObject)
            {
                if (m_dataContractSerializer != null)
                {
                    return m_dataContractSerializer;
                }

                // Types are keyed by full name, so a type used by many methods is listed once, and
                // a later write under the same name replaces the earlier entry.
                var knownTypes = new Dictionary<string, Type>();
                // This type is internal, so it is looked up by name in the core library assembly.
                // In .NET Framework, Exception.Data dictionaries are of this type, and serializing
                // exceptions needs it.
                knownTypes["System.Collections.ListDictionaryInternal"] = typeof(System.Collections.Generic.IDictionary<,>).Assembly.GetType("System.Collections.ListDictionaryInternal");
                knownTypes[typeof(FaultException).FullName] = typeof(FaultException);

                // Only assemblies already loaded into the AppDomain are searched. Nothing here
                // loads the interface assembly.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.GetName().Name == "Mivotor.InstrumentServerInterfaces")
                    {
                        foreach (var type in assembly.GetTypes())
                        {
                            // Matching is by simple type name. The first type named IWcfInstrument
                            // ends the search with a built serializer.
                            if (type.Name == "IWcfInstrument")
                            {
                                foreach (var method in type.GetMethods())
                                {
                                    foreach (var parameterType in method.GetParameters())
                                    {
                                        knownTypes[parameterType.ParameterType.FullName] = parameterType.ParameterType;
                                    }

                                    knownTypes[method.ReturnType.FullName] = method.ReturnType;

                                    foreach (Attribute attribute in method.GetCustomAttributes())
                                    {
                                        var faultContractAttribute = attribute as FaultContractAttribute;
                                        // The ContainsKey check makes sure each fault detail type
                                        // and its FaultException<T> are added only once.
                                        if (faultContractAttribute != null && !knownTypes.ContainsKey(faultContractAttribute.DetailType.FullName))
                                        {
                                            knownTypes[faultContractAttribute.DetailType.FullName] = faultContractAttribute.DetailType;

                                            var definition = typeof(FaultException<>);
                                            // For example, a detail type D yields
                                            // FaultException<D>, so typed faults can travel in a
                                            // message.
                                            Type constructed = definition.MakeGenericType(faultContractAttribute.DetailType);
                                            knownTypes[constructed.FullName] = constructed;
                                        }
                                    }
                                }

                                // These exception types can appear as a response ReturnValue,
                                // because SiiMessage keeps WCF, timeout and tunnel exceptions as
                                // objects.
                                knownTypes[typeof(CommunicationException).FullName] = typeof(CommunicationException);
                                knownTypes[typeof(CommunicationObjectAbortedException).FullName] = typeof(CommunicationObjectAbortedException);
                                knownTypes[typeof(CommunicationObjectFaultedException).FullName] = typeof(CommunicationObjectFaultedException);
                                knownTypes[typeof(System.ServiceModel.Security.MessageSecurityException).FullName] = typeof(System.ServiceModel.Security.MessageSecurityException);
                                knownTypes[typeof(ChannelTerminatedException).FullName] = typeof(ChannelTerminatedException);
                                knownTypes[typeof(ServerTooBusyException).FullName] = typeof(ServerTooBusyException);
                                knownTypes[typeof(EndpointNotFoundException).FullName] = typeof(EndpointNotFoundException);
                                knownTypes[typeof(FaultException).FullName] = typeof(FaultException);
                                knownTypes[typeof(ActionNotSupportedException).FullName] = typeof(ActionNotSupportedException);
                                knownTypes[typeof(SiiTunnelException).FullName] = typeof(SiiTunnelException);
                                knownTypes[typeof(TimeoutException).FullName] = typeof(TimeoutException);

                                knownTypes[type.FullName] = type;

                                // SiiMessage is the root type. Every collected type is passed as a
                                // known type for its object-typed members.
                                m_dataContractSerializer = new DataContractSerializer(typeof (SiiMessage), knownTypes.Values);
                                return m_dataContractSerializer;
                            }
                        }
                    }
                }
            } 
            // Reached when no matching assembly or type is loaded. Nothing is cached, so the next
            // call searches again.
            return null;
        }
    }
}
