using System.Runtime.CompilerServices;

// The kit's internal configuration exchange (MConfigSendReceiveImpl, ResolveExceptionHelper) is tested directly.
[assembly: InternalsVisibleTo("Chromeleon.Tests")]
