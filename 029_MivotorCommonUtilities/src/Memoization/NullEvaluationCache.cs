/*
 * Satisfies IEvaluationCache without caching: every overload runs its function on each call and
 * keeps no state. EvaluationCache uses it as the per-thread default, and EvaluationCacheScope
 * checks for this type to decide whether to install an InMemoryEvaluationCache.
 */
using System;

namespace Mivotor.Common.Utilities.Memoization
{
    public class NullEvaluationCache : IEvaluationCache
    {
        public NullEvaluationCache()
        {
        }

        /// <summary>
        /// The key is ignored.
        /// </summary>
        Tresult IEvaluationCache.Get<Tresult>(object key, Func<Tresult> func)
        {
            return func();
        }

        Tresult IEvaluationCache.Get<Targ, Tresult>(Targ arg, Func<Targ, Tresult> func)
        {
            return func(arg);
        }

        Tresult IEvaluationCache.Get<Targ1, Targ2, Tresult>(Targ1 arg1, Targ2 arg2, Func<Targ1, Targ2, Tresult> func)
        {
            return func(arg1, arg2);
        }

        Tresult IEvaluationCache.Get<Targ1, Targ2, Targ3, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Func<Targ1, Targ2, Targ3, Tresult> func)
        {
            return func(arg1, arg2, arg3);
        }

        Tresult IEvaluationCache.Get<Targ1, Targ2, Targ3, Targ4, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Targ4 arg4, Func<Targ1, Targ2, Targ3, Targ4, Tresult> func)
        {
            return func(arg1, arg2, arg3, arg4);
        }

    }
}
