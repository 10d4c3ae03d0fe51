using System.Collections.Generic;
using System.Collections.Specialized;
using RalvoRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The blocks of a small dump, made as MainWindow's parser makes them from these lines:
    ///   thread,0,Main            thread,1,Render
    ///   block,4096,,64,,Alloc,,64,,Align16,,0,,0,,7,,1,,1204,,no,,a.cpp,,0,,Textures|Big,,c,,main|load
    ///   block,4160,,32,,Alloc,,32,,Align16,,0,,0,,7,,2,,88,,no,,b.cpp,,0,,Textures,,c,,main|draw
    ///   block,4192,,16,,Free
    /// </summary>
    public class RalvoRiaTests
    {
        private static List<Mem.MemBlock> Dump()
        {
            Mem.Reset();
            Mem.memThreadNames.Add("Main");
            Mem.memThreadNames.Add("Render");
            Mem.memThreadMap.Add(1204, 0);
            Mem.memThreadMap.Add(88, 0);
            Mem.MemBlock a = new Mem.MemBlock(0, 0, 4096, 64, Mem.MemBlock.MemType.Alloc);
            a.SetExtraInfo(64, Mem.MemBlock.MemAlign.Align16, 0, 7, 1, 0, 1204, Mem.MemBlock.MemEngine.no, "a.cpp", 12, "Textures|Big", "c", new[] { "main", "load" });
            Mem.MemBlock b = new Mem.MemBlock(1, 0, 4160, 32, Mem.MemBlock.MemType.Alloc);
            b.SetExtraInfo(32, Mem.MemBlock.MemAlign.Align16, 0, 7, 2, 0, 88, Mem.MemBlock.MemEngine.no, "b.cpp", 3, "Textures", "c", new[] { "main", "draw" });
            Mem.MemBlock free = new Mem.MemBlock(2, 0, 4192, 16, Mem.MemBlock.MemType.Free);
            List<Mem.MemBlock> blocks = new List<Mem.MemBlock> { a, b, free };

            // As the load does: events held back while the blocks go in, then one reset.
            int resets = 0;
            NotifyCollectionChangedEventHandler count = (s, e) => resets++;
            Mem.memBlocks.CollectionChanged += count;
            Mem.memBlocks.SuppressOnCollectionChanged = true;
            blocks.ForEach(Mem.memBlocks.Add);
            Mem.memBlocks.SuppressOnCollectionChanged = false;
            Mem.memBlocks.CollectionChanged -= count;
            Assert.Equal(1, resets);

            // Thread ids get dense rows in key order.
            List<int> keys = new List<int>(Mem.memThreadMap.Keys);
            for (int i = 0; i < keys.Count; i++) Mem.memThreadMap[keys[i]] = i;
            return blocks;
        }

        [Fact]
        public void BlocksDeriveTheirTimelineKeysAndTexts()
        {
            List<Mem.MemBlock> blocks = Dump();
            Assert.Equal(3, Mem.memBlocks.Count);
            Assert.Equal((7UL << 32) | 1UL, blocks[0].TimeIndex);
            Assert.Equal(1, blocks[0].ThreadRow);
            Assert.Equal(0, blocks[1].ThreadRow);
            Assert.Equal("0x00001000", blocks[0].DG_Address);
            Assert.Equal("Alloc", blocks[0].DG_BlockType);
            Assert.Equal("Align16", blocks[0].DG_Align);
            Assert.Equal("Free", blocks[2].DG_BlockType);
            Assert.Throws<KeyNotFoundException>(() => blocks[2].ThreadRow);
        }

        [Fact]
        public void TreePathsMergeAndTotalUpwards()
        {
            List<Mem.MemBlock> blocks = Dump();
            TreeBuilder builder = new TreeBuilder();
            foreach (Mem.MemBlock mb in blocks.GetRange(0, 2))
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
            Dump();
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
