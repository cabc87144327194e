using System.Collections.Generic;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// What a paste of rows changes in a list: the items it replaced, the items it put in, and the
    /// place (source index) where they start. Written from the callers in 038.
    /// </summary>
    public class PasteLists<T>
    {
        public PasteLists(IList<T> removeList, IList<T> insertList, int atSourceIndex)
        {
            RemoveList = removeList;
            InsertList = insertList;
            AtSourceIndex = atSourceIndex;
        }

        public IList<T> RemoveList { get; set; }

        public IList<T> InsertList { get; set; }

        public int AtSourceIndex { get; set; }
    }

    /// <summary>
    /// An undoable paste of rows: executing it takes the replaced items out of the list and puts the
    /// pasted ones in at the paste's place; its inverse does the opposite. Written from the callers in 038.
    /// </summary>
    public class PasteChangeCommand<T> : ChangeCommand<PasteLists<T>>
    {
        public PasteChangeCommand(string commandId, string inverseCommandId, string name, string inverseName, PasteLists<T> data)
            : base(commandId, inverseCommandId, name, inverseName, data, data)
        {
        }

        public PasteLists<T> Data
        {
            get { return Value; }
        }

        protected override ChangeCommand<PasteLists<T>, PasteLists<T>> CreateInverseCommand()
        {
            return new PasteChangeCommand<T>(UndoCommandId, CommandId, UndoDescription, Description,
                new PasteLists<T>(Data.InsertList, Data.RemoveList, Data.AtSourceIndex));
        }

        public void Execute(GridGroupingControl grid, IList<T> list)
        {
            if (list == null || Data == null)
                return;
            if (Data.RemoveList != null)
            {
                foreach (T item in Data.RemoveList)
                    list.Remove(item);
            }
            if (Data.InsertList != null)
            {
                int index = System.Math.Min(System.Math.Max(Data.AtSourceIndex, 0), list.Count);
                foreach (T item in Data.InsertList)
                    list.Insert(index++, item);
            }
            if (grid != null)
            {
                grid.Table.Reload();
                grid.Update();
            }
        }
    }
}
