/*
 * Gives each thread an ambient memoization cache and forwards every Get overload to it. Until a
 * scope installs another cache, Current is a NullEvaluationCache, so calls just evaluate their
 * function.
 */
using System;

namespace Mivotor.Common.Utilities.Memoization
{
    public static class EvaluationCache
    {
        public static IEvaluationCache Current
        {
            get
            {
                if (m_Current == null)
                {
                    m_Current = new NullEvaluationCache();
                }
                return m_Current;
            }
            internal set
            {
                m_Current = value;
            }
        }

        /// <summary>
        /// Because this field is ThreadStatic, each thread starts with null and lazily gets its own
        /// cache, and a value set on one thread is invisible to others.
        /// </summary>
        [ThreadStatic]
        private static IEvaluationCache m_Current;

        /// <summary>
        /// The caller supplies the key here; the typed overloads leave key building to the cache.
        /// </summary>
        public static Tresult Get<Tresult>(object key, Func<Tresult> func)
        {
            return Current.Get(key, func);
        }

        public static Tresult Get<Targ, Tresult>(Targ arg, Func<Targ, Tresult> func)
        {
            return Current.Get(arg, func);
        }

        public static Tresult Get<Targ1, Targ2, Tresult>(Targ1 arg1, Targ2 arg2, Func<Targ1, Targ2, Tresult> func)
        {
            return Current.Get(arg1, arg2, func);
        }

        public static Tresult Get<Targ1, Targ2, Targ3, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Func<Targ1, Targ2, Targ3, Tresult> func)
        {
            return Current.Get(arg1, arg2, arg3, func);
        }

        public static Tresult Get<Targ1, Targ2, Targ3, Targ4, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Targ4 arg4, Func<Targ1, Targ2, Targ3, Targ4, Tresult> func)
        {
            return Current.Get(arg1, arg2, arg3, arg4, func);
        }

    }
}
