namespace Mivotor.Common.LogicUtil.Commands
{
    /// <summary>Status queries of a command target answered as a typed value, and commands executed where the target allows them.</summary>
    public static class ChangeCommandTargetExtensions
    {
        /// <summary>The answer to a status query as a T (its default when the answer is none or another type).</summary>
        public static T QueryStatusObject<T>(this IChangeCommandTarget target, string statusId, object parameter = null)
        {
            object status = target.QueryStatus(statusId, parameter);
            return status is T ? (T)status : default(T);
        }

        /// <summary>The answer to a status query as a truth value (false when none).</summary>
        public static bool QueryStatusBoolean(this IChangeCommandTarget target, string statusId)
        {
            return target.QueryStatusObject<bool>(statusId);
        }

        /// <summary>The answer to a status query as a number (0 when none).</summary>
        public static int QueryStatusInteger(this IChangeCommandTarget target, string statusId)
        {
            return target.QueryStatusObject<int>(statusId);
        }

        /// <summary>The answer to a status query as a floating point number (any number converted; 0 when none).</summary>
        public static double QueryStatusDouble(this IChangeCommandTarget target, string statusId)
        {
            object status = target.QueryStatus(statusId);
            return status is double ? (double)status : status is System.IConvertible && !(status is string) ? System.Convert.ToDouble(status, System.Globalization.CultureInfo.InvariantCulture) : 0.0;
        }

        /// <summary>Executes the command when the target allows it; tells what the target answered. A null command (a builder's
        /// "nothing changed") does nothing and answers Hide.</summary>
        public static MayExecuteResult TryExecuteCommand(this IChangeCommandTarget target, IChangeCommand command)
        {
            if (command == null)
                return MayExecuteResult.Hide;
            MayExecuteResult result = target.MayExecute(command);
            if (result == MayExecuteResult.OK)
            {
                target.Execute(command);
            }
            return result;
        }
    }
}
