/*
 * Covers how reactive lists react to property changes on their items, to range insertion, to
 * two-way links between lists, and to pulling changes with Update. Tests change Item properties or
 * source lists and then read the derived list, checking order as well as content.
 */
using System.Collections.Generic;
using System.Linq;
using Commons.Reactive;
using Xunit;

namespace Commons.Reactive.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Where_keeps_source_order_and_refilters_when_an_item_changes()
        {
            var a = new Item("a", 1);
            var b = new Item("b", 2);
            var c = new Item("c", 3);
            var source = new List<Item> { a, b, c }.ToEList();
            // The filter runs again for an item when its V changes. A returning item goes back at
            // its source position, so b5 lands between d4 and c3.
            var positive = source.Where(i => i.V > 0);

            source.Insert(1, new Item("d", 4));
            Assert.Equal("a1 d4 b2 c3", string.Join(" ", positive));

            b.V = -1;
            Assert.Equal("a1 d4 c3", string.Join(" ", positive));
            b.V = 5;
            Assert.Equal("a1 d4 b5 c3", string.Join(" ", positive));
        }

        [Fact]
        public void InsertRange_places_later_items_after_their_predecessors()
        {
            var target = new List<int> { 1, 2 }.ToEList();
            var inserted = new List<int> { 7, 8 }.ToEList();
            // The inserted list stays linked at index 1. Its later adds go next to their
            // neighbours within that range, so 6 precedes 7 and 9 follows 8, all ahead of 2.
            target.InsertRange(1, inserted);

            inserted.Add(9);
            inserted.Insert(0, 6);

            Assert.Equal(new[] { 1, 6, 7, 8, 9, 2 }, target);
        }

        [Fact]
        public void OrderBy_resorts_when_the_key_property_changes_only()
        {
            var a = new Item("a", 1);
            var b = new Item("b", 2);
            // b2, a1 sorts to a, b. Setting a.V to 3 moves a after b. Changing Name, which the key
            // does not read, leaves the order alone.
            var sorted = new List<Item> { b, a }.ToEList().OrderBy(i => i.V);

            a.V = 3;
            Assert.Equal(new[] { b, a }, sorted);

            b.Name = "z";
            Assert.Equal(new[] { b, a }, sorted);
        }

        [Fact]
        public void GroupBy_moves_an_item_on_key_change_keeps_empty_groups_and_follows_renamed_keys()
        {
            var a = new Item("a", 1);
            var source = new List<Item> { a }.ToEList();
            var groups = source.GroupBy(i => i.Name);
            // Group e exists before any item has that key and stays while empty.
            groups.AddEmptyGroup("e");

            // Renaming a moves it to a new group b. Group a held only a, so it goes, and b follows
            // e.
            a.Name = "b";
            Assert.Equal(new[] { "e", "b" }, groups.Select(g => g.Key));
            Assert.Equal(new[] { a }, groups[1]);

            // The renamed group now takes items with key f, so adding f makes no third group.
            groups[0].Key = "f";
            var f = new Item("f", 2);
            source.Add(f);
            Assert.Equal(2, groups.Count);
            Assert.Equal(new[] { f }, groups[0]);
        }

        [Fact]
        public void Bidirectional_Where_copies_each_way_once_without_looping()
        {
            var source = new EList<int>();
            var target = new EList<int>();
            // The true argument also links target back to source. Each add crosses once, so 1 and
            // 2 appear once in both lists.
            source.WhereTo(target, x => x > 0, true);

            source.Add(1);
            target.Add(2);

            Assert.Equal(new[] { 1, 2 }, source);
            Assert.Equal(new[] { 1, 2 }, target);
        }

        [Fact]
        public void Update_pulls_source_changes_without_echoing_them_back()
        {
            var source = new List<int> { 1, 2 };
            var list = source.ToEList(true);

            source.Add(3);
            source.Remove(1);
            // Update reads the changed source into the list without replaying the changes onto
            // source, so source stays 2, 3.
            list.Update();

            Assert.Equal(new[] { 2, 3 }, list);
            Assert.Equal(new[] { 2, 3 }, source);
        }

        [Fact]
        public void Skip_window_shifts_when_the_source_changes_before_it_and_loses_its_last_item()
        {
            var source = new List<int> { 1, 2, 3, 4 }.ToEList();
            var rest = source.Skip(2);

            // Inserting 0 ahead makes the source 0, 1, 2, 3, 4, so skipping two now shows 2, 3, 4.
            source.Insert(0, 0);
            Assert.Equal(new[] { 2, 3, 4 }, rest);

            source.RemoveAt(source.Count - 1);
            Assert.Equal(new[] { 2, 3 }, rest);

            // After removing 4 and then 0, the source is 1, 2, 3 and skipping two leaves 3.
            source.RemoveAt(0);
            Assert.Equal(new[] { 3 }, rest);
        }

        [Fact]
        public void EList_inserts_by_comparison_and_moves_items()
        {
            var list = new EList<int> { 1, 3, 5 };
            // The comparison places 4 in sorted position, between 3 and 5.
            list.Insert(4, (x, y) => x.CompareTo(y));
            Assert.Equal(new[] { 1, 3, 4, 5 }, list);

            // MoveDown(1) swaps indexes 1 and 2 and returns the new index 2. MoveUp(0) leaves the
            // first item in place and returns 0.
            Assert.Equal(2, list.MoveDown(1));
            Assert.Equal(0, list.MoveUp(0));
            Assert.Equal(new[] { 1, 4, 3, 5 }, list);
        }
    }
}
