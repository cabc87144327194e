// Stand-in for Syncfusion.Collections.ArrayListExt (Syncfusion.Shared.Base): an ArrayList that tells
// when items are added or removed.
using System.Collections;
using System.ComponentModel;

namespace Syncfusion.Collections
{
    public class ArrayListExt : ArrayList
    {
        public event CollectionChangeEventHandler CollectionChanged;

        public override int Add(object value)
        {
            int index = base.Add(value);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
            return index;
        }

        public override void Insert(int index, object value)
        {
            base.Insert(index, value);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
        }

        public override void InsertRange(int index, ICollection c)
        {
            base.InsertRange(index, c);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
        }

        public override void AddRange(ICollection c)
        {
            InsertRange(Count, c);
        }

        public override void Remove(object obj)
        {
            int index = IndexOf(obj);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public override void RemoveAt(int index)
        {
            object value = this[index];
            base.RemoveAt(index);
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Remove, value));
        }

        public override void Clear()
        {
            base.Clear();
            OnCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
        }

        protected virtual void OnCollectionChanged(CollectionChangeEventArgs e)
        {
            CollectionChangeEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
