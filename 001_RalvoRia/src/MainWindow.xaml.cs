/*
 * Loads a comma-separated memory dump into the shared Mem collections and presents it in a
 * Telerik-based main window. Heap, block, platform and thread records are parsed line by line.
 * Then the grid, tree, time and chart views are repopulated, and one block pane and one info pane
 * are built per heap. Window geometry, state, docking layout, theme and the recent-file list are
 * kept in Settings.Default. The constructor reads them around InitializeComponent, the Loaded
 * handler restores state and layout and queues a file open, and Closing writes everything back and
 * saves. Holding Shift at start-up skips restoring geometry, recent files, docking layout and the
 * automatic file open.
 */
namespace RalvoRia
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Animation;
    using Telerik.Windows.Controls.GridView;
    using Microsoft.Win32;
    using System.IO;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    using EDLClassLib;
    using RalvoRia.Properties;

    public partial class MainWindow : Window
    {

        /// <summary>
        /// Pairs the block view and the info view built for the same heap, so FileOpenFunc can
        /// repopulate both once every heap pane exists.
        /// </summary>
        public struct UserHeapControlInfo
        {
            public UserHeapBlockView heapBlockControl;
            public UserHeapInfoView heapInfoControl;

            public UserHeapControlInfo(UserHeapBlockView bvControl, UserHeapInfoView ivControl)
            {
                this.heapBlockControl = bvControl;
                this.heapInfoControl = ivControl;
            }
        }

        /// <summary>
        /// Keeps up to nine recent paths, newest first, and mirrors them as a separator plus
        /// numbered items appended to a host menu item. AddToMenu must have run once before AddFile
        /// or RemoveFile, because UpdateMenu rebuilds from the root item and click handler that
        /// AddToMenu stores.
        /// </summary>
        public class RecentFileManager
        {

            /// <summary>Create a string collection for serialization</summary>
            public StringCollection Save()
            {
                // Returns the live collection itself, since StringCollection is a reference type,
                // so Settings receives the same object this manager keeps editing.
                return this.recentFiles;
            }

            /// <summary>Reload the recent files from the string collection</summary>
            public void Load(StringCollection recentFiles)
            {
                // A null collection, as when nothing was saved, leaves the current empty list in
                // place.
                if (recentFiles != null)
                {
                    this.recentFiles = recentFiles;
                }
            }

            /// <summary>Add our recent files list to the existing menu</summary>
            public void AddToMenu(RadMenuItem menuItem, RadRoutedEventHandler menuClick)
            {
                this.rootMenuItem = menuItem;
                this.menuClick = menuClick;
                // With no recent files nothing is appended, not even the separator, so the File
                // menu keeps only its designed items.
                if (this.recentFiles.Count > 0)
                {
                    // Add separator
                    RadMenuItem newMenuItem = new RadMenuItem();
                    newMenuItem.IsSeparator = true;
                    // The separator is tracked in menuItems as well, so UpdateMenu removes it
                    // together with the file entries.
                    this.menuItems.Add(newMenuItem);
                    menuItem.Items.Add(newMenuItem);

                    // Add recent files
                    for (int i = 0; i < this.recentFiles.Count; i++)
                    {
                        newMenuItem = new RadMenuItem();
                        // For index 0 and path logs\a.txt the header is "1 logs\a.txt". The click
                        // handlers strip the first two characters to get the path back, which
                        // holds because the nine-entry cap keeps the number to one digit.
                        newMenuItem.Header = string.Format("{0} {1}", i + 1, this.recentFiles[i]);
                        newMenuItem.Click += menuClick;
                        this.menuItems.Add(newMenuItem);
                        menuItem.Items.Add(newMenuItem);
                    }

                }
            }

            /// <summary>
            /// Removes only the items this manager added, leaving the menu's own items alone, then
            /// rebuilds them from the current list.
            /// </summary>
            private void UpdateMenu()
            {
                // remove old menu items
                foreach (RadMenuItem menuItem in this.menuItems)
                {
                    this.rootMenuItem.Items.Remove(menuItem);
                }
                this.menuItems.Clear();

                // add new menu items
                this.AddToMenu(this.rootMenuItem, this.menuClick);

            }

            /// <summary>Add/Move a file to the head of the list</summary>
            public void AddFile(string filename)
            {
                // remove file if already in the list
                this.recentFiles.Remove(filename);

                // add file to the head of the list
                this.recentFiles.Insert(0, filename);

                // limit number of entries in the list to 9
                const int maxRecentFilesEntries = 9;
                // With nine entries, adding a new path makes ten and RemoveAt(9) drops the oldest.
                // Re-adding a listed path only moves it to the front, because it was removed
                // first.
                while (this.recentFiles.Count > maxRecentFilesEntries)
                {
                    // Index 9 is always the first surplus entry, so the loop trims from the tail
                    // until nine remain.
                    this.recentFiles.RemoveAt(maxRecentFilesEntries);
                }

                this.UpdateMenu();
            }

            /// <summary>Remove file from the list</summary>
            public void RemoveFile(string filename)
            {
                // Removing a path that is not listed leaves the list unchanged, but the menu is
                // still rebuilt.
                this.recentFiles.Remove(filename);
                this.UpdateMenu();
            }

            /// <summary>Provide an accessor for the most recent file</summary>
            public string MostRecentFilename()
            {
                // Returns null for an empty list, and Window_Loaded then opens nothing.
                if (this.recentFiles.Count > 0)
                {
                    return this.recentFiles[0];
                }

                return null;
            }


            StringCollection recentFiles = new StringCollection(); // filename + path
            /// <summary>
            /// Capacity 10 covers the separator plus nine file entries.
            /// </summary>
            List<RadMenuItem> menuItems = new List<RadMenuItem>(10); // for clearing them later
            RadMenuItem rootMenuItem;
            RadRoutedEventHandler menuClick;
        }


        /// <summary>
        /// Theme name picked by RestoreTheme or the theme menu; SaveFinalState stores it so
        /// RestoreTheme applies it on the next start.
        /// </summary>
        string selectedTheme;
        readonly ReadOnlyCollection<string> availableThemes = ThemeManager.StandardThemeNames;
        /// <summary>
        /// One entry per loaded heap, in Mem.memHeaps order; ResetHeapPanes clears it and
        /// AddHeapPane fills it.
        /// </summary>
        readonly public List<UserHeapControlInfo> userHeapControls = new List<UserHeapControlInfo>(5);
        public RecentFileManager recentFileManager = new RecentFileManager();          // recently opened files


        public MainWindow()
        {
            // Display mode snaps glyphs to the pixel grid, giving crisper small text than the
            // default ideal layout.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            // Update to latest Settings: an earlier version's are taken over once, on this
            // version's first start, and SaveFinalState keeps the cleared flag.
            if (Settings.Default.upgradeRequired)
            {
                Settings.Default.Upgrade();
                Settings.Default.upgradeRequired = false;
            }
            // Runs before InitializeComponent so the StyleManager application theme is already set
            // when the XAML controls are created.
            this.RestoreTheme();

            // Initialize the window
            InitializeComponent();

            // Restore window size & position
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                // LoadWindowState also loads the recent-file list, so a Shift start shows no
                // recent files.
                LoadWindowState();
            }

            // Setup menu, with the recent files just loaded
            this.UpdateMenus();

            // Finalise window setup
            Closing += this.Window_Closing;
            // SaveWindowState checks IsLoaded, so size and location events raised before the
            // window has loaded change no settings.
            SizeChanged += this.Window_SizeChanged;
            LocationChanged += this.Window_LocationChanged;
            Loaded += new RoutedEventHandler(Window_Loaded);


            // The title shows only the product name until a file is loaded.
            this.SetAppTitle(string.Empty);
        }

        //
        // App Title
        //
        public void SetAppTitle(string str)
        {
            // The suffix is appended as given, so callers supply their own separator, as
            // FileOpenFunc does with " : " plus the path.
            this.Title = MyUtils.GetProductName() + str;
        }

        //
        // Window events
        //
        void Window_LocationChanged(object sender, EventArgs e)
        {
            // Each move updates Settings in memory only; nothing reaches disk until
            // Settings.Default.Save in SaveFinalState.
            this.SaveWindowState();
        }

        void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SaveWindowState();
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SaveFinalState();
        }

        /// <summary>
        /// Window state is applied here, after geometry was set in the constructor, and is not
        /// skipped by Shift.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Restore Window State
            this.WindowState = (WindowState)Settings.Default.windowState;

            // gather any command line arguments
            string cmdLine = Environment.CommandLine;
            // argv[0] is the program itself, so a length of 2 means exactly one file argument. Any
            // other count, such as none or two files, falls back to the most recent file.
            string[] argv = MyUtils.SplitArgString(ref cmdLine);

            // Restore window layouts etc
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                this.LoadDockingState();

                // Load open file(s) after a short delay to allow ui updates
                string filename = null;
                if (argv.Length == 2)
                {
                    filename = argv[1];
                }
                else
                {
                    filename = this.recentFileManager.MostRecentFilename();
                }

                if (filename != null)
                {
                    // BeginInvoke queues FileOpenFunc on the UI thread to run after this handler
                    // returns. Load errors surface through FileOpenFunc's own dialogs.
                    this.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal,
                        (Action)(() =>
                        {
                            this.FileOpenFunc(filename);
                        }
                        ));

                }
            }
        }

        /// <summary>
        /// For header "3 logs\a.txt", index is 2 and the substring yields logs\a.txt. The open is
        /// queued so the menu can close first.
        /// </summary>
        void MenuItem_FileOpen_Click(object sender, RoutedEventArgs e)
        {
            RadMenuItem menuItem = sender as RadMenuItem;
            string title = menuItem.Header as string;
            int index = "0 ".Length;
            string filename = title.Substring(index, title.Length - index);
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                (Action)(() => { this.FileOpenFunc(filename); }));
        }

        /// <summary>
        /// Uses the same header-to-path extraction as MenuItem_FileOpen_Click, so the sender's
        /// header must follow the "N path" form.
        /// </summary>
        private void MenuItem_FileOpen_(object sender, RoutedEventArgs e)
        {
            RadMenuItem menuItem = sender as RadMenuItem;
            string title = menuItem.Header as string;
            int index = "0 ".Length;
            string filename = title.Substring(index, title.Length - index);
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                (Action)(() => { this.FileOpenFunc(filename); }));
        }

        /// <summary>
        /// Cancelling the dialog leaves the current data and views untouched.
        /// </summary>
        private void FileOpenHelper()
        {
            // Create our OpenFileDialog object
            OpenFileDialog ofd = new OpenFileDialog
            {
                FileName = "MemoryReport",
                DefaultExt = ".txt",
                Filter = "Memory Dumps (.txt)|*.txt"
            };

            // Display OpenFileDialog
            bool? result = ofd.ShowDialog();
            if (result == true)
            {
                // Load the file
                string filename = ofd.FileName;
                this.FileOpenFunc(filename);
            }
        }

        private void FileOpenFunc(string filename)
        {

            // A missing file is dropped from the recent list and reported before anything is
            // reset, so the data already shown stays visible.
            if (!File.Exists(filename))
            {
                // Inform the user & remove from the recent file list
                this.recentFileManager.RemoveFile(filename);
                MyUtils.WarningDialog("File no longer exists:\n\n" + filename);
                return;
            }

            // Load any new files
            this.ResetControls();
            // ResetControls also removes the heap panes and the userHeapControls entries, which
            // are rebuilt after parsing.
            Mem.Reset();

            try
            {
                Mem.MemHeap memHeap = null;

                // Set before the read loop and cleared after it, before the views are repopulated
                // from the loaded blocks.
                Mem.memBlocks.SuppressOnCollectionChanged = true;
                string line;

                using (MyStreamReader sr = new MyStreamReader(filename))
                {
                    while ((!sr.EndOfStream))
                    {
                        // read the record type
                        line = sr.ReadLine();
                        // The first field names the record type. Lines with any other first field
                        // are skipped.
                        string[] fields = line.Split(',');

                        // Heap values sit at odd indices 1, 3, …, 19, with the field after each
                        // value skipped by the step of two; after the range count iCtr is 20.
                        if (fields[0] == "heap")
                        {
                            // runtime heap header
                            int iCtr = 1;
                            // heapInd is the heap's position in memHeaps, while heapId is the
                            // number from the file; panes show the id but serialize by index.
                            int heapInd = Mem.memHeaps.Count;
                            int heapId = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapStartAddress = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapFlags = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapAllocSize = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapAllocCount = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapUsedSize = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapUsedMem = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapCodeSize = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapCodeCount = int.Parse(fields[iCtr]); iCtr += 2;
                            int heapBlockRanges = int.Parse(fields[iCtr]); iCtr++;
                            memHeap = new Mem.MemHeap(
                                heapInd,
                                heapId,
                                heapStartAddress,
                                heapFlags,
                                heapAllocSize,
                                heapAllocCount,
                                heapUsedSize,
                                heapUsedMem,
                                heapCodeSize,
                                heapCodeCount,
                                heapBlockRanges);
                            // Each range uses the fields at iCtr+2 and iCtr+3, then advances by
                            // four. With two ranges, starts come from fields 22 and 26 and ends
                            // from 23 and 27.
                            for (int blockRangeInd = 0; blockRangeInd < heapBlockRanges; blockRangeInd++)
                            {
                                memHeap.BlockStart[blockRangeInd] = int.Parse(fields[iCtr + 2]);
                                memHeap.BlockEnd[blockRangeInd] = int.Parse(fields[iCtr + 3]);
                                iCtr += 4;
                            }
                            Mem.memHeaps.Add(memHeap);
                        }
                        else if (fields[0] == "block")
                        {
                            int iCtr = 1;

                            int blockInd = Mem.memBlocks.Count;
                            // A block belongs to the most recently read heap, so block records
                            // must follow their heap record; one read before any heap gets index
                            // -1.
                            int heapInd = Mem.memHeaps.Count - 1;

                            // Get heap + block details
                            int blockAddress = int.Parse(fields[iCtr]); iCtr += 2;
                            int blockSize = int.Parse(fields[iCtr]); iCtr += 2;
                            // Enum.Parse is case-sensitive and throws on an unknown name, which
                            // aborts the load through the catch below.
                            Mem.MemBlock.MemType blockType = (Mem.MemBlock.MemType)Enum.Parse(typeof(Mem.MemBlock.MemType), fields[iCtr]); iCtr += 2;
                            Mem.MemBlock memBlock = new Mem.MemBlock(blockInd, heapInd, blockAddress, blockSize, blockType);

                            // Decode all trimmed memory blocks                       
                            if (blockType != Mem.MemBlock.MemType.Free)
                            {
                                // Valid additional data
                                int blockAllocSize = int.Parse(fields[iCtr]); iCtr += 2;
                                Mem.MemBlock.MemAlign blockAlign = (Mem.MemBlock.MemAlign)Enum.Parse(typeof(Mem.MemBlock.MemAlign), fields[iCtr]); iCtr += 2;
                                int blockLineOffset = int.Parse(fields[iCtr]); iCtr += 2;
                                int blockLineNumber = int.Parse(fields[iCtr]); iCtr += 2;
                                int blockTagTimeMs = int.Parse(fields[iCtr]); iCtr += 2;
                                int blockTagTimeIndex = int.Parse(fields[iCtr]); iCtr += 2;
                                int blockThreadId = int.Parse(fields[iCtr]); iCtr += 2;
                                Mem.MemBlock.MemEngine blockEngine = (Mem.MemBlock.MemEngine)Enum.Parse(typeof(Mem.MemBlock.MemEngine), fields[iCtr]); iCtr += 2;
                                // Only the file name is kept; any directory part is stripped.
                                string blockFilename = Path.GetFileName(fields[iCtr]); iCtr += 2;
                                int blockPhysAddress = int.Parse(fields[iCtr]); iCtr += 2;
                                string blockUserDefTag = fields[iCtr]; iCtr += 2;
                                string blockUserComment = fields[iCtr]; iCtr += 2;
                                // Frames are separated by '|' and empty entries are dropped, so
                                // "a||b|" gives two frames, a and b.
                                string[] blockCallStack = fields[iCtr].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                                // Add unique thread ids
                                if (!Mem.memThreadMap.ContainsKey(blockThreadId))
                                {
                                    // The 0 is a placeholder; after the read loop each distinct id
                                    // gets its dense index.
                                    Mem.memThreadMap.Add(blockThreadId, 0);
                                }

                                // set the optional settings
                                memBlock.SetExtraInfo(
                                    blockAllocSize,
                                    blockAlign,
                                    blockLineOffset,
                                    blockLineNumber,
                                    blockTagTimeMs,
                                    blockTagTimeIndex,
                                    blockThreadId,
                                    blockEngine,
                                    blockFilename,
                                    blockPhysAddress,
                                    blockUserDefTag,
                                    blockUserComment,
                                    blockCallStack);
                            }

                            // Add block to current heap
                            Mem.memBlocks.Add(memBlock);
                        }
                        else if (fields[0] == "platform")
                        {
                            // Platform text info record
                            foreach (string s in fields)
                            {
                                // Every field, including the leading "platform" tag, is appended
                                // as a separate info line.
                                Mem.memInfoText.Add(s);
                            }
                        }
                        else if (fields[0] == "thread")
                        {
                            // Thread info record
                            const int index = 2;
                            // Only the third field is kept, and names are appended in file order.
                            Mem.memThreadNames.Add(fields[index]);
                        }
                    }
                }

                Mem.memBlocks.SuppressOnCollectionChanged = false;

                // Update the window title
                this.SetAppTitle(" : " + filename);

                // Add to the most recent file menu
                this.recentFileManager.AddFile(filename);

                // Add unique thread id map to indices
                List<int> memThreadKeys = new List<int>(Mem.memThreadMap.Keys);
                for (int threadIndex = 0; threadIndex < memThreadKeys.Count; threadIndex++)
                {
                    // Distinct ids get indices 0 to n-1 in key enumeration order; three distinct
                    // ids map to 0, 1 and 2.
                    Mem.memThreadMap[memThreadKeys[threadIndex]] = threadIndex;
                }

                // Repopulate all the views
                this.userHeapGridView.Repopulate();
                this.userHeapTreeViewText.Repopulate();
                this.userHeapTreeViewCall.Repopulate();

                // Add panes for each heap
                foreach (var memHeapInfo in Mem.memHeaps)
                {
                    // Panes are created in memHeaps order, so pane order matches heap index.
                    this.AddHeapPane(memHeapInfo);
                }

                // Update the user heap panes after they have been created in AddHeapPane
                foreach (UserHeapControlInfo heapControlInfo in this.userHeapControls)
                {
                    // Runs after every pane exists, so each view is repopulated once against the
                    // fully loaded data.
                    heapControlInfo.heapInfoControl.Repopulate();
                    heapControlInfo.heapBlockControl.Repopulate();
                }

                this.userHeapTimeView.Repopulate();
                this.userHeapChartView.Repopulate();
            }
            catch (Exception ex)
            {
                // A malformed number, a missing field or an unknown enum name ends up here. The
                // title, recent list and views are then left unchanged from the reset state.
                MyException.ExceptionMsg(ex.ToString());
            }
        }

        private void DocumentOpenAllowed(object sender, CanExecuteRoutedEventArgs e)
        {
            // Open is always enabled, even while a file is loaded.
            e.CanExecute = true;
        }

        private void DocumentOpen(object sender, ExecutedRoutedEventArgs e)
        {
            this.FileOpenHelper();
        }

        void MenuItem_Export_Click(object sender, RoutedEventArgs e)
        {

            // Create our SaveFileDialog object
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                FileName = "MemoryReportExport",
                DefaultExt = ".html",
                Filter = "HTML Files|*.html|Text files|*.txt|CSV Files|*.csv|ExcelML files|*.xls"
            };

            // Display SaveFileDialog
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // Save the file
                string fileName = saveFileDialog.FileName;
                GridViewExportOptions exportOptions = new GridViewExportOptions();
                bool exportOK = true;
                // The extension is compared upper-cased, so "report.Csv" exports as CSV and
                // "report.xls" as ExcelML. Any other extension gets a warning and nothing is
                // written.
                switch (System.IO.Path.GetExtension(fileName).ToUpper())
                {
                    case ".CSV":
                        exportOptions.Format = ExportFormat.Csv;
                        break;
                    case ".HTML":
                        exportOptions.Format = ExportFormat.Html;
                        break;
                    case ".TXT":
                        exportOptions.Format = ExportFormat.Text;
                        break;
                    case ".XLS":
                        exportOptions.Format = ExportFormat.ExcelML;
                        break;
                    default:
                        exportOK = false;
                        break;
                }

                if (exportOK)
                {
                    try
                    {
                        // Saving file
                        using (Stream stream = saveFileDialog.OpenFile())
                        {
                            exportOptions.ShowColumnHeaders = true;
                            exportOptions.ShowColumnFooters = true;
                            exportOptions.ShowGroupFooters = false;
                            // Only the heap grid is exported, with column headers and footers but
                            // without group footers.
                            this.userHeapGridView.dataGridHeapView.Export(stream, exportOptions);
                        }
                    }
                    catch (Exception ex)
                    {
                        MyException.ExceptionMsg(ex.ToString());
                    }
                }
                else
                {
                    MyUtils.WarningDialog("Invalid file type");
                }
            }
        }

        private void DocumentExitAllowed(object sender, CanExecuteRoutedEventArgs e)
        {
            // Exit is always enabled; closing raises Window_Closing, which saves all settings.
            e.CanExecute = true;
        }

        private void DocumentExit(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }


        private void DocumentHelpAllowed(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is always enabled.
            e.CanExecute = true;
        }

        private void DocumentHelp(object sender, ExecutedRoutedEventArgs e)
        {
            // Open help in a navigation window
            NavigationWindow navigationWindow = new NavigationWindow();
            const string helpFilename = @"\\help.example\media-library\OnlineHelp\RalvoRia\Index.htm";
            Uri htmLocation = new Uri(helpFilename, UriKind.Absolute);
            navigationWindow.Source = htmLocation;
            navigationWindow.Show();
        }

        private void MenuItem_About_Click(object sender, RoutedEventArgs e)
        {
            string compilationDate;
            // The version and build date both come from MyUtils; the date arrives through the out
            // parameter.
            Version version = MyUtils.GetProductVersion(out compilationDate);

            string msg = "(C) Copyright 2011 Northwind Labs Inc.\n\n" +
                   string.Format("Version\t= {0}\nBuilt\t= {1}\n", version, compilationDate);

            MessageBox.Show(
                msg,
                MyUtils.GetProductName(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        void RestoreTheme()
        {
            // With no standard themes, selectedTheme stays unset and no theme is applied.
            if (this.availableThemes.Count > 0)
            {
                // restore any pre-themed selected themes
                this.selectedTheme = Settings.Default.theme;

                // select the latest theme if not restored
                if (!this.availableThemes.Contains(this.selectedTheme))
                {
                    // A saved name not in the list, such as an empty one on first run, falls back
                    // to the last standard theme name.
                    this.selectedTheme = this.availableThemes[this.availableThemes.Count - 1];
                }

                // apply the selected theme
                switch (this.selectedTheme)
                {
                    case "Office_Black":
                        StyleManager.ApplicationTheme = new Office_BlackTheme();
                        break;
                    case "Office_Blue":
                        StyleManager.ApplicationTheme = new Office_BlueTheme();
                        break;
                    case "Office_Silver":
                        StyleManager.ApplicationTheme = new Office_SilverTheme();
                        break;
                    case "Summer":
                        StyleManager.ApplicationTheme = new SummerTheme();
                        break;
                    case "Vista":
                        StyleManager.ApplicationTheme = new VistaTheme();
                        break;
                    case "Windows7":
                        StyleManager.ApplicationTheme = new Windows7Theme();
                        break;
                    case "Transparent":
                        StyleManager.ApplicationTheme = new TransparentTheme();
                        break;
                    case "Expression_Dark":
                        StyleManager.ApplicationTheme = new Expression_DarkTheme();
                        break;
                    // A listed name without a case here leaves the library's default theme in
                    // effect.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Must run after InitializeComponent, which creates the menu fields, and after
        /// LoadWindowState, so the loaded recent files are appended.
        /// </summary>
        void UpdateMenus()
        {
            // remove any animations
            AnimationManager.SetAnimationSelector(this.radMenu1, null);

            // update the menu with the current theme
            foreach (RadMenuItem item in this.MenuItem_Theme.Items)
            {
                // Only the item matching the restored theme is checked, and the loop stops at the
                // first match.
                if ((string)item.Header == this.selectedTheme)
                {
                    item.IsChecked = true;
                    break;
                }
            }

            // add the most recent files
            this.recentFileManager.AddToMenu(this.MenuItem_File, this.MenuItem_FileOpen_Click);
        }

        /// <summary>
        /// Records the chosen name and unchecks the sibling items. The theme is applied at the next
        /// start, when RestoreTheme reads the name saved on close.
        /// </summary>
        void MenuItem_SetTheme(object sender, RoutedEventArgs e)
        {
            RadMenuItem item = sender as RadMenuItem;
            this.selectedTheme = item.Header as string;
            RadMenuItem parent = item.ParentOfType<RadMenuItem>();
            foreach (RadMenuItem subItem in parent.Items)
            {
                if ((string)subItem.Header != this.selectedTheme)
                {
                    subItem.IsChecked = false;
                }
            }
        }

        private void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Data that is not a file drop yields null and is ignored.
            var fileNames = e.Data.GetData(System.Windows.DataFormats.FileDrop, true) as string[];
            if (fileNames == null)
            {
                return;
            }
            foreach (string filename in fileNames)
            {
                // Only the first dropped file ending in lower-case ".txt" is opened, and it opens
                // at once rather than being queued. ".TXT" does not match.
                if (Path.GetExtension(filename) == ".txt")
                {
                    this.FileOpenFunc(filename);
                    return;
                }
            }
        }

        #region Window State/Layout

        void LoadWindowState()
        {
            // Restore window size and shape
            Width = Settings.Default.windowW;
            // These properties raise LocationChanged and SizeChanged only after the constructor
            // wires those handlers, and IsLoaded keeps them from saving anyway.
            Left = Settings.Default.windowX;
            Height = Settings.Default.windowH;
            Top = Settings.Default.windowY;

            // Restore recent files
            this.recentFileManager.Load(Settings.Default.recentFiles);
        }

        void LoadDockingState()
        {
            // get saved layout
            string layout = Settings.Default.dockingLayoutMainWindow;

            // read saved layout data
            if ((layout != null) && (layout.Length > 0))
            {
                using (MemoryStream str = new MemoryStream())
                {
                    using (StreamWriter sw = new StreamWriter(str))
                    {
                        // The saved layout string is written into a memory stream and rewound to
                        // position 0 so LoadLayout reads it from the start.
                        sw.Write(layout);
                        sw.Flush();
                        str.Position = 0;
                        this.radDockingMainWindow.LoadLayout(str);
                    }
                }
            }
        }

        void SaveWindowState()
        {
            // State is recorded unless minimized, so closing while minimized reopens in the last
            // normal or maximized state.
            if ((this.WindowState != WindowState.Minimized) && (this.IsLoaded))
            {
                Settings.Default.windowState = (int)WindowState;
            }
            // Geometry is recorded only in Normal state, so maximizing does not overwrite the
            // restore bounds.
            if ((this.WindowState == WindowState.Normal) && (this.IsLoaded))
            {
                Settings.Default.windowX = this.Left;
                Settings.Default.windowY = this.Top;
                Settings.Default.windowW = this.Width;
                Settings.Default.windowH = this.Height;
            }
        }

        void SaveFinalState()
        {
            // Save window size and shape
            this.SaveWindowState();

            // Save the docking layout
            using (MemoryStream str = new MemoryStream())
            {
                // SaveLayout leaves the stream at its end; rewinding lets the reader return the
                // whole layout as one string.
                this.radDockingMainWindow.SaveLayout(str);
                str.Position = 0;

                using (StreamReader sr = new StreamReader(str))
                {
                    string layout = sr.ReadToEnd();
                    Settings.Default.dockingLayoutMainWindow = layout;
                }
            }

            // Save recent files and theme
            Settings.Default.recentFiles = this.recentFileManager.Save();
            Settings.Default.theme = this.selectedTheme;

            // Save all settings
            Settings.Default.Save();
        }

        #endregion

        private void ResetControls()
        {
            // Clears the title and every view before a new file loads, in the same order the views
            // are later repopulated.
            this.SetAppTitle(string.Empty);
            this.userHeapGridView.Reset();
            this.userHeapTreeViewText.Reset();
            this.userHeapTreeViewCall.Reset();
            this.ResetHeapPanes();
            this.userHeapTimeView.Reset();
            this.userHeapChartView.Reset();
        }

        public void ResetHeapPanes()
        {
            // The tracked controls and both pane groups are cleared together, so userHeapControls
            // always matches the panes shown.
            userHeapControls.Clear();
            this.userHeapBlockPaneGroup.Items.Clear();
            this.userHeapInfoPaneGroup.Items.Clear();
            // After clearing, the selection is reset to the first slot, ready for the first pane
            // that AddHeapPane adds.
            this.userHeapBlockPaneGroup.SelectedIndex = 0;
            this.userHeapInfoPaneGroup.SelectedIndex = 0;
        }

        public void AddHeapPane(Mem.MemHeap mh)
        {
            RadPane pane;

            // Heap block chart
            UserHeapBlockView hv = new UserHeapBlockView();
            hv.SetHeapInd(mh.HeapInd);
            pane = new RadPane();
            // For heap index 1 with id 5, the headers are "Heap 5" and "Heap 5 Info" and the tags
            // are "Heap1" and "Heap1Info".
            pane.Header = string.Format("Heap {0}", mh.HeapId);
            pane.CanUserClose = false;
            pane.CanDockInDocumentHost = false;
            pane.ContextMenuTemplate = null;
            // The serialization tag ties this pane to the saved docking layout by heap index
            // rather than by heap id.
            RadDocking.SetSerializationTag(pane, string.Format("Heap{0}", mh.HeapInd));
            pane.Content = hv;
            this.userHeapBlockPaneGroup.Items.Add(pane);
            // Re-selecting index 0 after each add keeps the first heap's pane active.
            this.userHeapBlockPaneGroup.SelectedIndex = 0;

            // Heap Infoblock
            UserHeapInfoView iv = new UserHeapInfoView();
            iv.SetHeapInd(mh.HeapInd);
            pane = new RadPane();
            pane.Header = string.Format("Heap {0} Info", mh.HeapId);
            pane.CanUserClose = false;
            pane.CanDockInDocumentHost = false;
            pane.ContextMenuTemplate = null;
            RadDocking.SetSerializationTag(pane, string.Format("Heap{0}Info", mh.HeapInd));
            pane.Content = iv;
            this.userHeapInfoPaneGroup.Items.Add(pane);
            this.userHeapInfoPaneGroup.SelectedIndex = 0;

            // Store control so can update
            UserHeapControlInfo info = new UserHeapControlInfo(hv, iv);
            userHeapControls.Add(info);
        }
    }
}
