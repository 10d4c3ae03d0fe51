using System;
using System.Collections.Generic;
using EDLClassLib;

namespace RalvoRia
{
    /// <summary>
    /// Builds the "Files" and "Call Stacks" trees: each block is added under a path of names, the
    /// paths are merged, and every node totals the size and count of the blocks under it.
    /// </summary>
    public class TreeBuilder
    {
        public enum TreeSortOrder { Size, Allocs, Name };

        /// <summary>
        /// One node of a tree: a path segment, with the block of a leaf.
        /// </summary>
        public class TreeViewNode
        {
            private List<TreeViewNode> items = new List<TreeViewNode>();

            public TreeViewNode(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
            public Mem.MemBlock Block { get; set; }
            /// <summary>
            /// Bytes of the blocks under this node.
            /// </summary>
            public int Size { get; set; }
            /// <summary>
            /// Number of blocks under this node.
            /// </summary>
            public int Allocs { get; set; }
            public List<TreeViewNode> Items { get { return items; } }
        }

        private List<TreeViewNode> roots = new List<TreeViewNode>();

        /// <summary>
        /// The name of a block's own leaf; it never holds '|', the path separator.
        /// </summary>
        public static string LeafText(Mem.MemBlock mb)
        {
            return String.Format("#{0} 0x{1:x8} ({2} bytes)", mb.Id, mb.Address, mb.Size);
        }

        /// <summary>
        /// Adds mb under path, reusing the nodes a path already made; the last node holds mb.
        /// </summary>
        public void AddNode(string[] path, Mem.MemBlock mb)
        {
            List<TreeViewNode> level = roots;
            TreeViewNode node = null;
            foreach (string name in path)
            {
                node = level.Find(n => n.Name == name);
                if (node == null)
                {
                    node = new TreeViewNode(name);
                    level.Add(node);
                }
                node.Size += mb.Size;
                node.Allocs++;
                level = node.Items;
            }
            if (node != null)
            {
                node.Block = mb;
            }
        }

        /// <summary>
        /// Orders every level: biggest size or count first, or names alphabetically.
        /// </summary>
        public void Sort(TreeSortOrder order)
        {
            Comparison<TreeViewNode> comparison;
            switch (order)
            {
                case TreeSortOrder.Allocs:
                    comparison = (a, b) => b.Allocs.CompareTo(a.Allocs);
                    break;
                case TreeSortOrder.Name:
                    comparison = (a, b) => String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
                    break;
                default:
                    comparison = (a, b) => b.Size.CompareTo(a.Size);
                    break;
            }
            Stack<List<TreeViewNode>> levels = new Stack<List<TreeViewNode>>();
            levels.Push(roots);
            while (levels.Count > 0)
            {
                List<TreeViewNode> level = levels.Pop();
                level.Sort(comparison);
                foreach (TreeViewNode node in level)
                {
                    levels.Push(node.Items);
                }
            }
        }

        /// <summary>
        /// The nodes under roots (at any depth) that hold one of blocks.
        /// </summary>
        public static List<TreeViewNode> FindBlockNodes(IEnumerable<TreeViewNode> roots, List<Mem.MemBlock> blocks)
        {
            HashSet<Mem.MemBlock> wanted = new HashSet<Mem.MemBlock>(blocks);
            List<TreeViewNode> found = new List<TreeViewNode>();
            Stack<TreeViewNode> stack = new Stack<TreeViewNode>(roots);
            while (stack.Count != 0)
            {
                TreeViewNode node = stack.Pop();
                foreach (TreeViewNode child in node.Items)
                {
                    stack.Push(child);
                }
                if (node.Block != null && wanted.Contains(node.Block))
                {
                    found.Add(node);
                }
            }
            return found;
        }

        /// <summary>
        /// Adds the top nodes to the tree's collection, with one change notice.
        /// </summary>
        public void PopulateTreeViewItemsCollection(AddRangeObservableCollection<TreeViewNode> items)
        {
            items.AddRange(roots);
        }
    }
}
