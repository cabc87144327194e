using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// An undoable change of grid cells (typed value, paste, fill, delete): for each injection (by id)
    /// the fields it changed, with their values after and before. Executing it writes the values into
    /// the grid's records; its inverse writes the values from before. Written from the callers in 038.
    /// </summary>
    public class GridDataChangeCommand : IInverseChangeCommand
    {
        private readonly bool m_WritesOriginalValues;

        public GridDataChangeCommand(string commandId, string inverseCommandId, string name, string inverseName, IList<IdData<Guid, IList<RecordDataHelper>>> data)
            : this(commandId, inverseCommandId, name, inverseName, data, false)
        {
        }

        private GridDataChangeCommand(string commandId, string inverseCommandId, string name, string inverseName, IList<IdData<Guid, IList<RecordDataHelper>>> data, bool writesOriginalValues)
        {
            CommandId = commandId;
            InverseCommandId = inverseCommandId;
            Name = name;
            InverseName = inverseName;
            Data = data;
            m_WritesOriginalValues = writesOriginalValues;
        }

        public string CommandId { get; private set; }

        public string InverseCommandId { get; private set; }

        public string Name { get; private set; }

        public string InverseName { get; private set; }

        /// <summary>The changed rows: injection id and its changed fields.</summary>
        public IList<IdData<Guid, IList<RecordDataHelper>>> Data { get; private set; }

        string IChangeCommand.UndoCommandId
        {
            get { return InverseCommandId; }
        }

        string IChangeCommand.Description
        {
            get { return Name; }
        }

        string IChangeCommand.UndoDescription
        {
            get { return InverseName; }
        }

        /// <summary>The row kept for the injection <paramref name="id"/>; else the row at <paramref name="index"/>.</summary>
        public IdData<Guid, IList<RecordDataHelper>> GetRowData(Guid id, int index)
        {
            if (Data == null)
                return null;
            IdData<Guid, IList<RecordDataHelper>> row = Data.FirstOrDefault(item => item.Id == id);
            if (row == null && index >= 0 && index < Data.Count)
                row = Data[index];
            return row;
        }

        public IChangeCommand CreateInverse()
        {
            return new GridDataChangeCommand(InverseCommandId, CommandId, InverseName, Name, Data, !m_WritesOriginalValues);
        }

        /// <summary>Writes the kept values into the records of the grid's injections.</summary>
        public void Execute(GridGroupingControl grid)
        {
            if (grid == null || Data == null)
                return;
            foreach (IdData<Guid, IList<RecordDataHelper>> row in Data)
            {
                Record record = FindRecord(grid, row.Id);
                if (record == null || row.Data == null)
                    continue;
                // Fields added after the first (related fields such as the level) are written after
                // it; undo writes them back in the reverse order.
                IEnumerable<RecordDataHelper> fields = m_WritesOriginalValues ? row.Data.Reverse() : row.Data;
                foreach (RecordDataHelper field in fields)
                {
                    record.SetValue(field.FieldName, m_WritesOriginalValues ? field.OriginalValue : field.Value);
                }
            }
        }

        private static Record FindRecord(GridGroupingControl grid, Guid injectionId)
        {
            foreach (Record record in grid.Table.Records)
            {
                var injection = record.GetData() as IInjection;
                if (injection != null && injection.Id == injectionId)
                    return record;
            }
            return null;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
