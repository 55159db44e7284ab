/*
 * Draws edges as WPF shapes given by two end points. VisualEdge renders a straight line from
 * (X1,Y1) to (X2,Y2). Arrow replaces that line with a closed, filled figure whose tip sits at
 * (X2,Y2). Each time WPF asks for DefiningGeometry, both build a new frozen geometry from the
 * current end-point dependency properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphite
{
    public class VisualEdge : Shape
    {
        /// <summary>
        /// AffectsMeasure and AffectsRender make any change to an end point recompute the shape's
        /// size and redraw it.
        /// </summary>
        public static readonly DependencyProperty X1Property =
        DependencyProperty.Register("X1", typeof(double), typeof(VisualEdge),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty Y1Property =
            DependencyProperty.Register("Y1", typeof(double), typeof(VisualEdge),
             new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure |
             FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty X2Property =
            DependencyProperty.Register("X2", typeof(double), typeof(VisualEdge),
             new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure |
             FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty Y2Property =
             DependencyProperty.Register("Y2", typeof(double), typeof(VisualEdge),
              new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure |
              FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// LengthConverter lets XAML give the value as a string, either plain or with a unit such
        /// as px, in, cm or pt.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double X1
        {
            get { return (double)GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double Y1
        {
            get { return (double)GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double X2
        {
            get { return (double)GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double Y2
        {
            get { return (double)GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                Point from = new Point(X1, Y1);
                Point to = new Point(X2, Y2);
                var geometry = new LineGeometry(from, to);
                // A frozen geometry can no longer be modified, so WPF can use it without tracking
                // changes.
                geometry.Freeze();
                return geometry;
            }
        }
    }


    /// <summary>
    /// An edge drawn as a filled triangle pointing at (X2,Y2); the head sizes it declares are
    /// recomputed on every draw.
    /// </summary>
    public sealed class Arrow : VisualEdge
    {
        public Arrow()
        {
        }


        public static readonly DependencyProperty HeadWidthProperty =
             DependencyProperty.Register("HeadWidth", typeof(double), typeof(Arrow),
               new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure |
               FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HeadHeightProperty =
             DependencyProperty.Register("HeadHeight", typeof(double), typeof(Arrow),
               new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsMeasure |
               FrameworkPropertyMetadataOptions.AffectsRender));

        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double HeadWidth
        {
            get { return (double)GetValue(HeadWidthProperty); }
            set { SetValue(HeadWidthProperty, value); }
        }
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double HeadHeight
        {
            get { return (double)GetValue(HeadHeightProperty); }
            set { SetValue(HeadHeightProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                StreamGeometry streamGeometry = new StreamGeometry();
                streamGeometry.FillRule = FillRule.EvenOdd;

                using (StreamGeometryContext context = streamGeometry.Open())
                {
                    InternalDrawArrowGeometry(context);
                }

                streamGeometry.Freeze();
                return streamGeometry;
            }
        }

        // Note that this method doesn't call Freeze
        // so the StreamGeometry is mutable
        void InternalDrawArrowGeometry(StreamGeometryContext context)
        {
            // Arrowhead length and width
            HeadHeight = 10;
            // Sets both head properties on each draw, so values set from outside are overwritten;
            // the head runs the full line length, as with (0,0) to (30,40) giving 50, so its base
            // lies across the start point.
            HeadWidth = Math.Sqrt((X1 - X2) * (X1 - X2) + (Y1 - Y2) * (Y1 - Y2));

            // Compute angle and sine/cosine, pointing from the tip back along the line
            double theta = Math.Atan2(Y1 - Y2, X1 - X2);
            // Because theta points from the tip back toward the start, (cost, sint) is the unit
            // vector in that direction and (-sint, cost) is perpendicular to it.
            double sint = Math.Sin(theta);
            // When both end points coincide, the length is 0 and Atan2(0,0) is 0, so pt2 and pt3
            // sit 10 below and above the point and the figure has no area.
            double cost = Math.Cos(theta);

            // Point at the end of the line
            Point pt0 = new Point(X1, Y1);

            // Point at the tip of the arrow
            Point pt1 = new Point(X2, Y2);

            // Point on one side at the base of the arrowhead
            Point pt2 = new Point(X2 + (HeadWidth * cost - HeadHeight * sint),
                                    Y2 + (HeadWidth * sint + HeadHeight * cost));

            // Point on the other side at the base of the arrowhead
            Point pt3 = new Point(X2 + (HeadWidth * cost + HeadHeight * sint),
                                   Y2 - (HeadHeight * cost - HeadWidth * sint));

            // Draw the sides of the arrowhead
            context.BeginFigure(pt0, true, true);   // Filled
            // Since HeadWidth equals the line length, pt2 and pt3 lie HeadHeight on either side of
            // the start point. For (0,0) to (30,40) they are (8,-6) and (-8,6), so the figure
            // narrows from 20 wide at the start to the tip.
            context.LineTo(pt2, true, true);        // Stroked
            context.LineTo(pt1, true, true);        // Stroked
            context.LineTo(pt3, true, true);        // Stroked
            context.LineTo(pt0, true, true);        // Stroked
            context.Close();
        }
    }
}
