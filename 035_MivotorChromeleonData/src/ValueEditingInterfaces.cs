using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An object that takes over the data of another of its kind in place (the edits of an
    /// <see cref="System.ComponentModel.IEditableObject"/> are kept in a copy and taken back so).
    /// </summary>
    public interface IUpdatableObject
    {
        void Update(object value);
    }

    /// <summary>How the values of a type are entered: chosen from a list, typed in, or both.</summary>
    public interface IUserInterfaceHelper
    {
        /// <summary>The texts offered for choice, written with the format.</summary>
        IChoiceCollection GetChoiceList(FormatInfo formatInfo);

        bool UseChoiceList { get; }

        bool UseTypeInEditor { get; }
    }

    /// <summary>
    /// Marks a handler of change events of held objects, which runs in the context (thread, item
    /// cache) the event is raised in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextAwareHandlerAttribute : Attribute
    {
    }
}
