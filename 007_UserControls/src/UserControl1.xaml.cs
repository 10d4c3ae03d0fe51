/*
 * A WPF user control that shows an image through an RGBEffect pixel shader. Each channel can be
 * weighted in or out, a second image can go into the effect's second input, and a rectangle
 * overlay can be shown. Mouse wheel zooms around the pointer, left-drag pans and double-click
 * resets; both work by animating a ScaleTransform and a TranslateTransform inside the Viewbox's
 * TransformGroup. While the pointer moves over the image, it gathers clamped pixel position,
 * normalised position and picked colour into a caller-supplied callback. The dependency properties
 * do their work in coerce callbacks that copy each new value into a child element or private
 * field, and the change callbacks for the channel flags then rebuild the shader weights.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using EDLClassLib;
using System.Windows.Media.Animation;

using Shaders;

namespace UserControls
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        /* -------------------------------------------------------------------*/
        // Dependency properties

        public ImageSource Source {
            // The wrapper reads and writes Image1.Source directly, not through GetValue/SetValue,
            // so code that uses the property skips the callbacks. Values set on SourceProperty by
            // a binding or SetValue reach Image1 through CoerceSource instead.
            get { return Image1.Source; }
            set { Image1.Source = value; }
        }

        /// <summary>
        /// WPF runs the coerce callback on every set of the property, so CoerceSource is where the
        /// value reaches Image1; the change callback is left empty.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(ImageSource), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(OnSourceChanged),
                new CoerceValueCallback(CoerceSource)));
        private static object CoerceSource(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            ImageSource newVal = (ImageSource)value;
            ctrl.Image1.Source = newVal;
            return newVal;
        }
        private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {

        }
        /* -------------------------------------------------------------------*/

        public ImageBrush Source2
        {
            // Assumes Image1.Effect is already an RGBEffect that owns Input2Property; the brush
            // becomes the shader's second input, and the getter's cast throws if Input2 holds some
            // other brush type.
            get { return (ImageBrush)Image1.Effect.GetValue(RGBEffect.Input2Property); }
            set { Image1.Effect.SetValue(RGBEffect.Input2Property, value); }
        }
        public static readonly DependencyProperty Source2Property = DependencyProperty.Register(
            "Source2", typeof(ImageBrush), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(OnSource2Changed),
                new CoerceValueCallback(CoerceSource2)));
        /// <summary>
        /// Writes into the effect with SetValue on each set, the same way CoerceSource writes into
        /// Image1.
        /// </summary>
        private static object CoerceSource2(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            ImageBrush newVal = (ImageBrush)value;
            ctrl.Image1.Effect.SetValue(RGBEffect.Input2Property, newVal);
            return newVal;
        }
        private static void OnSource2Changed(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
           
        }
        /* -------------------------------------------------------------------*/

        public bool REnable
        {
            // The wrapper only stores the field and does not call UpdateChannels, so the shader
            // weights change only when the value goes through REnableProperty.
            get { return rEnable; }
            set { rEnable = value; }
        }
        /// <summary>
        /// WPF calls the coerce callback before the changed callback, so CoerceREnable has already
        /// stored the new flag in rEnable when OnREnableChanged calls UpdateChannels. The changed
        /// callback fires only when the effective value actually differs.
        /// </summary>
        public static readonly DependencyProperty REnableProperty = DependencyProperty.Register(
            "REnable", typeof(bool), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(OnREnableChanged),
                new CoerceValueCallback(CoerceREnable)));
        private static object CoerceREnable(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            bool newVal = (bool)value;
            ctrl.rEnable = newVal;
            return newVal;
        }
        private static void OnREnableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((UserControl1)obj).UpdateChannels();
        }
        /// <summary>
        /// Starts true to match the registered default, because coercion does not run for a default
        /// value and the constructor's UpdateChannels reads this field.
        /// </summary>
        private bool rEnable = true;

        /* -------------------------------------------------------------------*/

        public bool GEnable
        {
            get { return gEnable; }
            set { gEnable = value; }
        }
        /// <summary>
        /// Same set, coerce and refresh path as REnable; this flag drives the effect's GFactor.
        /// </summary>
        public static readonly DependencyProperty GEnableProperty = DependencyProperty.Register(
            "GEnable", typeof(bool), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(OnGEnableChanged),
                new CoerceValueCallback(CoerceGEnable)));
        private static object CoerceGEnable(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            bool newVal = (bool)value;
            ctrl.gEnable = newVal;
            return newVal;
        }
        private static void OnGEnableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((UserControl1)obj).UpdateChannels();
        }
        private bool gEnable = true;

        /* -------------------------------------------------------------------*/

        public bool BEnable
        {
            get { return bEnable; }
            set { bEnable = value; }
        }
        /// <summary>
        /// Same path as REnable; this flag drives BFactor.
        /// </summary>
        public static readonly DependencyProperty BEnableProperty = DependencyProperty.Register(
            "BEnable", typeof(bool), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(OnBEnableChanged),
                new CoerceValueCallback(CoerceBEnable)));
        private static object CoerceBEnable(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            bool newVal = (bool)value;
            ctrl.bEnable = newVal;
            return newVal;
        }
        private static void OnBEnableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((UserControl1)obj).UpdateChannels();
        }
        private bool bEnable = true;

        /* -------------------------------------------------------------------*/

        public bool AEnable
        {
            get { return aEnable; }
            set { aEnable = value; }
        }
        /// <summary>
        /// Same path as REnable; this flag drives AFactor.
        /// </summary>
        public static readonly DependencyProperty AEnableProperty = DependencyProperty.Register(
            "AEnable", typeof(bool), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(OnAEnableChanged),
                new CoerceValueCallback(CoerceAEnable)));
        private static object CoerceAEnable(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            bool newVal = (bool)value;
            ctrl.aEnable = newVal;
            return newVal;
        }
        private static void OnAEnableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((UserControl1)obj).UpdateChannels();
        }
        private bool aEnable = true;

        /* -------------------------------------------------------------------*/

        public bool RectEnable
        {
            get { return rectEnable; }
            set { rectEnable = value; }
        }
        /// <summary>
        /// Same path as REnable, but UpdateChannels uses this flag for Rect1's visibility
        /// (Collapsed when false) instead of a shader weight.
        /// </summary>
        public static readonly DependencyProperty RectEnableProperty = DependencyProperty.Register(
            "RectEnable", typeof(bool), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                true,
                new PropertyChangedCallback(OnRectEnableChanged),
                new CoerceValueCallback(CoerceRectEnable)));
        private static object CoerceRectEnable(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            bool newVal = (bool)value;
            ctrl.rectEnable = newVal;
            return newVal;
        }
        private static void OnRectEnableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((UserControl1)obj).UpdateChannels();
        }
        private bool rectEnable = true;

        /* -------------------------------------------------------------------*/

        public RectangleGeometry CtrlRectData
        {
            // The getter's cast throws if Rect1.Data holds any geometry other than a
            // RectangleGeometry.
            get { return (RectangleGeometry)Rect1.Data; }
            set { Rect1.Data = value; }
        }
        public static readonly DependencyProperty CtrlRectDataProperty = DependencyProperty.Register(
            "CtrlRectData", typeof(RectangleGeometry), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(OnCtrlRectDataChanged),
                new CoerceValueCallback(CoerceCtrlRectData)));
        private static object CoerceCtrlRectData(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            RectangleGeometry newVal = (RectangleGeometry)value;
            ctrl.Rect1.Data = newVal;
            return newVal;
        }
        private static void OnCtrlRectDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            
        }
        /* -------------------------------------------------------------------*/

        public bool Zoom1x1
        {
            get { return zoom1x1; }
            set { zoom1x1 = value; }
        }
        /// <summary>
        /// Defaults to false; its field is the only state it stores.
        /// </summary>
        public static readonly DependencyProperty Zoom1x1Property = DependencyProperty.Register(
            "Zoom1x1", typeof(bool), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                false,
                new PropertyChangedCallback(OnZoom1x1Changed),
                new CoerceValueCallback(CoerceZoom1x1)));
        private static object CoerceZoom1x1(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            bool newVal = (bool)value;
            ctrl.zoom1x1 = newVal;
            return newVal;
        }
        /// <summary>
        /// Resets zoom and pan on either transition, true to false as well as false to true,
        /// because the changed callback does not look at the new value.
        /// </summary>
        private static void OnZoom1x1Changed(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UserControl1 ctrl = (UserControl1)obj;
            ctrl.ResetImageSettings(ctrl.Viewbox1);
        }
        private bool zoom1x1 = false;
        /* -------------------------------------------------------------------*/

        public delegate void InfoCallback(bool outsideTexture, ref int infoState, Border bd,
            System.Windows.Point mousePos, System.Windows.Point mouseNormPos, System.Windows.Point ctrlMousePos, Color colourData);
        /// <summary>
        /// The delegate is kept in infoCallback and called from ImageUC1_ImageMouseMove and
        /// ImageUC1_MouseLeave. The control never reads infoState itself, so whatever the callback
        /// writes through the ref comes back to it on the next call.
        /// </summary>
        public InfoCallback CtrlInfoCallback
        {
            get { return infoCallback; }
            set { infoCallback = value; }
        }
        public static readonly DependencyProperty CtrlInfoCallbackProperty = DependencyProperty.Register(
            "CtrlInfoCallback", typeof(InfoCallback), typeof(UserControl1),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(OnInfoCallbackChanged),
                new CoerceValueCallback(CoerceInfoCallback)));
        private static object CoerceInfoCallback(DependencyObject obj, object value)
        {
            UserControl1 ctrl = (UserControl1)obj;
            var newVal = (InfoCallback)value;
            ctrl.infoCallback = newVal;
            return newVal;
        }
        private static void OnInfoCallbackChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
           
        }
        /* -------------------------------------------------------------------*/


        private InfoCallback infoCallback;
        /// <summary>
        /// InitializeComponent must run first, because UpdateChannels reads Image1.Effect and
        /// Rect1, which exist only after the XAML has loaded. Setting DataContext to the control
        /// makes bindings without an explicit source resolve against its own properties.
        /// </summary>
        public UserControl1()
        {
            this.InitializeComponent();
            this.DataContext = this;
            UpdateChannels();
        }

        /// <summary>
        /// Shows the enabled channels: each enabled one gets weight 1 in the effect, and the
        /// rectangle shows when RectEnable is set.
        /// </summary>
        private void UpdateChannels()
        {
            // The cast throws unless the XAML has given Image1 an RGBEffect.
            RGBEffect effect = (RGBEffect)Image1.Effect;
            effect.RFactor = rEnable ? 1.0 : 0.0;
            effect.GFactor = gEnable ? 1.0 : 0.0;
            effect.BFactor = bEnable ? 1.0 : 0.0;
            effect.AFactor = aEnable ? 1.0 : 0.0;
            Rect1.Visibility = rectEnable ? Visibility.Visible : Visibility.Collapsed;
        }
        //-------------------------------------------------------------
        double minMouseDelta = 1000000;
        /// <summary>
        /// Starts at -1; it changes only through the ref parameter of infoCallback.
        /// </summary>
        int infoState = -1;

        /// <summary>
        /// The zoom scale is clamped to 1–10, and each wheel step changes it by 40 % of its current
        /// value times the step multiplier.
        /// </summary>
        const double ZoomMin = 1.0;
        const double ZoomMax = 10.0;
        const double ZoomRate = 0.4;

        /// <summary>
        /// Shared between ImageUC1_MouseLeftButtonDown, which records them, and ImageUC1_MouseMove,
        /// which pans relative to them.
        /// </summary>
        Point panStartMousePos;
        Point panStartTranslate;

        //-------------------------------------------------------------
        bool GetMouseInfo(
            ref Point mousePos, ref Point mouseNormPos, ref Point mouseAbsPos, ref Point ctrlMousePos, ref Color colourData)
        {
            Border bd = Border1;
            Image img = Image1;

            // Without a BitmapSource it returns true (treated as outside) and leaves every ref
            // argument as the caller passed it.
            BitmapSource source1 = (img.Source as BitmapSource);
            if (source1 == null)
                return true;
            bool outsideTexture = false;

            // The position is in the Image's coordinates and is clamped to the pixel bounds,
            // flagging outside; e.g. with PixelWidth 256, an X of 300 becomes 255 and a negative X
            // becomes 0.
            mousePos = Mouse.GetPosition(img);
            if (mousePos.X < 0)
            {
                outsideTexture = true;
                mousePos.X = 0;
            }
            else if (mousePos.X > source1.PixelWidth - 1)
            {
                outsideTexture = true;
                mousePos.X = source1.PixelWidth - 1;
            }
            if (mousePos.Y < 0)
            {
                outsideTexture = true;
                mousePos.Y = 0;
            }
            else if (mousePos.Y > source1.PixelHeight - 1)
            {
                outsideTexture = true;
                mousePos.Y = source1.PixelHeight - 1;
            }

            // Divides by the source's Width and Height, not PixelWidth and PixelHeight; with a
            // 256-wide source at 96 DPI, X 255 gives 255/256 ≈ 0.996.
            mouseNormPos.X = mousePos.X / img.Source.Width;
            mouseNormPos.Y = mousePos.Y / img.Source.Height;

            // Uses the unclamped position converted to screen coordinates.
            mouseAbsPos = img.PointToScreen(Mouse.GetPosition(img));
            // Relative to Border1, which does not move with the zoom and pan transforms, so
            // ImageUC1_MouseMove can measure drag distance in steady coordinates.
            ctrlMousePos = Mouse.GetPosition(bd);

            // Samples the first image at the clamped point, so the pick stays inside the bitmap
            // even when the pointer is outside it.
            colourData = MyImageFile.PickColor(source1, mousePos);

            // When the effect's second input is a bitmap ImageBrush, the returned alpha is
            // replaced by that second image's red value at the same position; the first image's
            // RGB is kept.
            RGBEffect eff1 = img.Effect as RGBEffect;
            if (eff1 != null)
            {
                ImageBrush ib = eff1.Input2 as ImageBrush;
                if (ib != null)
                {
                    BitmapSource bs1 = ib.ImageSource as BitmapSource;
                    if (bs1 != null)
                    {
                        Color c1 = MyImageFile.PickColor(bs1, mousePos);
                        colourData.A = c1.R;
                    }
                }
            }

            // True when either coordinate had to be clamped.
            return outsideTexture;
        }

        //-------------------------------------------------------------
        void ResetImageSettings(UIElement vb)
        {
            // Relies on the RenderTransform being a TransformGroup with the ScaleTransform at
            // index 0 and the TranslateTransform at index 1; the zoom and pan handlers make the
            // same assumption.
            var tg = (TransformGroup)vb.RenderTransform;
            var xform0 = (ScaleTransform)tg.Children[0];
            // Passing null first removes the animations that zoom and pan stacked with Compose, so
            // only the reset animation toward scale 1 and offset 0 is left on each property.
            xform0.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            xform0.BeginAnimation(ScaleTransform.ScaleXProperty, MyAnimation.CreateAnimation(1.0), HandoffBehavior.Compose);
            xform0.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            xform0.BeginAnimation(ScaleTransform.ScaleYProperty, MyAnimation.CreateAnimation(1.0), HandoffBehavior.Compose);
            var xform1 = (TranslateTransform)tg.Children[1];
            xform1.BeginAnimation(TranslateTransform.XProperty, null);
            xform1.BeginAnimation(TranslateTransform.XProperty, MyAnimation.CreateAnimation(0.0), HandoffBehavior.Compose);
            xform1.BeginAnimation(TranslateTransform.YProperty, null);
            xform1.BeginAnimation(TranslateTransform.YProperty, MyAnimation.CreateAnimation(0.0), HandoffBehavior.Compose);
            // Releasing capture also ends any drag in progress, so ImageUC1_MouseMove stops
            // panning.
            vb.ReleaseMouseCapture();
        }
        //-------------------------------------------------------------
        private void ImageUC1_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Reset the cursor if user drags outside the window.
            Mouse.OverrideCursor = null;
        }
        //-------------------------------------------------------------
        private void ImageUC1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border bd = Border1;
            Viewbox vb = Viewbox1;
            Image img = Image1;

            // With no bitmap loaded, clicks neither pan nor reset.
            BitmapSource source1 = (img.Source as BitmapSource);
            if (source1 == null)
                return;

            var tg = (TransformGroup)vb.RenderTransform;
            var xform = (TranslateTransform)tg.Children[1];

            // A double-click resets zoom and pan instead of starting a drag.
            if (e.ClickCount > 1)
            {
                ResetImageSettings(vb);
            }
            else
            {
                // Save starting point, used later when determining how far to pan.
                panStartMousePos = e.GetPosition(bd);
                // Reading X and Y gives the current animated values, so the drag starts from where
                // the image is shown, even in the middle of an animation.
                panStartTranslate = new Point(xform.X, xform.Y);

                Mouse.OverrideCursor = Cursors.ScrollAll;
                // Capture keeps move events coming to the Viewbox when the pointer leaves it;
                // IsMouseCaptured is the flag ImageUC1_MouseMove checks for panning.
                vb.CaptureMouse();
            }
        }
        //-------------------------------------------------------------
        private void ImageUC1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Viewbox vb = Viewbox1;
            // Dropping capture turns off the pan branch in ImageUC1_MouseMove.
            vb.ReleaseMouseCapture();
        }
        //-------------------------------------------------------------
        private void ImageUC1_MouseMove(object sender, MouseEventArgs e)
        {
            Viewbox vb = Viewbox1;
            Image img = Image1;
            BitmapSource source1 = (img.Source as BitmapSource);
            if (source1 == null)
                return;

            Point mousePos = new Point(), mouseNormPos = new Point(), mouseAbsPos = new Point(), ctrlMousePos = new Point(); Color colourData = new Color();
            // The outside flag is ignored here; only ctrlMousePos is used, for panning.
            GetMouseInfo(ref mousePos, ref mouseNormPos, ref mouseAbsPos, ref ctrlMousePos, ref colourData);

            if (vb.IsMouseCaptured)
            {
                var tg = (TransformGroup)vb.RenderTransform;
                var xform1 = (TranslateTransform)tg.Children[1];

                // The new offset is the start offset plus the pointer's travel since the press;
                // e.g. press at (100,50) with offset (20,0), pointer now at (130,40): travel
                // (30,-10), target (50,-10).
                Vector v = ctrlMousePos - panStartMousePos;
                double newPanX = v.X + panStartTranslate.X;
                double newPanY = v.Y + panStartTranslate.Y;

                // Each move composes a short animation (duration argument 100) toward the target,
                // so the pan follows the pointer smoothly instead of jumping.
                xform1.BeginAnimation(TranslateTransform.XProperty, MyAnimation.CreateAnimation(newPanX, 100), HandoffBehavior.Compose);
                xform1.BeginAnimation(TranslateTransform.YProperty, MyAnimation.CreateAnimation(newPanY, 100), HandoffBehavior.Compose);
            }
        }
        //-------------------------------------------------------------
        private void ImageUC1_ImageMouseMove(object sender, MouseEventArgs e)
        {
            Border bd = Border1;
            Image img = Image1;
            BitmapSource source1 = (img.Source as BitmapSource);
            if (source1 == null)
                return;

            Point mousePos = new Point(), mouseNormPos = new Point(), mouseAbsPos = new Point(), ctrlMousePos = new Point(); Color colourData = new Color();
            // Passes the outside flag on so the callback can tell a clamped pick from a real one.
            bool outsideTexture = GetMouseInfo(ref mousePos, ref mouseNormPos, ref mouseAbsPos, ref ctrlMousePos, ref colourData);

            if (infoCallback != null)
                infoCallback(outsideTexture, ref infoState, bd, mousePos, mouseNormPos, ctrlMousePos, colourData);
        }
        private void ImageUC1_MouseLeave(object sender, MouseEventArgs e)
        {
            // On leave, the callback gets outside = true, a null Border and zeroed points and
            // colour, so callers must cope with a null Border.
            if (infoCallback != null)
                infoCallback(true, ref infoState, null, new Point(), new Point(), new Point(), new Color());
        }
        //-------------------------------------------------------------
        private void ImageUC1_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Border bd = Border1;
            Viewbox vb = Viewbox1;
            Image img = Image1;

            BitmapSource source1 = (img.Source as BitmapSource);
            if (source1 == null)
                return;

            // A zero delta leaves zoom and pan unchanged.
            double delta = Math.Abs(e.Delta);
            if (delta > 0)
            {
                var tg = (TransformGroup)vb.RenderTransform;
                var xform0 = (ScaleTransform)tg.Children[0];
                var xform1 = (TranslateTransform)tg.Children[1];

                // minMouseDelta starts huge and keeps the smallest nonzero step seen, so the first
                // event gives multiplier ±1; after a 120 step, a later 240 step gives ±2.
                minMouseDelta = Math.Min(minMouseDelta, delta);
                double multiplier = delta / minMouseDelta * Math.Sign(e.Delta);

                double zoomCurr = xform0.ScaleX;
                double zoomNew;
                {
                    // From scale 1.0, one step up gives 1.0 + 0.4×1×1.0 = 1.4 and one step down
                    // gives 0.6. A multiplier of −3 gives 1 − 1.2 = −0.2 times the scale, so
                    // strong negative values fall below ZoomMin and the clamp below catches them.
                    zoomNew = zoomCurr + ZoomRate * multiplier * zoomCurr;
                }
                // Clamps to 1–10; e.g. 0.6 becomes 1.0, so zooming out never goes below the fitted
                // size.
                zoomNew = Math.Min(Math.Max(zoomNew, ZoomMin), ZoomMax);

                // Compute the amount to shift the transform, so we zoom centred around the mouse point.

                Point pan = Mouse.GetPosition(bd);
                // When the Border is larger than the Viewbox, half the free space on each axis is
                // subtracted, so pan is measured from the Viewbox's layout origin, not the
                // Border's.
                pan.X -= Math.Max(0, (bd.ActualWidth - vb.ActualWidth) * 0.5);
                pan.Y -= Math.Max(0, (bd.ActualHeight - vb.ActualHeight) * 0.5);

                // Undoes the current scale and translate, giving the point in untransformed
                // Viewbox coordinates that is now under the pointer.
                Point p = tg.Inverse.Transform(pan);

                // The group scales first and then translates, so choosing newPan = pan − p×zoomNew
                // keeps p under the pointer. E.g. p.X = 100 at scale 1 with offset 0: zoomNew 1.4
                // gives newPanX = 100 − 140 = −40, and 1.4×100 − 40 = 100.
                double newPanX = pan.X - p.X * zoomNew;
                double newPanY = pan.Y - p.Y * zoomNew;

                xform1.BeginAnimation(TranslateTransform.XProperty, MyAnimation.CreateAnimation(newPanX), HandoffBehavior.Compose);
                xform1.BeginAnimation(TranslateTransform.YProperty, MyAnimation.CreateAnimation(newPanY), HandoffBehavior.Compose);
                xform0.BeginAnimation(ScaleTransform.ScaleXProperty, MyAnimation.CreateAnimation(zoomNew), HandoffBehavior.Compose);
                xform0.BeginAnimation(ScaleTransform.ScaleYProperty, MyAnimation.CreateAnimation(zoomNew), HandoffBehavior.Compose);
                // Re-runs the move handler so that, if a drag is in progress, the pan offset is
                // recomputed.
                ImageUC1_MouseMove(sender, e);
            }
        }
    }
}
