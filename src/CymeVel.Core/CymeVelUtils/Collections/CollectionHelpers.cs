/*
 * Reports whether a list has any elements, and throws ArgumentNullException for a null list rather
 * than returning false.
 */
using System;
using System.Collections.Generic;

internal static class CollectionHelpers
{
    internal static bool HasElements<T>(List<T> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException(); 
        }
        return list.Count != 0;
    }
}
