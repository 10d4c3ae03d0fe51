// Stand-in for Telerik RadControls' tree view, drag and drop, numeric and masked inputs: WPF's
// TreeView with a selected-items list, paths, renaming in place, and a drag from one tree item to
// another tree that asks the drag and drop queries and raises the drag events the trees handle.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.DragDrop;

namespace Telerik.Windows.Controls.DragDrop
{
    public class DragDropOptions
    {
        /// <summary>
        /// The dragged items (a Collection of object).
        /// </summary>
        public object Payload { get; set; }
    }

    /// <summary>
    /// Asks the handlers whether a drag may start, or a drop may happen; false refuses it.
    /// </summary>
    public class DragDropQueryEventArgs : RoutedEventArgs
    {
        public DragDropQueryEventArgs(RoutedEvent routedEvent, object source, DragDropOptions options) : base(routedEvent, source)
        {
            Options = options;
        }

        public DragDropOptions Options { get; private set; }
        public bool? QueryResult { get; set; }
    }

    public static class RadDragAndDropManager
    {
        public static readonly RoutedEvent DragQueryEvent = EventManager.RegisterRoutedEvent(
            "DragQuery", RoutingStrategy.Bubble, typeof(EventHandler<DragDropQueryEventArgs>), typeof(RadDragAndDropManager));

        public static readonly RoutedEvent DropQueryEvent = EventManager.RegisterRoutedEvent(
            "DropQuery", RoutingStrategy.Bubble, typeof(EventHandler<DragDropQueryEventArgs>), typeof(RadDragAndDropManager));
    }
}

namespace Telerik.Windows.Controls.MaskedTextBox
{
    /// <summary>
    /// The text box inside a masked input.
    /// </summary>
    public class ExtendedTextBox : TextBox
    {
    }
}

namespace Telerik.Windows.Controls.Input
{
    internal static class InputNamespace
    {
    }
}

namespace Telerik.Windows.Controls
{
    public enum DropPosition
    {
        Before,
        Inside,
        After
    }

    public enum BringIntoViewMode
    {
        Header,
        HeaderAndItems
    }

    public static class TextSearch
    {
        public static readonly DependencyProperty TextPathProperty = DependencyProperty.RegisterAttached(
            "TextPath", typeof(string), typeof(TextSearch), new PropertyMetadata(null));

        public static string GetTextPath(DependencyObject element)
        {
            return (string)element.GetValue(TextPathProperty);
        }

        /// <summary>
        /// The member of the items that typing, paths and renaming use.
        /// </summary>
        public static void SetTextPath(DependencyObject element, string path)
        {
            element.SetValue(TextPathProperty, path);
            System.Windows.Controls.TextSearch.SetTextPath(element, path);
        }
    }

    public class RadTreeViewDragEventArgs : RoutedEventArgs
    {
        public RadTreeViewDragEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadTreeViewDragEventHandler(object sender, RadTreeViewDragEventArgs e);

    public class RadTreeViewDragEndedEventArgs : RoutedEventArgs
    {
        public RadTreeViewDragEndedEventArgs(RoutedEvent routedEvent, object source, Collection<object> draggedItems, RadTreeViewItem target, DropPosition position)
            : base(routedEvent, source)
        {
            DraggedItems = draggedItems;
            TargetDropItem = target;
            DropPosition = position;
        }

        public Collection<object> DraggedItems { get; private set; }
        public RadTreeViewItem TargetDropItem { get; private set; }
        public DropPosition DropPosition { get; private set; }
    }

    public delegate void RadTreeViewDragEndedEventHandler(object sender, RadTreeViewDragEndedEventArgs e);

    public class RadTreeViewItemEditedEventArgs : RoutedEventArgs
    {
        public RadTreeViewItemEditedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadTreeViewItemEditedEventHandler(object sender, RadTreeViewItemEditedEventArgs e);

    /// <summary>
    /// A tree with a list of its selected items, item paths, renaming and drag and drop.
    /// </summary>
    public class RadTreeView : TreeView
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));
        public static readonly RoutedEvent PreviewDragStartedEvent = EventManager.RegisterRoutedEvent(
            "PreviewDragStarted", RoutingStrategy.Direct, typeof(RadTreeViewDragEventHandler), typeof(RadTreeView));
        public static readonly RoutedEvent PreviewDragEndedEvent = EventManager.RegisterRoutedEvent(
            "PreviewDragEnded", RoutingStrategy.Direct, typeof(RadTreeViewDragEndedEventHandler), typeof(RadTreeView));
        public static readonly RoutedEvent PreviewEditStartedEvent = EventManager.RegisterRoutedEvent(
            "PreviewEditStarted", RoutingStrategy.Direct, typeof(RadTreeViewItemEditedEventHandler), typeof(RadTreeView));
        public static readonly RoutedEvent PreviewEditedEvent = EventManager.RegisterRoutedEvent(
            "PreviewEdited", RoutingStrategy.Direct, typeof(RadTreeViewItemEditedEventHandler), typeof(RadTreeView));

        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private bool expandAll;
        private bool syncing;
        private RadTreeViewItem dragItem;
        private Point dragStart;
        private bool dragging;

        public RadTreeView()
        {
            selectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event RadTreeViewDragEventHandler PreviewDragStarted
        {
            add { AddHandler(PreviewDragStartedEvent, value); }
            remove { RemoveHandler(PreviewDragStartedEvent, value); }
        }

        public event RadTreeViewDragEndedEventHandler PreviewDragEnded
        {
            add { AddHandler(PreviewDragEndedEvent, value); }
            remove { RemoveHandler(PreviewDragEndedEvent, value); }
        }

        public event RadTreeViewItemEditedEventHandler PreviewEditStarted
        {
            add { AddHandler(PreviewEditStartedEvent, value); }
            remove { RemoveHandler(PreviewEditStartedEvent, value); }
        }

        public event RadTreeViewItemEditedEventHandler PreviewEdited
        {
            add { AddHandler(PreviewEditedEvent, value); }
            remove { RemoveHandler(PreviewEditedEvent, value); }
        }

        public bool IsEditable { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public BringIntoViewMode BringIntoViewMode { get; set; }
        public bool IsLineEnabled { get; set; }
        public bool IsRootLinesEnabled { get; set; }
        public bool IsDragDropEnabled { get; set; }
        public bool IsDragPreviewEnabled { get; set; }
        public bool IsDragTooltipEnabled { get; set; }
        public TimeSpan DropExpandDelay { get; set; }

        /// <summary>
        /// The selected items; clearing it clears the selection.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// The container of the selected item.
        /// </summary>
        public RadTreeViewItem SelectedContainer { get; internal set; }

        internal bool ExpandsAll
        {
            get { return expandAll; }
        }

        /// <summary>
        /// The container at path: the TextSearch.TextPath values of the items from the top,
        /// joined by separator; null when there is none.
        /// </summary>
        public RadTreeViewItem GetItemByPath(string path, string separator)
        {
            UpdateLayout();
            ItemsControl parent = this;
            RadTreeViewItem found = null;
            foreach (string part in path.Split(new[] { separator }, StringSplitOptions.None))
            {
                found = null;
                foreach (object item in parent.Items)
                {
                    if (part == TextOf(item))
                    {
                        found = parent.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                found.IsExpanded = true;
                found.UpdateLayout();
                parent = found;
            }
            return found;
        }

        /// <summary>
        /// Expands every item, and the items added later.
        /// </summary>
        public void ExpandAll()
        {
            expandAll = true;
            UpdateLayout();
            foreach (object item in Items)
            {
                RadTreeViewItem container = ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;
                if (container != null)
                {
                    container.ExpandSubtree();
                }
            }
        }

        internal string TextOf(object item)
        {
            string path = TextSearch.GetTextPath(this);
            if (item == null || path == null)
            {
                return item != null ? item.ToString() : null;
            }
            System.Reflection.PropertyInfo property = item.GetType().GetProperty(path);
            return property != null ? Convert.ToString(property.GetValue(item, null)) : null;
        }

        internal void SetText(object item, string text)
        {
            System.Reflection.PropertyInfo property = item.GetType().GetProperty(TextSearch.GetTextPath(this) ?? string.Empty);
            if (property != null && property.CanWrite)
            {
                property.SetValue(item, text, null);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            syncing = true;
            selectedItems.Clear();
            if (e.NewValue != null)
            {
                selectedItems.Add(e.NewValue);
            }
            syncing = false;
            object[] removed = e.OldValue != null ? new[] { e.OldValue } : new object[0];
            object[] added = e.NewValue != null ? new[] { e.NewValue } : new object[0];
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, added));
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!syncing && selectedItems.Count == 0 && SelectedContainer != null)
            {
                SelectedContainer.IsSelected = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.Key == Key.F2 && IsEditable && SelectedContainer != null)
            {
                SelectedContainer.IsInEditMode = true;
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragItem = ItemAt(e.OriginalSource as DependencyObject);
            dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (dragging || dragItem == null || !IsDragDropEnabled || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(this) - dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            RadTreeViewDragEventArgs started = new RadTreeViewDragEventArgs(PreviewDragStartedEvent, this);
            RaiseEvent(started);
            DragDropQueryEventArgs query = new DragDropQueryEventArgs(RadDragAndDropManager.DragQueryEvent, this,
                new DragDropOptions { Payload = new Collection<object> { dragItem.Item } });
            RaiseEvent(query);
            if (started.Handled || query.QueryResult == false)
            {
                dragItem = null;
                return;
            }
            dragging = true;
            CaptureMouse();
            Cursor = Cursors.Hand;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (!dragging)
            {
                dragItem = null;
                return;
            }
            dragging = false;
            ReleaseMouseCapture();
            Cursor = null;
            object dragged = dragItem.Item;
            dragItem = null;

            // The drop goes to the tree (and item) under the mouse, anywhere in the window.
            Window window = Window.GetWindow(this);
            HitTestResult hit = window != null ? VisualTreeHelper.HitTest(window, e.GetPosition(window)) : null;
            DependencyObject over = hit != null ? hit.VisualHit : null;
            RadTreeView target = FindAncestor<RadTreeView>(over);
            if (target == null)
            {
                return;
            }
            RadTreeViewItem targetItem = target.ItemAt(over);
            DropPosition position = DropPosition.Inside;
            if (targetItem != null)
            {
                FrameworkElement header = targetItem.HeaderElement;
                double y = e.GetPosition(header).Y;
                double height = header.ActualHeight;
                position = y < height / 4 ? DropPosition.Before : (y > height * 3 / 4 ? DropPosition.After : DropPosition.Inside);
            }
            DragDropQueryEventArgs query = new DragDropQueryEventArgs(RadDragAndDropManager.DropQueryEvent, target,
                new DragDropOptions { Payload = new Collection<object> { dragged } });
            target.RaiseEvent(query);
            if (query.QueryResult == false)
            {
                return;
            }
            target.RaiseEvent(new RadTreeViewDragEndedEventArgs(PreviewDragEndedEvent, target, new Collection<object> { dragged }, targetItem, position));
            e.Handled = true;
        }

        /// <summary>
        /// The item of this tree that element is part of.
        /// </summary>
        internal RadTreeViewItem ItemAt(DependencyObject element)
        {
            RadTreeViewItem item = FindAncestor<RadTreeViewItem>(element);
            return item != null && FindAncestor<RadTreeView>(item) == this ? item : null;
        }

        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }
    }

    /// <summary>
    /// An item of a RadTreeView, which can be renamed in place.
    /// </summary>
    public class RadTreeViewItem : TreeViewItem
    {
        private TextBox editor;
        private string oldText;
        private DataTemplate oldTemplate;

        /// <summary>
        /// The data item this container shows.
        /// </summary>
        public object Item
        {
            get { return DataContext; }
        }

        internal RadTreeView Tree
        {
            get { return this.ParentOfType<RadTreeView>(); }
        }

        /// <summary>
        /// The part showing the header (what a drop position is measured against).
        /// </summary>
        internal FrameworkElement HeaderElement
        {
            get { return (GetTemplateChild("PART_Header") as FrameworkElement) ?? this; }
        }

        /// <summary>
        /// While set, the header is a text box holding the item's text, shown in place of the
        /// header template; leaving it with Enter or the focus applies the text and asks
        /// PreviewEdited, Escape cancels.
        /// </summary>
        public bool IsInEditMode
        {
            get { return editor != null; }
            set
            {
                RadTreeView tree = Tree;
                if (value == IsInEditMode || tree == null)
                {
                    return;
                }
                if (value)
                {
                    RadTreeViewItemEditedEventArgs started = new RadTreeViewItemEditedEventArgs(RadTreeView.PreviewEditStartedEvent, tree);
                    tree.RaiseEvent(started);
                    if (started.Handled)
                    {
                        return;
                    }
                    oldText = tree.TextOf(Item);
                    editor = new TextBox { Text = oldText, MinWidth = 80 };
                    editor.KeyDown += (s, e) =>
                    {
                        if (e.Key == Key.Enter) { Commit(); e.Handled = true; }
                        if (e.Key == Key.Escape) { CancelEdit(); e.Handled = true; }
                    };
                    editor.LostKeyboardFocus += (s, e) => Commit();
                    oldTemplate = HeaderTemplate;
                    HeaderTemplate = null;
                    Header = editor;
                    editor.Loaded += (s, e) => { editor.Focus(); editor.SelectAll(); };
                }
                else
                {
                    Commit();
                }
            }
        }

        /// <summary>
        /// Leaves edit mode, putting the text back as it was before the edit.
        /// </summary>
        public void CancelEdit()
        {
            if (editor == null)
            {
                return;
            }
            RadTreeView tree = Tree;
            if (tree != null)
            {
                tree.SetText(Item, oldText);
            }
            EndEdit();
        }

        /// <summary>
        /// Shows the item through its header template again.
        /// </summary>
        private void EndEdit()
        {
            editor = null;
            Header = Item;
            HeaderTemplate = oldTemplate;
        }

        private void Commit()
        {
            if (editor == null)
            {
                return;
            }
            TextBox box = editor;
            RadTreeView tree = Tree;
            tree.SetText(Item, box.Text);
            RadTreeViewItemEditedEventArgs edited = new RadTreeViewItemEditedEventArgs(RadTreeView.PreviewEditedEvent, tree);
            tree.RaiseEvent(edited);
            if (editor == box)
            {
                EndEdit();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            RadTreeView tree = Tree;
            if (tree != null && tree.ExpandsAll)
            {
                ((TreeViewItem)element).IsExpanded = true;
            }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            RadTreeView tree = Tree;
            if (tree != null && e.OriginalSource == this)
            {
                tree.SelectedContainer = this;
            }
        }
    }

    public class RadRangeBaseValueChangedEventArgs : RoutedEventArgs
    {
        public RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent, object source, double? oldValue, double? newValue) : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; private set; }
        public double? NewValue { get; private set; }
    }

    /// <summary>
    /// A number box: a text box whose value is kept between Minimum and Maximum; the arrow keys
    /// step it by SmallChange.
    /// </summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<RadRangeBaseValueChangedEventArgs>), typeof(RadNumericUpDown));

        public RadNumericUpDown()
        {
            Minimum = double.MinValue;
            Maximum = double.MaxValue;
            SmallChange = 1;
        }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double SmallChange { get; set; }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown box = (RadNumericUpDown)d;
            double? value = (double?)e.NewValue;
            string text = value.HasValue ? value.Value.ToString(System.Globalization.CultureInfo.CurrentCulture) : string.Empty;
            if (box.Text != text)
            {
                box.Text = text;
            }
            box.RaiseEvent(new RadRangeBaseValueChangedEventArgs(ValueChangedEvent, box, (double?)e.OldValue, value));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double parsed;
            if (double.TryParse(Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out parsed))
            {
                Value = Math.Max(Minimum, Math.Min(Maximum, parsed));
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                double step = e.Key == Key.Up ? SmallChange : -SmallChange;
                Value = Math.Max(Minimum, Math.Min(Maximum, (Value ?? 0) + step));
                e.Handled = true;
            }
        }
    }

    public class RadMaskedTextBoxValueChangingEventArgs : RoutedEventArgs
    {
        public RadMaskedTextBoxValueChangingEventArgs(RoutedEvent routedEvent, object source, object newValue, string newMaskedText) : base(routedEvent, source)
        {
            NewValue = newValue;
            NewMaskedText = newMaskedText;
        }

        public object NewValue { get; private set; }
        public string NewMaskedText { get; private set; }
    }

    /// <summary>
    /// A text box for a value typed into a mask: in Mask, each '#' takes one digit and every other
    /// character is shown as it is; Value holds the digits alone, with '_' where none was typed.
    /// ValueChanging lets a handler refuse a change.
    /// </summary>
    public class RadMaskedTextBox : MaskedTextBox.ExtendedTextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(string), typeof(RadMaskedTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadMaskedTextBox)d).ShowValue()));

        public static readonly RoutedEvent ValueChangingEvent = EventManager.RegisterRoutedEvent(
            "ValueChanging", RoutingStrategy.Bubble, typeof(EventHandler<RadMaskedTextBoxValueChangingEventArgs>), typeof(RadMaskedTextBox));

        private bool showing;

        public event EventHandler<RadMaskedTextBoxValueChangingEventArgs> ValueChanging
        {
            add { AddHandler(ValueChangingEvent, value); }
            remove { RemoveHandler(ValueChangingEvent, value); }
        }

        public string Mask { get; set; }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The mask with the digits of value in its '#' places ('_' where value has none).
        /// </summary>
        public string Format(string value)
        {
            char[] text = (Mask ?? string.Empty).ToCharArray();
            int next = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '#')
                {
                    text[i] = value != null && next < value.Length ? value[next] : '_';
                    next++;
                }
            }
            return new string(text);
        }

        private void ShowValue()
        {
            showing = true;
            Text = Format(Value);
            showing = false;
        }

        /// <summary>
        /// A typed digit fills the first '#' place at or after the caret, which then moves past
        /// it; other typed characters are dropped.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (Mask == null || e.Handled)
            {
                return;
            }
            e.Handled = true;
            int place = Mask.IndexOf('#', Math.Min(CaretIndex, Mask.Length));
            if (place < 0 || e.Text.Length != 1 || !char.IsDigit(e.Text[0]))
            {
                return;
            }
            char[] text = Format(Value).ToCharArray();
            text[place] = e.Text[0];
            string digits = string.Empty;
            for (int i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] == '#')
                {
                    digits += text[i];
                }
            }
            digits = digits.TrimEnd('_');
            RadMaskedTextBoxValueChangingEventArgs changing = new RadMaskedTextBoxValueChangingEventArgs(ValueChangingEvent, this, digits, new string(text));
            RaiseEvent(changing);
            if (!changing.Handled)
            {
                Value = digits;
            }
            CaretIndex = changing.Handled ? place : place + 1;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (showing || Mask == null)
            {
                return;
            }
            string digits = string.Empty;
            foreach (char c in Text)
            {
                if (char.IsDigit(c))
                {
                    digits += c;
                }
            }
            int places = Format(string.Empty).Split('_').Length - 1;
            digits = digits.Length > places ? digits.Substring(0, places) : digits;
            RadMaskedTextBoxValueChangingEventArgs changing = new RadMaskedTextBoxValueChangingEventArgs(ValueChangingEvent, this, digits, Format(digits));
            RaiseEvent(changing);
            int caret = CaretIndex;
            if (changing.Handled)
            {
                ShowValue();
            }
            else
            {
                Value = digits;
            }
            CaretIndex = Math.Min(caret, Text.Length);
        }
    }
}
