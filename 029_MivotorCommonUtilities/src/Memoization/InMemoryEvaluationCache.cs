/*
 * Memoizes results in a dictionary for the lifetime of the instance. The typed Get overloads build
 * a Key from the delegate and its arguments and defer to the keyed Get, which runs the function
 * only on a miss and stores its result.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Common.Utilities.Memoization
{
    public class InMemoryEvaluationCache : IEvaluationCache
    {
        Dictionary<object, object> m_Cache = new Dictionary<object, object>();

        public InMemoryEvaluationCache()
        {
        }

        public Tresult Get<Tresult>(object key, Func<Tresult> func)
        {
            object result;
            // On a miss, func runs once and its result is stored, even when it is null, so later
            // calls return it without running func again. If func throws, nothing is stored. A
            // null key makes the dictionary throw.
            bool hasCache = m_Cache.TryGetValue(key, out result);
            if (hasCache == false)
            {
                result = func();
                m_Cache[key] = result;
            }
            // The cast fails if the same key was earlier stored with a result of another type.
            return (Tresult)result;

        }

        Tresult IEvaluationCache.Get<Targ, Tresult>(Targ arg, Func<Targ, Tresult> func)
        {
            // The key pairs the delegate's method and target with the argument, so two different functions
            // called with the same value do not share an entry.
            return Get<Tresult>(new Key(func.Method, func.Target, arg), () => func(arg));

        }

        Tresult IEvaluationCache.Get<Targ1, Targ2, Tresult>(Targ1 arg1, Targ2 arg2, Func<Targ1, Targ2, Tresult> func)
        {
            return Get<Tresult>(new Key(func.Method, func.Target, arg1, arg2), () => func(arg1, arg2));
        }

        Tresult IEvaluationCache.Get<Targ1, Targ2, Targ3, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Func<Targ1, Targ2, Targ3, Tresult> func)
        {
            return Get<Tresult>(new Key(func.Method, func.Target, arg1, arg2, arg3), () => func(arg1, arg2, arg3));
        }

        Tresult IEvaluationCache.Get<Targ1, Targ2, Targ3, Targ4, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Targ4 arg4, Func<Targ1, Targ2, Targ3, Targ4, Tresult> func)
        {
            return Get<Tresult>(new Key(func.Method, func.Target, arg1, arg2, arg3, arg4), () => func(arg1, arg2, arg3, arg4));

        }

        /// <summary>
        /// Two keys are equal when their lengths match and every position is equal by
        /// object.Equals. So (m, t, 1, 2) and (m, t, 2, 1) share a hash but are different keys. A
        /// Key equals only another Key, so these entries never match plain keys passed to the keyed
        /// Get.
        /// </summary>
        private class Key
        {
            object[] m_Values;
            int m_HashCode;

            public Key(params object[] values)
            {
                m_Values = values;
                m_HashCode = 0;
                for (int i = 0; i < values.Length; ++i)
                {
                    // XOR makes the hash independent of argument order and makes equal pairs
                    // cancel, for example (a, a) hashes to 0. Equals still compares position by
                    // position. A null argument hashes to 0.
                    m_HashCode ^= values[i] == null ? 0 : values[i].GetHashCode();
                }
            }

            public override int GetHashCode()
            {
                return m_HashCode;
            }

            public override bool Equals(object obj)
            {
                Key key = obj as Key;
                if (key == null)
                    return false;
                if (key.m_Values.Length != m_Values.Length)
                    return false;

                for (int i = 0; i < m_Values.Length; ++i)
                {
                    if (object.Equals(m_Values[i], key.m_Values[i]) == false)
                        return false;
                }
                return true;
            }
        }

    }
}
