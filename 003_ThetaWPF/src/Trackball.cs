using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Collections.Generic;

namespace ThetaWPF
{
    /// <summary>
    /// Suggested Trackball.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The trackball does not move any objects by itself.  Mouse input on the
    /// attached element updates the scale, rotation and translation transforms
    /// of the first model of each slave <b>Viewport3D</b>.
    /// </para>
    /// <para>
    /// <b>Example</b>
    /// <code>
    /// <para>Trackball tb = new Trackball();</para>
    /// <para>panel.Background = new SolidColorBrush(); // trap mouse events</para>
    /// <para>tb.Attach(el);</para>
    /// </code>
    /// </para>
    /// </remarks>
    public class Trackball
    {
        public delegate void TrackballMoveDelegate();

        private bool _enabled;
        private bool _rotating;
	    private Vector3D _translate;
        private Vector3D _translateDelta;
	    private Quaternion _rotation;
	    private Quaternion _rotationDelta;
	    private Point _point;
        private double _scale;
        private double _scaleDelta;
        private bool _scaling;
        private bool _centered;
        private Vector3D _center;
        private List<Viewport3D> _slaves;
        private FrameworkElement _eventSource;
        // Camera transform: translate, rotate, scale, each the inverse of the slaves' model transform.
        private readonly Transform3DGroup _cameraTransform = new Transform3DGroup
        {
            Children = { new TranslateTransform3D(), new RotateTransform3D(new AxisAngleRotation3D()), new ScaleTransform3D() }
        };

        // Defines current position.
        private Quaternion currentQuaternion;
        private double currentScale;

        public Quaternion CurrentQuaternion
        {
            get { return currentQuaternion; }
        }

        public double CurrentScale
        {
            get { return currentScale; }
        }

        public TrackballMoveDelegate trackballMoveDelegate = null;

        /// <summary>
        /// Construct a Trackball instance.
        /// </summary>
        public Trackball()
        {
            // Start with zero rotation
		    Reset();
        }

        /// <summary>
        /// Sets the position of the model.
        /// </summary>
        public void SetPosition(Quaternion q, double s=1, Vector3D t = new Vector3D())
        {
            // Start with provided rotation
            _rotation = new Quaternion(q.X, q.Y, q.Z, q.W);
		    _scale = s;
            _translate.X = t.X;
            _translate.Y = t.Y;
            _translate.Z = t.Z;
            _translateDelta.X = 0;
            _translateDelta.Y = 0;
            _translateDelta.Z = 0;

            // Start with provided rotation
            currentQuaternion = new Quaternion(q.X, q.Y, q.Z, q.W);
            currentScale = s;

            // Pending drag and wheel deltas are cleared so the next drag or wheel step starts from
            // this position.
            _rotationDelta = Quaternion.Identity;
            _scaleDelta = 1;

            UpdateSlaves(_rotation, _scale, _translate);
        }

        /// <summary>
        /// Collection of slave <b>Viewport3D</b>.
        /// </summary>
        public List<Viewport3D> Slaves
        {
            get { return _slaves ?? (_slaves = new List<Viewport3D>()); }
            set { _slaves = value; }
        }

        /// <summary>
        /// The element whose mouse input drives the trackball; setting it attaches the trackball
        /// there (and detaches it from the previous one) and enables it.
        /// </summary>
        public FrameworkElement EventSource
        {
            get { return _eventSource; }
            set
            {
                if (_eventSource != null) Detach(_eventSource);
                _eventSource = value;
                if (_eventSource != null) { Attach(_eventSource); _enabled = true; }
            }
        }

        /// <summary>
        /// The trackball's rotation, scale and pan as a transform for a camera: the inverse of the
        /// transform put on each slave's model, so that moving the camera by it shows the model
        /// turned, scaled and panned the same way. It is one object, updated in place.
        /// </summary>
        public Transform3D Transform
        {
            get { return _cameraTransform; }
        }

        /// <summary>
        /// Gets or sets whether mouse updates affect this trackball.
        /// </summary>
        public bool Enabled
        {
            // Stays false until a slave is added or an EventSource is set, so the mouse-down
            // handler never reads _slaves[0] of an empty list.
            get { return _enabled && (_eventSource != null || _slaves != null && _slaves.Count > 0); }
            set { _enabled = value; }
        }

        /// <summary>
        /// Attach trackball to the specified element.
        /// </summary>
        /// <param name="element">the trackball region</param>
        public void Attach(FrameworkElement element)
        {
            element.MouseMove += MouseMoveHandler;
            element.MouseLeftButtonDown += MouseDownHandler;
            element.MouseLeftButtonUp += MouseUpHandler;
            element.MouseWheel += OnMouseWheel;
        }

        public void Detach(FrameworkElement element)
        {
            element.MouseMove -= MouseMoveHandler;
            element.MouseLeftButtonDown -= MouseDownHandler;
            element.MouseLeftButtonUp -= MouseUpHandler;
            element.MouseWheel -= OnMouseWheel;
        }
        /// <summary>
        /// Updates slave transforms.
        /// </summary>
        /// <param name="q">The rotation quaternion.</param>
        /// <param name="s">The scale.</param>
        /// <param name="t">The translation.</param>
        public void UpdateSlaves(Quaternion q, double s, Vector3D t)
        {
            var ct = (TranslateTransform3D)_cameraTransform.Children[0];
            ct.OffsetX = -t.X;
            ct.OffsetY = -t.Y;
            ct.OffsetZ = -t.Z;
            ((RotateTransform3D)_cameraTransform.Children[1]).Rotation = new AxisAngleRotation3D(q.Axis, -q.Angle);
            var cs = (ScaleTransform3D)_cameraTransform.Children[2];
            cs.ScaleX = cs.ScaleY = cs.ScaleZ = 1 / s;
            if(_slaves != null) {
                foreach (Viewport3D v in _slaves) {
                    // Each slave's first child must be a ModelVisual3D whose Transform is a
                    // Transform3DGroup holding scale, rotate and translate in that order, or these
                    // casts throw.
                    var model3D = (ModelVisual3D) v.Children[0];
                    var grp = (Transform3DGroup)model3D.Transform;
                    var s3d = (ScaleTransform3D) grp.Children[0];
                    var r3d = (RotateTransform3D) grp.Children[1];
                    var t3d = (TranslateTransform3D) grp.Children[2];
                    s3d.ScaleX = s;
                    s3d.ScaleY = s;
                    s3d.ScaleZ = s;
                    r3d.Rotation = new AxisAngleRotation3D(q.Axis, q.Angle);
                    t3d.OffsetX = t.X;
                    t3d.OffsetY = t.Y;
                    t3d.OffsetZ = t.Z;                    
                }
            }
        }

        #region handlers
        private void MouseMoveHandler(object sender, MouseEventArgs e)
        {
            if(!Enabled) return;
            e.Handled = true;
            
            var el = (UIElement)sender;
            // A move without capture, meaning no drag begun by a left press, is ignored.
            if (!el.IsMouseCaptured) return; 

            // Measured from the press point rather than the last move, so each move rebuilds the
            // whole drag delta instead of adding to it.
            var diff = _point - e.MouseDevice.GetPosition(el);
            var td = new Vector3D();
            diff /= 2.0;
            var q = _rotation;


            if (_rotating)
            {
                // The axis lies in the screen plane, square to the drag, and the angle in degrees
                // is half the drag in pixels: 20 px right gives diff (-10, 0), normal (0, 10, 0),
                // so 10 degrees about +Y.
                var axis = new Vector3D(diff.X, - diff.Y, 0);
                var normal = Vector3D.CrossProduct(axis, new Vector3D(0, 0, 1));
                var angle = normal.Length;
                // The Quaternion constructor throws on a zero-length axis, so a near-zero drag, or
                // one with the middle button held, rotates nothing.
                if(angle < 0.00001 || _scaling) {
                    _rotationDelta = new Quaternion(new Vector3D(0, 0, 1), 0);
                } else { 
                    _rotationDelta = new Quaternion(normal, angle);
                }
                // With the delta on the left it applies after the committed rotation, so drags
                // turn about screen axes.
                q = _rotationDelta * _rotation;
                currentQuaternion = new Quaternion(q.X, q.Y, q.Z, q.W);
            }
            else
            {
                // Pans one unit per 40 px of drag, halved above and divided by 20 here; X is
                // negated because diff is start minus current.
                diff /= 20.0;
                _translateDelta.X = diff.X * -1.0;
                _translateDelta.Y = diff.Y;
            }
            td = _translate + _translateDelta;
            UpdateSlaves(q, _scale * _scaleDelta, td);
            // Runs after every drag update, but not after a wheel step or SetPosition.
            if (trackballMoveDelegate != null) {
                trackballMoveDelegate();
            }
        }

        private void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            if (!Enabled) return;
            e.Handled = true;

            if(Keyboard.IsKeyDown(Key.F1)) {
                Reset();
                return;
            }
            
            var el = (UIElement)sender;
            _point = e.MouseDevice.GetPosition(el);
            if (!_centered && _slaves != null && _slaves.Count > 0)
            {
                var cam = (ProjectionCamera) _slaves[0].Camera;
                _center = cam.LookDirection;  // this isn't really the focus...
                _centered = true;
            }
            
            // The mode is fixed at press time for the whole drag: Space selects pan, and a held
            // middle button blocks rotation.
            _scaling = e.MiddleButton == MouseButtonState.Pressed;
            _rotating = !Keyboard.IsKeyDown(Key.Space);
            el.CaptureMouse();
        }

        private void MouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            if (!_enabled) return;
            e.Handled = true;
            // The drag delta is folded into the base so the next drag starts from the current
            // view.
            if (_rotating)
            {
                _rotation = _rotationDelta * _rotation;
                _rotationDelta = Quaternion.Identity;
            }
            else
            {
                _translate += _translateDelta;
                _translateDelta.X = 0;
                _translateDelta.Y = 0;
            }
            var el = (UIElement)sender;
            el.ReleaseMouseCapture();
        }

        void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            // A standard wheel notch (Delta 120) adds 0.12, so one notch up from 1 gives a factor
            // of 1.12; this handler does not check Enabled.
            if (_scaleDelta + (e.Delta / 1000.0) <= 0) return;
            _scaleDelta += (e.Delta / 1000.0);
            UpdateSlaves(_rotation, _scale * _scaleDelta, _translate);
            currentScale = _scale * _scaleDelta;
        }

        private void MouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            Reset();
        }
        #endregion

        #region private
        private void Reset()
        {
            _rotation = new Quaternion(0, 0, 0, 1);
            _scale = 1.0;
            _translate.X = 0;
            _translate.Y = 0;
            _translate.Z = 0;
            _translateDelta.X = 0; 
            _translateDelta.Y = 0;
            _translateDelta.Z = 0; 
            _rotationDelta = Quaternion.Identity;
            _scaleDelta = 1.0;
            currentQuaternion = new Quaternion(_rotation.X, _rotation.Y, _rotation.Z, _rotation.W);
            currentScale = _scale;
            UpdateSlaves(_rotation, _scale, _translate);
        }
        #endregion
    }
}
