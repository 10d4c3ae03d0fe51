/*
 * A WPF main window for editing a test-framework data set that is loaded from and saved to XML
 * files. The constructor restores user settings, sends every log line to a rich-text pane and
 * resets to an empty document; the first Loaded event then restores the window state and docking
 * layout, and opens a file named on the command line or else the most recent one. Unsaved changes
 * are found by serializing the current data to an XML string and comparing it with
 * CurrentSaveData, a snapshot taken after each reset, open and save. DestructiveOk uses that
 * comparison before New, Open and closing. The nested RecentFileManager keeps up to nine paths,
 * newest first, and shows them as numbered items under the File menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;

using EDLClassLib;

using Microsoft.Win32;

using NLog;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace NorraNix
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Guards the one-time setup in Window_Loaded, because Loaded can be raised more than once
        /// for a window.
        /// </summary>
        private bool firstLoaded = true;

        public MainWindow()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler only records the exception; it cannot keep the process from ending.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);

            // This carries user settings forward from a previous build's settings store, once, on
            // this build's first start; the final Save keeps the cleared flag. It must run before
            // any setting is read.
            if (NorraNix.Properties.Settings.Default.upgradeRequired)
            {
                NorraNix.Properties.Settings.Default.Upgrade();
                NorraNix.Properties.Settings.Default.upgradeRequired = false;
            }

            // Must come before anything that touches named controls: LogToMainPane uses
            // richTextBox_LogMain, and Reset uses the tree views and the thread pane.
            InitializeComponent();

            Title = MyUtils.GetProductName();

            // LogToMainPane adds its rule to whatever configuration exists after Log.Init, or
            // creates a new one if there is none.
            Log.Init();
            LogToMainPane();

            TestFramework.BuildInstructionList();
            // Reset takes the first snapshot from the empty data, so IsDirty stays false until
            // something is edited.
            Reset();

            // Holding Shift at start-up skips the saved size, position and recent-file list;
            // Window_Loaded checks Shift again to skip the docking layout and the automatic file
            // open.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                LoadWindowState();

            // The recent-file menu is built once LoadWindowState has loaded the list.
            UpdateMenus();

            Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
            SizeChanged += new SizeChangedEventHandler(Window_SizeChanged);
            LocationChanged += new EventHandler(Window_LocationChanged);

            // The saved WindowState, the command line and the docking layout are applied only when
            // the window has loaded.
            Loaded += new RoutedEventHandler(Window_Loaded);  
        }

        /// <summary>
        /// Every line of the log (Log.logger) is also shown in the main Log pane, coloured by its
        /// level.
        /// </summary>
        private void LogToMainPane()
        {
            NLog.Config.LoggingConfiguration config = LogManager.Configuration ?? new NLog.Config.LoggingConfiguration();
            // The callback runs on whichever thread logged, so the pane is updated through
            // Dispatcher.BeginInvoke, which queues the update rather than waiting for it.
            NLog.Targets.MethodCallTarget target = new NLog.Targets.MethodCallTarget("logMain", (logEvent, parameters) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Windows.Documents.TextPointer end = richTextBox_LogMain.Document.ContentEnd;
                    // The range is empty and sits at the end of the document, so setting Text
                    // appends there and the colour applies only to the new line.
                    System.Windows.Documents.TextRange range = new System.Windows.Documents.TextRange(end, end);
                    range.Text = logEvent.FormattedMessage + "\r";
                    range.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, Log.TextColour(logEvent.Level));
                    richTextBox_LogMain.ScrollToEnd();
                }));
            });
            // Trace through Fatal covers every level, so nothing is filtered out of the pane.
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, target);
            // Assigning Configuration again makes NLog apply the new rule to loggers that already
            // exist.
            LogManager.Configuration = config;
        }

        private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            Console.WriteLine("Uncaught Exception : " + ex.Message);
            // Log.logger can be null if the exception comes before Log.Init, for example during
            // the settings upgrade; then only the console gets the message.
            if (Log.logger != null)
                Log.logger.FatalException("Uncaught Exception", ex);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (firstLoaded)
            {
                firstLoaded = false;
                
                // remove the animation selector so that the 
                // initial WindowState change is instantaneous
                Telerik.Windows.Controls.Animation.AnimationManager.SetAnimationSelector(radMenu1, null);
                // SaveWindowState never stores Minimized, so once it has saved a value, this
                // restores either Normal or Maximized.
                WindowState = (WindowState)NorraNix.Properties.Settings.Default.windowState;

                // The comms library is shut down in Window_Closing, and only if the close goes
                // ahead.
                TestFramework.commsLib.Init();

                // on load command line
                string cmdLine = Environment.CommandLine;
                // Environment.CommandLine starts with the program path, so two entries mean
                // exactly one file argument. With no arguments or with several, the most recent
                // file is used instead.
                string[] args = MyUtils.SplitArgString(ref cmdLine, null);
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                {
                    LoadDockingState();

                    string filename = null;
                    if (args.Length == 2)
                        filename = args[1];
                    else
                        filename = recentFileManager.MostRecentFilename();

                    // MostRecentFilename returns null when the list is empty; the open is queued
                    // so that loading finishes first.
                    if (filename != null)
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { FileOpenFunc(filename); }));
                }
            }
        }

        private void Window_LocationChanged(object sender, System.EventArgs e)
        {
            // Records the position in the in-memory settings only; they reach disk in
            // SaveFinalState.
            SaveWindowState();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SaveWindowState();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If the user declines to lose changes, the close is cancelled, and neither settings
            // nor comms shutdown happen.
            if (DestructiveOk())
            {
                SaveFinalState();
                TestFramework.commsLib.Shutdown();
            }
            else
                e.Cancel = true;
         }

        private void UpdateMenus()
        {
            // Each recent-file item reopens its file through MenuItem_FileOpen_Click.
            recentFileManager.AddToMenu(MenuItem_File, MenuItem_FileOpen_Click);
        }

        private void MenuItem_FileOpen_Click(object sender, RoutedEventArgs e)
        {
            RadMenuItem item = sender as RadMenuItem;

            string s = item.Header as string;
            int n = 2;
            // AddToMenu builds headers as "{number} {path}", so dropping two characters removes
            // the digit and the space. For example, "3 C:\data\a.xml" becomes "C:\data\a.xml".
            // This works because the list is capped at nine, so the number is always one digit.
            string filename = s.Substring(n, s.Length - n);

            // queue call to BeginInvoke so that Click is completed and focus is returned properly after LoadForm completed
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { FileOpenFunc(filename); }));
        }

        private void MenuItem_FileOpen_(object sender, RoutedEventArgs e)
        {
            RadMenuItem item = sender as RadMenuItem;

            string s = item.Header as string;
            int n = 2;
            string filename = s.Substring(n, s.Length - n);

            // queue call to BeginInvoke so that Click is completed and focus is returned properly after LoadForm completed
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { FileOpenFunc(filename); }));
        }

        private void RadMenuItem_Click_New(object sender, RadRoutedEventArgs e)
        {
            // Reset discards the current data and takes a new empty snapshot.
            if (DestructiveOk())
                Reset();
        }

        private void RadMenuItem_Click_Open(object sender, RadRoutedEventArgs e)
        {
            if (DestructiveOk())
            {
                OpenFileDialog dlg = new OpenFileDialog();
                // Only a suggested name for the dialog.
                dlg.FileName = "EuroNetworkControlData.xml";
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML files|*.xml";
                if (dlg.ShowDialog() == true)
                {
                    string filename = dlg.FileName;
                    FileOpenFunc(filename);
                }
            }
        }

        private void RadMenuItem_Click_Save(object sender, RadRoutedEventArgs e)
        {
            // Reset sets CurrentFilename to empty, so a document that has never been opened or
            // saved goes to Save As.
            if (CurrentFilename.Length != 0)
                FileSaveFunc(CurrentFilename);
            else
                RadMenuItem_Click_SaveAs(sender, e);
        }

        private void RadMenuItem_Click_SaveAs(object sender, RadRoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = "EuroNetworkControlData.xml";
            dlg.DefaultExt = ".xml"; 
            dlg.Filter = "XML files|*.xml";
            if (dlg.ShowDialog() == true)
            {
                string filename = dlg.FileName;
                FileSaveFunc(filename);
            }
        }

        private void RadMenuItem_Click_Exit(object sender, RadRoutedEventArgs e)
        {
            // Window_Closing asks about unsaved changes.
            Close();
        }

        private void MenuItem_Help_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow win = new NavigationWindow();
            Uri uri = new Uri(@"\\server-1.example\Cylebex-Media-Library\OnlineHelp\NorraNix\Index.htm", UriKind.Absolute);
            win.Source = uri;
            win.Show();
        }

        private void MenuItem_About_Click(object sender, RoutedEventArgs e)
        {
            string date;
            Version version = MyUtils.GetProductVersion(out date);
            string str = "(C) Copyright 2011 Syranor Developments Ltd.";
            str += "\n\n";
            str += "Version\t= " + version + "\n";
            str += "Built\t= " + date + "\n";
            MessageBox.Show(str, MyUtils.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Builds the comparison text used by IsDirty and by the snapshots: the current data is
        /// serialized into memory and read back as a string. If serialization throws, a message box
        /// is shown and an empty string is returned.
        /// </summary>
        private string FileGetSaveData()
        {
            string data = string.Empty;
            try
            {
                // create data file
                TestFramework.SaveData xmlData = TestFramework.GetSaveData();

                // create regular xml data file
                XmlSerializer xml = new XmlSerializer(typeof(TestFramework.SaveData));
                using (MemoryStream stream = new MemoryStream())
                {
                    xml.Serialize(stream, xmlData);
                    // Without rewinding, the reader would start at the end of the stream and
                    // return an empty string.
                    stream.Position = 0;

                    using (StreamReader sr = new StreamReader(stream))
                    {
                        data = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("exception!");
            }

            return data;
        }

        private void FileOpenFunc(string filename)
        {
            try
            {
                // Resetting first means a file that fails to deserialize leaves an empty document
                // with no filename.
                Reset();

                TestFramework.SaveData saveData = new TestFramework.SaveData();
                XmlSerializer xml = new XmlSerializer(typeof(TestFramework.SaveData));
                using (StreamReader sr = new StreamReader(filename))
                {
                    saveData = (TestFramework.SaveData)xml.Deserialize(sr);
                }

                // set data
                TestFramework.SetLoadData(saveData);

                CurrentFilename = filename;
                // The snapshot is taken after SetLoadData, so a file that has just loaded is not
                // dirty. Comparing re-serialized data rather than the file text means the file's
                // own formatting never counts as a change.
                CurrentSaveData = FileGetSaveData();

                // Opening a file does not add it to the recent list; only FileSaveFunc does that.
                treeView_Tests.treeView_Tests.ExpandAll();
            }
            catch (Exception)
            {
                MessageBox.Show("load exception");
            }
        }

        private void FileSaveFunc(string filename)
        {
            try
            {
                FileGetSaveData();

                // create data file
                TestFramework.SaveData saveData = TestFramework.GetSaveData();

                XmlSerializer xml = new XmlSerializer(typeof(TestFramework.SaveData));
                // StreamWriter overwrites any existing file at that path.
                using (StreamWriter sw = new StreamWriter(filename))
                {
                    xml.Serialize(sw, saveData);
                }

                CurrentFilename = filename;
                // A fresh snapshot of what was just written clears the dirty state.
                CurrentSaveData = FileGetSaveData();

                // Moves or adds the path to the top of the recent list and rebuilds the menu.
                recentFileManager.AddFile(filename);
            }
            catch (Exception)
            {
                MessageBox.Show("exception!");
            }
        }

        // on drop
        private void Window_Drop(object sender, DragEventArgs e)
        {
            // FileDrop data is an array of paths; it is null when the drop carries no files.
            string[] str = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (str == null)
                return;
            foreach (string filename in str)
            {
                // The extension is lower-cased so ".XML" also matches. Only the first XML file in
                // the drop is opened and the rest are ignored.
                string extension = Path.GetExtension(filename).ToLower();
                if (extension == ".xml")
                {
                    FileOpenFunc(filename);
                    break;
                }
            }
        }

        // don't close dock panes - just hide them
        #region don't close dock panes
        private void RadDocking_PreviewClose(object sender, StateChangeEventArgs e)
        {
            foreach (RadPane pane in e.Panes)
            {
                if (pane.IsFloating == true)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { }));
                }
            }
            // Handled is set for every close request, whether the pane is floating or docked.
            e.Handled = true;
        }
        #endregion
        #region Application Settings

        private void LoadWindowState()
        {
            // These bounds were recorded only while the window was Normal, so they are the restore
            // size, never the maximized screen size.
            Width = NorraNix.Properties.Settings.Default.windowW;
            Left = NorraNix.Properties.Settings.Default.windowX;
            Height = NorraNix.Properties.Settings.Default.windowH;
            Top = NorraNix.Properties.Settings.Default.windowY;

            // Load ignores a null collection, so the manager keeps its empty list when nothing has
            // been saved yet.
            recentFileManager.Load(NorraNix.Properties.Settings.Default.recentFiles);  
        }

        private void LoadDockingState()
        {
            string strLayout = NorraNix.Properties.Settings.Default.dockingLayout;
            // A null or empty layout leaves the layout defined in XAML unchanged.
            if (strLayout != null && strLayout.Length != 0)
            {
                using (MemoryStream mem = new MemoryStream())
                {
                    using (StreamWriter sr = new StreamWriter(mem))
                    {
                        sr.Write(strLayout);
                        // Flush pushes the text into the MemoryStream and the rewind lets
                        // LoadLayout read from the start. The writer stays open until after
                        // LoadLayout, because disposing it also closes mem.
                        sr.Flush();
                        mem.Position = 0;
                        radDocking1.LoadLayout(mem);
                    }
                }
            }
        }

        /// <summary>
        /// The two checks are independent. WindowState is recorded unless the window is minimized,
        /// so it never reopens minimized. Bounds are recorded only in Normal, so maximizing does
        /// not replace the restore size. The IsLoaded checks ignore size and location changes
        /// raised before the window has loaded.
        /// </summary>
        private void SaveWindowState()
        {
            if (WindowState != WindowState.Minimized)
            {
                if (!IsLoaded)
                    return;

                NorraNix.Properties.Settings.Default.windowState = (int)WindowState;
            }

            if (WindowState == WindowState.Normal)
            {
                if (!IsLoaded)
                    return;

                NorraNix.Properties.Settings.Default.windowX = Left;
                NorraNix.Properties.Settings.Default.windowY = Top;

                NorraNix.Properties.Settings.Default.windowW = Width;
                NorraNix.Properties.Settings.Default.windowH = Height;
            }
        }

        private void SaveFinalState()
        {
            SaveWindowState();

            // docking
            using (MemoryStream mem = new MemoryStream())
            {
                // The layout is written as text and read back into a string setting, which is the
                // reverse of LoadDockingState.
                radDocking1.SaveLayout(mem);
                mem.Position = 0;
                using (StreamReader sr = new StreamReader(mem))
                {
                    string layout = sr.ReadToEnd();
                    NorraNix.Properties.Settings.Default.dockingLayout = layout;
                }
            }

            // Save hands back the manager's own collection.
            NorraNix.Properties.Settings.Default.recentFiles = recentFileManager.Save();

            // The only call that writes settings to disk, so every settings change made during the
            // session is persisted here.
            NorraNix.Properties.Settings.Default.Save();
        }

        #endregion

        #region test framework integration
        /// <summary>
        /// The whole data set is re-serialized on each read. An edit that is later undone back to
        /// the same values produces the same text, so it is no longer dirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // get data
                string save = FileGetSaveData();

                // compare
                int diff = string.Compare(save, CurrentSaveData);
                return !(diff == 0);
            }
        }

        public string CurrentFilename
        {
            get { return currentFilename; }
            // The title follows the filename, for example "Product : C:\x.xml"; after Reset it
            // ends with " : ".
            set
            {
                currentFilename = value;
                Title = MyUtils.GetProductName() + " : " + currentFilename;
            }
        }
        private string currentFilename;

        /// <summary>
        /// The serialized text of the last reset, open or save; IsDirty compares against it.
        /// </summary>
        public string CurrentSaveData { get; set; }
#endregion

        /// <summary>
        /// A field initializer, so it exists before the constructor body runs and LoadWindowState
        /// can use it.
        /// </summary>
        public RecentFileManager recentFileManager = new RecentFileManager();

        /// <summary>
        /// The data, the thread pane's binding and both trees are cleared before the snapshot, so
        /// the snapshot describes the empty document.
        /// </summary>
        public void Reset()
        {
            TestFramework.tests.Reset();
            radPane_ThreadContainer.DataContext = null;

            treeView_Instructions.Reset();
            treeView_Tests.Reset();

            CurrentFilename = string.Empty;
            CurrentSaveData = FileGetSaveData();
        }

        /// <summary>
        /// Returns true without asking when nothing has changed; otherwise Yes continues and No
        /// stops the caller.
        /// </summary>
        public bool DestructiveOk()
        {
            bool ok = true;
            if (IsDirty)
            {
                string caption = MyUtils.GetProductName();
                string messageBoxText = "File has been modified but not saved.\n\nDo you want to continue?";
                MessageBoxButton button = MessageBoxButton.YesNo;
                MessageBoxImage icon = MessageBoxImage.Exclamation;
                MessageBoxResult result = MessageBox.Show(messageBoxText, caption, button, icon);
                ok = result == MessageBoxResult.Yes;
            }
            return ok;
        }

        /// <summary>
        /// Keeps the menu items it added so that it can later remove exactly those. AddToMenu must
        /// run before AddFile or RemoveFile, because UpdateMenu rebuilds under the rootMenuItem
        /// that AddToMenu stores.
        /// </summary>
        public class RecentFileManager
        {
            private RadMenuItem rootMenuItem;
            private RadRoutedEventHandler menuClick;

            public StringCollection Save()
            {
                return recentFiles;
            }

            public void Load(StringCollection recentFiles)
            {
                // A null argument keeps the current list.
                if (recentFiles != null)
                    this.recentFiles = recentFiles;
            }

            /// <summary>
            /// Appends a separator and one numbered item per path to the end of the given menu;
            /// nothing is added when the list is empty. For example, two files give a separator, "1
            /// a.xml" and "2 b.xml".
            /// </summary>
            public void AddToMenu(RadMenuItem menuItem, RadRoutedEventHandler menuClick)
            {
                rootMenuItem = menuItem;
                this.menuClick = menuClick;

                if (recentFiles.Count > 0)
                {
                    RadMenuItem mi = new RadMenuItem();
                    mi.IsSeparator = true;
                    menuItems.Add(mi);
                    menuItem.Items.Add(mi);

                    for (int i = 0; i < recentFiles.Count; i++)
                    {
                        mi = new RadMenuItem();
                        mi.Header = string.Format("{0} {1}", i + 1, recentFiles[i]);
                        mi.Click += menuClick;
                        menuItems.Add(mi);
                        menuItem.Items.Add(mi);
                    }
                }
            }

            private void UpdateMenu()
            {
                foreach (RadMenuItem menuItem in menuItems)
                {
                    // Only the items this manager added are removed, so the menu's fixed items
                    // stay.
                    rootMenuItem.Items.Remove(menuItem);
                }
                menuItems.Clear();

                AddToMenu(rootMenuItem, menuClick);
            }

            public void AddFile(string filename)
            {
                // Remove followed by Insert at position 0 moves an existing path to the top
                // without duplicating it. StringCollection matching is case-sensitive.
                recentFiles.Remove(filename);
                recentFiles.Insert(0, filename);

                // With ten entries, RemoveAt(9) drops the oldest one. The cap keeps the menu
                // numbers to one digit, which the two-character strip in MenuItem_FileOpen_Click
                // depends on.
                int maxFiles = 9;
                while (recentFiles.Count > maxFiles)
                    recentFiles.RemoveAt(maxFiles);

                UpdateMenu();
            }

            public void RemoveFile(string filename)
            {
                recentFiles.Remove(filename);
                UpdateMenu();
            }

            public string MostRecentFilename()
            {
                if (recentFiles.Count > 0)
                    return recentFiles[0];

                // With an empty list, Window_Loaded opens nothing.
                return null;
            }

            private StringCollection recentFiles = new StringCollection();
            /// <summary>
            /// A capacity of ten fits the separator plus nine files.
            /// </summary>
            private List<RadMenuItem> menuItems = new List<RadMenuItem>(10);
        }
    }
}
