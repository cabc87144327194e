/*
 * List that declares events for item changes and for clearing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    [SuppressMessage ("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
    public interface INotifyingList<T> : IList<T>
    {
        /// <summary>
        /// Change details arrive as NotifyingListChangedEventArgs&lt;T&gt;, while clearing is
        /// reported separately through ListCleared with plain EventArgs.
        /// </summary>
        event EventHandler<NotifyingListChangedEventArgs<T>> ListChanged;

        event EventHandler ListCleared;
    }
}
