/*
 * Tests NamedContainerWrapper and RvnArrayWrapper over RVNTLLib objects. One test packs a Guid, a
 * nested container, an array, a pointer and a uint into one container and reads each back through
 * the typed getters. Another checks how the constructors and IsObject test a container's name. The
 * last covers array indexing, inserts past the end, and a wrapper built over something that is not
 * an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class WrapperTests
{
    [Fact]
    public void NamedContainerStoresGuidsAsBracedTextAndNativeObjects()
    {
        var id = Guid.NewGuid();
        var inner = new NamedContainerWrapper("InfoComputer", new KeyValuePair<string, object>("ID", id));
        var array = new RvnArrayWrapper();
        array.Add(id);
        var nc = new NamedContainerWrapper("NCInfoSource", new KeyValuePair<string, object>("guidSource", id),
            new KeyValuePair<string, object>("ncCompOwner", inner), new KeyValuePair<string, object>("Items", array),
            new KeyValuePair<string, object>("ptr", new IntPtr(7)), new KeyValuePair<string, object>("dw", 300u));

        // A Guid field is stored as upper-case braced text.
        Assert.Equal(id.ToString("B").ToUpper(), nc["guidSource"]);
        // A nested wrapper is stored as its own NContainer object.
        Assert.Same(inner.NContainer, nc["ncCompOwner"]);
        // A Guid added to the array comes back as lower-case braced text, unlike the container
        // field above.
        Assert.Equal("{" + id + "}", nc.GetField<RvnArrayWrapper>("Items").Single());
        Assert.Equal(new IntPtr(7), nc.GetFieldAsPointer("ptr"));
        // 300 read as a byte keeps only the low byte: 300 - 256 = 44. Reading it as a long widens
        // it, while reading it as an int throws.
        Assert.Equal((byte)44, nc.GetFieldAsByte("dw"));
        Assert.Equal(300L, nc.GetFieldAsLong("dw"));
        Assert.Throws<InvalidCastException>(() => nc.GetFieldAsInt("dw"));
        Assert.True(nc.IsFieldExist("dw"));
        Assert.False(nc.IsFieldExist("missing"));
        Assert.Null(nc["missing"]);
        // The indexer gives null for a missing field, but GetFieldAsObj throws.
        Assert.Throws<ApplicationException>(() => nc.GetFieldAsObj("missing"));
        Assert.Equal("NCInfoSource NamedContainer", nc.ToString());
    }

    [Fact]
    public void NamedContainerIsCheckedForItsName()
    {
        // The name array creates those fields on the new container.
        var nc = new NamedContainerWrapper("NCResultDescription", new[] { "hrResult" });
        Assert.True(nc.IsFieldExist("hrResult"));
        Assert.True(NamedContainerWrapper.IsObject(nc.NContainer, "NCResultDescription"));
        Assert.False(NamedContainerWrapper.IsObject(nc.NContainer, "NCResultComputers"));
        Assert.Equal("NCResultDescription", new NamedContainerWrapper((object)nc.NContainer).NCContainerName);
        // Wrapping a container under another name throws ArgumentException, and so does asking
        // IsObject about an object that is not a container.
        Assert.Throws<ArgumentException>(() => new NamedContainerWrapper(nc.NContainer, "NCResultComputers"));
        Assert.Throws<ArgumentException>(() => NamedContainerWrapper.IsObject("text", "NCResultDescription"));
        Assert.Throws<ArgumentNullException>(() => new NamedContainerWrapper(null, "NCResultDescription"));
        Assert.Throws<ApplicationException>(() => new NamedContainerWrapper((object)"text"));
    }

    [Fact]
    public void ArrayInsertsOnlyInsideAndToleratesAMissingArray()
    {
        var array = new RvnArrayWrapper();
        array.Add("a");
        array.Add("c");
        array[1] = "b";
        // Index 3 equals the size here, so the insert is dropped, and GetAt past the end gives
        // null.
        array.InsertAt(3, "dropped");
        Assert.Equal(new object[] { "a", "b", "c" }, array.ToArray());
        Assert.Null(array.GetAt(5));

        // A wrapper over a non-array ignores Add, reports size 0 and null items, and enumerates
        // nothing.
        var missing = new RvnArrayWrapper("not an array");
        missing.Add("x");
        Assert.Equal(0, missing.GetSize());
        Assert.Null(missing[0]);
        Assert.Empty(missing);
        // After both assignments, the wrapper still reports the three items of the first array.
        missing.RvnArray = array.RvnArray;
        missing.RvnArray = new RVNTLLib.RvnArrayClass();
        Assert.Equal(3, missing.GetSize());
    }
}
