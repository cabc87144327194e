using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    public abstract partial class DataItem
    {
        /// <summary>
        /// Whether items of <paramref name="parentType"/> (an item interface or class) may hold
        /// items of <paramref name="childType"/> as their children.
        /// </summary>
        public static bool IsParentOfType(Type parentType, Type childType)
        {
            if (parentType == null)
                throw new ArgumentNullException(nameof(parentType));
            if (childType == null)
                throw new ArgumentNullException(nameof(childType));
            return GetChildTypes(parentType).Any(type => childType.IsAssignableFrom(type));
        }

        /// <summary>
        /// Whether items of <paramref name="ancestorType"/> may hold items of
        /// <paramref name="descendantType"/> below them, as children or further down.
        /// </summary>
        public static bool IsAncestorOfType(Type ancestorType, Type descendantType)
        {
            if (ancestorType == null)
                throw new ArgumentNullException(nameof(ancestorType));
            if (descendantType == null)
                throw new ArgumentNullException(nameof(descendantType));
            var visited = new HashSet<Type>();
            var pending = new Queue<Type>(GetChildTypes(ancestorType));
            while (pending.Count > 0)
            {
                Type type = pending.Dequeue();
                if (!visited.Add(type))
                    continue;
                if (descendantType.IsAssignableFrom(type))
                    return true;
                foreach (Type childType in GetChildTypes(type))
                    pending.Enqueue(childType);
            }
            return false;
        }

        /// <summary>The child item interfaces of the relations whose parent is the type or one it derives from.</summary>
        private static IEnumerable<Type> GetChildTypes(Type parentType)
        {
            return TypeRelations.Where(relation => relation.ParentType.IsAssignableFrom(parentType)).Select(relation => relation.ChildType).Distinct();
        }
    }
}
