namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands
{
}
