using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// A property change passed up from a contained object: the property of the container that
    /// holds it, the contained object and the change event it raised.
    /// </summary>
    public class NestedPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public NestedPropertyChangedEventArgs(string propertyName, object innerObject, EventArgs innerArgs)
            : base(propertyName)
        {
            InnerObject = innerObject;
            InnerArgs = innerArgs;
        }

        public object InnerObject { get; private set; }

        public EventArgs InnerArgs { get; private set; }
    }
}

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// A change of a list item passed on to the listeners of the list, with the property change of the
    /// item that caused it.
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

        /// <summary>The property change of the item.</summary>
        public PropertyChangedEventArgs PropertyChangedEventArgs { get; private set; }
    }
}
