/*
 * Delegate that passes a changed property name together with an inner object and its EventArgs.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
    public delegate void ForwardPropertyEventCallback(string changedProperty, object innerObject, EventArgs innerArgs);
}
