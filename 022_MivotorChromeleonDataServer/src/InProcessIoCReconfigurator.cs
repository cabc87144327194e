/*
 * Implements IIoCReconfigurator with an Initialize that does nothing.
 */
using Mivotor.Chromeleon.Data.RawFileServer;
using Mivotor.Chromeleon.Data.RawFileServer.Server;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class InProcessIoCReconfigurator : IIoCReconfigurator
	{
		public void Initialize() { }
	}
}
