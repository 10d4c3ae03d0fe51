// Stand-in for the Microsoft.Sample.Controls VirtualCanvas sample (compiled into RalvoRia): a
// Canvas that makes the visual of every virtual child it is given, places it at its Bounds, and
// measures to the union of their Bounds so that a ScrollViewer can scroll it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Sample.Controls
{
    /// <summary>
    /// A child of a VirtualCanvas: its place, and the visual it makes on demand.
    /// </summary>
    public interface IVirtualChild
    {
        Rect Bounds { get; }

        event EventHandler BoundsChanged;

        UIElement Visual { get; }

        UIElement CreateVisual(VirtualCanvas parent);

        void DisposeVisual();
    }

    public class VirtualCanvas : Canvas
    {
        private readonly ObservableCollection<IVirtualChild> virtualChildren = new ObservableCollection<IVirtualChild>();
        private readonly List<IVirtualChild> shown = new List<IVirtualChild>();

        public VirtualCanvas()
        {
            virtualChildren.CollectionChanged += OnVirtualChildrenChanged;
        }

        public ObservableCollection<IVirtualChild> VirtualChildren
        {
            get { return virtualChildren; }
        }

        private void OnVirtualChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (IVirtualChild child in shown)
                {
                    child.DisposeVisual();
                }
                shown.Clear();
                Children.Clear();
            }
            if (e.OldItems != null)
            {
                foreach (IVirtualChild child in e.OldItems)
                {
                    Children.Remove(child.Visual);
                    child.DisposeVisual();
                    shown.Remove(child);
                }
            }
            if (e.NewItems != null)
            {
                foreach (IVirtualChild child in e.NewItems)
                {
                    UIElement visual = child.CreateVisual(this);
                    SetLeft(visual, child.Bounds.Left);
                    SetTop(visual, child.Bounds.Top);
                    Children.Add(visual);
                    shown.Add(child);
                }
            }
            InvalidateMeasure();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            Rect extent = Rect.Empty;
            foreach (IVirtualChild child in virtualChildren)
            {
                extent.Union(child.Bounds);
            }
            return extent.IsEmpty ? new Size() : new Size(Math.Max(0, extent.Right), Math.Max(0, extent.Bottom));
        }
    }
}
