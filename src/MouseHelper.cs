/*
 * Turns left-button drags on a framework element into rotation of a 3D visual. The constructor
 * appends two quaternion rotations to the visual's existing Transform3DGroup, the first about the
 * Y axis and the second about the X axis, and the EventSource setter subscribes the mouse
 * handlers. Mouse down records the start point, mouse move adds the movement to running totals and
 * rewrites both rotations from them, and mouse up ends the drag.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;


namespace ComplexAlloysVisualisation
{
    public class MouseHelper
    {
        Camera camera;
        FrameworkElement eventSource;
        ModelVisual3D geometry;
        /// <summary>
        /// Running drag offsets in pixels since construction or Reset; the rotations are computed
        /// from these totals, not added step by step.
        /// </summary>
        double totalDx;
        double totalDy;
        bool isMouseDown = false;
        Point mouseLastPosition;

        Transform3DGroup groupTrans;

        readonly Vector3D thetaAxis = new Vector3D(0, 1, 0);
        readonly Vector3D phiAxis = new Vector3D(1, 0, 0);

        /// <summary>
        /// Set by the window while left Alt is held; mouse moves are ignored then.
        /// </summary>
        internal bool IsAltDown { get; set; }

        public MouseHelper(Camera camera, ModelVisual3D geometry, FrameworkElement eventSource)
        {
            EventSource = eventSource;
            this.camera = camera;
            this.geometry = geometry;
            // The visual's Transform must already be a Transform3DGroup; otherwise groupTrans is
            // null and the next line throws.
            groupTrans = geometry.Transform as Transform3DGroup;
            groupTrans.Children.Add(new RotateTransform3D(new QuaternionRotation3D()));
            groupTrans.Children.Add(new RotateTransform3D(new QuaternionRotation3D()));
            IsAltDown = false;
        }

        public FrameworkElement EventSource
        {
            get
            {
                return eventSource;
            }
            set
            {
                // Detaches the handlers from the previous element, so the helper listens to only
                // one element at a time.
                if (eventSource != null)
                {
                    eventSource.MouseUp -= Model_MouseUp;
                    eventSource.MouseDown -= Model_MouseDown;
                    eventSource.MouseMove -= Model_MouseMove;
                }

                eventSource = value;

                eventSource.MouseUp += Model_MouseUp;
                eventSource.MouseDown += Model_MouseDown;
                eventSource.MouseMove += Model_MouseMove;
            }
        }

        void Model_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = false;
        }

        void Model_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            isMouseDown = true;

            Point currentPosition = Mouse.GetPosition(eventSource);
            // Converts the point to coordinates with the origin at the element's centre and Y
            // pointing up.
            mouseLastPosition = new Point(currentPosition.X - eventSource.ActualWidth / 2, eventSource.ActualHeight / 2 - currentPosition.Y);

        }

        void Model_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isMouseDown)
                return;
            if (this.IsAltDown)
                return;
            Point currentPosition = Mouse.GetPosition(eventSource);
            Point current = new Point(currentPosition.X - eventSource.ActualWidth / 2, eventSource.ActualHeight / 2 - currentPosition.Y);

            double mouseDeltaX = current.X - mouseLastPosition.X;
            double mouseDeltaY = current.Y - mouseLastPosition.Y;

            totalDx += mouseDeltaX;
            totalDy += mouseDeltaY;

            // Three pixels of total drag give one degree, since the Quaternion constructor takes
            // degrees: a 90 px drag to the right gives totalDx 90 and a 30 degree turn about Y.
            const double ratio = 3.0;

            double dx = totalDx / ratio;
            double dy = totalDy / ratio;

            QuaternionRotation3D thetaRotation = (QuaternionRotation3D)((RotateTransform3D)groupTrans.Children[0]).Rotation;
            thetaRotation.Quaternion = new Quaternion(thetaAxis, dx);

            QuaternionRotation3D phiRotation = (QuaternionRotation3D)((RotateTransform3D)groupTrans.Children[1]).Rotation;
            phiRotation.Quaternion = new Quaternion(phiAxis, dy);
            mouseLastPosition = current;
        }

        internal void Reset()
        {
            totalDx = 0.0;
            totalDy = 0.0;
            // Clear removes every child of the group, so afterwards it holds only the two fresh
            // rotations at indices 0 and 1 that Model_MouseMove expects.
            groupTrans.Children.Clear();
            groupTrans.Children.Add(new RotateTransform3D(new QuaternionRotation3D()));
            groupTrans.Children.Add(new RotateTransform3D(new QuaternionRotation3D()));
        }
    }
}
