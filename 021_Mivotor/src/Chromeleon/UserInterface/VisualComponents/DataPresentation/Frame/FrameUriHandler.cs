/*
 * Opens the data item named by a URI in a result view frame. It looks the item up in ItemCache,
 * checks access, gets its frame from FrameManager, brings the frame forward, picks the sequence
 * editor category for injections, and stores any URI fragment as context data in the frame.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
  public class FrameUriHandler : Mivotor.Chromeleon.Common.IActivateObject
  {
    #region Private Constants

    private const string FragmentContextDataExtension = "_fragment";

    #endregion

    #region Public Methods

    public void ActivateObject(Uri uri)
    {
      IDataItem dataItem = ItemCache.GetItem(uri);
      if (dataItem == null)
      {
        // A URI that resolves to no item ends activation with a UriActivationException naming that
        // URI.
        string msg = String.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.URI_HANDLER_DATAITEM_NOT_FOUND, uri.ToString());
        throw new Mivotor.Chromeleon.Common.UriActivationException(msg);
      }

      Data.AccessCheck.CheckAccess(dataItem);



      FrameInfo frameInfo = FrameManager.OpenFrame(dataItem);
      // When OpenFrame returns null, nothing is activated and the fragment is dropped.
      if (frameInfo != null)
      {
        frameInfo.ActivateFrame();

        if (dataItem is IInjection)
        {
          frameInfo.SelectActiveCategory("SequenceEditor"); //Activate SequenceEditor
        }

        if (!String.IsNullOrEmpty(uri.Fragment))
        {
          // The key is the item's extension followed by "_fragment", so extension X gives
          // "X_fragment". Uri.Fragment keeps its leading '#'.
          String fragmentOtherContextDataKey = dataItem.Extension + FragmentContextDataExtension;
          frameInfo.SetOtherData(new OtherContextData(fragmentOtherContextDataKey, uri.Fragment));
        }
      }
    }
    #endregion
  }
}
