// Stands in for the code-protection runtime's "Markers" assembly: the protector moved the body of
// CryptoWrapper.InitializeProvider into it. That body is hidden code of the product and is not
// rebuilt here, so the stand-in refuses every call.
using System;

namespace Markers
{
    public sealed class FourthMarker
    {
        public static FourthMarker Instance { get; } = new FourthMarker();

        public void Invoke(object target, params object[] args)
        {
            throw new NotSupportedException("The protected method body is not available.");
        }
    }
}
