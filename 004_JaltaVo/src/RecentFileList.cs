using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace JaltaVo
{
    /// <summary>
    /// The File menu's list of recently opened captures, newest first.
    /// </summary>
    public class RecentFileList : MenuItem
    {
        private const int MaxFiles = 10;
        private StringCollection fileNames = new StringCollection();

        public class MenuClickEventArgs : EventArgs
        {
            public MenuClickEventArgs(string filepath)
            {
                Filepath = filepath;
            }

            public string Filepath { get; private set; }
        }

        /// <summary>
        /// Raised with the path of the file whose menu entry was clicked.
        /// </summary>
        public event EventHandler<MenuClickEventArgs> MenuClick;

        public RecentFileList()
        {
            Header = "_Recent Files";
            Refresh();
        }

        public StringCollection FileNames
        {
            get { return fileNames; }
            set { fileNames = value; Refresh(); }
        }

        public void InsertFile(string fileName)
        {
            RemoveFile(fileName);
            fileNames.Insert(0, fileName);
            while (fileNames.Count > MaxFiles)
            {
                fileNames.RemoveAt(fileNames.Count - 1);
            }
            Refresh();
        }

        public void RemoveFile(string fileName)
        {
            for (int i = fileNames.Count - 1; i >= 0; i--)
            {
                if (string.Equals(fileNames[i], fileName, StringComparison.OrdinalIgnoreCase))
                {
                    fileNames.RemoveAt(i);
                }
            }
            Refresh();
        }

        private void Refresh()
        {
            Items.Clear();
            for (int i = 0; i < fileNames.Count; i++)
            {
                string path = fileNames[i];
                MenuItem item = new MenuItem();
                item.Header = (i + 1).ToString() + " " + path.Replace("_", "__");
                item.Click += (s, e) =>
                {
                    if (MenuClick != null)
                    {
                        MenuClick(this, new MenuClickEventArgs(path));
                    }
                };
                Items.Add(item);
            }
            IsEnabled = fileNames.Count > 0;
        }
    }
}
