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
