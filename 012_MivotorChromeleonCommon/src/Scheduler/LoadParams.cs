/*
 * Holds four values fixed at construction (a task engine list, a result type, generic type
 * arguments and parameter objects) and exposes them read-only through ILoadParams.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal class LoadParams : ILoadParams
    {
        private readonly TaskEngineListTypes m_TaskEngineList;
        private readonly Type m_ObjectResultType;
        private readonly object[] m_ParamObjects;
        private readonly Type[] m_TypeArgs;

        /// <summary>
        /// The arrays are stored as given, not copied, so a caller that later changes an element
        /// changes what ParamObjects and TypeArgs return.
        /// </summary>
        public LoadParams(TaskEngineListTypes taskEngineList, Type objectResultType, Type[] typeArgs, object[] paramObjects)
        {
            m_TaskEngineList = taskEngineList;
            m_ObjectResultType = objectResultType;
            m_ParamObjects = paramObjects;
            m_TypeArgs = typeArgs;
        }

        #region ILoadParams

        public TaskEngineListTypes TaskEngineList
        {
            get { return m_TaskEngineList; }
        }

        public Type ObjectResultType
        {
            get { return m_ObjectResultType; }
        }

        public object[] ParamObjects
        {
            get { return m_ParamObjects; }
        }

        public Type[] TypeArgs
        {
            get { return m_TypeArgs; }
        }

        #endregion
    }
}
