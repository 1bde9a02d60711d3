/*
 * Flattens an exception and its nested exceptions into a sequence and joins them into one message
 * string; GetInnerExceptions walks depth-first, yielding each exception before the ones it wraps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvator.Common
{
    public static class ExceptionHelpers
    {
        // Combine messages from all the exception and its inner exceptions.
        public static string AggregateMessages(this Exception ex)
        {
            // Example result: "System.InvalidOperationException: outer --> System.IO.IOException:
            // inner".
            return string.Join(" --> ", ex.GetInnerExceptions().Select(e => e.GetType() + ": " + e.Message));
        }

        public static IEnumerable<Exception> GetInnerExceptions(this Exception ex, int maxDepth = 10)
        {
            // maxDepth drops by one per nesting level, so with the default of 10 anything deeper
            // than ten levels is silently left out.
            if (ex == null || maxDepth <= 0)
            {
                yield break;
            }

            yield return ex;

            if (ex is AggregateException aggrex)
            {
                foreach (var innerException in aggrex.InnerExceptions.SelectMany(ie => ie.GetInnerExceptions(maxDepth - 1)))
                {
                    yield return innerException;
                }
            }

            // InnerException may be null; the null check at the top of the recursive call ends
            // that branch.
            foreach (var innerException in ex.InnerException.GetInnerExceptions(maxDepth - 1))
            {
                yield return innerException;
            }
        }
    }
}
