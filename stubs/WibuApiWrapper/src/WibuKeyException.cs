// Stands in for the exception of the licence dongle library's WibuKey API (see WibuBox.cs).
using System;

namespace WibuKey
{
    public class WibuKeyException : Exception
    {
        public WibuKeyException(string message) : base(message)
        {
        }
    }
}
