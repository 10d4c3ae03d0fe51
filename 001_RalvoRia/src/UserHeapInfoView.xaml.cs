/*
 * Shows one heap's details as a two-level tree: the dump's info pairs, the heap's counters, and
 * its block start and end addresses. SetHeapInd picks the heap by its position in Mem.memHeaps.
 * Repopulate appends nodes from the shared Mem collections to the bound list without clearing it,
 * so Reset must run first to avoid duplicate rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using EDLClassLib;

namespace RalvoRia
{
    /// <summary>
    /// Interaction logic for UserHeapInfoView.xaml
    /// </summary>
    public partial class UserHeapInfoView : UserControl
    {
		public UserHeapInfoView()
		{
			InitializeComponent();
			radTreeView0.ItemsSource = infoItemsCollection;
		}

		public void SetHeapInd(int heapInd)
		{
			this.heapInd = heapInd;
		}

		public void Reset()
		{
			infoItemsCollection.Clear();
			radTreeView0.SelectedItems.Clear();
			radTreeView0.FilterDescriptors.Clear();
			radTreeView0.GroupDescriptors.Clear();
			radTreeView0.SortDescriptors.Clear();
		}

		public void Repopulate()
		{
            if (MyUtils.IsInDesignMode)
            {
                return;
            }

            // heapInd starts at -1, so nothing is shown until SetHeapInd gives a position inside
            // memHeaps; an index past the end, e.g. 5 with five heaps, also returns with no rows.
            if (heapInd < 0 || heapInd >= Mem.memHeaps.Count)
			{
				return;
			}

			Mem.MemHeap heap = Mem.memHeaps[heapInd];

			infoItemsCollection.Add(new HeapInfoNode("Dump file info", string.Empty));
			// Child rows go under the node just added, taken back as the last item. Entries at
			// even indexes are labels and the following entry is the value, so four strings give
			// two rows.
			ObservableCollection<HeapInfoNode> dumpItems = infoItemsCollection[infoItemsCollection.Count - 1].Items;
			for (int i = 0; i < Mem.memInfoText.Count; i += 2)
			{
				dumpItems.Add(new HeapInfoNode(Mem.memInfoText[i], Mem.memInfoText[i+1]));
			}
			infoItemsCollection.Add(new HeapInfoNode("Id", heap.HeapId.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("Size", heap.Size.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("Free", heap.Free.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("Largest", heap.Largest.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("NumAlloc", heap.NumAlloc.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("NumFree", heap.NumFree.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("TotalNumAlloc", heap.TotalNumAlloc.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("TotalNumFree", heap.TotalNumFree.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("BlockHdrSize", heap.BlockHdrSize.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("NumBlocks", heap.BlockStart.Length.ToString()));
			infoItemsCollection.Add(new HeapInfoNode("BlockStarts", string.Empty));
			ObservableCollection<HeapInfoNode> blockStartItems = infoItemsCollection[infoItemsCollection.Count - 1].Items;
			for (int i = 0; i < heap.BlockStart.Length; i++)
			{
				// Upper-case hex padded to eight digits, e.g. 43981 shows as 0x0000ABCD; starts
				// and ends are listed in separate groups under the same block numbers.
				blockStartItems.Add(new HeapInfoNode(string.Format("Block {0}", i), string.Format("0x{0:X8}", heap.BlockStart[i])));
			}
			infoItemsCollection.Add(new HeapInfoNode("BlockEnds", string.Empty));
			ObservableCollection<HeapInfoNode> blockEndItems = infoItemsCollection[infoItemsCollection.Count - 1].Items;
			for (int i = 0; i < heap.BlockEnd.Length; i++)
			{
				blockEndItems.Add(new HeapInfoNode(string.Format("Block {0}", i), string.Format("0x{0:X8}", heap.BlockEnd[i])));
			}
		}

		private class HeapInfoNode
		{
			public HeapInfoNode(string property, string val) { Property = property; Value = val; }
			public string Property { get; set; }
			public string Value { get; set; }
			public ObservableCollection<HeapInfoNode> Items { get; } = new ObservableCollection<HeapInfoNode>();
		}

		int heapInd = -1;
		private ObservableCollection<HeapInfoNode> infoItemsCollection = new ObservableCollection<HeapInfoNode>();
	}
}
