// Written from its callers in 034 (ProcedureGeneralCtrl keys the editor windows of embedded methods by it).
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Names the editor window of one method embedded in an eWorkflow: its kind and its name. Two
    /// identifiers of the same kind and name are equal, so one method opens one window.
    /// </summary>
    internal sealed class FrameIdentifier : IEquatable<FrameIdentifier>
    {
        public FrameIdentifier(IAssociatedShortcutItem method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            Type = method.Type;
            Name = method.Name;
        }

        public ShortcutType Type { get; private set; }

        public string Name { get; private set; }

        public bool Equals(FrameIdentifier other)
        {
            return other != null && other.Type == Type && string.Equals(other.Name, Name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FrameIdentifier);
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? string.Empty);
        }
    }
}
