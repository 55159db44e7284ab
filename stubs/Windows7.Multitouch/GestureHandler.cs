// Small working replacement of the Windows 7 Multitouch .NET interop library (GestureHandler),
// written for the members this program calls.

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Windows7.Multitouch
{
    /// <summary>
    /// Turns the touch input of one window into gestures; the program uses the pinch zoom.
    /// Created by <see cref="WPF.Factory.CreateGestureHandler"/>.
    /// </summary>
    /// <remarks>
    /// The window's touch events are read as they pass (handled ones too), instead of switching on
    /// WPF manipulation for the whole window: a manipulation-enabled window would stop every touch
    /// in it from being promoted to mouse input, and its buttons would no longer answer a tap.
    /// </remarks>
    public class GestureHandler
    {
        // A zoom step is reported once the finger distance has changed by this ratio, so the
        // small jitter of resting fingers is not reported as zooming.
        private const double StepRatio = 1.03;

        private readonly UIElement element;
        private readonly Dictionary<int, Point> touches = new Dictionary<int, Point>();
        private double baseDistance;

        internal GestureHandler(UIElement element)
        {
            this.element = element;
            element.AddHandler(UIElement.TouchDownEvent, new EventHandler<TouchEventArgs>(OnTouchDown), true);
            element.AddHandler(UIElement.TouchMoveEvent, new EventHandler<TouchEventArgs>(OnTouchMove), true);
            element.AddHandler(UIElement.TouchUpEvent, new EventHandler<TouchEventArgs>(OnTouchUp), true);
            element.AddHandler(UIElement.LostTouchCaptureEvent, new EventHandler<TouchEventArgs>(OnTouchUp), true);
        }

        /// <summary>
        /// Raised while two fingers pinch (move together or apart) on the window.
        /// </summary>
        public event EventHandler<GestureEventArgs> Zoom;

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            touches[e.TouchDevice.Id] = e.GetTouchPoint(element).Position;
            baseDistance = FingerDistance();
        }

        private void OnTouchMove(object sender, TouchEventArgs e)
        {
            if (!touches.ContainsKey(e.TouchDevice.Id))
            {
                return;
            }
            touches[e.TouchDevice.Id] = e.GetTouchPoint(element).Position;

            double distance = FingerDistance();
            if (distance <= 0 || baseDistance <= 0)
            {
                baseDistance = distance;
                return;
            }

            double factor = distance / baseDistance;
            if (factor >= StepRatio || factor <= 1 / StepRatio)
            {
                baseDistance = distance;
                EventHandler<GestureEventArgs> handler = Zoom;
                if (handler != null)
                {
                    handler(this, new GestureEventArgs(factor));
                }
            }
        }

        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            // A touch whose capture moved away but that is still down keeps its entry until it
            // really goes up.
            if (e.RoutedEvent == UIElement.LostTouchCaptureEvent && e.TouchDevice.IsActive)
            {
                return;
            }
            touches.Remove(e.TouchDevice.Id);
            baseDistance = FingerDistance();
        }

        /// <summary>
        /// The distance between two of the fingers down, or 0 with fewer than two.
        /// </summary>
        private double FingerDistance()
        {
            if (touches.Count < 2)
            {
                return 0;
            }
            var positions = new List<Point>(touches.Values);
            return (positions[0] - positions[1]).Length;
        }
    }
}
