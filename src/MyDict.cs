/*
 * Adds no members; gives a string-keyed object dictionary its own type name.
 */
using System.Collections.Generic;


public class MyDict : Dictionary<string, object>
{
}
