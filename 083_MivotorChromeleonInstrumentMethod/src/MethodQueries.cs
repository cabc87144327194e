// Written from the callers in 034 and 039 (the eWorkflow editor's and the sequence wizard's preferred channel lists).
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>What an instrument method says about the instrument it runs on.</summary>
    public static class MethodQueries
    {
        /// <summary>
        /// The channels the method uses: the channel devices of its symbol table (signal and computed channels)
        /// that its steps name (the first part of a step's symbol path), in the order the steps first name them.
        /// A method without a symbol table uses none that can be told.
        /// </summary>
        public static IEnumerable<UsedChannel> GetUsedChannels(this IMethod method)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));
            var channels = new List<UsedChannel>();
            if (method.SymbolTable == null)
                return channels;
            foreach (ISymbolStepNode step in Descendants(method).OfType<ISymbolStepNode>())
            {
                string path = step.SymbolPath;
                if (string.IsNullOrEmpty(path))
                    continue;
                string deviceName = path.Split('.')[0];
                var device = method.SymbolTable.Child(deviceName) as IDevice;
                if (device != null && (device.Type == SymbolType.Channel || device.Type == SymbolType.VirtualChannel)
                    && !channels.Any(channel => string.Equals(channel.Name, device.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    channels.Add(new UsedChannel(device));
                }
            }
            return channels;
        }

        private static IEnumerable<ISyntaxNode> Descendants(ISyntaxNode node)
        {
            foreach (ISyntaxNode child in node.Children ?? Enumerable.Empty<ISyntaxNode>())
            {
                yield return child;
                foreach (ISyntaxNode descendant in Descendants(child))
                    yield return descendant;
            }
        }
    }
}
