// Namespace Mivotor.Chromeleon.DDK.V2.Panels (driver kit V2, not in the build yet): the interface a
// driver's panel plug-in control implements to be hosted in a panel.
using System;

namespace Mivotor.Chromeleon.DDK.V2.Panels
{
    public interface IPanelControl
    {
        void SetRequestDataProvider(Func<string, string> sendReceive);

        void SetDirectControlProvider(Func<string, string> executeDirectCommand);

        void SetAdditionalInformation(string thirdPartyData);

        void OnInstrumentChanged(string instrumentName);

        void OnUserHasControlChanged(bool userHasControl);

        void OnConnectedValueChanged(bool connected);
    }
}
