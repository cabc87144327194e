namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Provides property name constants used for databinding.
    /// </summary>
    public class SimpleNavigatorPropertyNames
    {
        /// <summary>
        /// The value of a <see cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/> argument 
        /// when the value of the CanMoveNext property has changed.
        /// </summary>
        public static readonly string CanMoveNext = "CanMoveNext";

        /// <summary>
        /// The value of a <see cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/> argument 
        /// when the value of the CanMovePrevious property has changed.
        /// </summary>
        public static readonly string CanMovePrevious = "CanMovePrevious";
    }
}
