using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo
{
    /// <summary>
    /// Fixed-size circular stack. Items sit after slot bottom+1 up to and including top, wrapping
    /// around, and one slot is always spare. Count is top - bottom - 1 modulo the array length, so
    /// top == bottom means Capacity items. For example, capacity 3 (length 4) after pushing a, b, c
    /// gives top 0 and bottom 0, items at slots 2, 3, 0, and Count -1 + 4 = 3.
    /// </summary>
    [Serializable]
    public class RoundStack<T>
    {
        private readonly T[] m_Items;
        private int m_Top = 1;//first element' index in the array is zero
        private int m_Bottom = 0;

        public bool IsFull { get { return m_Top == m_Bottom; } }

        public int Count
        {
            get
            {
                int count = m_Top - m_Bottom - 1;
                if (count < 0)//handle circular indexes
                { count = count + m_Items.Length;}
                return count;
            }
        }

        public int Capacity { get { return m_Items.Length - 1; } }

        public RoundStack(int capacity)
        {
            if (capacity < 1)
            { throw new ArgumentOutOfRangeException("capacity", Resources.RoundStack_RoundStack_Capacity_need_to_be_at_least_1); }

            m_Items = new T[capacity+1];//+1 because 1st item index is 1, last must be capacity
        }

        /// <summary>
        /// Pops a top item of the stack
        /// </summary>
        /// <returns>Top stack item.</returns>
        public T Pop()
        {
            if (Count <= 0)
            { throw new InvalidOperationException("Cannot pop from emtpy stack"); }

            T item = m_Items[m_Top];
            // The emptied slot is reset so the stack no longer references the popped item.
            m_Items[m_Top--] = default(T);

            //here will generate an exception if capacity is 0.
            //This is why we check for IllegalArgument in Constructor.

            if (m_Top < 0)
                m_Top = m_Top + m_Items.Length;//modulo operator 

            
            return item;
        }

        /// <summary>
        /// Inserts an item to the top of the stack.  This round stack will only
        /// let countOfItemsInStack elements remain in the stack.  When a new
        /// element is pushed it will remove the bottom element in the stack.
        /// </summary>
        /// <param name="item">Item to be inserted.</param>
        public void Push(T item)
        {
            if (IsFull)
            {//if items count equals the capacity
                // When full, advancing bottom turns the oldest item's slot into the spare one so
                // it drops out of Count. The new item then goes into the previous spare slot.
                m_Bottom = m_Bottom + 1;
                if (m_Bottom >= m_Items.Length)
                    m_Bottom = m_Bottom - m_Items.Length;//modulo operator 
            }

            if ((m_Top = m_Top + 1) >= m_Items.Length)
                m_Top = m_Top - m_Items.Length;//modulo operator 

            m_Items[m_Top] = item;
        }

        /// <summary>
        /// Gets top item of the stack.
        /// </summary>
        /// <returns></returns>
        public T Peek()
        {
            // Peek does not check Count; UndoRedoHistory checks Count before calling it.
            return m_Items[m_Top];
        }

        /// <summary>
        /// Clears the stack
        /// </summary>
        public void Clear()
        {
            // Otherwise every slot is reset, including ones left over from dropped items, and the
            // indices return to the initial empty state.
            if(Count <= 0) { return; }

            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i] = default(T);
            }
            m_Top = 1;
            m_Bottom = 0;
        }
    }
}
