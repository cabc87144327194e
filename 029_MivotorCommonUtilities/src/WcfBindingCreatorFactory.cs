/*
 * Picks a binding creator from a URI scheme: net.tcp gives a NetTcpBindingCreator, wrapped in a
 * CustomNetTcpBindingCreator unless a pure binding is requested, and net.pipe gives a
 * NetNamedPipeBindingCreator. Any other scheme throws.
 */
using System;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    public static class WcfBindingCreatorFactory
    {
        public static IBindingCreator Create(string uriSchema)
        {
            // Defaults to the wrapped, custom TCP creator.
            return Create(uriSchema, false);
        }

        public static IBindingCreator Create(string uriSchema, bool pureNetTcpBinding)
        {
            // The comparison is case-sensitive against the lowercased constant, so "NET.TCP" falls
            // through to the exception.
            if (uriSchema == Uri.UriSchemeNetTcp.ToLowerInvariant())
            {
                if (pureNetTcpBinding == false)
                {
                    IBindingCreator wcfCreator = new CustomNetTcpBindingCreator(new NetTcpBindingCreator());
                    return wcfCreator;
                }

                return new NetTcpBindingCreator();
            }

            if (uriSchema == Uri.UriSchemeNetPipe.ToLowerInvariant())
            {
                return new NetNamedPipeBindingCreator();
            }

            // The message comes from a resource format string and names the rejected scheme.
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.UnsupportedProtocol, uriSchema));
        }
    }
}
