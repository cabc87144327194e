using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Linked entries: copies of a peak identification for other channels that follow the changes of
    /// their root entry, except in their discrete properties (always their channel).
    /// </summary>
    public abstract partial class PeakIdentificationList<T>
    {
        /// <summary>
        /// Adds a copy of the root entry for the channel, whose given properties stay its own; where
        /// the root already has a linked entry for the channel, that entry is returned.
        /// </summary>
        public T AddLinkedItem(T rootItem, string channel, string[] discreteProperties)
        {
            foreach (T existing in GetLinkedItems(rootItem))
            {
                if (Equals(existing.Channel.Value, channel))
                {
                    return existing;
                }
            }

            T linkedItem = (T)rootItem.Clone();
            linkedItem.Channel.Value = channel;
            if (discreteProperties != null)
            {
                foreach (string propertyName in discreteProperties)
                {
                    rootItem.AddToDiscreteProperties(propertyName);
                    linkedItem.AddToDiscreteProperties(propertyName);
                }
            }
            AddLinkedItem(rootItem, linkedItem);
            return linkedItem;
        }

        /// <summary>
        /// Gives the root entry's value of the property to its linked entries that do not keep the
        /// property as their own; the changes this causes are not passed on again.
        /// </summary>
        public void UpdateLinkedItems(PropertyDescriptor propDescription, T rootItem)
        {
            if (m_UpdatingLinkedItems || propDescription == null || rootItem == null)
            {
                return;
            }

            m_UpdatingLinkedItems = true;
            try
            {
                object rootValue = propDescription.GetValue(rootItem);
                foreach (T linkedItem in GetLinkedItems(rootItem))
                {
                    if (linkedItem.IsDiscreteProperty(propDescription.Name))
                    {
                        continue;
                    }

                    object value = propDescription.GetValue(linkedItem);
                    var rootTypedValue = rootValue as IValue;
                    var typedValue = value as IValue;
                    if (rootTypedValue != null && typedValue != null)
                    {
                        // Values are edited in place: the linked entry takes the root's text.
                        typedValue.BindingValue = rootTypedValue.BindingValue;
                    }
                    else if (value is IUpdatableObject && rootValue != null)
                    {
                        ((IUpdatableObject)value).Update(rootValue);
                    }
                    else if (!propDescription.IsReadOnly)
                    {
                        propDescription.SetValue(linkedItem, rootValue);
                    }
                }
            }
            finally
            {
                m_UpdatingLinkedItems = false;
            }
        }
    }
}
