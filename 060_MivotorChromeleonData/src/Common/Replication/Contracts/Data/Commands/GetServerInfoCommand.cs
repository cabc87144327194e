/*
 * Header type with no fields of its own beyond CommandHeaderBase; serializers create it through
 * the explicit public parameterless constructor.
 */
using ProtoBuf;
using System.Runtime.Serialization;


namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
    [ProtoContract, DataContract]
    public class GetServerInfoCommand : CommandHeaderBase
    {
        #region Constructors

        public GetServerInfoCommand()
        {
        }

        #endregion
    }
}
