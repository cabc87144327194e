using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.DiffModule.Engine
{
    /// <summary>How two versions are compared.</summary>
    public enum ComparisonType
    {
        /// <summary>The values are compared as texts.</summary>
        Textual,

        /// <summary>One object shown on its own (its details), not two versions side by side.</summary>
        Single,

        /// <summary>Two versions of an object's data tree.</summary>
        Xml,

        /// <summary>Two texts, line by line.</summary>
        VsText,

        /// <summary>Two eluent (solvent) descriptions.</summary>
        Eluent,
    }

    /// <summary>What became of a node between the two versions.</summary>
    public enum DiffState
    {
        Unchanged,
        Added,
        Removed,
        Changed,
    }

    /// <summary>A node of the unified tree of two versions: its name, its value in each and what changed.</summary>
    public class DiffNode
    {
        public DiffNode(string name, string originalValue, string changedValue, DiffState state)
        {
            Name = name;
            OriginalValue = originalValue;
            ChangedValue = changedValue;
            State = state;
            Children = new List<DiffNode>();
        }

        public string Name { get; private set; }

        public string OriginalValue { get; private set; }

        public string ChangedValue { get; private set; }

        /// <summary>The node's own change; a node whose children changed is Changed too.</summary>
        public DiffState State { get; internal set; }

        public List<DiffNode> Children { get; private set; }
    }

    /// <summary>The differences of two versions of an item.</summary>
    public interface IDiffDocument
    {
        IBaseNode OriginalVersion { get; }

        IBaseNode ChangedVersion { get; }

        ComparisonType ComparisonType { get; }

        /// <summary>The unified tree of both versions.</summary>
        DiffNode Root { get; }
    }

    /// <summary>
    /// Compares two trees of the readable form of an item (<see cref="IBaseNode"/>): children are
    /// paired by their id (by their name where they have none), in the order of either version.
    /// </summary>
    public class UnifiedXmlDiffDocument : IDiffDocument
    {
        public UnifiedXmlDiffDocument(IBaseNode originalVersion, IBaseNode changedVersion, ComparisonType comparisonType)
        {
            OriginalVersion = originalVersion;
            ChangedVersion = changedVersion;
            ComparisonType = comparisonType;
            Root = Compare(originalVersion, changedVersion);
        }

        public IBaseNode OriginalVersion { get; private set; }

        public IBaseNode ChangedVersion { get; private set; }

        public ComparisonType ComparisonType { get; private set; }

        public DiffNode Root { get; private set; }

        private static DiffNode Compare(IBaseNode original, IBaseNode changed)
        {
            if (original == null && changed == null)
            {
                return new DiffNode(string.Empty, null, null, DiffState.Unchanged);
            }
            if (original == null)
            {
                return Single(changed, DiffState.Added);
            }
            if (changed == null)
            {
                return Single(original, DiffState.Removed);
            }

            var node = new DiffNode(changed.DisplayName ?? original.DisplayName, original.Value, changed.Value,
                string.Equals(original.Value, changed.Value, StringComparison.Ordinal) ? DiffState.Unchanged : DiffState.Changed);
            List<IBaseNode> originalChildren = original.ChildNodes.ToList();
            List<IBaseNode> changedChildren = changed.ChildNodes.ToList();
            var paired = new HashSet<IBaseNode>();
            foreach (IBaseNode child in originalChildren)
            {
                IBaseNode counterpart = changedChildren.FirstOrDefault(item => !paired.Contains(item) && Key(item) == Key(child));
                if (counterpart != null)
                {
                    paired.Add(counterpart);
                }
                node.Children.Add(Compare(child, counterpart));
            }
            foreach (IBaseNode child in changedChildren.Where(item => !paired.Contains(item)))
            {
                node.Children.Add(Single(child, DiffState.Added));
            }

            if (node.State == DiffState.Unchanged && node.Children.Any(child => child.State != DiffState.Unchanged))
            {
                node.State = DiffState.Changed;
            }
            return node;
        }

        private static string Key(IBaseNode node)
        {
            return string.IsNullOrEmpty(node.Id) ? node.DisplayName : node.Id;
        }

        private static DiffNode Single(IBaseNode node, DiffState state)
        {
            var result = new DiffNode(node.DisplayName, state == DiffState.Removed ? node.Value : null, state == DiffState.Added ? node.Value : null, state);
            foreach (IBaseNode child in node.ChildNodes)
            {
                result.Children.Add(Single(child, state));
            }
            return result;
        }
    }
}
