using System;
using System.Globalization;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Builds the command object for a command type and id; the overloads with values build write
    /// commands whose command string already carries the value.
    /// </summary>
    public class AIAS1310CommandGenerator
    {
        public object GenerateCommand(CommandType cmdType, CommandId cmdId, AIAS1310CommandCallback callback)
        {
            switch (cmdType)
            {
                case CommandType.Get:
                    if ((cmdId == CommandId.PreInjectWash) || (cmdId == CommandId.PostInjectWash))
                    {
                        return new GetCommandPrePostInjectWash(cmdId, callback);
                    }
                    return new GetCommand(cmdId, callback);
                case CommandType.Action:
                    return new ActionCommand(cmdId, callback);
                default:
                    SetCommand setCommand = new SetCommand(cmdId, callback);
                    setCommand.GenerateCommandStringEx();
                    return setCommand;
            }
        }

        public object GenerateCommand(CommandType cmdType, CommandId cmdId, AIAS1310CommandCallback callback, UInt16 value)
        {
            SetCommand setCommand = new SetCommand(cmdId, callback);
            setCommand.GetCommandString(value);
            return setCommand;
        }

        public object GenerateCommand(CommandType cmdType, CommandId cmdId, AIAS1310CommandCallback callback, double value)
        {
            SetCommand setCommand = new SetCommand(cmdId, callback);
            setCommand.GetCommandString(value);
            return setCommand;
        }

        public object GenerateCommand(CommandType cmdType, CommandId cmdId, AIAS1310CommandCallback callback, byte vial, UInt16 cycles)
        {
            return new SetCommandPrePostInjectWash(cmdId, callback, vial, cycles);
        }
    }

    /// <summary>
    /// Writes pre- or post-inject wash settings as "#", the id, "0", the vial digit and two cycle
    /// digits; the device answers in the same form, read as by the get command.
    /// </summary>
    public class SetCommandPrePostInjectWash : GetCommandPrePostInjectWash
    {
        public SetCommandPrePostInjectWash(CommandId eCommandId, AIAS1310CommandCallback callbackFunction, byte vial, UInt16 cycles)
            : base(eCommandId, callbackFunction)
        {
            m_sCommand = "#" + ((int)eCommandId).ToString("00", CultureInfo.InvariantCulture) + "0"
                + vial.ToString(CultureInfo.InvariantCulture) + cycles.ToString("00", CultureInfo.InvariantCulture);
        }
    }
}
