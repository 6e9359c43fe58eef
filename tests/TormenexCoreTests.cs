/*
 * Tests two containers from TORMENEX.Core: a tree collection of layer nodes, and a recent-used
 * list. The tree tests build a small hierarchy from the Node stub, then check the insertion order,
 * the parent links, the flattened listing and the change events after each add, move and remove.
 * The recent-list tests check that a repeated value keeps only its latest position, that the
 * oldest entry falls out past capacity, and what Remove returns.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TORMENEX.Core.DisplayObject;
using TORMENEX.Core.Interface;
using TORMENEX.Core.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tree collection behind the layer tree and the recent-used list behind recent files.
    /// </summary>
    public class TormenexCoreTests
    {
        /// <summary>A layer-tree node as the tree collection sees it.</summary>
        private class Node : ITreeViewItemContext
        {
            /// <summary>
            /// Only Name, Children, Parent and the PropertyChanged event are used by these tests;
            /// the other members only satisfy the interface.
            /// </summary>
            public Node(string name) { Name = name; }
            public int layerId { get; set; }
            public int Hierarchy { get; set; }
            public string Name { get; set; }
            public DrawingPath ThumbnailPath { get; set; }
            public string ThumbnailImage { get; set; }
            public ITreeViewItemContext Parent { get; set; }
            public ObservableCollectionEx<ITreeViewItemContext> Children { get; set; } = new ObservableCollectionEx<ITreeViewItemContext>();
            public bool IsExpanded { get; set; }
            public bool IsEditing { get; set; }
            public bool IsSelected { get; set; }
            public Action<ITreeViewItemContext, ITreeViewItemContext> DropAction { get; set; }
            public ObservableCollection<IContextMenuItemContext> ContextMenuItemCollection { get; set; }
            public InsertionPosition InsertionPosition { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// A clone copies only the name, so it has no parent and no children.
            /// </summary>
            public ITreeViewItemContext Clone() => new Node(Name);
            /// <summary>
            /// Equality is by reference, so two nodes with the same name are still different items
            /// to the tree.
            /// </summary>
            public bool Equals(ITreeViewItemContext other) => ReferenceEquals(this, other);
            public bool ShouldShowInsertionGuide(IInsertableItemContext orgContext) => true;
            public bool CanDrop(IInsertableItemContext orgContext) => true;
            /// <summary>
            /// Raising PropertyChanged here is what lets the third tree test see a change to a
            /// nested node through TreeChanged.
            /// </summary>
            public void Rename(string name) { Name = name; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
        }

        /// <summary>
        /// Joining the names in enumeration order lets a single string check both the membership
        /// and the order.
        /// </summary>
        private static string Names(IEnumerable<ITreeViewItemContext> items) => string.Join(",", items.Select(i => i.Name));

        [Fact]
        public void TreeInsertsMovesAndRemovesInOrder()
        {
            var tree = new TreeCollection<Node>();
            Node a = new("a"), b = new("b"), c = new("c"), child = new("child");
            tree.AddChild(a);
            tree.AddChild(b);
            tree.AddChild(c, ItemInsertionPoint.Top);
            // Top puts c ahead of the nodes added earlier, while the default appends.
            Assert.Equal("c,a,b", Names(tree));

            tree.AddChild(child, a);
            Assert.Same(a, child.Parent);
            // GetAllItemList walks the tree depth-first, listing a child right after its parent,
            // while enumerating the tree itself gives only the top level.
            Assert.Equal("c,a,child,b", Names(tree.GetAllItemList()));

            tree.Move(c, b, ItemInsertionPosition.After);
            Assert.Equal("a,b,c", Names(tree));
            // Moving b before a nested node makes b a sibling of that node, under the same parent
            // a.
            tree.Move(b, child, ItemInsertionPosition.Before);
            Assert.Equal("b,child", Names(a.Children));
            Assert.Same(a, b.Parent);

            tree.Remove(child);
            Assert.Equal("a,b,c", Names(tree.GetAllItemList()));
            // Only a and c are named, but the tree ends up empty because b sits under a.
            tree.Remove(new List<Node> { a, c });
            Assert.Empty(tree);
        }

        [Fact]
        public void TreeRefusesMovingAnItemIntoItsOwnDescendant()
        {
            var tree = new TreeCollection<Node>();
            Node a = new("a"), child = new("child");
            tree.AddChild(a);
            tree.AddChild(child, a);
            // The target is a's own child, so the move is refused and the tree is left as it was.
            tree.Move(a, child, ItemInsertionPosition.After);
            Assert.Equal("a", Names(tree));
            Assert.Same(a, child.Parent);
        }

        [Fact]
        public void TreeReportsChangesOfNestedItems()
        {
            var tree = new TreeCollection<Node>();
            Node a = new("a"), child = new("child");
            tree.AddChild(a);
            tree.AddChild(child, a);
            int changes = 0;
            tree.TreeChanged += () => changes++;
            child.Rename("renamed");
            // The rename happens on a nested node, yet it still raises TreeChanged once.
            Assert.Equal(1, changes);
            tree.Remove(child);
            Assert.Equal(2, changes);
            // After removal, the tree no longer hears the node's PropertyChanged, so the count
            // stays at 2.
            child.Rename("unhooked");
            Assert.Equal(2, changes);
        }

        [Fact]
        public void DisplayObjectIsFoundByItsModelValue()
        {
            var items = new ObservableCollection<PropertyDisplayObject<int>>(new[] { 1, 2 }.Select(v => new PropertyDisplayObject<int>(n => n.ToString(), v)));
            Assert.Same(items[1], items.GetDisplayObject(2));
            // A value with no matching display object gives null rather than an exception.
            Assert.Null(items.GetDisplayObject(3));
        }

        [Fact]
        public void RecentListKeepsLatestOccurrenceWithinCapacity()
        {
            var recent = new RecentUsedContainer<string>(2);
            recent.Add("a");
            recent.Add("b");
            recent.Add("a");
            // Adding "a" again moves it to the newest end instead of keeping a second copy.
            Assert.Equal(new[] { "b", "a" }, recent);
            recent.Add("c");
            // With capacity 2, adding "c" drops the oldest entry, "b".
            Assert.Equal(new[] { "a", "c" }, recent);
            Assert.Equal(2, recent.Count);
            Assert.DoesNotContain("b", recent);
        }

        [Fact]
        public void RecentListRemoveDropsARepeatedEntryOnce()
        {
            var recent = new RecentUsedContainer<string>(new[] { "a", "b", "a" });
            // The list is seeded with "a" twice, yet a single Remove("a") leaves no "a" behind.
            Assert.True(recent.Remove("a"));
            Assert.Equal(new[] { "b" }, recent);
            Assert.False(recent.Remove("x"));
        }
    }
}
