using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    // This interface indicates, that the navigation action itself
    // will be performed directly by the corresponding INavigationItem.
    // An INavigationAction also should provide a ContextRequest
    // to enable the navigation action via toolbar buttons or menu commands.
    //
    public interface INavigationAction
    {
        /// <summary>
        /// Raised by the navigation item after it has carried out the action itself.
        /// </summary>
        event EventHandler NavigationActionPerformed;
    }
}
