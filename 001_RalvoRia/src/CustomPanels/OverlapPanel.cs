/*
 * Lays children out along one axis, overlapping them when the panel is shorter than their combined
 * length and stretching them to share spare room when it is longer. Measure adds up the children's
 * lengths along the orientation, takes the largest extent across it, and stores the sum in a
 * field. Arrange reads that field to work out the per-child shift, so it relies on a Measure pass
 * having run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomPanels {
    public class OverlapPanel : Panel {
        /// <summary>
        /// AffectsMeasure makes an orientation change trigger a new measure pass, which refreshes
        /// the stored total before the next arrange.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
        "Orientation", typeof( System.Windows.Controls.Orientation ), typeof( OverlapPanel ), new FrameworkPropertyMetadata(
            System.Windows.Controls.Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure ));

        public System.Windows.Controls.Orientation Orientation {
            get { return (System.Windows.Controls.Orientation)GetValue( OrientationProperty ); }
            set { SetValue( OrientationProperty, value ); }
        }

        /// <summary>
        /// Written only by MeasureOverride and read by ArrangeOverride; holds the summed child
        /// length along the current orientation.
        /// </summary>
        private double _totalChildrenSize;

        protected override System.Windows.Size MeasureOverride( System.Windows.Size availableSize ) {
            System.Windows.Size desiredSize = new System.Windows.Size();
            foreach(UIElement child in this.Children ) {
                if(child == null) {
                    continue;
                }
                // Each child is offered the whole available size rather than a share, so the sum
                // can exceed it; ArrangeOverride turns that excess into overlap.
                child.Measure( availableSize );
                if(this.Orientation == System.Windows.Controls.Orientation.Vertical) {
                    // For example, children of 50x20 and 80x30 give a desired size of 80x50.
                    desiredSize.Width = Math.Max( desiredSize.Width, child.DesiredSize.Width );
                    desiredSize.Height += child.DesiredSize.Height;
                } else {
                    desiredSize.Height = Math.Max( desiredSize.Height, child.DesiredSize.Height );
                    desiredSize.Width += child.DesiredSize.Width;
                }
            }
            this._totalChildrenSize = this.Orientation == System.Windows.Controls.Orientation.Vertical ? desiredSize.Height : desiredSize.Width;
            return desiredSize;
        }

        protected override System.Windows.Size ArrangeOverride( System.Windows.Size finalSize ) {
            double offset = 0;
            double step = 0;

            // step is the per-child shift. Spare room gives a negative step: three 100-pixel
            // children in 360 give -20, so each grows to 120 and they sit at 0, 120, 240.
            // Otherwise the excess over the arranged length is shared by the gaps between
            // children: 300 in 240 gives 30, so children sit 70 apart and the last ends at 240.
            if(this.Orientation == System.Windows.Controls.Orientation.Vertical) {
                if(finalSize.Height > this._totalChildrenSize) {
                    step = (this._totalChildrenSize - finalSize.Height) / this.Children.Count;
                } else {
                    step = (this._totalChildrenSize - finalSize.Height) / Math.Max(1, this.Children.Count - 1);
                }
            } else {
                if(finalSize.Width > this._totalChildrenSize) {
                    step = (this._totalChildrenSize - finalSize.Width) / this.Children.Count;
                } else {
                    step = (this._totalChildrenSize - finalSize.Width) / Math.Max(1, this.Children.Count - 1);
                }
            }

            foreach(UIElement child in this.Children ) {
                if(child == null) {
                    continue;
                }
                if(this.Orientation == System.Windows.Controls.Orientation.Vertical) {
                    // Only a negative step lengthens the child; overlapping children keep their
                    // desired length, and the next child is drawn over part of this one.
                    child.Arrange( new Rect( 0, offset, finalSize.Width, child.DesiredSize.Height + (step > 0 ? 0 : -step) ) );
                    // Subtracting step moves the next child on by less than this child's length
                    // when overlapping, and by its grown length when spreading.
                    offset += child.DesiredSize.Height - step;
                } else {
                    child.Arrange( new Rect( offset, 0, child.DesiredSize.Width + (step > 0 ? 0 : -step), finalSize.Height ) );
                    offset += child.DesiredSize.Width - step;
                }
            }

            return finalSize;
        }
    }
}
