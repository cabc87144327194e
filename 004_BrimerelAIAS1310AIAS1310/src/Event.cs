/*
 * Holds one event: an optional EnumEvent kind, plus an optional Command and optional pre/post wash
 * parameters. Each payload has a flag that its setter raises, and the Has methods report those
 * flags, so callers can check whether a payload was supplied before reading it.
 */
using System;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Details for an event
    /// </summary>
    public class Event
    {
        private Command m_Command = null;
        private bool m_HasCommand = false;

        private bool m_HasCommandParamsPrePostWash = false;
        CommandParamsPrePostWash m_paramsPrePostWash;


        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        public Nullable<EnumEvent> enumEvent { get; set; }
        /// <summary>
        /// ctor
        /// </summary>
        public Event()
        { }
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="aEvent"></param>
        public Event(EnumEvent aEvent)
        {
            this.enumEvent = aEvent;
        }
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="aEvent"></param>
        /// <param name="command"></param>
        public Event(EnumEvent aEvent, Command command)
        {
            this.enumEvent = aEvent;
            // Goes through SetCommand so that HasCommand returns true.
            this.SetCommand(command);
        }

        public void SetCommandParamsPrePostWash(CommandParamsPrePostWash commandParams)
        {
            // The flag is raised even when null is passed, so HasCommandParamsPrePostWash reports
            // that the setter ran, not that the value is non-null; SetCommand behaves the same
            // way.
            m_HasCommandParamsPrePostWash = true;
            m_paramsPrePostWash = commandParams;
        }

        public CommandParamsPrePostWash GetCommandParamsPrePostWash()
        {
            return m_paramsPrePostWash;
        }

        public void SetCommand(Command command)
        {
            m_HasCommand = true;
            m_Command = command;
        }

        public Command GetCommand()
        {
            return m_Command;
        }

        public bool HasCommand()
        {
            return m_HasCommand;
        }

        public bool HasCommandParamsPrePostWash()
        {
            return m_HasCommandParamsPrePostWash;
        }
    }
}
