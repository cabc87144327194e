using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A change of a list that was caused by a property change of one of its items: the list
    /// change and the item's property change event.
    /// </summary>
    public class NestedPropertyListChangedEventArgs : ListChangedEventArgs
    {
        public NestedPropertyListChangedEventArgs(ListChangedType listChangedType, int newIndex, PropertyChangedEventArgs propertyChangedEventArgs)
            : base(listChangedType, newIndex)
        {
            PropertyChangedEventArgs = propertyChangedEventArgs;
        }

        public NestedPropertyListChangedEventArgs(ListChangedType listChangedType, int newIndex, PropertyDescriptor propertyDescriptor, PropertyChangedEventArgs propertyChangedEventArgs)
            : base(listChangedType, newIndex, propertyDescriptor)
        {
            PropertyChangedEventArgs = propertyChangedEventArgs;
        }

        /// <summary>
        /// The property change of the item that changed the list.
        /// </summary>
        public PropertyChangedEventArgs PropertyChangedEventArgs { get; private set; }
    }
}
