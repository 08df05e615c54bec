/*
 * Each test builds a derived list from an EList, then changes the sources and checks that the
 * derived list already shows the result, in content and order, without being rebuilt. Item raises
 * PropertyChanged from each setter, and the helper List wraps literal ints in an EList. The set
 * operators are also reached through C# operators: + for union, & for intersection and - for
 * except.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Commons.Reactive;
using Xunit;

namespace Commons.Reactive.Tests
{
    /// <summary>
    /// Every setter raises PropertyChanged with the property's name. ToString joins name and value,
    /// as in a1, which is how the tests compare items.
    /// </summary>
    public class Item : INotifyPropertyChanged
    {
        private int v;
        private string name;
        public event PropertyChangedEventHandler PropertyChanged;

        public Item(string name, int v) { this.name = name; this.v = v; }

        public int V { get { return v; } set { v = value; Raise("V"); } }
        public string Name { get { return name; } set { name = value; Raise("Name"); } }

        private void Raise(string property)
        {
            // With no subscribers the event is null, and the setters still work.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public override string ToString() { return name + v; }
    }

    /// <summary>
    /// One test per operator: the target follows adds and removes in its sources.
    /// </summary>
    public class OperatorTests
    {
        private static EList<int> List(params int[] items)
        {
            return new List<int>(items).ToEList();
        }

        [Fact]
        public void ToEList_copies_the_sequence_and_with_sync_writes_adds_and_removes_back()
        {
            var source = new List<int> { 1, 2 };
            // With sync true, Add and RemoveAt on the EList are replayed on source. After adding 3
            // and removing index 0, source is 2, 3.
            var list = source.ToEList(true);
            Assert.Equal(new[] { 1, 2 }, list);

            list.Add(3);
            list.RemoveAt(0);

            Assert.Equal(new[] { 2, 3 }, source);
        }

        [Fact]
        public void Where_follows_adds_and_removes()
        {
            var source = List(1, 2, 3, 4);
            var even = source.Where(x => x % 2 == 0);

            source.Add(6);
            source.Add(7);
            source.Remove(2);

            // Of 1, 2, 3, 4 plus 6 and 7, with 2 removed, the even values left are 4 and 6.
            Assert.Equal(new[] { 4, 6 }, even);
        }

        [Fact]
        public void OfType_of_an_untyped_EList_ignores_removing_an_item_of_another_type()
        {
            var source = new List<object> { 1, "a", 2 }.ToEList();
            // The cast selects the untyped EList overload. Removing "a" must not disturb ints,
            // which never held it.
            var ints = ((EList)source).OfType<int>();

            source.Remove("a");

            Assert.Equal(new[] { 1, 2 }, ints);
        }

        [Fact]
        public void Select_follows_adds_and_removes()
        {
            var source = List(1, 2);
            var tens = source.Select(x => x * 10);

            source.Insert(1, 5);
            source.Remove(1);

            // Inserting 5 at index 1 puts 50 between 10 and 20. Removing 1 then drops 10, leaving
            // 50, 20 in source order.
            Assert.Equal(new[] { 50, 20 }, tens);
        }

        [Fact]
        public void GroupBy_adds_groups_and_drops_a_group_when_its_last_item_leaves()
        {
            var a1 = new Item("a", 1);
            var b1 = new Item("b", 1);
            var source = new List<Item> { a1, b1 }.ToEList();
            var groups = source.GroupBy(i => i.Name);

            var a2 = new Item("a", 2);
            source.Add(a2);
            source.Add(new Item("c", 1));
            source.Remove(b1);

            // a2 joins group a, c gets a new group, and group b disappears when b1, its only item,
            // leaves. The remaining groups keep their creation order.
            Assert.Equal(new[] { "a", "c" }, groups.Select(g => g.Key));
            Assert.Equal(new[] { a1, a2 }, groups[0]);
        }

        [Fact]
        public void OrderBy_and_OrderByDescending_keep_the_target_sorted_on_add_and_remove()
        {
            var source = List(3, 1, 2);
            var asc = source.OrderBy(x => x);
            var desc = source.OrderByDescending(x => x);

            source.Add(5);
            source.Add(4);
            source.Remove(2);

            // New items land at their sorted position and 2 is dropped from both targets straight
            // away.
            Assert.Equal(new[] { 1, 3, 4, 5 }, asc);
            Assert.Equal(new[] { 5, 4, 3, 1 }, desc);
        }

        [Fact]
        public void OrderBy_removes_an_item_under_its_remembered_key_when_key_changes_are_not_followed()
        {
            var b = new Item("b", 2);
            var source = new List<Item> { new Item("a", 1), b, new Item("c", 3) }.ToEList();
            var sorted = source.OrderBy(i => i.V + 0);

            b.V = 5;
            source.Remove(b);
            source.Add(new Item("d", 2));

            // After V changes to 5, the target still removes b, and d with key 2 lands between a1
            // and c3.
            Assert.Equal(new[] { "a1", "d2", "c3" }, sorted.Select(i => i.ToString()));
        }

        [Fact]
        public void Union_holds_each_item_of_its_sources_once()
        {
            var a = List(1, 2);
            var b = List(2, 3);
            var union = a + b;

            b.Add(4);
            a.Add(3);
            a.Remove(1);

            // a (1,2) and b (2,3) give 1, 2, 3. Adding 4 to b, adding an already present 3 to a,
            // and removing 1 from a leaves 2, 3, 4, each once.
            Assert.Equal(new[] { 2, 3, 4 }, union);
        }

        [Fact]
        public void Intersect_holds_items_in_both_lists()
        {
            var a = List(1, 2, 3);
            var b = List(2, 3, 4);
            var both = a & b;

            a.Add(4);
            b.Remove(2);

            // a becomes 1, 2, 3, 4 and b becomes 3, 4, so both lists hold only 3 and 4.
            Assert.Equal(new[] { 3, 4 }, both);
        }

        [Fact]
        public void Intersect_keeps_an_item_while_another_intersect_list_still_holds_it()
        {
            var a = List(1, 2);
            var b = List(1, 2);
            var both = (IntersectedList<int>)(a & b);
            // A third list holding 2 is added. After b drops 2, the result below still contains
            // it.
            both.AddIntersect(List(2));

            b.Remove(2);

            Assert.Equal(new[] { 1, 2 }, both);
        }

        [Fact]
        public void Except_drops_excluded_items_and_restores_them_in_place()
        {
            var a = List(1, 2, 3);
            var b = List(2);
            var rest = a - b;
            // - keeps a's items that b lacks.
            Assert.Equal(new[] { 1, 3 }, rest);

            b.Add(3);
            b.Remove(2);
            a.Add(4);

            // Adding 3 to b drops 3. Removing 2 from b brings 2 back at its old place after 1.
            // Adding 4 to a appends it.
            Assert.Equal(new[] { 1, 2, 4 }, rest);
        }

        [Fact]
        public void Concat_keeps_repeated_items_and_source_order()
        {
            var a = List(1, 2);
            // The single value is appended after the source items and stays last as the source
            // changes.
            var all = a.Concat(1);

            a.Add(3);
            a.Remove(1);

            Assert.Equal(new[] { 2, 3, 1 }, all);
        }

        [Fact]
        public void Take_and_Skip_follow_the_source_window()
        {
            var source = List(1, 2, 3, 4);
            var first = source.Take(2);
            var rest = source.Skip(2);

            source.Insert(1, 9);
            source.RemoveAt(0);
            source.Add(5);

            // The source ends as 9, 2, 3, 4, 5: Take(2) shows 9, 2 and Skip(2) shows the rest.
            Assert.Equal(new[] { 9, 2 }, first);
            Assert.Equal(new[] { 3, 4, 5 }, rest);
        }

        [Fact]
        public void SetList_sources_can_be_inserted_and_removed()
        {
            var a = List(1);
            var b = List(2);
            var union = new UnionList<int>();
            union.AddSource(b);
            // InsertSource at 0 puts a's items ahead of b's. After RemoveSource the union no
            // longer follows a, so adding 3 has no effect.
            union.InsertSource(0, a);
            Assert.Equal(new[] { 1, 2 }, union);

            union.RemoveSource(a);
            a.Add(3);

            Assert.Equal(new[] { 2 }, union);
        }
    }
}
