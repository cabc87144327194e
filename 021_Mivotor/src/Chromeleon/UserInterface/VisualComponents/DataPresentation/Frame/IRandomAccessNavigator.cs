/*
 * Navigator that jumps straight to an item by id. CurrentId and the bindable Items list show where
 * it stands.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public interface IRandomAccessNavigator : INotifyPropertyChanged
    {
        string CurrentId { get; }

        void MoveTo(string id);

        IBindingList Items { get; }
    }
}
