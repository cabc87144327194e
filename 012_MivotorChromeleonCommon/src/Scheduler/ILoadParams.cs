/*
 * Describes a storage load: the task list, the result type, generic type arguments and parameter
 * objects.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public interface ILoadParams
    {
        TaskEngineListTypes TaskEngineList { get; }
        Type ObjectResultType { get; }
        Type[] TypeArgs { get; }
        object[] ParamObjects { get; }
    }

}
