namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// A savable control whose pending changes can also be thrown away.
    /// </summary>
    internal interface IDiscardableControl : ISavableControl
    {
        /// <summary>
        /// Discards the pending changes of the object
        /// </summary>
        void Discard();
    }
}
