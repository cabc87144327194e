using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Implements interface for transaction handling in a data presentation
    /// frame
    /// </summary>
    internal class SaveItemHandler : ISaveItemHandler
    {
        #region Fields

        private bool m_IsModified;

        private readonly IDataItem m_Item;
        private readonly SaveItem m_SaveHandler;
        private readonly FrameIdentifier m_Identifier;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ident">The identifier of the frame this handler works for</param>
        /// <param name="item">The item this handler works for</param>
        /// <param name="saveHandler">the handler that keeps track of modified items</param>
        public SaveItemHandler(FrameIdentifier ident, IDataItem item, SaveItem saveHandler)
        {
            m_Item = item;
            m_Identifier = ident;
            m_SaveHandler = saveHandler;

            // The embedded method raises its own change events, separate from those of the item,
            // so edits inside it would otherwise never mark the item as modified.
            IInstrumentMethod iMeth = item as IInstrumentMethod;
            if (iMeth != null)
            {
                // Also listen for change events from instrument method object
                iMeth.Method.PropertyChanged += OnItemPropertyChanged;
            }

            m_Item.PropertyChanged += OnItemPropertyChanged;
        }

        #endregion // Constructor

        #region Private Methods

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change counts, whatever its name, and the flag stays set until a save
            // returns Ok or Error.
            IsModified = true;
        }

        #endregion // Private Methods

        #region ISaveItemHandler Members

        /// <summary>
        /// Save an item's modifications of the type method or table
        /// </summary>
        /// <param name="mode">Contains the information that determines whether this method requires confirmation by the user or not.</param>
        /// <returns>
        /// <para><see cref="F:Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.SaveItemsResult.Saved"/>: 
        /// Items saved successfully.</para>
        /// <para><see cref="F:Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.SaveItemsResult.Aborted"/>: 
        /// Items could not be saved due to an error.</para>
        /// <para><see cref="F:Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.SaveItemsResult.UserCancelled"/>: 
        /// Save request was canceled by the user.</para>
        /// </returns>
        public SaveItemsResult SaveItems(SaveItemsMode mode)
        {
            SaveItemsResult result = SaveItemsResult.Saved;
            if (IsModified)
            {
                // Only reached while modified, so an unmodified item is reported as Saved without
                // invoking the save callback.
                result = m_SaveHandler(m_Identifier, m_Item, mode);
                // Saved and Aborted reset IsModified
                if (result == SaveItemsResult.Saved || result == SaveItemsResult.Aborted)
                {
                    IsModified = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets/tells whether this item has been modified since it was opened the first
        /// time, or since the last save.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return m_IsModified;
            }

            // Only change events and save results may alter the flag.
            private set
            {
                // The event fires only on a real transition, so repeated property changes on an
                // already modified item raise it once.
                if (value != m_IsModified)
                {
                    m_IsModified = value;

                    // Copying the delegate to a local keeps a subscriber removed on another thread
                    // from causing a null call between the check and the invocation.
                    EventHandler handler = IsModifiedChanged;
                    if (handler != null)
                    {
                        handler(this, new EventArgs());
                    }
                }
            }
        }
        /// <summary>
        /// This event is raised when the "IsModified" property of the object changes.
        /// </summary>
        public event EventHandler IsModifiedChanged;

        #endregion // ISaveItemHandler Members
    }
}
