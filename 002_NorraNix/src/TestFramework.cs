using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Telerik.Windows.Controls;
using EDLClassLib;

namespace NorraNix
{
	public class TestFramework
	{																																																
		// Objects 

		public static TestCollection	tests					= new TestCollection();
		public static CommsLib			commsLib				= new CommsLib();
		public static ClipboardManager	clipboardManager		= new ClipboardManager();
		public static InstructionCategoryCollection instructionCategoryCollection = new InstructionCategoryCollection();
		private static List<Type>		instructionTypes		= new List<Type>();

		public static TestCollection Tests
		{
			get
			{
				return tests;
			}
		}

		// TreeView classification

		public static TreeItemTypeFlags Classify(object obj)
		{
			TreeItemTypeFlags			type = TreeItemTypeFlags.None;

			if(obj != null)
			{
				Type					t = obj.GetType();

				// Instructions are matched by their direct base type, so an instruction deriving
				// through an intermediate class classifies as None.
				if(t == typeof(InstructionCategory))
				{
					type = TreeItemTypeFlags.InstructionCategory;
				}
				else if(t.BaseType == typeof(Instruction))
				{
					type = TreeItemTypeFlags.Instruction;
				}
				else if(t == typeof(Test))
				{
					type = TreeItemTypeFlags.Test;
				}
				else if(t == typeof(TestThread))
				{
					type = TreeItemTypeFlags.TestThread;
				}
				else if(t == typeof(RadTreeView))
				{
					type = TreeItemTypeFlags.TreeView;
				}
			}

			return type;
		}

		// Persistence

		[Serializable()]
		public sealed class SaveData : IDisposable
		{
			private TestCollection		tests = new TestCollection();

			public SaveData()
			{
			}

			public void Dispose()
			{
				tests.Dispose();
			}

			public TestCollection Tests
			{
				get
				{
					return tests;
				}
				set
				{
					tests = value;
				}
			}
		}

		/// <summary>
		/// The returned object wraps the live static collection rather than a copy, so it is not
		/// disposed: that would dispose the live collection's UID database.
		/// </summary>
		public static SaveData GetSaveData()
		{
			SaveData		sd = new SaveData();
			sd.Tests = tests;

			return sd;
		}

		/// <summary>
		/// Reparents loaded threads, since the Parent links are XmlIgnore'd and arrive null;
		/// ParentTest would fail without this. Tests are appended to the existing collection, so
		/// callers reset it first if they want a replacement.
		/// </summary>
		public static void SetLoadData(SaveData sd)
		{
			foreach(Test t in sd.Tests.Children)
			{
				t.TestThreads.Parent = t;

				foreach(TestThread tt in t.TestThreads.Children)
				{
					tt.Parent = t.TestThreads;
				}

				tests.Children.Add(t);
			}

			tests.LogPath = sd.Tests.LogPath;
			tests.UIDProjectName = sd.Tests.UIDProjectName;
			tests.UIDDBServer = sd.Tests.UIDDBServer;
			tests.UIDDBName = sd.Tests.UIDDBName;

			// UIDs are reloaded from the database only when a server is configured. An empty
			// result only warns, and loading continues.
			if(!string.IsNullOrEmpty(tests.UIDDBServer))
			{
				if(!tests.UidDbase.Populate(tests.UIDDBServer, tests.UIDDBName))
				{
					MyUtils.WarningDialog("Failed to retrieve any UIDs from database");
				}
			}

			tests.TickSpeed = sd.Tests.TickSpeed;
			tests.RunsMax = sd.Tests.RunsMax;
		}

		// Test Instructions

		[Serializable()]
		[XmlInclude(typeof(Instruction_CPU_End))]
		[XmlInclude(typeof(Instruction_Message_Write))]
		[XmlInclude(typeof(Instruction_CPU_Debug))]
		[XmlInclude(typeof(Instruction_CPU_Move))]
		[XmlInclude(typeof(Instruction_Network_Initialise))]
		[XmlInclude(typeof(Instruction_Network_Reboot))]
		[XmlInclude(typeof(Instruction_Network_Shutdown))]
		[XmlInclude(typeof(Instruction_Session_Host))]
		[XmlInclude(typeof(Instruction_Session_SearchAndJoin))]
		[XmlInclude(typeof(Instruction_Session_Leave))]
		[XmlInclude(typeof(Instruction_Time_Delay))]
		[XmlInclude(typeof(Instruction_CPU_ConditionalCall))]
		[XmlInclude(typeof(Instruction_CPU_Add))]
		[XmlInclude(typeof(Instruction_CPU_Label))]
		[XmlInclude(typeof(Instruction_CPU_ConditionalGoto))]
		[XmlInclude(typeof(Instruction_CPU_OnErrorCall))]
		[XmlInclude(typeof(Instruction_CPU_Return))]
		[XmlInclude(typeof(Instruction_CPU_OnTimeoutCall))]
		[XmlInclude(typeof(Instruction_Message_Read))]
		public abstract class Instruction : INotifyPropertyChanged
		{
			[field:NonSerialized()]
			private int				isExecuting;

			public Instruction()
			{
			}

			public Instruction(string category, string name)
			{
				Category		= category;
				Name			= name;

				isExecuting		= 0;
				IsEditable		= true;

				// The template name is the innermost type name plus "_Template". For example,
				// Instruction_Message_Write becomes Instruction_Message_Write_Template. Splitting
				// on '+' strips the nesting prefix.
				string t		= this.GetType().ToString();			// "NorraNix.TestFramework+Instruction_Message_Write"
				string[] tarray	= t.Split(new char []{'.', '+'});
				DataTemplateName = tarray.Last() + "_Template";
			}

			[XmlIgnore()]
			public string			Category
			{
				get;
				set;
			}

			[XmlIgnore()]
			public string			Name
			{
				get;
				set;
			}

			[XmlIgnore()]
			public bool				IsEditable
			{
				get;
				set;
			}

			[XmlIgnore()]
			public int				IsExecuting
			{
				get
				{
					return isExecuting;
				}
				set
				{
					// Negative values are ignored. Change notification fires only on a
					// zero/non-zero transition, because the colour only depends on that.
					if(value >= 0)
					{
						bool		chgflg;

						if(value == 0)
						{
							chgflg = isExecuting != 0;	
						}
						else
						{
							chgflg = isExecuting == 0;
						}

						isExecuting = value;

						if(chgflg)
						{
							OnPropertyChanged("UIColour");
						}
					}
				}
			}

			[XmlIgnore()]
			public Brush			UIColour
			{
				get
				{
					Brush			brush;

					if(isExecuting == 0)
					{
						brush = new SolidColorBrush(Colors.Black);
					}
					else
					{
						brush = new SolidColorBrush(Colors.Yellow);
					}

					return brush;
				}
			}

			[XmlIgnore()]
			public string			DataTemplateName
			{
				get;
				set;
			}

			[field:NonSerialized()]
			public event PropertyChangedEventHandler PropertyChanged;

			private void OnPropertyChanged(string propertyName)
			{ 
				PropertyChangedEventHandler propertyChanged = PropertyChanged;

				if(propertyChanged != null) 
				{ 
					propertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
				} 
			}
		}

		private static Instruction NewInstructionObject(string name)
		{
			foreach(Type t in instructionTypes)
			{
				if(t.Name == name)
				{
					return System.Activator.CreateInstance(t) as Instruction;
				}
			}

			return null;
		}

		/// <summary>
		/// Every type in this namespace whose name starts with "Instruction_" becomes a palette
		/// entry. It must have a public parameterless constructor, or item is null and the next
		/// line throws. The resulting categories are sorted by category, then by name.
		/// </summary>
		public static void BuildInstructionList()
		{
			Type[]				allTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t => String.Equals(t.Namespace, "NorraNix", StringComparison.Ordinal)).ToArray();
			List<Instruction>	instructionList = new List<Instruction>();

			// Locate all adequately named Instructions

			foreach(Type t in allTypes)
			{
				if(t.Name.IndexOf("Instruction_") == 0)
				{
					instructionTypes.Add(t);

					Instruction item = NewInstructionObject(t.Name);
					item.IsEditable = false;
					instructionList.Add(item);
				}
			}

			// Sort Instructions in categories and name (for correct ordering in the view)

			var v1 = instructionList.OrderBy(item => item.Category).ThenBy(item => item.Name);

			InstructionCategory	category = null;

			foreach(Instruction instruction in v1)
			{
				// Grouping relies on the sort above: a new category starts whenever the category
				// name changes.
				if((category == null) || (instruction.Category != category.Name))
				{
					category = new InstructionCategory(instruction.Category);
					instructionCategoryCollection.Add(category);
				}

				category.Children.Add(instruction);
			}
		}

		[Serializable()]
		public class Instruction_Time_Delay : Instruction
		{
			public Instruction_Time_Delay() : base("Time", "Delay")
			{
				MinimumTime			= 2.0;
				RandomTime			= 0.0;
			}

			public double			MinimumTime
			{
				get;
				set;
			}

			public double			RandomTime
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_Network_Initialise : Instruction
		{
			public Instruction_Network_Initialise() : base("Network", "Initialise")
			{
				IP					= "192168238001";
				Platform			= "PC";
				Service				= "LAN";
			}

			public string			IP
			{
				get;
				set;
			}

			public string			Platform
			{
				get;
				set;
			}

			public string			Service
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_Network_Reboot : Instruction
		{
			public Instruction_Network_Reboot() : base("Network", "Reboot")
			{
				RebootDelay			= 0;
			}

			public string			ExePath
			{
				get;
				set;
			}

			public string			ExeParams
			{
				get;
				set;
			}

			public double			RebootDelay
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_Network_Shutdown : Instruction
		{
			public Instruction_Network_Shutdown() : base("Network", "Shutdown")
			{
			}
		}

		// Tests

		[Serializable()]
		public class Test
		{
			[field:NonSerialized()]
			private System.Windows.Controls.Control		uiControl;

			private TestThreadCollection	testThreads;

			public Test() : this(null)
			{
			}

			public Test(string name)
			{
				Name			= name;

				ResetNextTestThreadNameIndex();

				testThreads		= new TestThreadCollection(this);
				IsActive		= false;
			}

			public string		Name
			{
				get;
				set;
			}

			public int			NextTestThreadNameIndex
			{
				get;
				set;
			}

			public TestThreadCollection TestThreads
			{
				get
				{
					return testThreads;
				}

				set
				{
					testThreads		= value;
				}
			}

			public void ResetNextTestThreadNameIndex()
			{
				NextTestThreadNameIndex = 1;
			}

			public bool			IsActive
			{
				get;
				set;
			}

			#region UI Helpers

			[XmlIgnore()]
			public System.Windows.Controls.Control UIControl
			{
				get
				{
					if(uiControl == null)
					{
						uiControl = new User_ThreadContainer();
					}

					return uiControl;
				}
			}

			[XmlIgnore()]
			public string		UIControlName
			{
				get
				{
					return Name + " Threads";
				}
			}

			#endregion

			#region Test Threads

			public TestThread FindTestThread(string name)
			{
				foreach(TestThread t in testThreads.Children)
				{
					if(String.Compare(t.Name, name, true) == 0)
					{
						return t;
					}
				}

				return null;
			}

			public TestThread AddNew()
			{
				TestThread			newItem = new TestThread(NextTestThreadName(), testThreads);

				TestThreads.Children.Add(newItem);

				return newItem;
			}

			public void AddCopy(TestThread item)
			{
				TestThread			newItem = ObjectCopier.Clone(item);

				// A copy gets a fresh name only if its name collides; otherwise it keeps its name.
				if(ContainsName(newItem.Name) > 0)
				{
					newItem.Name = NextTestThreadName();
				}

				newItem.Parent	= testThreads;

				testThreads.Children.Add(newItem);
			}

			/// <summary>
			/// The index restarts at 1 only when the last thread goes, so names restart from
			/// Thread_0001.
			/// </summary>
			public void Delete(TestThread item)
			{
				testThreads.Children.Remove(item);

				if(testThreads.Children.Count == 0)
				{
					ResetNextTestThreadNameIndex();
				}
			}

			/// <summary>
			/// Returns true when the edited name is valid: a good label not shared with another
			/// thread. The count may be 1 because the edited item counts itself.
			/// </summary>
			public bool ValidateEdit(TestThread item)
			{
				if(Global.IsBadLabel(item.Name))
				{
					return false;
				}

				return ContainsName(item.Name) <= 1;
			}

			public int ContainsName(string name)
			{
				int				matchedNames = 0;

				foreach(TestThread t in testThreads.Children)
				{
					if(String.Compare(t.Name, name, true) == 0)
					{
						matchedNames++;
					}
				}

				return matchedNames;
			}

			/// <summary>
			/// The index only grows, skipping names already taken case-insensitively. For example,
			/// with Thread_0001 present and an index of 1, it yields Thread_0002.
			/// </summary>
			public string NextTestThreadName()
			{
				string			name;

				do
				{
					name		= "Thread_" + NextTestThreadNameIndex++.ToString("D4");
				}
				while(ContainsName(name) > 0);

				return name;
			}

			#endregion
		}

		[Serializable()]
		public sealed class TestCollection : IDisposable, INotifyPropertyChanged
		{
			private ObservableCollection<Test> children		= new ObservableCollection<Test>();
			
			private int			runNum;
			private PlayStates	playState;
			private string		logPath;
			private string		uidProjectName;
			private double		tickSpeed;
			private int			runsMax;

			[field:NonSerialized()]
			private UIDDatabase	uidDbase = new UIDDatabase();

			public TestCollection()
			{
				Reset();
			}

			public void Dispose()
			{
				uidDbase.Dispose();
			}

			public void Reset()
			{
				Children.Clear();

				ResetNextTestNameIndex();

				TickSpeed			= 0.5;
				RunsMax				= 1;

				PlayState			= PlayStates.Stopped;

				LogPath				= Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);

				UIDDBName			= null;
				UIDDBServer			= null;
				UIDProjectName		= null;

				// Only the UID contents are cleared; the database object is kept and reused.
				UidDbase.Uids.Clear();		// No need to delete the class instance
			}

			public int NextTestNameIndex
			{
				get;
				set;
			}

			public double TickSpeed
			{
				get
				{
					return tickSpeed;
				}
				set
				{
					if(tickSpeed != value)
					{
						tickSpeed = value;

						OnPropertyChanged("TickSpeed");
					}
				}
			}

			public int RunsMax
			{
				get
				{
					return runsMax;
				}
				set
				{
					if(runsMax != value)
					{
						runsMax = value;

						OnPropertyChanged("RunsMax");
					}
				}
			}

			public string LogPath
			{
				get
				{
					return logPath;
				}
				set
				{
					if(logPath != value)
					{
						logPath = value;

						OnPropertyChanged("LogPath");
					}
				}
			}

			public string UIDProjectName
			{
				get
				{
					return uidProjectName;
				}
				set
				{
					if(uidProjectName != value)
					{
						uidProjectName = value;

						OnPropertyChanged("UIDProjectName");
					}
				}
			}

			public string UIDDBServer
			{
				get;
				set;
			}

			public string UIDDBName
			{
				get;
				set;
			}

			[XmlIgnore()]
			public UIDDatabase	UidDbase
			{
				get
				{
					return uidDbase;
				}
			}

			public ObservableCollection<Test> Children
			{
				get
				{
					return children;
				}
			}

			[XmlIgnore()]
			public PlayStates	PlayState
			{
				get
				{
					return playState;
				}

				set
				{
					if(playState != value)
					{
						playState = value;

						OnPropertyChanged("PlayState");
					}
				}
			}

			public TestThread FindParent(Instruction child)
			{
				foreach(Test t in children)
				{
					foreach(TestThread tt in t.TestThreads.Children)
					{
						if(tt.Children.Contains(child))
						{
							return tt;
						}
					}
				}

				return null;
			}

			public Test FindTest(string name)
			{
				foreach(Test t in Children)
				{
					if(String.Compare(t.Name, name, true) == 0)
					{
						return t;
					}
				}

				return null;
			}

			public int ContainsName(string name)
			{
				int				matchedNames = 0;

				foreach(Test t in children)
				{
					if(String.Compare(t.Name, name, true) == 0)
					{
						matchedNames++;
					}
				}

				return matchedNames;
			}

			public string NextTestName()
			{
				string			name;

				do
				{
					name		= "Test_" + NextTestNameIndex++.ToString("D4");
				}
				while(ContainsName(name) > 0);

				return name;
			}

			public Test AddNew()
			{
				Test			newItem = new Test(NextTestName());

				children.Add(newItem);

				return newItem;
			}

			public void AddCopy(Test item)
			{
				Test			newItem = ObjectCopier.Clone(item);

				if(ContainsName(newItem.Name) > 0)
				{
					newItem.Name = NextTestName();
				}

				children.Add(newItem);
			}

			public void Delete(Test item)
			{
				item.TestThreads.Children.Clear();

				children.Remove(item);

				if(children.Count == 0)
				{
					ResetNextTestNameIndex();
				}
			}

			/// <summary>
			/// Removing first shifts later indices down by one, hence the decrement when the source
			/// sat before the target. "After" inserts one further, clamped to the end. For example,
			/// moving index 0 after index 2 of 4 removes to 3 items, gives a target of 1, and
			/// inserts at 2.
			/// </summary>
			public void MoveTest(OpData od)
			{
				if(od.DstType == TreeItemTypeFlags.Test)
				{
					var			dstNode = od.DstItem as Test;
					int			dstIndex = Children.IndexOf(dstNode);

					var			srcNode = od.SrcItem as Test;
					int			srcIndex = Children.IndexOf(srcNode);

					Children.Remove(srcNode);

					if(srcIndex < dstIndex)
					{
						dstIndex--;
					}

					dstIndex = (od.DropPos == DropPosition.After) ? Math.Min(dstIndex + 1, Children.Count) : dstIndex;

					Children.Insert(dstIndex, srcNode);
				}
			}

			public void MoveTestThread(OpData od)
			{
				if(od.DstType == TreeItemTypeFlags.Test)
				{
					if(od.DropPos == DropPosition.Inside)
					{
						Test	dstTest = od.DstItem as Test;

						TestThread	srcThread = od.SrcItem as TestThread;

						Test		srcTest = srcThread.ParentTest;

						if(srcTest != null)
						{
							srcTest.TestThreads.Children.Remove(srcThread);
						}

						srcThread.Parent = dstTest.TestThreads;
						srcThread.SetUniqueName();
						dstTest.TestThreads.Children.Add(srcThread);
					}
				}
				else if(od.DstType == TreeItemTypeFlags.TestThread)
				{
					TestThread	dstThread = od.DstItem as TestThread;
					Test		dstTest = dstThread.ParentTest;
					int			dstIndex = dstTest.TestThreads.Children.IndexOf(dstThread);

					TestThread	srcThread = od.SrcItem as TestThread;
					Test		srcTest = srcThread.ParentTest;

					if(srcTest != null)
					{
						int		srcIndex = srcTest.TestThreads.Children.IndexOf(srcThread);

						srcTest.TestThreads.Children.Remove(srcThread);

						// The index correction applies only within the same test, since removal
						// from another test's list leaves this one's indices unchanged.
						if((srcTest == dstTest) && (srcIndex < dstIndex))
						{
							dstIndex--;
						}
					}

					srcThread.Parent = dstTest.TestThreads;
					srcThread.SetUniqueName();

					dstIndex = (od.DropPos == DropPosition.After) ? Math.Min(dstIndex + 1, dstTest.TestThreads.Children.Count) : dstIndex;

					dstTest.TestThreads.Children.Insert(dstIndex, srcThread);
				}
			}

			public bool ValidateEdit(Test item)
			{
				if(Global.IsBadLabel(item.Name))
				{
					return false;
				}

				return ContainsName(item.Name) <= 1;
			}

			public bool IsRunnable()
			{
				bool			runnable = false;

				foreach(Test t in Children)
				{
					if(t.IsActive)
					{
						foreach(TestThread tt in t.TestThreads.Children)
						{
							// A single active test with one non-empty thread is enough to be
							// runnable.
							if(tt.Children.Count > 0)
							{
								runnable = true;
								break;
							}
						}
					}
				}

				return runnable;
			}

			/// <summary>
			/// runNum is the count of completed runs; this stores the 1-based number of the run now
			/// starting. Each run opens a new timestamped log file. Every thread of every active
			/// test gets its own comms channel, numbered in order.
			/// </summary>
			public void StartTests(int runNum)
			{
				this.runNum = ++runNum;

				Log.InitLogging(LogPath + "\\ENCT_Log_" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-ffff") + ".txt");

				Log.logger.Info("########## Test run {0} of {1} started ##########", this.runNum, runsMax);

				int				channel = 0;

				foreach(Test t in Children)
				{
					if(t.IsActive)
					{
						for(int i = 0; i < t.TestThreads.Children.Count; i++)
						{
							TestThread	tt = t.TestThreads.Children[i];
							tt.PreRun(channel++);
						}
					}
				}

				this.PlayState = PlayStates.Playing;
			}

			public void PauseTests()
			{
				PlayState = PlayStates.Paused;
			}

			public void ResumeTests()
			{
				PlayState = PlayStates.Playing;
			}

			public void StopTests()
			{
				PlayState = PlayStates.Stopped;

				foreach(Test t in Children)
				{
					foreach(TestThread tt in t.TestThreads.Children)
					{
						tt.PostRun(true);
					}
				}
			}

			public void EndTests()
			{
				StopTests();

				// RunsMax 0 means repeat forever; otherwise it restarts until runNum reaches
				// RunsMax.
				if((runsMax == 0) || (runNum < runsMax))
				{
					StartTests(runNum);
				}
			}

			private void ResetNextTestNameIndex()
			{
				NextTestNameIndex = 1;
			}

			public enum PlayStates
			{
				Stopped,
				Playing,
				Paused
			}

			[field:NonSerialized()]
			public event PropertyChangedEventHandler PropertyChanged;

			private void OnPropertyChanged(string propertyName)
			{ 
				PropertyChangedEventHandler propertyChanged = PropertyChanged;

				if(propertyChanged != null) 
				{ 
					propertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
				} 
			}
		}

		[Serializable()]
		public class Instruction_Session_Host : Instruction
		{
			public Instruction_Session_Host() : base("Session", "Host")
			{
			}

			public string GameID
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_Session_SearchAndJoin : Instruction
		{
			public Instruction_Session_SearchAndJoin() : base("Session", "Search and Join")
			{
			}

			public string		GameID
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_Session_Leave : Instruction
		{
			public Instruction_Session_Leave() : base("Session", "Leave")
			{
			}

			public string		GameID
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_CPU_Move : Instruction
		{
			public Instruction_CPU_Move() : base("CPU", "Move")
			{
			}

			public string		Source
			{
				get;
				set;
			}

			public string		Destination
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_CPU_Add : Instruction
		{
			public Instruction_CPU_Add() : base("CPU", "Add")
			{
			}

			public string		Source
			{
				get;
				set;
			}

			public string		Destination
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_CPU_Label : Instruction
		{
			public Instruction_CPU_Label() : base("CPU", "Destination Label")
			{
			}

			public string		Label
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_CPU_ConditionalGoto : Instruction
		{
			public Instruction_CPU_ConditionalGoto() : base("CPU", "Conditional Goto")
			{
				Condition		= "==";
			}

			public string		Op1
			{
				get;
				set;
			}

			public string		Condition
			{
				get;
				set;
			}

			public string		Op2
			{
				get;
				set;
			}

			public string		Label
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_CPU_ConditionalCall : Instruction
		{
			public Instruction_CPU_ConditionalCall() : base("CPU", "Conditional Call")
			{
				Condition		= "==";
			}

			public string		Op1
			{
				get;
				set;
			}

			public string		Condition
			{
				get;
				set;
			}

			public string		Op2
			{
				get;
				set;
			}

			public string		Label
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_CPU_Return : Instruction
		{
			public Instruction_CPU_Return() : base("CPU", "Return")
			{
			}
		}

		[Serializable()]
		public class Instruction_CPU_End : Instruction
		{
			public Instruction_CPU_End() : base("CPU", "End Program")
			{
			}
		}

		[Serializable()]
		public class Instruction_CPU_Debug : Instruction
		{
			public Instruction_CPU_Debug() : base("CPU", "Debug")
			{
			}
		}

		// OnErrorCall

		[Serializable()]
		public class Instruction_CPU_OnErrorCall : Instruction
		{
			public Instruction_CPU_OnErrorCall() : base("CPU", "Call On Error")
			{
			}

			public string		Label
			{
				get;
				set;
			}
		}

		// OnTimeoutCall

		[Serializable()]
		public class Instruction_CPU_OnTimeoutCall : Instruction
		{
			public Instruction_CPU_OnTimeoutCall() : base("CPU", "Call On Timeout")
			{
				Time			= 10.0;
			}

			public double		Time
			{
				get;
				set;
			}

			public string		Label
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class InstructionCollection : ObservableCollection<Instruction>
		{
			[XmlIgnore()]
			public Dictionary<string, int> Labels
			{
				get
				{
					return labels;
				}
			}

			private Dictionary<string, int>	labels = new Dictionary<string, int>();

			public InstructionCollection()
			{
			}
		}

		[Serializable()]
		public class ThreadProcessorException : Exception
		{
			public ThreadProcessorException()
			{
			}

			public ThreadProcessorException(string text)
			{
				Text			= text;
			}

			public string Text
			{
				get;
				set;
			}

			[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if(info == null) throw new ArgumentNullException("info");
	            
				info.AddValue("Text", Text);
				base.GetObjectData(info, context);
			}
		}

		public sealed class ThreadProcessor : IDisposable
		{
			public Dictionary<string, Variable> Variables
			{
				get
				{
					return variables;
				}
			}

			public bool RunFinished
			{
				get;
				set;
			}

			public bool CanRun
			{
				get;
				set;
			}

			Target_PC	target_PC;
			Target_Xbox360	target_Xbox360;
			Target_PS3	target_PS3;

			private Dictionary<string, Variable> variables = new Dictionary<string, Variable>();

			private TestThread parentTestThread;
			private Test parentTest;

			private int channel = 0, port = 0;
			private string ip = null;
			private string platform;

			private int rebootState = 0;

			private InstructionCollection code;
			private int pc;

			private InstructionCollection lastcode;
			private int lastpc;

			private VariableLab onErrorLab;
			private bool processingError;

			private VariableLab onTimeoutLab;
			private TimeSpan onTimeoutTime;
			private DateTime timeoutStartTime;

			private Stack<CallData> callStack = new Stack<CallData>();

			private Random randomGenerator;

			private bool waiting;
			private DateTime waitEndTime;

			private int runNum;

			public ThreadProcessor(TestThread parentTestThread)
			{
				this.parentTestThread = parentTestThread;

				this.parentTest = parentTestThread.ParentTest;

				RunFinished = true;
				CanRun = false;
				runNum = 1;
			}

			public void Dispose()
			{
				target_PS3.Dispose();
			}

			/// <summary>
			/// Resets all per-run state and builds the label table. It must run before Step, since
			/// Step with null code does nothing. Duplicate or unnamed labels are logged, but the
			/// run still starts; the first duplicate wins.
			/// </summary>
			public void PreRun(int channel, InstructionCollection code)
			{
				// The thread may have been moved to another test since this processor was made.
				this.parentTest = parentTestThread.ParentTest;

				Info(String.Format("##### Run {0} started #####", runNum++));

				ip = null;
				this.channel = channel;
				port = 1337;

				rebootState = 0;

				this.code = code;
				pc = 0;

				lastcode = null;
				lastpc = 0;

				foreach(Instruction instruction in this.code)
				{
					instruction.IsExecuting = 0;
				}

				randomGenerator = new Random(1);

				waiting = false;

				variables.Clear();
				callStack.Clear();

				onErrorLab = null;
				processingError = false;

				onTimeoutLab = null;

				this.code.Labels.Clear();

				for(int i = 0; i < this.code.Count; ++i)
				{
					Instruction t = this.code[i];

					if(t is Instruction_CPU_Label)
					{
						Instruction_CPU_Label label = t as Instruction_CPU_Label;

						if(label.Label != null)
						{
							if(!this.code.Labels.ContainsKey(label.Label))
							{
								// The label maps to i + 1 so jumps skip the Label instruction
								// itself.
								this.code.Labels[label.Label] = i + 1;
							}
							else
							{
								Error("Error: Duplicate label");
							}
						}
						else
						{
							Error("Error: Invalid label");
						}
					}
				}

				CanRun = true;
				RunFinished = false;

				target_PC = new Target_PC();
				target_Xbox360 = new Target_Xbox360();
				if(target_PS3 != null)
				{
					target_PS3.Dispose();
				}
				target_PS3 = new Target_PS3();
			}

			/// <summary>
			/// This is idempotent: the RunFinished guard makes repeated stop calls log and close
			/// the channel only once.
			/// </summary>
			public void PostRun(bool terminate)
			{
				if(!RunFinished)
				{
					CanRun = false;
					RunFinished = true;

					if(terminate)
					{
						Info(String.Format("Run terminated by user ({0})", lastpc));
					}
					else
					{
						Info(String.Format("Run ended ({0})", lastpc));
					}

					if(code != null)
					{
						foreach(Instruction instruction in code)
						{
							instruction.IsExecuting = 0;
						}
					}

					if(ip != null)
					{
						NorraNix.TestFramework.commsLib.CloseChannel(channel);
					}
				}
			}

			#region Logging

			/// <summary>
			/// The processingError guard blocks re-entry. An error raised while logging or calling
			/// the error handler is dropped, not recursed.
			/// </summary>
			public void Error(string text)
			{
				if(!processingError)
				{
					processingError = true;

					string line = String.Format("{0}\\{1}\\{2}: {3}", parentTest.Name, parentTestThread.Name, lastpc, text);

					Log.logger.Error(line);

					if(parentTestThread.UIControl != null)
					{
						parentTestThread.UIControl.LogMessage(line, NLog.LogLevel.Error);
					}

					if(onErrorLab != null)
					{
						DoCall(onErrorLab);
					}

					processingError = false;
				}
			}

			public void Info(string text)
			{
				string			line = String.Format("{0}\\{1}\\{2}: {3}", parentTest.Name, parentTestThread.Name, lastpc, text);

				Log.logger.Info(line);

				if(parentTestThread.UIControl != null)
				{
					parentTestThread.UIControl.LogMessage(line, NLog.LogLevel.Info);
				}
			}

			public void WriteLine(string text)
			{
				string			line = String.Format("{0}\\{1}\\{2}: {3}", parentTest.Name, parentTestThread.Name, lastpc, text);

				Log.logger.Info(line);

				if(parentTestThread.UIControl != null)
				{
					parentTestThread.UIControl.LogMessage(line, NLog.LogLevel.Info);
				}
			}

			#endregion

			#region VM

			/// <summary>
			/// Advances one instruction per call. Returns false when there is no code, pc has run
			/// past the end, or an End instruction executes; returns true otherwise, including
			/// while a delay is pending, so the caller keeps ticking. Exceptions thrown by a
			/// handler are logged through Error and still return true.
			/// </summary>
			public bool Step()
			{
				bool			running = false;

				try
				{
					if(code == null || code.Count == 0)
					{
						return running;
					}

					if(waiting)
					{
						if(DateTime.Now < waitEndTime)
						{
							return true;
						}
						else
						{
							waiting = false;
						}
					}

					if(pc >= code.Count)
					{
						return running;
					}

					// IsExecuting is a counter, not a flag: the previous instruction is
					// decremented before the next is incremented, so an instruction reached by two
					// threads through a cross-thread goto stays highlighted until both leave it.
					if(lastcode != null)
					{
						lastcode[lastpc].IsExecuting -= 1;
					}

					bool			timedOut = false;

					// The timeout clock and the reboot sub-state restart whenever execution
					// reaches a different instruction. Only an instruction that stays put through
					// RemainHere accumulates time toward the timeout.
					if((pc != lastpc) || (code != lastcode))
					{
						timeoutStartTime = DateTime.Now;

						rebootState = 0;
					}
					else if(onTimeoutLab != null)
					{
						// Timeout fires once the same instruction has been held for at least
						// onTimeoutTime. For example, Time 10.0 gives a 10000 ms span, so a Read
						// waiting since 12:00:00 times out at the first tick at or after 12:00:10.
						DateTime		currentTime = timeoutStartTime + onTimeoutTime;

						if(DateTime.Now >= currentTime)
						{
							timedOut = true;
						}
					}

					// lastcode and lastpc must be set before any handler runs, because RemainHere
					// restores from them and Error and Info print lastpc as the line number.
					lastcode = code;
					lastpc = pc;

					// Error runs first, and it may itself call the on-error label. DoCall then
					// pushes the current position and redirects to the timeout label, so the
					// instruction below runs from the handler's entry point rather than the
					// instruction that timed out.
					if(timedOut)
					{
						Error("Timeout detected");

						DoCall(onTimeoutLab);
					}

					// The instruction handlers below are independent if statements, not else-if.
					// Each one tests its own type, so exactly one of them matches any given
					// instruction.
					Instruction		instruction = code[pc++];

					instruction.IsExecuting += 1;

					if(instruction is Instruction_CPU_End)
					{
						return running;
					}

					if(instruction is Instruction_CPU_Move)
					{
						var			o = instruction as Instruction_CPU_Move;
						var			srcVar1 = new VariableSrc(this, o.Source);
						var			srcVar = srcVar1.Value;

						var			dstVar = new VariableDst(this, o.Destination);

						dstVar.Value = srcVar;
					}

					if(instruction is Instruction_CPU_Add)
					{
						var			o = instruction as Instruction_CPU_Add;
						var			sourceVar1 = new VariableSrc(this, o.Source);
						var			srcVar = sourceVar1.Value;

						var			destinationVar1 = new VariableDst(this, o.Destination);
						var			dstVar = destinationVar1.Value;

						if(srcVar.GetType() == dstVar.GetType())
						{
							if(srcVar is VariableNumeric)
							{
								destinationVar1.Value = new VariableNumeric(((VariableNumeric)dstVar).Data + ((VariableNumeric)srcVar).Data);
							}
							else
							{
								destinationVar1.Value = new VariableString(((VariableString)dstVar).Data + ((VariableString)srcVar).Data);
							}
						}
						else
						{
							Error("Destination and source data type mismatch");
						}
					}

					if(instruction is Instruction_CPU_ConditionalGoto)
					{
						var			o = instruction as Instruction_CPU_ConditionalGoto;
						var			op1Var1 = new VariableSrc(this, o.Op1);
						var			op1Var = op1Var1.Value;

						var			op2Var1 = new VariableSrc(this, o.Op2);
						var			op2Var = op2Var1.Value;

						if(DoCompare(op1Var, op2Var, o.Condition))
						{
							var			destination = new VariableLab(this, o.Label);

							// A label may live in another thread's code (Thread.Label or
							// Test.Thread.Label). The jump swaps in that thread's
							// InstructionCollection, once the label has resolved, but variables
							// still resolve against this processor.
							// Labels hold the index after the Label instruction (i + 1), so the
							// jump lands on the first instruction past the label.
							int			target = destination.Value();

							this.code = destination.Code;
							this.pc = target;
						}
					}

					if(instruction is Instruction_CPU_ConditionalCall)
					{
						var			o = instruction as Instruction_CPU_ConditionalCall;
						var			op1Var1 = new VariableSrc(this, o.Op1);
						var			op1Var = op1Var1.Value;

						var			op2Var1 = new VariableSrc(this, o.Op2);
						var			op2Var = op2Var1.Value;

						if(DoCompare(op1Var, op2Var, o.Condition))
						{
							var			destination = new VariableLab(this, o.Label);

							DoCall(destination);
						}
					}

					if(instruction is Instruction_CPU_OnErrorCall)
					{
						var			o = instruction as Instruction_CPU_OnErrorCall;

						onErrorLab = new VariableLab(this, o.Label);
					}

					if(instruction is Instruction_CPU_OnTimeoutCall)
					{
						var			o = instruction as Instruction_CPU_OnTimeoutCall;

						onTimeoutLab = new VariableLab(this, o.Label);
						// The seconds are rounded to whole milliseconds. For example, 2.5 becomes
						// 2500 ms.
						onTimeoutTime = new TimeSpan(0, 0, 0, 0, (int)Math.Round(o.Time * 1000));
					}

					if(instruction is Instruction_CPU_Return)
					{
						// The saved pc is the position already advanced past the call, so
						// execution resumes at the instruction after the call.
						if(callStack.Count != 0)
						{
							var			cd = callStack.Pop();

							code = cd.Code;

							pc = cd.PC;
						}
						else
						{
							Error("Call stack empty");
						}
					}

					if(instruction is Instruction_CPU_Debug)
					{
						Info("*** Debug Start ***");
						Info("");
						Info(String.Format("lastpc={0}, pc={1}", lastpc, pc));
						Info("");

						foreach(var v in variables)
						{
							string			val;

							if(v.Value is VariableNumeric)
							{
								val = ((VariableNumeric)v.Value).Data.ToString();
							}
							else
							{
								val = ((VariableString)v.Value).Data;
							}

							Info(String.Format("variable={0}, value={1}", v.Key, val));
						}

						Info("");

						int			ii = 0;

						foreach(var v in callStack)
						{
							Info(String.Format("stack({0}), value={1}", ii++, v.PC));
						}

						Info("*** Debug End   ***");
					}

					if(instruction is Instruction_Message_Write)
					{
						var			o = instruction as Instruction_Message_Write;
						string		data = null;

						if((o.WriteString != null) && (o.WriteString.Length > 0))
						{
							// With commas, the first part is a String.Format pattern and the rest
							// are operands. For example, "Hello {0} {1}",A,"x" formats with A's
							// value and x. Without commas, the whole text must be a quoted string
							// immediate; otherwise data stays null and "Invalid write string" is
							// logged.
							string[]		ps = o.WriteString.Split(new char[]{','});

							if(ps.Length > 1)
							{
								string[]		sa = new string[ps.Length - 1];

								for(int k = 0; k < sa.Length; k++)
								{
									var			srcVar1 = new VariableSrc(this, ps[(k+1)]);
									var			srcVar = srcVar1.Value;

									if(srcVar is VariableNumeric)
									{
										sa[k] = ((VariableNumeric)srcVar).Data.ToString();
									}
									else
									{
										sa[k] = ((VariableString)srcVar).Data;
									}
								}

								// The format is a quoted string immediate, as in the plain form.
								var			fmtVar = new VariableSrc(this, ps[0]);

								if(fmtVar.IsString)
								{
									data = String.Format(((VariableString)fmtVar.Value).Data, sa);
								}
							}
							else
							{
								var			srcVar1 = new VariableSrc(this, ps[0]);

								if(srcVar1.IsString)
								{
									data = ((VariableString)srcVar1.Value).Data;
								}
							}
						}

						if(data != null)
						{
							data = Subst(data);

							WriteLine("Write : " + data);

							// With no network initialised, the message is only logged. An inactive
							// channel keeps this instruction pending until the channel becomes
							// active.
							if(ip != null)
							{
								if(TestFramework.commsLib.IsChannelActive(channel) != 0)
								{
									if(TestFramework.commsLib.ChannelWrite(channel, data) == 0)
									{
										Error(String.Format("Network ChannelWrite({0}) failed", channel));
									}
								}
								else
								{
									RemainHere();
								}
							}
						}
						else
						{
							Error("Invalid write string");
						}
					}

					if(instruction is Instruction_Message_Read)
					{
						string		data = null;

						if(ip != null)
						{
							if((TestFramework.commsLib.IsChannelActive(channel) != 0) && (TestFramework.commsLib.GetChannelPendingReads(channel) != 0))
							{
								if(TestFramework.commsLib.ChannelRead(channel, Global.GlbRecBuf) == 0)
								{
									Error(String.Format("Network ChannelRead({0}) failed", channel));
								}
								else
								{
									data = Subst(Global.GlbRecBuf.ToString());
								}
							}
						}
						else
						{
							// Without a network, a placeholder string is parsed instead. This lets
							// scripts run offline, setting ReadItem0 to the placeholder.
							data = "[Network not initialised]";
						}

						if(data != null)
						{
							WriteLine("Read : " + data);

							string[]	ps = data.Split(new char[]{','});

							// ReadItem0 through ReadItem9 mirror the comma-split message. Slots
							// beyond the message's field count are removed, so stale values from
							// an earlier read never survive. Fields beyond ten are dropped.
							for(int k = 0; k < 10; k++)
							{
								string			varName = "ReadItem" + k.ToString();

								if(k < ps.Length)
								{
									variables[varName] = new VariableString(ps[k]);
								}
								else if(variables.ContainsKey(varName))
								{
									variables.Remove(varName);
								}
							}
						}
						else
						{
							// No pending data means the instruction repeats on the next tick. This
							// is how reads block, and what the timeout handler can break.
							RemainHere();
						}
					}

					if(instruction is Instruction_Time_Delay)
					{
						var			o = instruction as Instruction_Time_Delay;
						double		minTime = o.MinimumTime * 1000;
						// The delay is the minimum plus a uniform random fraction of RandomTime,
						// in ms. For example, 2.0 s minimum and 1.0 s random with NextDouble 0.25
						// gives 2250 ms. The generator is seeded with 1 in PreRun, so every run
						// repeats the same sequence.
						double		randTime = o.RandomTime * randomGenerator.NextDouble() * 1000;

						SetDelay(minTime + randTime);
					}

					if(instruction is Instruction_Network_Initialise)
					{
						var			o = instruction as Instruction_Network_Initialise;

						if(ip != null)
						{
							Error("Network already initialised");
						}

						// The IP must be 12 digits, three per octet, zero-padded. For example,
						// "192168001010" becomes 192.168.1.10.
						if((o.IP == null) || (o.IP.Length != 12))
						{
							Error("Invalid IP address");
						}

						string		newip = DotFormIp(o.IP);

						Info(String.Format("Network Initialise Target={0}, Platform={1}, Service={2}", newip, o.Platform, o.Service));

						if(TestFramework.commsLib.OpenChannel(channel, newip, port) == 0)
						{
							Error(String.Format("Network OpenChannel({0},{1},{2}) failed", channel, newip, port));
						}
						else
						{
							Info(String.Format("Network OpenChannel({0},{1},{2}) suceeded", channel, newip, port));

							ip = newip;
							platform = o.Platform;
						}
					}

					if(instruction is Instruction_Network_Reboot)
					{
						var			o = instruction as Instruction_Network_Reboot;
						string		path = o.ExePath != null ? o.ExePath : "";
						string		param = o.ExeParams != null ? o.ExeParams : "";
						string		info = "";
						bool		state = true;
						bool		done = false;

						// Reboot is a two-tick state machine. State 0 issues the command, and
						// state 1 polls until the target reports done, repeating via RemainHere.
						// rebootState is reset to 0 in Step whenever pc moves to another
						// instruction.
						switch(rebootState)
						{
						case 0:
							{
								if(ip == null)
								{
									Error("Network not initialised");
									break;
								}

								Info(String.Format("Network Reboot started...", ""));

								switch(platform)
								{
								case "Nintendo Wii":
									break;
								case "PC":
									state = target_PC.Reboot(ip, path, param, out info);
									break;
								case "Microsoft Xbox 360":
									state = target_Xbox360.Reboot(ip, path, param, out info);
									break;
								case "Sony PlayStation 3":
									state = target_PS3.AddJob(new Target_PS3.Job_Reboot(ip, path, param), out info);
									break;
								default:
									state = false;
									info = "unknown platform " + platform;
									break;
								}

								if(!state)
								{
									Error("Network Reboot: failed: " + info);
								}
								else
								{
									// Only a reboot that started is polled for, from the next tick
									// on this same instruction.
									rebootState++;
									RemainHere();
								}
							}
							break;
						case 1:
							switch(platform)
							{
							case "Nintendo Wii":
								done = true;
								break;
							case "PC":
								done = true;
								break;
							case "Microsoft Xbox 360":
								if(target_Xbox360.IsRunning(ip, path))
								{
									done = true;
								}
								break;
							case "Sony PlayStation 3":
								if(target_PS3.IsJobDone())
								{
									state = (target_PS3.JobErrorState == 0);

									info = target_PS3.JobErrorMessage;

									done = true;
								}
								break;
							}

							if(!done)
							{
								RemainHere();
							}
							else
							{
								if(state)
								{
									Info("Network Reboot: suceeded");
								}
								else
								{
									Error("Network Reboot: failed: " + info);
								}
							}
							break;
						}

						// RebootDelay is applied on every tick of this instruction, including
						// polling ticks, so it also acts as the poll interval.
						SetDelay(o.RebootDelay * 1000);
					}

					if(instruction is Instruction_Network_Shutdown)
					{
						if(ip == null)
						{
							Error("Network not initialised");
						}

						TestFramework.commsLib.CloseChannel(channel);
						Info(String.Format("Network CloseChannel({0}) suceeded", channel));

						ip = null;
					}
				}
				catch(ThreadProcessorException exc)
				{
					Error(exc.Text);
				}
				catch(Exception exc)
				{
					Error(String.Format("Exception : {0}", exc.Message));
				}

				return true;
			}

			/// <summary>
			/// Reads three digits per octet. int.Parse drops leading zeros, for example "001" to 1.
			/// Non-digit input throws, and the exception reaches Step's catch.
			/// </summary>
			private string DotFormIp(string packedIp)
			{
				int octet1 = int.Parse(packedIp.Substring(0, 3));
				int octet2 = int.Parse(packedIp.Substring(3, 3));
				int octet3 = int.Parse(packedIp.Substring(6, 3));
				int octet4 = int.Parse(packedIp.Substring(9, 3));

				return octet1.ToString() + "." + octet2.ToString() + "." + octet3.ToString() + "." + octet4.ToString();
			}

			private void SetDelay(double timeMs)
			{
				// The milliseconds are rounded and cast to int, so very long delays overflow the
				// TimeSpan constructor's range.
				TimeSpan		timeSpan = new TimeSpan(0, 0, 0, 0, (int)Math.Round(timeMs));

				waitEndTime = DateTime.Now.Add(timeSpan);
				waiting = true;
			}

			private void RemainHere()
			{
				// This restores the position from before Step advanced pc, so the same instruction
				// executes again on the next tick.
				pc = lastpc;
				code = lastcode;
			}

			private void DoCall(VariableLab vLab)
			{
				// Call depth is capped at 100 frames. Further calls log "Call stack full" and do
				// not jump.
				if(callStack.Count < 100)
				{
					int			target = vLab.Value();

					callStack.Push(new CallData(code, pc));

					code = vLab.Code;
					pc = target;
				}
				else
				{
					Error("Call stack full");
				}
			}

			private bool DoCompare(Variable op1, Variable op2, string condition)
			{
				bool			val = false;

				// Mixed numeric and string operands never compare true; they log an error and
				// yield false. String ordering uses culture-sensitive, case-sensitive
				// String.Compare.
				if(op1.GetType() == op2.GetType())
				{
					bool		numeric = op1 is VariableNumeric ? true : false;

					switch(condition)
					{
					case "==":
						if(numeric)
						{
							val = ((VariableNumeric)op1).Data == ((VariableNumeric)op2).Data;
						}
						else
						{
							val = String.Compare(((VariableString)op1).Data, ((VariableString)op2).Data) == 0;
						}
						break;
					case "!=":
						if(numeric)
						{
							val = ((VariableNumeric)op1).Data != ((VariableNumeric)op2).Data;
						}
						else
						{
							val = String.Compare(((VariableString)op1).Data, ((VariableString)op2).Data) != 0;
						}
						break;
					case "<=":
						if(numeric)
						{
							val = ((VariableNumeric)op1).Data <= ((VariableNumeric)op2).Data;
						}
						else
						{
							val = String.Compare(((VariableString)op1).Data, ((VariableString)op2).Data) <= 0;
						}
						break;
					case "<":
						if(numeric)
						{
							val = ((VariableNumeric)op1).Data < ((VariableNumeric)op2).Data;
						}
						else
						{
							val = String.Compare(((VariableString)op1).Data, ((VariableString)op2).Data) < 0;
						}
						break;
					case ">=":
						if(numeric)
						{
							val = ((VariableNumeric)op1).Data >= ((VariableNumeric)op2).Data;
						}
						else
						{
							val = String.Compare(((VariableString)op1).Data, ((VariableString)op2).Data) >= 0;
						}
						break;
					case ">":
						if(numeric)
						{
							val = ((VariableNumeric)op1).Data > ((VariableNumeric)op2).Data;
						}
						else
						{
							val = String.Compare(((VariableString)op1).Data, ((VariableString)op2).Data) > 0;
						}
						break;
					default:
						Error("Invalid condition");
						break;
					}
				}
				else
				{
					Error("Operand data types do not match");
				}

				return val;
			}

			#endregion

			#region Variables
			class CallData
			{
				public CallData(InstructionCollection code, int pc)
				{
					Code = code;
					PC = pc;
				}

				public InstructionCollection Code
				{
					get;
					set;
				}

				public int PC
				{
					get;
					set;
				}
			}

			public class Variable
			{
				public Variable()
				{
				}
			}

			public class VariableNumeric : Variable
			{
				public VariableNumeric(string data)
				{
					Data = double.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
				}

				public VariableNumeric(double data)
				{
					Data = data;
				}

				public double Data
				{
					get;
					set;
				}
			}

			public class VariableString : Variable
			{
				public VariableString(string data)
				{
					Data = data;
				}

				public string Data
				{
					get;
					set;
				}
			}

			public class VariableDst
			{
				private Test			varTest;
				private TestThread		varTestThread;
				private string			varName;

				public Variable Value
				{
					get
					{
						return varTestThread.Processor.Variables[varName];
					}
					set
					{
						varTestThread.Processor.Variables[varName] = value;
					}
				}

				public VariableDst(ThreadProcessor parent, string text)
				{
					parent.SplitLabel(text, out varTest, out varTestThread, out varName);

					if((varName != null) && Global.IsBadLabel(varName))
					{
						varName = null;
					}

					if(varName == null)
					{
						throw new ThreadProcessorException("Invalid destination variable");
					}

					if(varTestThread == null)
					{
						throw new ThreadProcessorException("Invalid destination variable thread name");
					}

					if(varTest == null)
					{
						throw new ThreadProcessorException("Invalid destination variable test name");
					}
				}
			}

			public class VariableSrc
			{
				private Test			varTest;
				private TestThread		varTestThread;
				private string			varName;

				public bool IsString
				{
					get;
					set;
				}

				public bool IsImmediate
				{
					get;
					set;
				}

				public Variable Value
				{
					get
					{
						if(!IsImmediate)
						{
							// This throws KeyNotFoundException for a variable not yet assigned.
							// Step catches it and logs it as an exception.
							return varTestThread.Processor.Variables[varName];
						}

						if(!IsString)
						{
							return new VariableNumeric(varName);
						}

						return new VariableString(StripQuotes(varName));
					}
				}

				public VariableSrc(ThreadProcessor parent, string text)
				{
					bool		immediateIsString;

					// Substitution comes first; an immediate such as 1.5 or "a.b" is then taken
					// whole, before any split on '.'.
					text = parent.Subst(text);

					if(ChkImmediate(text, out immediateIsString))
					{
						varTest = parent.parentTest;
						varTestThread = parent.parentTestThread;
						varName = text;
					}
					else
					{
						parent.SplitLabel(text, out varTest, out varTestThread, out varName);
					}

					if(varName != null)
					{
						bool		isStr;

						IsImmediate = ChkImmediate(varName, out isStr);
						IsString = isStr;

						if(!IsImmediate && Global.IsBadLabel(varName))
						{
							varName = null;
						}
					}

					if(varName == null)
					{
						throw new ThreadProcessorException("Invalid source variable");
					}

					if(varTestThread == null)
					{
						throw new ThreadProcessorException("Invalid source variable thread name");
					}

					if(varTest == null)
					{
						throw new ThreadProcessorException("Invalid source variable test name");
					}
				}

				private string StripQuotes(string text)
				{
					// This assumes ChkImmediate has already confirmed the surrounding quotes; the
					// first and last characters are dropped unchecked.
					return text.Substring(1, text.Length - 2);
				}

				// Count occurrences of a character in a string.

				private int Count(string text, char chr)
				{
					int			count = 0;

					for(int i = 0; i < text.Length; i++)
					{
						if(text[i] == chr)
						{
							count++;
						}
					}

					return count;
				}

				/// <summary>
				/// Classifies an operand as an immediate. Quoted text with an even quote count that
				/// starts and ends with a quote is a string. Digits with at most one '.' and at
				/// most one leading '-' are a number. Anything else is a variable name.
				/// </summary>
				private bool ChkImmediate(string name, out bool isString)
				{
					isString = false;

					if(name == null)
					{
						return false;
					}

					bool		bad = false;

					if(name[0] == '\"')
					{
						int			numQuotes = Count(name, '\"');

						if((numQuotes & 1) != 0)
						{
							bad = true;
						}
						else if(name[0] != '\"')
						{
							bad = true;
						}
						else if(name[name.Length - 1] != '\"')
						{
							bad = true;
						}

						if(!bad)
						{
							isString = true;
						}
					}
					else
					{
						string		s = "0123456789-.";

						for(int i = 0; i < name.Length; i++)
						{
							if(s.IndexOf(name[i]) < 0)
							{
								bad = true;
								break;
							}
						}

						if(!bad)
						{
							if(Count(name, '.') > 1)
							{
								bad = true;
							}
							else
							{
								int			minusWidth = Count(name, '-');

								if(minusWidth > 0)
								{
									if(minusWidth > 1)
									{
										bad = true;
									}
									else if(name.IndexOf('-') != 0)
									{
										bad = true;
									}
								}
							}
						}
					}

					if(!bad)
					{
						return true;
					}

					return false;
				}
			}

			public class VariableLab
			{
				private Test varTest;
				private TestThread varTestThread;
				private string varName;
				private InstructionCollection varCode;

				public Test Test
				{
					get
					{
						return varTest;
					}
				}

				public TestThread TestThread
				{
					get
					{
						return varTestThread;
					}
				}

				/// <summary>
				/// The code the label lives in: for a plain label the code that was running when
				/// it was named, for Thread.Label or Test.Thread.Label that thread's own code.
				/// </summary>
				public InstructionCollection Code
				{
					get
					{
						return varCode;
					}
				}

				/// <summary>
				/// Resolves against the label table of Code as built in its thread's PreRun, so
				/// that thread needs to have been prepared for this run.
				/// </summary>
				public int Value()
				{
					if(varCode.Labels.ContainsKey(varName))
					{
						return varCode.Labels[varName];
					}

					throw new ThreadProcessorException("Unknown destination label");
				}

				public VariableLab(ThreadProcessor parent, string text)
				{
					parent.SplitLabel(text, out varTest, out varTestThread, out varName);

					if((varName != null) && Global.IsBadLabel(varName))
					{
						varName = null;
					}

					if(varName == null)
					{
						throw new ThreadProcessorException("Invalid destination label");
					}

					if(varTestThread == null)
					{
						throw new ThreadProcessorException("Invalid destination label thread name");
					}

					if(varTest == null)
					{
						throw new ThreadProcessorException("Invalid destination label test name");
					}

					varCode = parent.Subst(text).IndexOf('.') < 0 ? parent.code : varTestThread.Children;
				}
			}

			/// <summary>
			/// Splits dotted references by segment count. "Name" resolves in this thread.
			/// "Thread.Name" resolves in another thread of this test, matched case-insensitively.
			/// "Test.Thread.Name" resolves across tests. Any other count leaves all three outputs
			/// null, which the Variable constructors reject. Subst runs first, so placeholders
			/// inside a reference are expanded before splitting.
			/// </summary>
			private void SplitLabel(string text, out Test vTest, out TestThread vTestThread, out string vName)
			{
				vTest = null;
				vTestThread = null;
				vName = null;

				if(text != null)
				{
					string[]		sa = Subst(text).Split(new char[]{'.'});

					switch(sa.Length)
					{
					case 1:
						vTest = this.parentTest;
						vTestThread = this.parentTestThread;
						vName = sa[0];
						break;
					case 2:
						vTest = this.parentTest;
						vTestThread = vTest.FindTestThread(sa[0]);
						vName = sa[1];
						break;
					case 3:
						vTest = NorraNix.TestFramework.tests.FindTest(sa[0]);
						vTestThread = vTest.FindTestThread(sa[1]);
						vName = sa[2];
						break;
					}
				}
			}
			#endregion

			private string Subst(string text)
			{
				if(text != null)
				{
					int		hash = 0, lasthash;
					string	uidTag = "EXGUID:";

					// Substitution repeats until the text's hash stops changing, so a replacement
					// that produces another tag is also expanded. Only the first EXGUID:
					// occurrence is handled per pass. For example, "EXGUID:Foo" with UID 26
					// becomes "0x0000001A".
					do
					{
						lasthash		= hash;

						text			= text.Replace("($Date)",		DateTime.Now.ToString("yyyy-MM-dd"),		StringComparison.OrdinalIgnoreCase);
						text			= text.Replace("($Time)",		DateTime.Now.ToString("HH:mm:ss"),			StringComparison.OrdinalIgnoreCase);
						text			= text.Replace("($DateTime)",	DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),	StringComparison.OrdinalIgnoreCase);
						text			= text.Replace("($Line)",		lastpc.ToString(),							StringComparison.OrdinalIgnoreCase);

						int				uidIndex = text.IndexOf(uidTag);

						if(uidIndex >= 0)
						{
							string			label = Global.GetLabel(text, uidIndex + uidTag.Length);

							uint			uid;

							if((label != null) && NorraNix.TestFramework.tests.UidDbase.Uids.TryGetValue(label, out uid))
							{
								text		= text.Replace(uidTag + label, "0x" + uid.ToString("X8"), StringComparison.OrdinalIgnoreCase);
							}
						}

						// Two different strings sharing a hash would stop the loop early; equal
						// text always stops it.
						hash			= text.GetHashCode();
					}
					while(hash != lasthash);
				}

				return text;
			}
		}

		[Serializable()]
		public sealed class TestThread : IDisposable
		{
			[field:NonSerialized()]
			private User_Thread		uiControl;

			private InstructionCollection children;

			[field:NonSerialized()]
			private ThreadProcessor processor;

			public TestThread() : this(null, null)
			{
			}

			public TestThread(string name, TestThreadCollection parent)
			{
				Parent			= parent;
				Name			= name;
				children		= new InstructionCollection();
			}

			public void Dispose()
			{
				processor.Dispose();
			}

			public string Name
			{
				get;
				set;
			}

			public InstructionCollection Children
			{
				get
				{
					return children;
				}
			}

			[XmlIgnore()]
			public TestThreadCollection	Parent
			{
				get;
				set;
			}

			[XmlIgnore()]
			public Test ParentTest
			{
				get
				{
					return Parent.Parent;
				}
			}

			// Process in-memory and not persistence state

			[XmlIgnore()]
			public ThreadProcessor Processor
			{
				get
				{
					if(this.processor == null)
					{
						this.processor = new ThreadProcessor(this);
					}

					return this.processor;
				}
			}

			[XmlIgnore()]
			public User_Thread UIControl
			{
				get
				{
					return uiControl;
				}

				set
				{
					uiControl = value;
				}
			}

			// Processor functions

			public void PreRun(int channel)
			{
				Processor.PreRun(channel, children);
			}

			public void PostRun(bool terminate)
			{
				Processor.PostRun(terminate);
			}

			public void AddNewInstruction(OpData od)
			{
				Instruction		dstNode = od.DstItem as Instruction;
				int				dstIndex = Children.IndexOf(dstNode);

				// A drop target not found in this thread, such as the empty thread area, appends
				// at the end.
				if(dstIndex < 0)
				{
					dstIndex = Children.Count;
				}

				var				newItem = ObjectCopier.Clone(od.SrcItem as Instruction);

				newItem.IsEditable = true;

				dstIndex = (od.DropPos == DropPosition.After) ? Math.Min(dstIndex + 1, Children.Count) : dstIndex;

				Children.Insert(dstIndex, newItem);
			}

			public void MoveInstruction(OpData od)
			{
				Instruction		dstNode = od.DstItem as Instruction;
				int				dstIndex = Children.IndexOf(dstNode);

				if(dstIndex < 0)
				{
					dstIndex = Children.Count;
				}

				Instruction		srcNode = od.SrcItem as Instruction;

				TestThread		srcParent = TestFramework.tests.FindParent(srcNode);

				if(srcParent != null)
				{
					int				srcIndex = srcParent.Children.IndexOf(srcNode);

					srcParent.Children.Remove(srcNode);

					// The same remove-then-insert index correction as in MoveTest applies, but
					// only when the move stays inside this thread.
					if((srcParent == this) && (srcIndex < dstIndex))
					{
						dstIndex--;
					}
				}

				dstIndex = (od.DropPos == DropPosition.After) ? Math.Min(dstIndex + 1, Children.Count) : dstIndex;

				Children.Insert(dstIndex, srcNode);
			}

			public void SetUniqueName()
			{
				if(ParentTest.ContainsName(Name) > 0)
				{
					Name = ParentTest.NextTestThreadName();
				}
			}
		}

		[Serializable()]
		public class TestThreadCollection
		{
			private ObservableCollection<TestThread> children;

			public TestThreadCollection() : this(null)
			{
			}

			public TestThreadCollection(Test parent)
			{
				Parent	= parent;

				children	= new ObservableCollection<TestThread>();
			}

			public ObservableCollection<TestThread> Children
			{
				get
				{
					return children;
				}
			}

			[XmlIgnore()]
			public Test Parent
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class Instruction_Message_Read : Instruction  
		{
			public Instruction_Message_Read() : base("Message", "Read")
			{
			}
		}

		[Serializable()]
		public class Instruction_Message_Write : Instruction
		{
			public Instruction_Message_Write() : base("Message", "Write")
			{
			}

			public string WriteString
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class InstructionCategory
		{
			private InstructionCollection children = new InstructionCollection();

			public InstructionCategory()
			{
			}		

			public InstructionCategory(string name)
			{
				Name = name;
			}

			public string Name
			{
				get;
				set;
			}

			public InstructionCollection Children
			{
				get
				{
					return children;
				}
			}
		}

		public class OpData
		{
			public OpData(TreeSourceFlags srcTree, object srcItem, TreeSourceFlags dstTree, object dstItem, DropPosition dropPos)
			{
				SrcItem			= srcItem;
				DstItem			= dstItem;

				SrcType			= TestFramework.Classify(srcItem);
				DstType			= TestFramework.Classify(dstItem);

				SrcTree			= srcTree;
				DstTree			= dstTree;

				DropPos			= dropPos;

				Trace.WriteLine(String.Format("srcItem={0} srcType={1} dstItem={2} dstType={3} dropPos={4}", 
					SrcItem.ToString(), SrcType.ToString(), (DstItem == null) ? "null" : DstItem.ToString(), DstType.ToString(), DropPos.ToString()));
			}

			public object SrcItem
			{
				get;
				set;
			}

			public object DstItem
			{
				get;
				set;
			}

			public TreeItemTypeFlags SrcType
			{
				get;
				set;
			}

			public TreeItemTypeFlags DstType
			{
				get;
				set;
			}

			public TreeSourceFlags SrcTree
			{
				get;
				set;
			}

			public TreeSourceFlags DstTree
			{
				get;
				set;
			}

			public DropPosition	DropPos
			{
				get;
				set;
			}
		}

		[Serializable()]
		public class InstructionCategoryCollection : ObservableCollection<InstructionCategory>
		{
			public InstructionCategoryCollection()
			{
			}
		}
	}
}
