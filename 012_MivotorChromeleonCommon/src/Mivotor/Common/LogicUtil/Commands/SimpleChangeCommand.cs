/*
 * Describes a change by two ids and two names only, and builds its inverse by swapping them. An
 * inverse built this way keeps the command it came from, so inverting it again returns that same
 * instance instead of a fresh copy. A command made with a public constructor builds a new inverse
 * on every call. For ("A", "B", "Add", "Remove") the inverse is ("B", "A", "Remove", "Add"), and
 * that inverse's CreateInverse returns the first command.
 */
namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>
    /// A change command that carries no value, only its id, the id of its inverse and their names; its
    /// inverse swaps ids and names.
    /// </summary>
    public class SimpleChangeCommand : IInverseChangeCommand
    {
        /// <summary>
        /// Null unless this instance was made as an inverse.
        /// </summary>
        private readonly SimpleChangeCommand m_InverseCommand;

        public SimpleChangeCommand(string commandId, string inverseCommandId, string name, string inverseName)
        {
            CommandId = commandId;
            InverseCommandId = inverseCommandId;
            Name = name;
            InverseName = inverseName;
        }

        public SimpleChangeCommand(ChangeCommandType commandType, string commandId, string inverseCommandId, string name, string inverseName)
            : this(commandId, inverseCommandId, name, inverseName)
        {
            CommandType = commandType;
        }

        /// <summary>A command made as the inverse of <paramref name="inverseCommand"/>: its own inverse is that command.</summary>
        protected SimpleChangeCommand(string commandId, string inverseCommandId, string name, string inverseName, SimpleChangeCommand inverseCommand)
            : this(commandId, inverseCommandId, name, inverseName)
        {
            m_InverseCommand = inverseCommand;
            // An inverse keeps the command type of the command it inverts.
            if (inverseCommand != null)
                CommandType = inverseCommand.CommandType;
        }

        public string CommandId { get; private set; }

        public string InverseCommandId { get; private set; }

        public string Name { get; private set; }

        public string InverseName { get; private set; }

        public ChangeCommandType CommandType { get; private set; }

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

        /// <summary>
        /// Subclasses can override this; CreateInverse always goes through it.
        /// </summary>
        protected virtual IChangeCommand CreateInverseCommand()
        {
            if (m_InverseCommand != null)
                return m_InverseCommand;
            return new SimpleChangeCommand(InverseCommandId, CommandId, InverseName, Name, this);
        }

        public IChangeCommand CreateInverse()
        {
            return CreateInverseCommand();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
