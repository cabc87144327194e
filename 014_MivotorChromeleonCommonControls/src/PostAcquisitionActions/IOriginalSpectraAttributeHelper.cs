/*
 * Two parallel contracts, one for channel names and one for spectral field names, each pairing a
 * request event and its handler with a setter and a getter for a string list.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    public interface IOriginalChannelHelper
    {
        event EventHandler GetActionChannelList;
        void SetChannelList(List<string> channelList);
        void OnGetChannelList(object sender, EventArgs e);
        List<string> GetControlChannelList();
    }

    public interface IOriginalSpectralFieldHelper
    {
        event EventHandler GetActionSpectralFieldList;
        void SetSpectralFieldList(List<string> spectralFieldList);
        void OnGetSpectralFieldList(object sender, EventArgs e);
        List<string> GetControlSpectralFieldList();
    }
}
