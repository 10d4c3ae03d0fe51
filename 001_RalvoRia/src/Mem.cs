/*
 * Models a loaded heap dump for display. MemBlock holds one block's placement, type and optional
 * allocation details, and MemHeap holds one heap's counters and block ranges. The static
 * collections hold everything loaded and are shared by the views. A block is built with its core
 * fields and gets the rest through SetExtraInfo; until then its strings are empty and its
 * callstack is null. Several MemBlock properties read the static lists by the block's heapInd and
 * threadId, so those lists must be filled before blocks are shown. Reset empties every shared
 * collection at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Telerik.Windows.Controls;
using EDLClassLib;

namespace RalvoRia
{
    public class Mem
    {
        /// <summary>
        /// Implements INotifyPropertyChanged only for IsSelected; every other value is read-only
        /// and set by the constructor or SetExtraInfo.
        /// </summary>
        public class MemBlock : INotifyPropertyChanged
        {
			public enum MemType { Free, Alloc, Reloc, Cached };
			public enum MemAlign { Align16, Align32, Align64, Align128, Align1024, Align2048, Align4096, Align8192 };
			public enum MemEngine { no, yes };

			// Notifies viewmodel that a property has changed
			public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(String info)
            {
                if( PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// Strings start empty rather than null until SetExtraInfo replaces them; callstack
            /// stays null and the other extra fields keep their defaults (zero, Align16, no).
            /// </summary>
            public MemBlock( int id, int heapInd, int address, int size, MemType blockType)
			{
				this.id			= id;
				this.heapInd	= heapInd;
				this.address	= address; 
				this.size		= size;
				this.blockType	= blockType;

				file = String.Empty;
				text = String.Empty;
				classText = String.Empty;
				isSelected = false;
			}

            /// <summary>
            /// Overwrites every extra field in one call and raises no PropertyChanged event; only
            /// IsSelected notifies bound views.
            /// </summary>
            public void SetExtraInfo(int flags,
				MemAlign align,
				int used,
				int time,
				int handle,
				int owner,
				int threadId,
				MemEngine engine,
				String file,
				int line,
				String text,
				String classText,
				String[] callstack)
			{
				this.flags		= flags;
				this.align		= align;
				this.used		= used;
				this.time		= time;
				this.handle		= handle;
				this.owner		= owner;
				this.threadId	= threadId;
				this.engine		= engine;
				this.file		= file;
				this.line		= line;
				this.text		= text;
				this.classText	= classText;
				this.callstack	= callstack;
			}

			public int Id { get { return id; } }
			public int			HeapInd			{ get { return heapInd; } }			
			public int			Address			{ get { return address; } }
			public int			Size			{ get { return size; } }			
            public MemType      BlockType       { get { return blockType; } }            
            public int          Flags           { get { return flags; } }            
            public MemAlign     Align           { get { return align; } }            
            public int          Used            { get { return used; } }            
            public int          Time            { get { return time; } }            
            public int          Handle          { get { return handle; } }            
            public int          Owner           { get { return owner; } }            
            public int          ThreadId        { get { return threadId; } }            
            public MemEngine    Engine          { get { return engine; } }            
            public int          Line            { get { return line; } }            
            public string       File            { get { return file; } }            
            public string       Text            { get { return text; } }            
            public string       ClassText       { get { return classText; } }            
            public string[]     Callstack       { get { return callstack; } }

			/// <summary>
			/// ThreadName uses threadId as a list position in memThreadNames, while ThreadRow uses
			/// it as a key in memThreadMap. HeapId uses heapInd as a position in memHeaps, so these
			/// properties need the static collections loaded to match the block.
			/// </summary>
			public string ThreadName { get { return Mem.memThreadNames[threadId]; } }
			public int HeapId { get { return Mem.memHeaps[heapInd].HeapId; } }
			/// <summary>
			/// Packs time into the high 32 bits and handle into the low 32, so for non-negative
			/// times sorting by TimeIndex orders by time, then by handle. For example, time 3 and
			/// handle 5 give 3 &lt;&lt; 32 | 5 = 12884901893. Casting handle to uint keeps a
			/// negative handle from sign-extending into the time bits.
			/// </summary>
			public ulong TimeIndex { get { return (ulong)time << 32 | (uint)handle; } }
			public int ThreadRow { get { return Mem.memThreadMap[threadId]; } }
			/// <summary>
			/// Lower-case hex padded to eight digits, e.g. 4096 gives 0x00001000.
			/// </summary>
			public string DG_Address { get { return "0x" + address.ToString("x8"); } }
			public string DG_BlockType { get { return blockType.ToString(); } }
			public string DG_Align { get { return align.ToString(); } }
            public string DG_Engine { get { return engine.ToString(); } }

			public SolidColorBrush BlockColour0 { get { return BlockColour(0); } }
			public SolidColorBrush BlockColour1 { get { return BlockColour(1); } }
			/// <summary>
			/// Each MemType owns two adjacent entries, chosen by the type's value times two plus
			/// the low bit of alternationCount. For example, Reloc (2) with alternationCount 3
			/// gives index 5, DeepSkyBlue. The table follows MemType's order, so adding a type
			/// needs two more brushes. New brushes are created on every call.
			/// </summary>
			public SolidColorBrush BlockColour(int alternationCount)
			{
				int basecol = (int)blockType * 2;
				SolidColorBrush[] brushes = new SolidColorBrush[] { 
					new SolidColorBrush(Colors.Green),
					new SolidColorBrush(Colors.LimeGreen),
					new SolidColorBrush(Colors.Red),																						
					new SolidColorBrush(Colors.Maroon), 					
					new SolidColorBrush(Colors.Blue), 
					new SolidColorBrush(Colors.DeepSkyBlue), 
					new SolidColorBrush(Colors.Purple),
					new SolidColorBrush(Colors.Plum)
				};

				return brushes[basecol + (alternationCount & 1)];
			}

			/// <summary>
			/// Builds a new read-only RadTreeListView with sorting and filtering off on every read,
			/// listing eight property/value rows; the Heap Id and Thread rows go through the static
			/// lookups.
			/// </summary>
			public RadTreeListView BlockToolTip
			{
				get
				{
					RadTreeListView treeView = new RadTreeListView();
					treeView.CanUserSortColumns = false;
					treeView.IsFilteringAllowed = false;
					treeView.RowIndicatorVisibility = System.Windows.Visibility.Collapsed;
					treeView.IsReadOnly = true;

					List<ToolTipInfoNode> items = new List<ToolTipInfoNode>();
					items.Add(new ToolTipInfoNode("Id", id.ToString()));
					items.Add(new ToolTipInfoNode("Heap Id", HeapId.ToString()));
					items.Add(new ToolTipInfoNode("Address", String.Format("0x{0:x8}", address)));
					items.Add(new ToolTipInfoNode("Size", size.ToString()));
					items.Add(new ToolTipInfoNode("Thread", ThreadName));
					items.Add(new ToolTipInfoNode("File / Line", String.Format("{0} ({1})", file, line)));
					items.Add(new ToolTipInfoNode("Text", text));
					items.Add(new ToolTipInfoNode("Class", classText));

					treeView.ItemsSource = items;
					treeView.CurrentItem = null;

					return treeView;
				}
			}

			private class ToolTipInfoNode
			{
				public ToolTipInfoNode(string property, string val) { Property = property; Value = val; }
				public string Property { get; set; }
				public string Value { get; set; }
			}

			// Members -----------------------------------------------------------------------------

            private int id;
			private int heapInd;
			private int address;		
			private int size;		
            private MemType blockType;         
            private int flags;        
            private MemAlign align;        
            private int used;        
            private int time;        
            private int handle;        
            private int owner;        
            private int threadId;        
            private MemEngine engine;        
            private int line;        
            private string file;        
            private string text;        
            private string classText;        
            private string[] callstack;
			private bool isSelected;
			/// <summary>
			/// Raises PropertyChanged only when the value actually changes, so setting the same
			/// value twice does not notify bound views again.
			/// </summary>
			public bool IsSelected
			{
				get { return isSelected; }
				set
				{
					if (value != isSelected)
					{
						isSelected = value;
						NotifyPropertyChanged("IsSelected");
					}
				}
			}
		}

		/// <summary>
		/// Holds one heap's counters exactly as passed to the constructor. BlockStart and BlockEnd
		/// are zero-filled arrays of numHeapBlocks entries; the properties return the arrays
		/// themselves, so callers fill them in place, and their Length is shown as the block count.
		/// </summary>
		public class MemHeap
		{
			public MemHeap(int heapInd, int heapId, int size, int free, int largest, int numAlloc, int numFree, int totalNumAlloc, int totalNumFree, int blockHdrSize, int numHeapBlocks)
			{
				this.heapInd = heapInd;
				this.heapId = heapId;
				this.size = size;
				this.free = free;
				this.largest = largest;
				this.numAlloc = numAlloc;
				this.numFree = numFree;
				this.totalNumAlloc = totalNumAlloc;
				this.totalNumFree = totalNumFree;
				this.blockHdrSize = blockHdrSize;

				blockStart = new int[numHeapBlocks];		
				blockEnd = new int[numHeapBlocks];		
			}

			public int HeapInd { get { return heapInd; } }
			public int HeapId { get { return heapId; } }
			public int Size { get { return size; } }
			public int Free { get { return free; } }
			public int Largest { get { return largest; } }
			public int NumAlloc { get { return numAlloc; } }
			public int NumFree { get { return numFree; } }
			public int TotalNumAlloc { get { return totalNumAlloc; } }
			public int TotalNumFree { get { return totalNumFree; } }
			public int BlockHdrSize { get { return blockHdrSize; } }
			public int[] BlockStart { get { return blockStart; } }
			public int[] BlockEnd { get { return blockEnd; } }

			private int heapInd;
			private int heapId;		
			private int size;	
			private	int free;	
			private int largest;
			private	int numAlloc;	
			private int numFree;	
			private int totalNumAlloc;	
			private	int totalNumFree;	
			private	int blockHdrSize;
			private	int[] blockStart;	
			private	int[] blockEnd;
		}

		/// <summary>
		/// Indexed by each block's heapInd.
		/// </summary>
		public static List<MemHeap> memHeaps = new List<MemHeap>(5);
		public static AddRangeObservableCollection<MemBlock> memBlocks = new AddRangeObservableCollection<MemBlock>();
		/// <summary>
		/// Stored as alternating label and value strings; UserHeapInfoView reads them in pairs.
		/// </summary>
		public static List<string> memInfoText = new List<string>(32);
		/// <summary>
		/// memThreadNames is indexed by thread id, and memThreadMap maps a thread id to a row
		/// number; MemBlock.ThreadName and ThreadRow read them.
		/// </summary>
		public static List<string> memThreadNames = new List<string>(32);
		public static SortedDictionary<int, int> memThreadMap = new SortedDictionary<int,int>();

		/// <summary>
		/// Empties all five shared collections; existing blocks' lookup properties then have no
		/// data until new heaps and thread tables are loaded.
		/// </summary>
		public static void Reset()
		{
			memHeaps.Clear();
			memBlocks.Clear();
			memInfoText.Clear();
			memThreadNames.Clear();
			memThreadMap.Clear();
		}
	}

}
