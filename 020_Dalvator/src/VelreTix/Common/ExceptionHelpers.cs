/*
 * Flattens an exception tree so that messages can be logged as one line. For example, A wrapping B
 * gives "A: msg --> B: msg", with full type names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreTix.Common;

public static class ExceptionHelpers
{
    public static string AggregateMessages(this Exception ex)
    {
        var messages = ex.GetInnerExceptions().Select(e => e.GetType() + ": " + e.Message);

        return string.Join(" --> ", messages);
    }

    /// <summary>
    /// Walks the tree depth-first: first the exception, then the subtrees of each
    /// AggregateException child, then its InnerException. Each level lowers maxDepth, so a chain is
    /// cut after 10 levels by default.
    /// </summary>
    public static IEnumerable<Exception> GetInnerExceptions(this Exception? ex, int maxDepth = 10)
    {
        if (ex == null)
        {
            yield break; // Stop if the exception is null
        }

        if (maxDepth <= 0)
        {
            yield break; // Stop if we've reached the maximum depth
        }

        yield return ex;

        if (ex is AggregateException aggregateException)
        {
            foreach (var innerEx in aggregateException.InnerExceptions.SelectMany(ie => GetInnerExceptions(ie,
                         maxDepth - 1)))
            {
                yield return innerEx;
            }
        }

        foreach (var innerEx in GetInnerExceptions(ex.InnerException, maxDepth - 1))
        {
            yield return innerEx;
        }
    }
}
