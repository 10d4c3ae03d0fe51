using System.Collections.Generic;
using RalvoRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The trees' TreeBuilder, on blocks that hold what it reads: id, address, size and, in Text,
    /// the tree path.
    /// </summary>
    public class RalvoRiaTests
    {
        private static List<Mem.MemBlock> Blocks()
        {
            Mem.MemBlock a = new Mem.MemBlock(0, 0, 4096, 64, Mem.MemBlock.MemType.Alloc);
            a.SetExtraInfo(64, Mem.MemBlock.MemAlign.Align16, 0, 7, 1, 0, 0, Mem.MemBlock.MemEngine.no, "a.cpp", 12, "Textures|Big", "c", new[] { "main", "load" });
            Mem.MemBlock b = new Mem.MemBlock(1, 0, 4160, 32, Mem.MemBlock.MemType.Alloc);
            b.SetExtraInfo(32, Mem.MemBlock.MemAlign.Align16, 0, 7, 2, 0, 0, Mem.MemBlock.MemEngine.no, "b.cpp", 3, "Textures", "c", new[] { "main", "draw" });
            return new List<Mem.MemBlock> { a, b };
        }

        [Fact]
        public void TreePathsMergeAndTotalUpwards()
        {
            List<Mem.MemBlock> blocks = Blocks();
            TreeBuilder builder = new TreeBuilder();
            foreach (Mem.MemBlock mb in blocks)
            {
                Assert.DoesNotContain("|", TreeBuilder.LeafText(mb));
                builder.AddNode(string.Concat(mb.Text, '|', TreeBuilder.LeafText(mb)).Split('|'), mb);
            }
            EDLClassLib.AddRangeObservableCollection<TreeBuilder.TreeViewNode> roots = new EDLClassLib.AddRangeObservableCollection<TreeBuilder.TreeViewNode>();
            builder.PopulateTreeViewItemsCollection(roots);

            TreeBuilder.TreeViewNode textures = Assert.Single(roots);
            Assert.Equal("Textures", textures.Name);
            Assert.Equal(96, textures.Size);
            Assert.Equal(2, textures.Allocs);
            TreeBuilder.TreeViewNode bigNode = textures.Items.Find(n => n.Name == "Big");
            Assert.Same(blocks[0], Assert.Single(bigNode.Items).Block);
            Assert.Equal(64, bigNode.Size);
            Assert.Same(blocks[0], TreeBuilder.FindBlockNodes(roots, new List<Mem.MemBlock> { blocks[0] })[0].Block);
            Assert.Equal(2, TreeBuilder.FindBlockNodes(roots, blocks).Count);
        }

        [Fact]
        public void TreeSortsBySizeAllocsOrName()
        {
            TreeBuilder builder = new TreeBuilder();
            Mem.MemBlock big = new Mem.MemBlock(0, 0, 0, 100, Mem.MemBlock.MemType.Alloc);
            Mem.MemBlock small = new Mem.MemBlock(1, 0, 0, 10, Mem.MemBlock.MemType.Alloc);
            builder.AddNode(new[] { "b", "x" }, big);
            builder.AddNode(new[] { "a", "y" }, small);
            builder.AddNode(new[] { "a", "z" }, small);
            builder.AddNode(new[] { "c", "w" }, small);

            List<string> Order(TreeBuilder.TreeSortOrder order)
            {
                builder.Sort(order);
                EDLClassLib.AddRangeObservableCollection<TreeBuilder.TreeViewNode> roots = new EDLClassLib.AddRangeObservableCollection<TreeBuilder.TreeViewNode>();
                builder.PopulateTreeViewItemsCollection(roots);
                List<string> names = new List<string>();
                foreach (TreeBuilder.TreeViewNode n in roots) names.Add(n.Name);
                return names;
            }

            Assert.Equal(new[] { "b", "a", "c" }, Order(TreeBuilder.TreeSortOrder.Size));
            Assert.Equal("a", Order(TreeBuilder.TreeSortOrder.Allocs)[0]);
            Assert.Equal(new[] { "a", "b", "c" }, Order(TreeBuilder.TreeSortOrder.Name));
        }
    }
}
