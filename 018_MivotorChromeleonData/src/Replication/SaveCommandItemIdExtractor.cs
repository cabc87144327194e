using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Lists the items a save command writes: the items of its item data and the children of the
    /// child orders it sets, each once, with its type.
    /// </summary>
    internal class SaveCommandItemIdExtractor
    {
        private readonly SaveCommand m_Command;

        public SaveCommandItemIdExtractor([NotNull] SaveCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            m_Command = command;
        }

        public IEnumerable<SaveCommandItemId> Extract()
        {
            var result = new List<SaveCommandItemId>();
            var listed = new HashSet<Guid>();

            foreach (var itemData in m_Command.ItemData)
            {
                if (listed.Add(itemData.Id))
                {
                    result.Add(new SaveCommandItemId(itemData.Id, itemData.TypeId));
                }
            }

            foreach (var order in m_Command.ItemOrder)
            {
                foreach (var child in order.Value)
                {
                    if (listed.Add(child.ChildId))
                    {
                        result.Add(new SaveCommandItemId(child.ChildId, order.Key.ChildType));
                    }
                }
            }

            return result;
        }
    }
}
