// Stand-in for Telerik RadControls' grid and tree list: WPF's DataGrid with Telerik's selection
// event, descriptor collections, export, and (for the tree list) rows for the expanded children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// Descriptors of a grid; clearing them clears the grid's sorting, filtering or grouping.
    /// </summary>
    public class DescriptorCollection : ObservableCollection<object>
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Arguments of RowIsExpandedChanged: the row's item.
    /// </summary>
    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class SelectionChangeEventArgs : EventArgs
    {
    }

    public enum ExportFormat
    {
        ExcelML,
        Html,
        Csv,
        Text
    }

    public class GridViewExportOptions
    {
        public ExportFormat Format { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public bool ShowColumnFooters { get; set; }
        public bool ShowGroupFooters { get; set; }
    }

    /// <summary>
    /// A column showing the member DataMemberBinding names.
    /// </summary>
    public class GridViewDataColumn : DataGridTextColumn
    {
        public BindingBase DataMemberBinding
        {
            get { return Binding; }
            set { Binding = value; }
        }
    }

    /// <summary>
    /// The grid behaviour RadGridView and RadTreeListView share.
    /// </summary>
    public class GridViewDataControl : DataGrid
    {
        private readonly DescriptorCollection filterDescriptors = new DescriptorCollection();
        private readonly DescriptorCollection sortDescriptors = new DescriptorCollection();
        private readonly DescriptorCollection groupDescriptors = new DescriptorCollection();

        public GridViewDataControl()
        {
            SelectionMode = DataGridSelectionMode.Extended;
            CanUserAddRows = false;
            filterDescriptors.CollectionChanged += (s, e) => Items.Filter = null;
            groupDescriptors.CollectionChanged += (s, e) => Items.GroupDescriptions.Clear();
            sortDescriptors.CollectionChanged += (s, e) =>
            {
                Items.SortDescriptions.Clear();
                foreach (DataGridColumn column in Columns)
                {
                    column.SortDirection = null;
                }
            };
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public DescriptorCollection FilterDescriptors
        {
            get { return filterDescriptors; }
        }

        public DescriptorCollection SortDescriptors
        {
            get { return sortDescriptors; }
        }

        public DescriptorCollection GroupDescriptors
        {
            get { return groupDescriptors; }
        }

        public bool IsFilteringAllowed { get; set; }

        public Visibility RowIndicatorVisibility
        {
            get { return (HeadersVisibility & DataGridHeadersVisibility.Row) != 0 ? Visibility.Visible : Visibility.Collapsed; }
            set { HeadersVisibility = value == Visibility.Visible ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangeEventArgs());
            }
        }

        /// <summary>
        /// The text a column shows for an item: the member its binding names.
        /// </summary>
        protected static string CellText(DataGridColumn column, object item)
        {
            DataGridBoundColumn bound = column as DataGridBoundColumn;
            Binding binding = bound != null ? bound.Binding as Binding : null;
            object value = item;
            if (binding != null && binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path))
            {
                foreach (string member in binding.Path.Path.Split('.'))
                {
                    if (value == null)
                    {
                        break;
                    }
                    System.Reflection.PropertyInfo property = value.GetType().GetProperty(member);
                    value = property != null ? property.GetValue(value, null) : null;
                }
            }
            return value != null ? Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture) : string.Empty;
        }
    }

    /// <summary>
    /// A grid that can write the columns and rows it shows.
    /// </summary>
    public class RadGridView : GridViewDataControl
    {
        /// <summary>
        /// Writes the shown columns (in display order) and rows (sorted and filtered as shown) as
        /// CSV, HTML, tab-separated text or SpreadsheetML.
        /// </summary>
        public void Export(Stream stream, GridViewExportOptions options)
        {
            List<DataGridColumn> columns = new List<DataGridColumn>();
            foreach (DataGridColumn column in Columns)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    columns.Add(column);
                }
            }
            columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));

            List<string[]> rows = new List<string[]>();
            if (options.ShowColumnHeaders)
            {
                rows.Add(columns.ConvertAll(c => Convert.ToString(c.Header)).ToArray());
            }
            foreach (object item in Items)
            {
                rows.Add(columns.ConvertAll(c => CellText(c, item)).ToArray());
            }

            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
            switch (options.Format)
            {
                case ExportFormat.Csv:
                    foreach (string[] row in rows)
                    {
                        writer.WriteLine(string.Join(",", Array.ConvertAll(row, v => "\"" + v.Replace("\"", "\"\"") + "\"")));
                    }
                    break;
                case ExportFormat.Text:
                    foreach (string[] row in rows)
                    {
                        writer.WriteLine(string.Join("\t", row));
                    }
                    break;
                case ExportFormat.Html:
                    writer.WriteLine("<table>");
                    for (int r = 0; r < rows.Count; r++)
                    {
                        string cell = (r == 0 && options.ShowColumnHeaders) ? "th" : "td";
                        writer.Write("<tr>");
                        foreach (string v in rows[r])
                        {
                            writer.Write("<" + cell + ">" + System.Net.WebUtility.HtmlEncode(v) + "</" + cell + ">");
                        }
                        writer.WriteLine("</tr>");
                    }
                    writer.WriteLine("</table>");
                    break;
                case ExportFormat.ExcelML:
                    SpreadsheetML.Write(writer, rows);
                    break;
            }
            writer.Flush();
        }
    }

    /// <summary>
    /// Writes rows of text as an Excel 2003 XML (SpreadsheetML) workbook.
    /// </summary>
    public static class SpreadsheetML
    {
        public static void Write(TextWriter writer, IEnumerable<string[]> rows)
        {
            writer.WriteLine("<?xml version=\"1.0\"?>");
            writer.WriteLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            writer.WriteLine("<Worksheet ss:Name=\"Sheet1\"><Table>");
            foreach (string[] row in rows)
            {
                writer.Write("<Row>");
                foreach (string v in row)
                {
                    double number;
                    bool isNumber = double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number);
                    writer.Write("<Cell><Data ss:Type=\"" + (isNumber ? "Number" : "String") + "\">" + SecurityElement.Escape(v) + "</Data></Cell>");
                }
                writer.WriteLine("</Row>");
            }
            writer.WriteLine("</Table></Worksheet></Workbook>");
        }
    }

    /// <summary>
    /// Where the children of a tree list row come from: the member its ItemsSource binding names.
    /// </summary>
    public class TreeListViewTableDefinition : DependencyObject
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(TreeListViewTableDefinition), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The member named by the binding (e.g. "Items").
        /// </summary>
        internal string ChildrenPath
        {
            get
            {
                Binding binding = BindingOperations.GetBinding(this, ItemsSourceProperty);
                return binding != null && binding.Path != null ? binding.Path.Path : null;
            }
        }
    }

    /// <summary>
    /// A grid of a hierarchy: its rows are the top items and, under each expanded item, its
    /// children, indented behind an expander in the first column.
    /// </summary>
    public class RadTreeListView : GridViewDataControl
    {
        private readonly Collection<TreeListViewTableDefinition> childTableDefinitions = new Collection<TreeListViewTableDefinition>();
        private readonly ObservableCollection<object> rows = new ObservableCollection<object>();
        private readonly Dictionary<object, int> levels = new Dictionary<object, int>();
        private readonly HashSet<object> expanded = new HashSet<object>();
        private Dictionary<object, object> parents;
        private IEnumerable source;
        private readonly TreeSelection selection;

        public RadTreeListView()
        {
            base.ItemsSource = rows;
            selection = new TreeSelection(this);
            DataGridTemplateColumn expanderColumn = new DataGridTemplateColumn();
            expanderColumn.CellTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(TreeListExpander)) };
            Columns.Add(expanderColumn);
        }

        public event EventHandler<RowEventArgs> RowIsExpandedChanged;

        public Collection<TreeListViewTableDefinition> ChildTableDefinitions
        {
            get { return childTableDefinitions; }
        }

        /// <summary>
        /// The top items, as the caller gave them.
        /// </summary>
        public new IEnumerable ItemsSource
        {
            get { return source; }
            set
            {
                INotifyCollectionChanged old = source as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= OnSourceChanged;
                }
                source = value;
                INotifyCollectionChanged changing = source as INotifyCollectionChanged;
                if (changing != null)
                {
                    changing.CollectionChanged += OnSourceChanged;
                }
                Rebuild();
            }
        }

        /// <summary>
        /// The selected items; adding one that sits under collapsed rows expands them first.
        /// </summary>
        public new IList SelectedItems
        {
            get { return selection; }
        }

        public void ExpandHierarchyItem(object item)
        {
            SetExpanded(item, true);
            foreach (object child in Children(item))
            {
                ExpandHierarchyItem(child);
            }
        }

        internal int LevelOf(object item)
        {
            int level;
            return levels.TryGetValue(item, out level) ? level : 0;
        }

        internal bool IsExpanded(object item)
        {
            return expanded.Contains(item);
        }

        internal bool HasChildren(object item)
        {
            foreach (object child in Children(item))
            {
                return true;
            }
            return false;
        }

        internal void SetExpanded(object item, bool value)
        {
            int index = rows.IndexOf(item);
            if (value == expanded.Contains(item))
            {
                return;
            }
            if (value)
            {
                expanded.Add(item);
                if (index >= 0)
                {
                    InsertChildren(item, index + 1);
                }
            }
            else
            {
                expanded.Remove(item);
                if (index >= 0)
                {
                    int level = LevelOf(item);
                    while (index + 1 < rows.Count && LevelOf(rows[index + 1]) > level)
                    {
                        rows.RemoveAt(index + 1);
                    }
                }
            }
        }

        /// <summary>
        /// The user's toggle of a row: raises RowIsExpandedChanged, which the expansions the code
        /// makes do not.
        /// </summary>
        internal void ToggleExpanded(object item, bool value)
        {
            SetExpanded(item, value);
            if (RowIsExpandedChanged != null)
            {
                RowIsExpandedChanged(this, new RowEventArgs(item));
            }
        }

        private IEnumerable Children(object item)
        {
            string path = childTableDefinitions.Count > 0 ? childTableDefinitions[0].ChildrenPath : null;
            if (path == null || item == null)
            {
                return new object[0];
            }
            System.Reflection.PropertyInfo property = item.GetType().GetProperty(path);
            IEnumerable children = property != null ? property.GetValue(item, null) as IEnumerable : null;
            return children ?? new object[0];
        }

        private int InsertChildren(object item, int index)
        {
            int level = LevelOf(item) + 1;
            foreach (object child in Children(item))
            {
                levels[child] = level;
                rows.Insert(index++, child);
                if (expanded.Contains(child))
                {
                    index = InsertChildren(child, index);
                }
            }
            return index;
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            rows.Clear();
            levels.Clear();
            parents = null;
            if (source == null)
            {
                return;
            }
            foreach (object item in source)
            {
                levels[item] = 0;
                rows.Add(item);
                if (expanded.Contains(item))
                {
                    InsertChildren(item, rows.Count);
                }
            }
        }

        /// <summary>
        /// Expands the ancestors of item so that it has a row.
        /// </summary>
        private void EnsureRow(object item)
        {
            if (rows.Contains(item) || source == null)
            {
                return;
            }
            if (parents == null)
            {
                parents = new Dictionary<object, object>();
                Stack<object> stack = new Stack<object>();
                foreach (object top in source)
                {
                    stack.Push(top);
                }
                while (stack.Count > 0)
                {
                    object next = stack.Pop();
                    foreach (object child in Children(next))
                    {
                        parents[child] = next;
                        stack.Push(child);
                    }
                }
            }
            List<object> ancestors = new List<object>();
            object parent;
            while (parents.TryGetValue(item, out parent))
            {
                ancestors.Insert(0, parent);
                item = parent;
            }
            foreach (object ancestor in ancestors)
            {
                SetExpanded(ancestor, true);
            }
        }

        /// <summary>
        /// The grid's own selection, with rows made for items added from outside.
        /// </summary>
        private class TreeSelection : IList
        {
            private readonly RadTreeListView owner;

            public TreeSelection(RadTreeListView owner)
            {
                this.owner = owner;
            }

            private IList Inner
            {
                get { return ((DataGrid)owner).SelectedItems; }
            }

            public int Add(object value)
            {
                owner.EnsureRow(value);
                return Inner.Add(value);
            }

            public object this[int index] { get { return Inner[index]; } set { Inner[index] = value; } }
            public bool IsReadOnly { get { return Inner.IsReadOnly; } }
            public bool IsFixedSize { get { return Inner.IsFixedSize; } }
            public int Count { get { return Inner.Count; } }
            public object SyncRoot { get { return Inner.SyncRoot; } }
            public bool IsSynchronized { get { return Inner.IsSynchronized; } }
            public void Clear() { Inner.Clear(); }
            public bool Contains(object value) { return Inner.Contains(value); }
            public int IndexOf(object value) { return Inner.IndexOf(value); }
            public void Insert(int index, object value) { owner.EnsureRow(value); Inner.Insert(index, value); }
            public void Remove(object value) { Inner.Remove(value); }
            public void RemoveAt(int index) { Inner.RemoveAt(index); }
            public void CopyTo(Array array, int index) { Inner.CopyTo(array, index); }
            public IEnumerator GetEnumerator() { return Inner.GetEnumerator(); }
        }
    }

    /// <summary>
    /// The expander of a tree list row: indented by the row's level, shown when it has children.
    /// </summary>
    public class TreeListExpander : ToggleButton
    {
        public TreeListExpander()
        {
            Width = 16;
            Height = 16;
            Padding = new Thickness(0);
            DataContextChanged += (s, e) => Update();
            Loaded += (s, e) => Update();
        }

        private RadTreeListView Tree
        {
            get { return this.ParentOfType<RadTreeListView>(); }
        }

        private void Update()
        {
            RadTreeListView tree = Tree;
            if (tree == null || DataContext == null)
            {
                return;
            }
            Margin = new Thickness(tree.LevelOf(DataContext) * 12, 0, 0, 0);
            Visibility = tree.HasChildren(DataContext) ? Visibility.Visible : Visibility.Hidden;
            IsChecked = tree.IsExpanded(DataContext);
            Content = IsChecked == true ? "-" : "+";
        }

        protected override void OnClick()
        {
            base.OnClick();
            RadTreeListView tree = Tree;
            if (tree != null)
            {
                tree.ToggleExpanded(DataContext, IsChecked == true);
                Update();
            }
        }
    }
}
