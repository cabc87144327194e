/*
 * Event data that pairs a DataItemListModificationType with the affected data items. Both
 * constructors reject null input, and the single-item constructor wraps its item in a one-element
 * list, so DataItems is never null.
 */
using Mivotor.Chromeleon.Data;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
  public class DataItemListEventArgs : EventArgs {
    #region Fields

    DataItemListModificationType m_ModificationType;
    IEnumerable<IDataItem> m_DataItems;

    #endregion

    #region Constructors

    public DataItemListEventArgs( DataItemListModificationType modificationType, IEnumerable<IDataItem> dataItems ) {
      if( dataItems == null ) {
        throw new ArgumentNullException( "dataItems" );
      }

      m_ModificationType = modificationType;
      // Only the reference to the caller's sequence is stored, so later changes to that sequence
      // show up in DataItems.
      m_DataItems = dataItems;
    }

    public DataItemListEventArgs( DataItemListModificationType modificationType, IDataItem dataItem ) {
      if( dataItem == null ) {
        throw new ArgumentNullException( "dataItem" );
      }

      m_ModificationType = modificationType;
      // Wrapping the single item lets handlers enumerate DataItems the same way for either
      // constructor.
      List<IDataItem> dataItems = new List<IDataItem>();
      dataItems.Add( dataItem );
      m_DataItems = dataItems;
    }

    #endregion

    #region Properties

    public DataItemListModificationType ModificationType {
      get { return m_ModificationType; }
    }

    public IEnumerable<IDataItem> DataItems {
      get { return m_DataItems; }
    }

    #endregion
  }
}
