// Stand-in for 3DTools' Trackball: its Transform rotates the scene as the mouse drags over
// EventSource.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    /// <summary>
    /// Turns left-button drags over EventSource into rotations of Transform.
    /// </summary>
    public class Trackball
    {
        private readonly QuaternionRotation3D rotation = new QuaternionRotation3D();
        private readonly RotateTransform3D transform;
        private FrameworkElement eventSource;
        private Point previous;

        public Trackball()
        {
            transform = new RotateTransform3D(rotation);
        }

        public Transform3D Transform
        {
            get { return transform; }
        }

        public FrameworkElement EventSource
        {
            get { return eventSource; }
            set
            {
                if (eventSource != null)
                {
                    eventSource.MouseLeftButtonDown -= OnMouseDown;
                    eventSource.MouseMove -= OnMouseMove;
                    eventSource.MouseLeftButtonUp -= OnMouseUp;
                }
                eventSource = value;
                eventSource.MouseLeftButtonDown += OnMouseDown;
                eventSource.MouseMove += OnMouseMove;
                eventSource.MouseLeftButtonUp += OnMouseUp;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            previous = e.GetPosition(eventSource);
            eventSource.CaptureMouse();
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            eventSource.ReleaseMouseCapture();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point current = e.GetPosition(eventSource);
            Vector delta = current - previous;
            previous = current;
            if (delta.Length == 0)
            {
                return;
            }
            // Dragging right turns the scene about the vertical axis, dragging down about the
            // horizontal one; half a degree a pixel.
            Vector3D axis = new Vector3D(delta.Y, delta.X, 0);
            Quaternion turn = new Quaternion(axis, delta.Length * 0.5);
            rotation.Quaternion = turn * rotation.Quaternion;
        }
    }
}
