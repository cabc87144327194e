/*
 * Stores a DownloadOperationMode for DownloadOperationParams, defaulting to Url. It serializes as
 * a protobuf field or, through ICmSerializable, as the enum's name string. ReadFrom falls back to
 * Url for any string it cannot parse, and CompareTo orders instances by the enum's underlying
 * value.
 */
using System;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// Represents the download type that the Service Stub is executing 
    /// (double synchronous) download operations with.
    /// </summary>
    [CmDataContract(ContractName = "DownloadOperationMode"), ProtoContract(Name = "DownloadOperationMode")]
    internal class DownloadOperationType : ICmSerializable, IComparable
    {
        public DownloadOperationType(): this(DownloadOperationMode.Url)
        {
        }

        public DownloadOperationType(DownloadOperationMode downloadMode)
        {
            Value = downloadMode;
        }

        [ProtoMember(1)]
        public DownloadOperationMode Value { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(null, Value.ToString());
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            string str;
            source.ReadString(null, out str, false);
            try
            {
                // Enum.Parse also accepts a numeric string. A null string raises
                // ArgumentNullException, and an empty, unknown or malformed name raises
                // ArgumentException; both are mapped to Url below rather than passed on.
                Value = (DownloadOperationMode)Enum.Parse(typeof(DownloadOperationMode), str);
            }
            catch (ArgumentNullException)
            {
                Value = DownloadOperationMode.Url;
            }
            catch (ArgumentException)
            {
                Value = DownloadOperationMode.Url;
            }
        }

        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                var dl = obj as DownloadOperationType;
                if (dl != null)
                {
                    if (dl.Value == Value)
                    {
                        return 0;
                    }

                    // Equal values were handled above, so dl.Value <= Value here means dl is
                    // strictly smaller and this instance sorts after it; otherwise this instance
                    // sorts before it.
                    if (dl.Value <= Value)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    // Any object that is not a DownloadOperationType is rejected rather than
                    // ordered, and null is rejected below.
                    throw new ArgumentException("obj");
                }
            }
            else
            {
                throw new ArgumentNullException("obj");
            }
        }
    }
}
