/*
 * Each test checks one rule of the Commons.Foundation collections and comparers with a short
 * example. The rules are duplicate values per key, flat indexes in sort order, a null key,
 * priority queues that depend on one another, set operations by key, and value lists split on
 * separators.
 */
using System.Collections.Generic;
using System.Linq;
using Commons.Foundation;
using Xunit;

public class CollectionsTests
{
    [Fact]
    public void MultiValueDictionaryKeepsDuplicatesAndDropsAnEmptiedKey()
    {
        var d = new MultiValueDictionary<string, int>();
        d.AddItem("a", 1);
        d.AddItem("a", 1);
        d.AddItem("b", 2);
        Assert.Equal(new[] { 1, 1 }, d.GetValue("a"));
        Assert.Equal("b", d.GetFirstKeyContaining(2));
        // Removing b's last value drops the key b. GetValue on a missing key gives an empty
        // sequence instead of throwing.
        d.RemoveItem("b", 2);
        Assert.False(d.ContainsKey("b"));
        Assert.Empty(d.GetValue("b"));
    }

    [Theory]
    [InlineData(false, "c", 2)]
    [InlineData(true, "a", 2)]
    [InlineData(true, "c", 0)]
    public void MultiValueSortedListGivesFlatIndexInSortOrder(bool descending, string value, int index)
    {
        // Key 1 holds a and b, and key 2 holds c. Ascending, the flat order is a, b, c, so c is at
        // 2. Descending, it is c, b, a, with values inside a key reversed too, so a is at 2 and c
        // at 0.
        var list = new MultiValueSortedList<int, string>(descending);
        list.AddItem(2, "c");
        list.AddItem(1, "a");
        list.AddItem(1, "b");
        Assert.Equal(index, list.IndexOfKeyValue(value == "c" ? 2 : 1, value));
    }

    [Fact]
    public void ESortedListHoldsTheNullKeyFirst()
    {
        var list = new ESortedList<string, int> { { "b", 2 }, { null, 1 } };
        Assert.Equal(new string[] { null, "b" }, list.Keys);
        Assert.Equal(1, list[null]);
        Assert.True(list.Remove(null));
        Assert.False(list.ContainsKey(null));
    }

    [Fact]
    public void PriorityQueueServesParentsFirstAndDisablesDependentsWithTheirParent()
    {
        var queue = new PriorityQueue<string>();
        queue.AddQueue("retry", "main");
        queue.AddQueue("main");
        queue.AddQueue("other");
        queue.AddItem("other", "o1");
        queue.AddItem("retry", "r1");
        queue.AddItem("main", "m1");
        queue.AddItem("main", "m2");
        queue.MoveToFirst("main", "m2");
        Assert.Equal("m2", queue.GetNextItem());

        // Disabling main also holds back retry, which depends on it, so nothing is left after o1.
        // Once main is enabled again, main's m1 comes before retry's r1.
        queue.DisableQueue("main", "offline");
        Assert.Equal("o1", queue.GetNextItem());
        Assert.Null(queue.GetNextItem());
        queue.EnableQueue("main", "offline");
        Assert.Equal("m1", queue.GetNextItem());
        Assert.Equal("r1", queue.GetNextItem());
        Assert.False(queue.ItemsRemained("retry"));
    }

    [Fact]
    public void ComparersCompareByDelegateAndKey()
    {
        var names = new List<string> { "ccc", "a", "bb" };
        names.Sort(new Commons.Foundation.Comparer<string>((x, y) => x.Length - y.Length));
        Assert.Equal(new[] { "a", "bb", "ccc" }, names);
        // Intersect and Except compare through the key selector, so "bb" matches "BB" once both
        // are lowercased.
        Assert.Equal(new[] { "bb" }, names.Intersect(new[] { "BB" }, s => s.ToLower()));
        Assert.Equal(new[] { "a", "ccc" }, names.Except(new[] { "BB" }, s => s.ToLower()));
    }

    [Fact]
    public void KeyValuesDictionarySplitsValuesOnCommaAndSemicolon()
    {
        var d = new KeyValuesDictionary { ["k"] = "a,b;c" };
        Assert.Equal(new[] { "a", "b", "c" }, d.GetValues("k"));
        Assert.Empty(d.GetValues("missing"));
        Assert.Null(d["missing"]);
    }
}
