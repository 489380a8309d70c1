using System;
using System.Collections.Generic;

public static class EnumerableExtensions
{
    /// <summary>
    /// Position of the first item matching the predicate in enumeration order, or -1 when none does.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        int index = 0;
        foreach (var item in source)
        {
            if (predicate(item))
            {
                return index;
            }
            index++;
        }
        return -1;
    }
}
