/*
 * Wraps a COM array, either newly created or adopted. When no array is held, every operation does
 * nothing or returns an empty result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RvnArrayWrapper : IEnumerable<object>
{
    private RVNTLOLECompatibleLib.IRvnArray _array;
    
    public RvnArrayWrapper()
    {
        _array = (RVNTLOLECompatibleLib.IRvnArray)new RVNTLLib.RvnArrayClass();
    }

    public RvnArrayWrapper(object array)
    {
        // Anything other than an IRvnArray leaves _array null, so later calls return null or 0 or
        // do nothing.
        _array = array as RVNTLOLECompatibleLib.IRvnArray;
    }

    public void Add(object obj)
    {
        
        // The default Guid format gives a lowercase braced string, unlike the uppercase form used
        // by NamedContainerWrapper.SetField.
        if(obj is Guid)
            obj = "{" + obj + "}";

        if (_array != null)
        {
            _array.Add(obj);
        }
    }

    public object GetAt(int index)
    {
        object obj = null;
        
        if (_array != null)
        {
            int size = _array.GetSize();
            
            // An index at or past the size returns null.
            if (index < size)
                _array.GetAt(index, ref obj);
        }

        return obj;
    }

    public void InsertAt(int index, object obj)
    {
        if (obj is Guid)
            obj = "{" + obj + "}";
        
        if (_array != null)
        {
            int size = _array.GetSize();
            
            // The insert happens only when index is below the size, so an index equal to the size
            // is ignored rather than appended.
            if(index < size)
                _array.InsertAt(index, obj);
        }
    }

    public int GetSize()
    {
        int toReturn = 0;
        
        if (_array != null)
            toReturn = _array.GetSize();

        return toReturn;
    }

    public RVNTLOLECompatibleLib.IRvnArray RvnArray
    {
        get { return _array; }
        set
        {
            // Assignment takes effect only while no array is held.
            if (_array == null)
                _array = value;
        }
    }
    
    public object this[int index]
    {
        get { return GetAt(index); }
        // Setting by index inserts a new element rather than replacing the existing one.
        set { InsertAt(index, value); }
    }

    public IEnumerator<object> GetEnumerator()
    {
        if (_array != null)
        {
            return RvnArrayUtils.GetItems(_array).GetEnumerator();
        }

        return new List<object>().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
