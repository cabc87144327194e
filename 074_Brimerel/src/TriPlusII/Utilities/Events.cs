/*
 * Generic callbacks: one takes a channel of TInterface, the other a TClass proxy.
 */
using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.Utilities
{
    public delegate void UseChannelFactoryDelegate<TInterface>(TInterface channel);
    public delegate void UseProxyDelegate<TInterface, TClass>(TClass proxy);
}
