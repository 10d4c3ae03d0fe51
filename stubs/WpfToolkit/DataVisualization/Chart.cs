// Stand-in for the WPF Toolkit's Chart and ColumnSeries: draws each series' items as columns, in
// item order, as high as their DependentValuePath, and raises the series' SelectionChanged for the
// clicked column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A chart of column series, side by side for each item index.
    /// </summary>
    [ContentProperty("Series")]
    public class Chart : Control
    {
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.IndianRed, Brushes.SeaGreen, Brushes.Goldenrod };
        private const double TitleHeight = 20.0;

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Chart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private readonly ObservableCollection<ColumnSeries> series = new ObservableCollection<ColumnSeries>();

        public Chart()
        {
            series.CollectionChanged += (s, e) =>
            {
                foreach (ColumnSeries cs in series)
                {
                    cs.Owner = this;
                }
                InvalidateVisual();
            };
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Collection<ColumnSeries> Series
        {
            get { return series; }
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
            if (Title != null)
            {
                FormattedText text = new FormattedText(Title.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 12, Brushes.Black);
                dc.DrawText(text, new Point(Math.Max(0, (ActualWidth - text.Width) / 2), 2));
            }
            double max = 0.0;
            int count = 0;
            foreach (ColumnSeries cs in series)
            {
                List<double> values = cs.Values();
                count = Math.Max(count, values.Count);
                foreach (double v in values)
                {
                    max = Math.Max(max, v);
                }
            }
            if (count == 0 || series.Count == 0)
            {
                return;
            }
            Rect plot = PlotArea();
            double slot = plot.Width / count;
            double column = slot / series.Count;
            for (int s = 0; s < series.Count; s++)
            {
                List<double> values = series[s].Values();
                for (int i = 0; i < values.Count; i++)
                {
                    double h = max > 0 ? plot.Height * values[i] / max : 0;
                    dc.DrawRectangle(Palette[s % Palette.Length], null,
                        new Rect(plot.Left + i * slot + s * column, plot.Bottom - h, Math.Max(1, column - 1), h));
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Rect plot = PlotArea();
            Point p = e.GetPosition(this);
            if (series.Count == 0 || !plot.Contains(p))
            {
                return;
            }
            int count = 0;
            foreach (ColumnSeries cs in series)
            {
                count = Math.Max(count, cs.Items().Count);
            }
            if (count == 0)
            {
                return;
            }
            double slot = plot.Width / count;
            int index = (int)((p.X - plot.Left) / slot);
            int s = Math.Min(series.Count - 1, (int)((p.X - plot.Left - index * slot) / (slot / series.Count)));
            series[s].Select(index);
        }

        private Rect PlotArea()
        {
            return new Rect(4, TitleHeight, Math.Max(0, ActualWidth - 8), Math.Max(0, ActualHeight - TitleHeight - 4));
        }
    }

    /// <summary>
    /// One series of columns: items are placed in their order, an item's height from
    /// DependentValuePath (IndependentValuePath is not read).
    /// </summary>
    public class ColumnSeries : FrameworkContentElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(ColumnSeries), new PropertyMetadata(null, OnChanged));

        private object selectedItem;

        public object Title { get; set; }
        public string IndependentValuePath { get; set; }
        public string DependentValuePath { get; set; }
        public bool IsSelectionEnabled { get; set; }

        /// <summary>
        /// Raised with the clicked item in AddedItems, when IsSelectionEnabled.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        internal Chart Owner { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        internal List<object> Items()
        {
            List<object> items = new List<object>();
            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        internal List<double> Values()
        {
            List<double> values = new List<double>();
            foreach (object item in Items())
            {
                object value = item.GetType().GetProperty(DependentValuePath).GetValue(item, null);
                values.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            return values;
        }

        internal void Select(int index)
        {
            List<object> items = Items();
            if (!IsSelectionEnabled || index < 0 || index >= items.Count || items[index] == selectedItem)
            {
                return;
            }
            object[] removed = selectedItem != null ? new[] { selectedItem } : new object[0];
            selectedItem = items[index];
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, new[] { selectedItem }));
            }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnSeries cs = (ColumnSeries)d;
            cs.selectedItem = null;
            if (cs.Owner != null)
            {
                cs.Owner.InvalidateVisual();
            }
        }
    }
}
