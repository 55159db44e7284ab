/*
 * Drives the map browser's camera by setting or animating its ScaleProperty and
 * SelectionCenterProperty. Movement methods turn canvas coordinates into browser coordinates by
 * dividing by the ratio of the canvas's actual width to the browser's, then run a one-second
 * PointAnimation. When each animation completes it is removed and its target is written as a plain
 * value, so later direct sets are not masked by a held animation. MoveCameraToSelectedNodes starts
 * AutoZoom and the center animation together, so zoom and pan run at the same time.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Graphite.Controls;

namespace Graphite.Managers
{
    /// <summary>
    /// None of the three control references is checked for null, so they must be assigned before
    /// any method is called.
    /// </summary>
    public class CameraManager : Singleton<CameraManager>
    {
        public MapBrowser Browser { get; set; }
        public GraphCanvas Graphite { get; set; }
        public NodeGraph NodeGraph { get; set; }

        public void SetScale(double value)
        {
            Browser.SetValue(MapBrowser.ScaleProperty, value);
        }

        public void SetCenter(Point value)
        {
            Browser.SetValue(MapBrowser.SelectionCenterProperty, value);
        }

        /// <summary>
        /// loads the camera infomation(zoom/center) for the current graph
        /// </summary>
        /// <param name="graph"></param>
        public void LoadGraph(Graph graph)
        {
            SetScale(graph.Scale);

            // Only CameraX is tested for NaN as the "no saved center" marker; the fallback is the
            // browser's middle, e.g. (400, 300) for an 800x600 browser.
            if (!double.IsNaN(graph.CameraX))
                SetCenter(new Point(
                      graph.CameraX,
                      graph.CameraY
                      ));
            else
                SetCenter(new Point(Browser.ActualWidth / 2, Browser.ActualHeight / 2));
        }

        /// <summary>
        /// moving the camera to the selected nodes, called by the MainWindow CenteringSelectedNodes function
        /// </summary>
        public void MoveCameraToSelectedNodes()
        {
            // When no bounds come back the camera is left untouched.
            Rect? clusterBounds = Graphite.CalculateActiveGroupBounds();

            if (clusterBounds.HasValue)
            {
                Rect bounds = clusterBounds.Value;

                //autozoom for the selected graphs
                AutoZoom(bounds);
                //get the current browser scale
                double alpha = Graphite.ActualWidth / Browser.ActualWidth;
                //take it into account while calculating the bounds of the selected nodes to move the camera
                bounds.X /= alpha;
                // Example: canvas 2000 wide and browser 1000 wide give alpha 2, so bounds (400,
                // 200, 100, 50) become (200, 100, 50, 25).
                bounds.Y /= alpha;
                bounds.Width /= alpha;
                bounds.Height /= alpha;

            
                PointAnimation anima = new PointAnimation();
                // The target is the center of the scaled bounds; for the example above that is
                // (225, 112.5).
                anima.To = new Point(bounds.X + bounds.Width / 2,
                                     bounds.Y + bounds.Height / 2);
                anima.Duration = TimeSpan.FromSeconds(1);
                // The last 70% of the second is spent decelerating.
                anima.DecelerationRatio = 0.7;
                anima.Completed += new EventHandler(
                                        delegate(object a, EventArgs b)
                                        {
                                            // An animation holds its end value after finishing and
                                            // would override SetValue, so it is cleared first and
                                            // the target is then stored as the local value.
                                            Browser.BeginAnimation(MapBrowser.SelectionCenterProperty, null);
                                            Browser.SetValue(MapBrowser.SelectionCenterProperty, anima.To);
                                        });

                // Runs alongside the scale animation started by AutoZoom, and both last one
                // second.
                Browser.BeginAnimation(MapBrowser.SelectionCenterProperty, anima);
     
            }
        }

        /// <summary>
        /// moving the camera to the given point
        /// </summary>
        public void MoveCameraToPoint(Point point)
        {
            PointAnimation anima = new PointAnimation();

            // The point is expected in canvas coordinates and is scaled by the same width ratio as
            // the selection bounds.
            double alpha = Graphite.ActualWidth / Browser.ActualWidth;
    
            anima.To = new Point(point.X / alpha,
                                 point.Y / alpha);
            anima.Duration = TimeSpan.FromSeconds(1);
            anima.DecelerationRatio = 0.7;
            anima.Completed += new EventHandler(
                                    delegate(object a, EventArgs b)
                                    {
                                        Browser.BeginAnimation(MapBrowser.SelectionCenterProperty, null);
                                        Browser.SetValue(MapBrowser.SelectionCenterProperty, anima.To);
                                    });

            Browser.BeginAnimation(MapBrowser.SelectionCenterProperty, anima);
        }

        /// <summary>
        /// autozooms for the given bounds
        /// </summary>
        /// <param name="bounds"></param>
        public void AutoZoom(Rect bounds)
        {
            double scaleX;
            // The longer side of the bounds is fitted against the matching side of NodeGraph, e.g.
            // bounds 400x200 in a 1200-wide NodeGraph give scaleX 3.
            if (bounds.Width > bounds.Height)
                scaleX = NodeGraph.ActualWidth / bounds.Width;
            else
                scaleX = NodeGraph.ActualHeight / bounds.Height;

            DoubleAnimation anima = new DoubleAnimation();
            anima.Duration = TimeSpan.FromSeconds(1);
            // The scale is the inverse of the fit factor times 1.2, so scaleX 3 animates the scale
            // to 0.4.
            anima.To = 1.2 / scaleX;
            //to see properly the changes of the camera, needs to set the scale to the ScaleSlider, it can't be binded
            anima.Completed += new EventHandler(
                            delegate(object a, EventArgs b)
                            {
                                Browser.BeginAnimation(MapBrowser.ScaleProperty, null);
                                Browser.SetValue(MapBrowser.ScaleProperty, anima.To);
                                // The slider changes only when the animation completes, so it
                                // shows the old scale while the zoom is running.
                                Browser.ScaleSlider.Value = anima.To.Value;
                            });
            Browser.BeginAnimation(MapBrowser.ScaleProperty, anima);
        }

        /// <summary>
        /// moves the camera for the given amount of geometry filling pixels, called from the MainWindow navigate by keyboard command
        /// </summary>
        /// <param name="to"></param>
        /// <param name="popup"></param>
        public void MoveCamera(Vector to, Window popup)
        {
            // GetValue returns the effective value, so a move started during another move is
            // offset from the current animated position.
            Point diff = (Point)Browser.GetValue(MapBrowser.SelectionCenterProperty);

            PointAnimation anima = new PointAnimation();

            double alpha = Graphite.ActualWidth / Browser.ActualWidth;
            // Vector is a struct, so dividing it here leaves the caller's value unchanged; with
            // alpha 2 an offset of (100, 0) moves the center by (50, 0).
            to.X /= alpha;
            to.Y /= alpha;

            anima.To = new Point(to.X + diff.X,
                                 to.Y + diff.Y);
            anima.Duration = TimeSpan.FromSeconds(1);
            anima.DecelerationRatio = 0.7;
            anima.Completed += new EventHandler(
                                    delegate(object a, EventArgs b)
                                    {
                                        // The popup is made fully opaque only once the move has
                                        // finished, and a null popup is skipped.
                                        if (popup != null)
                                            popup.Opacity = 1;
                                        Browser.BeginAnimation(MapBrowser.SelectionCenterProperty, null);
                                        Browser.SetValue(MapBrowser.SelectionCenterProperty, anima.To);
                                    });
            Browser.BeginAnimation(MapBrowser.SelectionCenterProperty, anima);
           
        }

    }
}
