/*
 * Copies an ArrayList into a List<T> presized to its count, casting each element to T in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class ArrayListExtensions
{
    public static List<T> ToList<T>(this ArrayList arrayList)
    {
        List<T> list = new List<T>(arrayList.Count);
        foreach (T item in arrayList)
        {
            list.Add(item);
        }
        return list;
    }
}
