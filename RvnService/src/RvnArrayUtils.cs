/*
 * Lazily yields each element of an IRvnArray by index, using the size read once at the start.
 */
using System.Collections.Generic;
using RVNTLOLECompatibleLib;

public static class RvnArrayUtils
{
    public static IEnumerable<object> GetItems(this IRvnArray rvnArray)
    {
        var count = rvnArray.GetSize();
        for (var i = 0; i < count; i++)
        {
            object obj = null;
            rvnArray.GetAt(i, ref obj);
            yield return obj;
        }
    }
}
