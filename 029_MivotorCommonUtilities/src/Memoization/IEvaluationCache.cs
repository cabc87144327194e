/*
 * Contract for returning a function's result for given arguments; passing them apart from the
 * function lets an implementation key stored results on them, and the argument-less overload takes
 * an explicit key instead.
 */
namespace Mivotor.Common.Utilities.Memoization {
    using System;

    public interface IEvaluationCache
    {
        Tresult Get<Tresult>(object key, Func<Tresult> func);
        Tresult Get<Targ, Tresult>(Targ arg, Func<Targ, Tresult> func);
        Tresult Get<Targ1, Targ2, Tresult>(Targ1 arg1, Targ2 arg2, Func<Targ1, Targ2, Tresult> func);
        Tresult Get<Targ1, Targ2, Targ3, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Func<Targ1, Targ2, Targ3, Tresult> func);
        Tresult Get<Targ1, Targ2, Targ3, Targ4, Tresult>(Targ1 arg1, Targ2 arg2, Targ3 arg3, Targ4 arg4, Func<Targ1, Targ2, Targ3, Targ4, Tresult> func);
    }
}
