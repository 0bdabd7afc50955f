/*
 * Checks snapshot capture and restore on sample types. Outer covers strings, enums, vectors,
 * types, nested objects, lists, arrays, dictionaries and queues, plus a field skipped by attribute
 * and a field of an ignored type. Node covers shared and cyclic references and a private
 * base-class field. The static constructor sets the ignore list before Init and registers Outer.
 * Restore builds an empty Outer through its registered constructor and reads the buffer from
 * offset 0.
 */
using System;
using System.Collections.Generic;
using FendaRel;
using Xunit;

public enum Mood { Calm, Angry }

public class Inner : ISnapshotData
{
    public int hp;
    public string tag;
}

public class Outer : ISnapshotData
{
    public string name;
    public Mood mood;
    public LSVector pos;
    public Type kind;
    public Inner inner;
    public List<int> list;
    public long[] array;
    public Dictionary<string, Inner> dict;
    public Queue<string> queue;
    /// <summary>
    /// Left out by the attribute, so it restores as 0 though captured as 99.
    /// </summary>
    [IgnoreSnapshot] public int skipped;
    /// <summary>
    /// Random is on the ignore list, so this field restores as null.
    /// </summary>
    public Random ignoredType;

    public static Outer Sample()
    {
        return new Outer
        {
            name = "héro", mood = Mood.Angry, pos = new LSVector(1, -2, 3), kind = typeof(Inner),
            inner = new Inner { hp = 7, tag = "in" }, list = new List<int> { 4, 5 }, array = new long[] { 9, 10 },
            dict = new Dictionary<string, Inner> { { "k", new Inner { hp = 8 } } },
            queue = new Queue<string>(new[] { "a", "b" }), skipped = 99, ignoredType = new Random(),
        };
    }
}

public class BaseNode : ISnapshotData
{
    private int secret;
    public int Secret { get { return secret; } set { secret = value; } }
}

public class Node : BaseNode
{
    public Node parent;
    public Node child;
    public Node other;
    public object any;
}

public class SnapshotTests
{
    static Outer Restore(byte[] buffer)
    {
        Outer copy = (Outer)SnapshotManager.GetConstructor(typeof(Outer))();
        int offset = 0;
        copy.RestoreSnapshot(buffer, ref offset);
        return copy;
    }

    static SnapshotTests()
    {
        SnapshotManager.SetIgnoreTypeList(new List<Type> { typeof(Random) });
        SnapshotManager.Init();
        SnapshotManager.RegisterType<Outer>();
    }

    [Fact]
    public void CaptureAndRestoreRebuildsTheObject()
    {
        byte[] buffer = SnapshotUtils.CaptureToBuffer(Outer.Sample());
        Outer copy = Restore(buffer);

        Assert.Equal("héro", copy.name);
        Assert.Equal(Mood.Angry, copy.mood);
        Assert.Equal(new LSVector(1, -2, 3), copy.pos);
        Assert.Equal(typeof(Inner), copy.kind);
        Assert.Equal(7, copy.inner.hp);
        Assert.Equal("in", copy.inner.tag);
        Assert.Equal(new List<int> { 4, 5 }, copy.list);
        Assert.Equal(new long[] { 9, 10 }, copy.array);
        Assert.Equal(8, copy.dict["k"].hp);
        Assert.Equal(new[] { "a", "b" }, copy.queue.ToArray());
        Assert.Equal(0, copy.skipped);
        Assert.Null(copy.ignoredType);

        // A buffer returned for a type comes back from the next rent of that type and length.
        SnapshotManager.ReturnBuffer(typeof(Outer), buffer);
        Assert.Same(buffer, SnapshotManager.RentBuffer(typeof(Outer), buffer.Length));
        Assert.Equal(typeof(Inner), SnapshotManager.GetRealType("Inner"));
    }

    [Fact]
    public void SecondCaptureOfTheSameObjectKeepsNestedObjects()
    {
        Outer src = Outer.Sample();
        // After a first capture of the same object, a changed nested field must show in the
        // second, and untouched nested objects must still restore.
        SnapshotUtils.CaptureToBuffer(src);
        src.inner.hp = 12;

        Outer copy = Restore(SnapshotUtils.CaptureToBuffer(src));

        Assert.Equal(12, copy.inner.hp);
        Assert.Equal(8, copy.dict["k"].hp);
    }

    [Fact]
    public void SharedAndCyclicReferencesRestoreAsTheSameObjects()
    {
        Node root = new Node { any = new object(), Secret = 5 };
        root.child = new Node { parent = root };
        root.other = root.child;

        // The target already has a chain of children, and restoring makes it match the source,
        // leaving child.child null.
        Node copy = new Node { child = new Node { child = new Node() } };
        int offset = 0;
        copy.RestoreSnapshot(SnapshotUtils.CaptureToBuffer(root), ref offset);

        // The private field behind Secret in the base class is restored too.
        Assert.Equal(5, copy.Secret);
        // other and child were one node in the source and stay one node, and the child's parent
        // link comes back as the copy itself.
        Assert.Same(copy.child, copy.other);
        Assert.Same(copy, copy.child.parent);
        Assert.Null(copy.child.child);
    }
}
