/*
 * Wraps a COM named container, which holds values under field names. Constructors either create a
 * new container and initialize it with the given name, or adopt an existing object after checking
 * that it has the container interface and, optionally, the expected container name. SetField
 * converts .NET values before they reach the container, and the typed getters read them back
 * through GetFieldAsObj. That method treats a null result as a missing field and throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RVNTLOLECompatibleLib;

public class NamedContainerWrapper
{
    /// <summary>
    /// Set once in each constructor, either from ncName or from the adopted object's
    /// GetContainerName.
    /// </summary>
    private readonly string _ncContainerName;
    public string NCContainerName { get { return _ncContainerName; } }
    public IRvnNamedContainer NContainer { get; private set; }

    /// <summary>
    /// Each listed field is added with its own new placeholder object, so the container gets the
    /// keys before any real values. Adding goes straight to Add, bypassing SetField's conversions.
    /// </summary>
    public NamedContainerWrapper(string ncName, IEnumerable<string> fieldsList)
    {
        NContainer = (IRvnNamedContainer)new RVNTLLib.RvnNamedContainerClass();
        NContainer.Initialize(ncName, "", 0);

        foreach (string fieldName in fieldsList)
        {
            object value = new object();
            NContainer.Add(fieldName, value);
        }

        _ncContainerName = ncName;
    }
    /// <summary>
    /// A null object and an object without the container interface both fail the as-cast, and both
    /// throw ApplicationException.
    /// </summary>
    public NamedContainerWrapper(object ncObject)
    {
        NContainer = ncObject as IRvnNamedContainer;
        if (NContainer != null)
        {
            _ncContainerName = NContainer.GetContainerName();
        }
        else
        {
            throw new ApplicationException("Не удалось создать обертку над NC. Данный объект не является NC.");            
        }
    }
    /// <summary>
    /// Both properties are assigned only after every check passes. The name comparison is ordinal
    /// and case-sensitive.
    /// </summary>
    public NamedContainerWrapper(object ncObject, string ncContainerName)
    {
        if (ncObject == null)
            throw new ArgumentNullException("ncObject");

        IRvnNamedContainer ncContainerObject = ncObject as IRvnNamedContainer;

        if (ncContainerObject == null)
            throw new ArgumentException("ncObject не поддерживает интерфейс IRvnNamedContainer.");

        string ncCurContainerName = ncContainerObject.GetContainerName();

        if (ncCurContainerName != ncContainerName)
            throw new ArgumentException("Объект не является контейнером указанного типа.");


        NContainer = ncContainerObject;
        _ncContainerName = ncCurContainerName;
    }

    /// <summary>
    /// Validates the object exactly as the two-argument constructor does, but reports a name
    /// mismatch as false instead of throwing.
    /// </summary>
    public static bool IsObject(object ncObject, string ncContainerName)
    {
        if (ncObject == null)
            throw new ArgumentNullException("ncObject");

        IRvnNamedContainer ncContainerObject = ncObject as IRvnNamedContainer;

        if (ncContainerObject == null)
            throw new ArgumentException("ncObject не поддерживает интерфейс IRvnNamedContainer.");

        string ncCurContainerName = ncContainerObject.GetContainerName();

        return  (ncCurContainerName == ncContainerName);
    }

    /// <summary>
    /// Unlike the list constructor, values pass through SetField, so Guids, wrappers and pointers
    /// are converted.
    /// </summary>
    public NamedContainerWrapper(string ncName, params KeyValuePair<string, object>[] fieldList)
    {
        NContainer = (IRvnNamedContainer)new RVNTLLib.RvnNamedContainerClass();
        NContainer.Initialize(ncName, "", 0);
        foreach (var fieldValue in fieldList)
        {
            SetField(fieldValue.Key, fieldValue.Value);
        }
        _ncContainerName = ncName;
    }

    public void SetField(string fieldName, object val)
    {
        if (val is Guid)
        {
            // Format "B" gives the 38-character braced, hyphenated form, which is then uppercased.
            val = ((Guid)val).ToString("B").ToUpper();
        }
        else if (val is NamedContainerWrapper)
        {
            // Wrappers are unwrapped so the container stores the underlying COM object, not the
            // .NET wrapper.
            val = ((NamedContainerWrapper)val).NContainer;
        }
        else if (val is RvnArrayWrapper)
        {
            val = ((RvnArrayWrapper)val).RvnArray;
        }
        else if (val is IntPtr) //размер IntPtr определяется во время выполнения программы (4/8 байт).
        {
            // The boxed IntPtr measures 4 in a 32-bit process and 8 in a 64-bit one, so it is
            // stored as Int32 or Int64. GetFieldAsPointer reverses this.
            var sizeOf = Marshal.SizeOf(val);
            if (sizeOf == 4)
            {
                val = ((IntPtr)val).ToInt32();
            }
            else if (sizeOf == 8)
            {
                val = ((IntPtr)val).ToInt64();
            }
        }

        NContainer.Add(fieldName, val);
    }
    public object GetFieldAsObj(string fieldName)
    {
        object val = NContainer.Get(fieldName);
        if (val == null)
            throw new ApplicationException("Не удалось получить данное поле у NC");
        return val;
    }

    /// <summary>
    /// Returns false when Get yields null or throws ArgumentException. Any other exception
    /// propagates.
    /// </summary>
    public bool IsFieldExist(string fieldName)
    {
        try
        {
            var val = NContainer.Get(fieldName);
            return (null != val);
        }
        catch(ArgumentException)
        {
            return false;
        }
    }

    public IntPtr GetFieldAsPointer(string fieldName)
    {
        var val = GetFieldAsObj(fieldName);
        // Unboxing must match the stored type exactly, so a size of 4 reads the value as int and a
        // size of 8 reads it as long.
        var sizeOf = Marshal.SizeOf(val); //размер IntPtr определяется во время выполнения программы (4/8 байт).
        if (sizeOf == 4) 
            return new IntPtr((int)val);

        if (sizeOf == 8) 
            return new IntPtr((long)val);

        throw new ApplicationException("Непонятный размер типа, в который был упакован указатель (" + sizeOf + ").");
    }

    public uint GetFieldAsUInt(string fieldName)
    {
        var val = GetFieldAsObj(fieldName);
        // Convert accepts any convertible numeric value or numeric string. A negative or too-large
        // value throws OverflowException.
        return Convert.ToUInt32(val);
    }
    
    public long GetFieldAsLong(string fieldName)
    {
        return Convert.ToInt64(GetFieldAsObj(fieldName));
    }

    public int GetFieldAsInt(string fieldName)
    {
        // This is a direct unbox, which succeeds only for a boxed Int32, whereas GetFieldAsLong
        // converts.
        return (int)GetFieldAsObj(fieldName);
    }

    public Byte GetFieldAsByte(string fieldName)
    {
        // In an unchecked context the cast keeps the low byte, so a stored 300 becomes 44.
        return (Byte)GetFieldAsUInt(fieldName);
    }

    public string GetFieldAsString(string fieldName)
    {
        return (string)GetFieldAsObj(fieldName);
    }

    public bool IsObject(string ncName)
    {
        return (NContainer.GetContainerName() == ncName);
    }

    public T GetField<T>(string propertyName)
    {
        var val = NContainer.Get(propertyName);

        if (val == null)
        {
            throw new ApplicationException("Не удалось получить данное поле у NC");
        }

        // приводим результат к типу T:

        if (typeof(T) == typeof(RvnArrayWrapper))
        {
            // явное преобразование и т.п. не работает, делаем копипаст конструктора.
            return (T)(object)new RvnArrayWrapper(val);
        }

        // Convert.ChangeType needs an IConvertible value. For example, a stored Int32 5 with T as
        // long yields 5L.
        return (T)Convert.ChangeType(val, typeof(T));
    }
    
    public object this[string key]
    {
        get
        {
            // Unlike GetFieldAsObj, this returns a missing field as null instead of throwing. The
            // setter goes through SetField.
            return NContainer.Get(key);
        }
        set
        {
            SetField(key, value);
        }
    }

    public override string ToString()
    {
        // The name is read live from the container, so a container named X gives "X
        // NamedContainer".
        var nctype = NContainer.GetContainerName();
        return nctype + " NamedContainer";
    }
}
