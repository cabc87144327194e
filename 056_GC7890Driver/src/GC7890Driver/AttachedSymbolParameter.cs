namespace GC7890Driver
{
    /// <summary>Called for a symbol attached to another when that one is assigned during a transfer to run.</summary>
    internal delegate void DependendPropertyCallback(BaseCmSymbol SenderSymbol, GC7890Helper.PreflightData Data, object InvocationValue, bool bIsRamp);

    /// <summary>
    /// deviceCallback for a attached symbol. This class is used to call a per 
    /// symbol update, while the devicecallback will update all symbol of the device.
    /// </summary>
    internal class AttachedSymbolParameter
    {
        /// <summary>
        /// The callback and value are fixed at construction; there are no setters.
        /// </summary>
        private DependendPropertyCallback m_ReceiverPropertyCallback;
        private object m_InvocationValue;

        internal DependendPropertyCallback ReceiverPropertyCallback
        {
            get { return m_ReceiverPropertyCallback; }
        }

        public object InvocationValue
        {
            get { return m_InvocationValue; }
        }

        public AttachedSymbolParameter(DependendPropertyCallback ReceiverPropertyCallback,
                                  object		InvocationValue)
        {
            m_ReceiverPropertyCallback = ReceiverPropertyCallback;
            m_InvocationValue = InvocationValue;
        }
    }
}
