// Small working replacement of the MediaViewer library (CircularProgressBar), written for the
// members this program calls.

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MediaViewer
{
    /// <summary>
    /// A busy indicator: an arc in the <see cref="Control.Foreground"/> brush that turns round
    /// while its length swings between <see cref="MinSweepAngle"/> and
    /// <see cref="MaxSweepAngle"/> degrees. It animates only while it is visible.
    /// </summary>
    public class CircularProgressBar : Control
    {
        /// <summary>
        /// Identifies the <see cref="MinSweepAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinSweepAngleProperty = DependencyProperty.Register(
            "MinSweepAngle", typeof(double), typeof(CircularProgressBar),
            new FrameworkPropertyMetadata(10.0));

        /// <summary>
        /// Identifies the <see cref="MaxSweepAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxSweepAngleProperty = DependencyProperty.Register(
            "MaxSweepAngle", typeof(double), typeof(CircularProgressBar),
            new FrameworkPropertyMetadata(270.0));

        // The animated state: the arc's length and the angle it starts at, in degrees clockwise
        // from the top.
        private static readonly DependencyProperty SweepProperty = DependencyProperty.Register(
            "Sweep", typeof(double), typeof(CircularProgressBar),
            new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(CircularProgressBar),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly TimeSpan SweepTime = TimeSpan.FromSeconds(0.9);
        private static readonly TimeSpan TurnTime = TimeSpan.FromSeconds(1.4);

        static CircularProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularProgressBar),
                new FrameworkPropertyMetadata(typeof(CircularProgressBar)));
        }

        /// <summary>
        /// Creates the indicator; it starts turning once it is shown.
        /// </summary>
        public CircularProgressBar()
        {
            IsVisibleChanged += (sender, e) => UpdateAnimation();
        }

        /// <summary>
        /// The shortest length of the arc, in degrees.
        /// </summary>
        public double MinSweepAngle
        {
            get { return (double)GetValue(MinSweepAngleProperty); }
            set { SetValue(MinSweepAngleProperty, value); }
        }

        /// <summary>
        /// The longest length of the arc, in degrees; 360 or more is a full circle.
        /// </summary>
        public double MaxSweepAngle
        {
            get { return (double)GetValue(MaxSweepAngleProperty); }
            set { SetValue(MaxSweepAngleProperty, value); }
        }

        /// <inheritdoc />
        protected override void OnRender(DrawingContext drawingContext)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            if (size <= 0 || Foreground == null)
            {
                return;
            }

            double thickness = Math.Max(1.0, size / 8);
            double radius = (size - thickness) / 2;
            var centre = new Point(ActualWidth / 2, ActualHeight / 2);
            var pen = new Pen(Foreground, thickness);
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;

            double sweep = Math.Max(0, (double)GetValue(SweepProperty));
            if (sweep >= 360)
            {
                drawingContext.DrawEllipse(null, pen, centre, radius, radius);
                return;
            }

            double start = (double)GetValue(StartAngleProperty);
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(PointAt(centre, radius, start), false, false);
                context.ArcTo(PointAt(centre, radius, start + sweep), new Size(radius, radius), 0,
                    sweep > 180, SweepDirection.Clockwise, true, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(null, pen, geometry);
        }

        private static Point PointAt(Point centre, double radius, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new Point(centre.X + radius * Math.Sin(radians), centre.Y - radius * Math.Cos(radians));
        }

        private void UpdateAnimation()
        {
            if (!IsVisible)
            {
                // Hidden: the animations stop, so a hidden indicator costs nothing.
                BeginAnimation(SweepProperty, null);
                BeginAnimation(StartAngleProperty, null);
                return;
            }

            var sweep = new DoubleAnimation(MinSweepAngle, MaxSweepAngle, new Duration(SweepTime));
            sweep.AutoReverse = true;
            sweep.RepeatBehavior = RepeatBehavior.Forever;
            sweep.EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut };
            BeginAnimation(SweepProperty, sweep);

            var turn = new DoubleAnimation(0, 360, new Duration(TurnTime));
            turn.RepeatBehavior = RepeatBehavior.Forever;
            BeginAnimation(StartAngleProperty, turn);
        }
    }
}
