/*
 * Navigator that steps forward and backward. CanMoveNext and CanMovePrevious go with MoveNext and
 * MovePrevious, and NextImage and PreviousImage give an image for each direction.
 */
using System.ComponentModel;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public interface ISimpleNavigator : INotifyPropertyChanged
    {
        bool CanMoveNext { get; }
        bool CanMovePrevious { get; }
        void MoveNext();
        void MovePrevious();

        Image NextImage { get; }
        Image PreviousImage { get; }
    }
}
