/*
 * Maps IInjection items through the shared sample mapping base, adding no column bindings of its
 * own.
 */
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    internal class InjectionMapper : SampleMapperBase
    {
        public InjectionMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IInjection))
        {
        }
    }
}
