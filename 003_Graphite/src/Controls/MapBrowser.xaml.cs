/*
 * Drives a miniature navigator for a larger map: a frame rectangle inside a scaled-down border
 * marks which part of the map shows in its container, and moving or resizing that frame pans and
 * zooms the map. Dragging the frame, releasing outside it, the wheel, the slider and the buttons
 * all end in setting SelectionCenter or Scale. The change callbacks for those properties clamp the
 * frame, place it, and then call CalculateMap to shift the map's Canvas offsets or
 * CalculateMapVisibleArea to resize the frame and rescale the map. BrowserWidth, Container and
 * Nodes should be set before Map, because the Map setter sizes the border and frame and draws the
 * node dots from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;

namespace Graphite.Controls
{
   
    public partial class MapBrowser : UserControl
    {
        private Canvas _Container;
        private FrameworkElement _Map;
        /// <summary>
        /// Last pointer position in Bounds coordinates; set on mouse down and advanced on each drag
        /// step, so every move shifts the frame by the distance since the previous one.
        /// </summary>
        private double prevX;
        private double prevY;
        /// <summary>
        /// Upper zoom limit used by the zoom-in button; copied from the slider maximum when Map is
        /// set and replaced by RecalculateMaxScale.
        /// </summary>
        private double maxScale;

        /// <summary>
        /// Changes to these four properties run the static callbacks below, so a plain SetValue, a
        /// binding or an animation all reposition the frame and the map the same way.
        /// </summary>
        public static readonly DependencyProperty SelectionCenterProperty;
        public static readonly DependencyProperty SelectionWidthProperty;
        public static readonly DependencyProperty SelectionHeightProperty;
        public static readonly DependencyProperty ScaleProperty;

        private double _BrowserWidth;
        private double _BrowserHeight;
        private List<NodeState> _Nodes;

        public double BrowserWidth { get { return _BrowserWidth; } set { _BrowserWidth = value; } }
        public double BrowserHeight { get { return _BrowserHeight; } set { _BrowserHeight = value; } }
        public List<NodeState> Nodes { get { return _Nodes; } set { _Nodes = value; } }

        public double Scale
        {
            get { return (double)GetValue( ScaleProperty ); }
            set
            {
                SetValue( ScaleProperty, value );
            }
        }
        public Point SelectionCenter
        {
            get { return (Point)GetValue( SelectionCenterProperty ); }
            set { SetValue( SelectionCenterProperty, value ); }
        }
        public double SelectionWidth
        {
            get { return (double)GetValue( SelectionWidthProperty ); }
            set { SetValue( SelectionWidthProperty, value ); }
        }
        public double SelectionHeight
        {
            get { return (double)GetValue( SelectionHeightProperty ); }
            set { SetValue( SelectionHeightProperty, value ); }
        }
        public Canvas Container
        {
            get { return _Container; }
            set
            {
                _Container = value;
                _Container.MouseMove += new MouseEventHandler( OnContainerMouseMove );
            }
        }
        public FrameworkElement Map
        {
            get { return _Map; }
            set
            {
                _Map = value;
                // The border is BrowserWidth wide and keeps the map's aspect ratio: a 4000x2000
                // map with BrowserWidth 200 gives a 200x100 border. The map needs nonzero
                // ActualWidth and ActualHeight for this ratio.
                Bounds.Width = BrowserWidth;
                Bounds.Height = BrowserWidth * Map.ActualHeight / Map.ActualWidth;
                BrowserHeight = Bounds.Height;
                CalculateSelection();

                maxScale = ScaleSlider.Maximum;

                RefreshMap();
            }
        }


        static MapBrowser()
        {
            SelectionCenterProperty = DependencyProperty.Register( "SelectionCenter", typeof( Point ), typeof( MapBrowser ), new UIPropertyMetadata( new Point( 0, 0 ), new PropertyChangedCallback( OnSelectionCenterPropertyChanged ) ) );
            SelectionWidthProperty = DependencyProperty.Register( "SelectionWidth", typeof( double ), typeof( MapBrowser ), new UIPropertyMetadata( 0.0, new PropertyChangedCallback( OnSelectionWidthPropertyChanged ) ) );
            SelectionHeightProperty = DependencyProperty.Register( "SelectionHeight", typeof( double ), typeof( MapBrowser ), new UIPropertyMetadata( 0.0, new PropertyChangedCallback( OnSelectionHeightPropertyChanged ) ) );
            ScaleProperty = DependencyProperty.Register( "Scale", typeof( double ), typeof( MapBrowser ), new UIPropertyMetadata( 0.0, new PropertyChangedCallback( OnScalePropertyChanged ) ) );
        }
        public MapBrowser()
        {
            InitializeComponent();

            ScaleSlider.DataContext = this;
            // Scale starts at 1.0, where the frame covers exactly the container's share of the
            // map; while Map is unset the scale callback does nothing.
            SetValue( ScaleProperty, 1.0 );
            ScaleSlider.Value = 1.0;

            Selection.SetValue( Canvas.LeftProperty, 0.0 );
            Selection.SetValue( Canvas.TopProperty, 0.0 );

            this.Loaded += (a,b) =>
                {
                    SetValue( ScaleProperty, 1.0 );
                };

            Bounds.MouseUp += new MouseButtonEventHandler( MoveSelectionToCursors );
            Bounds.MouseMove += new MouseEventHandler( OnMouseMove );
            // The wheel steps Scale by 0.05; downward steps stop once Scale is at or below 0.15,
            // and upward steps are applied without comparing to maxScale.
            Bounds.MouseWheel += (sender, e) =>
            {
                double d = (double)GetValue( ScaleProperty );
                if (e.Delta < 0 && Scale > 0.15)
                    SetValue( ScaleProperty, d - 0.05 );
                if (e.Delta > 0)
                    SetValue( ScaleProperty, d + 0.05 );
            };
            // Records where a press starts so OnMouseMove measures the first drag step from here.
            Bounds.MouseDown += (sender, e) =>
                {
                    prevX = Mouse.GetPosition( Bounds ).X;
                    prevY = Mouse.GetPosition( Bounds ).Y;

                };
        }

        public void CalculateSelection()
        {
            // Any exception while sizing the frame, for example when Container is not set yet, is
            // caught and ignored, and the remaining steps are skipped.
            try
            {
                CalculateSeelctionSize();
                // Starts the frame centred in the border; the center callback then clamps it and
                // moves the map to match.
                SetValue( SelectionCenterProperty, new Point( Bounds.Width / 2, Bounds.Height / 2 ) );
                // The slider maximum is the Scale at which the frame fills the inner browser area,
                // which is the border's size minus its 2-pixel edge on each side, on the side that
                // fills first. With Bounds 204x104 and an 80x60 frame, the maximum is the smaller of
                // 200 / 80 = 2.5 and 100 / 60 = 1.67.
                ScaleSlider.Maximum = Math.Min( (Bounds.Height - 4) / Selection.Height, (Bounds.Width - 4) / Selection.Width );
            }
            catch
            {
            }
        }
        private void CalculateSeelctionSize()
        {
            // The frame is the container's size mapped into border units. With an 800x600
            // container, a 4000x2000 map and a 200x100 border, this gives 800*200/4000 = 40 by
            // 600*100/2000 = 30. It is capped at the border size when the container is larger than
            // the map.
            Selection.Width = Container.ActualWidth * BrowserWidth / Map.ActualWidth;
            Selection.Height = Container.ActualHeight * BrowserHeight / Map.ActualHeight;
            if (Selection.Width > Bounds.Width)
                Selection.Width = Bounds.Width;
            if (Selection.Height > Bounds.Height)
                Selection.Height = Bounds.Height;
        }

        public void RefreshMap()
        {
            // Clearing first keeps repeated calls from stacking dots; hidden nodes are skipped and
            // a null list leaves the canvas empty.
            NodesCanvas.Children.Clear();
            if (Nodes != null)
            {
                foreach (NodeState NS in Nodes.Where( n => n.IsVisible ))
                {
                    if (NS.Node.Type == NodeType.Folder)
                        AddGroupNode( NS );
                    else
                        AddNode( NS );
                }
            }
        }

        private void AddNode(NodeState ns)
        {
            // Map-to-miniature ratio, taken from the control's own width. With a 4000-wide map and
            // a 200-wide control it is 20, so a node at (1000, 500) maps to (50, 25), and
            // subtracting 3 centres the 6-pixel dot at (47, 22).
            double scalevalue = Map.ActualWidth / this.ActualWidth;
            Ellipse NodeShape = new Ellipse();

            NodeShape.Width = NodeShape.Height = 6;

            NodeShape.Fill = Brushes.Gray;
            NodeShape.Stroke = Brushes.Gray;

            NodesCanvas.Children.Add( NodeShape );

            Point NewPos = PointPosition( new Point( ns.Position.X / scalevalue - 3, ns.Position.Y / scalevalue - 3 ) );
            Canvas.SetLeft( NodeShape, NewPos.X );
            Canvas.SetTop( NodeShape, NewPos.Y );
        }
        private void AddGroupNode(NodeState ns)
        {
            // Placement matches AddNode; only the transparent fill differs, so folders show as
            // rings.
            double scalevalue = Map.ActualWidth / this.ActualWidth;
            Ellipse NodeShape = new Ellipse();

            NodeShape.Width = NodeShape.Height = 6;

            NodeShape.Fill = Brushes.Transparent;
            NodeShape.Stroke = Brushes.Gray;

            NodesCanvas.Children.Add( NodeShape );

            Point NewPos = PointPosition( new Point( ns.Position.X / scalevalue - 3, ns.Position.Y / scalevalue - 3 ) );
            Canvas.SetLeft( NodeShape, NewPos.X );
            Canvas.SetTop( NodeShape, NewPos.Y );
        }

        /// <summary>
        /// Keeps a dot within the border: an x or y below -6 becomes 6, and a dot that would pass
        /// the right or bottom edge is moved to that edge minus 6.
        /// </summary>
        private Point PointPosition(Point pos)
        {
            if (pos.X + 6 < 0)
                pos.X = 6;
            if (pos.Y + 6 < 0)
                pos.Y = 6;

            if (pos.X + 6 > Bounds.ActualWidth)
                pos.X = Bounds.ActualWidth-6;
            if (pos.Y + 6 > Bounds.ActualHeight)
                pos.Y = Bounds.ActualHeight - 6;
            return pos;
        }

        #region events

        private void CalculateMap()
        {
            // Map width over BrowserWidth converts border units to map units, and dividing by
            // Scale allows for the map being drawn at 1/Scale size. A frame left of 10 with a
            // 4000-wide map and a 200-wide browser gives a map left of -200 at Scale 1 and -100 at
            // Scale 2.
            double scalevalue = Map.ActualWidth / BrowserWidth;
            Map.SetValue( Canvas.LeftProperty, (-(double)Selection.GetValue( Canvas.LeftProperty ) * scalevalue / Scale) );
            Map.SetValue( Canvas.TopProperty, (-(double)Selection.GetValue( Canvas.TopProperty ) * scalevalue / Scale) );
        }

        public void CheckSelectionPosition()
        {
            if (Map != null && Container != null)
            {
                // The frame's left and top are kept at or above 0, and its right and bottom 4
                // pixels inside the border. Writing the center back runs the center callback,
                // which places the frame and the map.
                Point newValue = (Point)GetValue( SelectionCenterProperty );
                if (newValue.X - Selection.Width / 2 < 0)
                    newValue.X = Selection.Width / 2;
                if (newValue.Y - Selection.Height / 2 < 0)
                    newValue.Y = Selection.Height / 2;
                if (newValue.X + Selection.Width / 2 > Bounds.ActualWidth - 4)
                    newValue.X = Bounds.ActualWidth - Selection.Width / 2 -4;
                if (newValue.Y + Selection.Height / 2 > Bounds.ActualHeight - 4)
                    newValue.Y = Bounds.ActualHeight - Selection.Height / 2 -4;

                SetValue( SelectionCenterProperty, newValue );
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Drags only while the left button is down and the pointer is inside the frame, whose
            // rectangle comes from its Canvas offsets and actual size. Outside it the stored
            // previous point is not advanced.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Point MouseCoordinates = Mouse.GetPosition( Bounds );
                Point c = (Point)GetValue( SelectionCenterProperty );
                if (MouseCoordinates.X >= (double)Selection.GetValue( Canvas.LeftProperty ) & MouseCoordinates.X <= (double)Selection.GetValue( Canvas.LeftProperty ) + Selection.ActualWidth &
                    MouseCoordinates.Y >= (double)Selection.GetValue( Canvas.TopProperty ) & MouseCoordinates.Y <= (double)Selection.GetValue( Canvas.TopProperty ) + Selection.ActualHeight)
                {
                    // Moves the center by the pointer's travel since the last step; the center
                    // callback clamps the result.
                    SetValue( SelectionCenterProperty, new Point(
                        c.X + MouseCoordinates.X - prevX,
                        c.Y + MouseCoordinates.Y - prevY ) );

                    prevX = MouseCoordinates.X;
                    prevY = MouseCoordinates.Y;
                }
            }
        }

        private void OnContainerMouseMove(object sender, MouseEventArgs e)
        {

        }

        private void MoveSelectionToCursors(object sender, MouseEventArgs e)
        {
            Point MouseCoordinates = Mouse.GetPosition( Bounds );
            // A release inside the frame, as at the end of a drag, does nothing; a release outside
            // it glides the frame's center to the cursor.
            if (!(MouseCoordinates.X >= (double)Selection.GetValue( Canvas.LeftProperty ) & MouseCoordinates.X <= (double)Selection.GetValue( Canvas.LeftProperty ) + Selection.ActualWidth &
                  MouseCoordinates.Y >= (double)Selection.GetValue( Canvas.TopProperty ) & MouseCoordinates.Y <= (double)Selection.GetValue( Canvas.TopProperty ) + Selection.ActualHeight))
            {
                PointAnimation anima = new PointAnimation();
                // Lasts half a second, with the first 20% speeding up and the last 80% slowing
                // down. Each animated value passes through the center callback, so the map pans
                // along with the frame.
                anima.Duration = TimeSpan.FromSeconds( .5 );
                anima.DecelerationRatio = .8;
                anima.AccelerationRatio = .20;
                anima.From = (Point)GetValue( SelectionCenterProperty );
                anima.To = Mouse.GetPosition( Bounds );
                // On completion the end point is stored as a local value and the animation is
                // removed. A held animation would otherwise keep overriding later SetValue calls
                // from dragging and clamping.
                anima.Completed += delegate( object timeline, EventArgs args )
                    {
                        SetValue( SelectionCenterProperty, anima.To );
                        BeginAnimation( SelectionCenterProperty, null );
                    };

                BeginAnimation( SelectionCenterProperty, anima );
            }
        }

        #endregion

        #region properties

        private static void OnScalePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MapBrowser MapBrowser = (MapBrowser)sender;
            double newScale = (double)e.NewValue;
            // Scale already holds the new value when this runs, so CalculateMap calls made during
            // the resize divide by it.
            MapBrowser.CalculateMapVisibleArea( newScale );
        }

        private static void OnSelectionCenterPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Point newValue = (Point)e.NewValue;
            Rectangle Selection = ((MapBrowser)sender).Selection;
            Border Bounds = ((MapBrowser)sender).Bounds;

            // The same clamp as CheckSelectionPosition is applied to every incoming center before
            // the frame's top-left corner is placed from it.
            if (newValue.X - Selection.Width / 2 < 0)
                newValue.X = Selection.Width / 2;
            if (newValue.Y - Selection.Height / 2 < 0)
                newValue.Y = Selection.Height / 2;
            if (newValue.X + Selection.Width / 2 > Bounds.ActualWidth - 4)
                newValue.X = Bounds.ActualWidth - Selection.Width / 2 -4;
            if (newValue.Y + Selection.Height / 2 > Bounds.ActualHeight - 4)
                newValue.Y = Bounds.ActualHeight - Selection.Height / 2 -4;

            ((MapBrowser)sender).Selection.SetValue( Canvas.LeftProperty, (newValue.X - Selection.Width / 2) );
            ((MapBrowser)sender).Selection.SetValue( Canvas.TopProperty, (newValue.Y - Selection.Height / 2) );

            // Writes the clamped center back only when it differs. The nested callback then finds
            // the value in range and writes nothing further, and the map is recalculated on each
            // pass.
            if (newValue != (Point)e.NewValue)
            {
                ((MapBrowser)sender).SetValue( MapBrowser.SelectionCenterProperty, newValue );
            }
            ((MapBrowser)sender).CalculateMap();
        }

        private static void OnSelectionWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MapBrowser MapBrowser = (MapBrowser)sender;

            Rectangle Selection = MapBrowser.Selection;

            double newWidth = (double)e.NewValue;
            Point c = (Point)MapBrowser.GetValue( SelectionCenterProperty );

            // Resizes the frame around its current center by moving the left edge by half the new
            // width. It then clamps in case the wider frame crosses the border; the height
            // callback does the same vertically.
            MapBrowser.Selection.Width = newWidth;
            Selection.SetValue( Canvas.LeftProperty, (c.X - newWidth / 2) );
            MapBrowser.CheckSelectionPosition();
            MapBrowser.CalculateMap();
        }
        private static void OnSelectionHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MapBrowser MapBrowser = (MapBrowser)sender;

            Rectangle Selection = MapBrowser.Selection;

            double newHeight = (double)e.NewValue;
            Point c = (Point)MapBrowser.GetValue( SelectionCenterProperty );

            MapBrowser.Selection.Height = newHeight;
            Selection.SetValue( Canvas.TopProperty, (c.Y - newHeight / 2) );
            MapBrowser.CheckSelectionPosition();
            MapBrowser.CalculateMap();
        }

        #endregion

        #region calculations

        public void RecalculateMaxScale(double scale)
        {
            // Recomputes the unscaled frame size from the current sizes. maxScale and the slider
            // maximum become the scale at which that frame fills the border less 4 pixels,
            // measured from the border's actual size.
            double SelectionWidth = Container.ActualWidth * BrowserWidth / Map.ActualWidth;
            double SelectionHeight = Container.ActualHeight * BrowserHeight / Map.ActualHeight;

            double NewMaximum = Math.Min( (Bounds.ActualHeight - 4) / SelectionHeight, (Bounds.ActualWidth - 4) / SelectionWidth );
            maxScale = NewMaximum;
            scale = NewMaximum;
            ScaleSlider.Maximum = NewMaximum;
        }

        public void CalculateMapVisibleArea(double scale)
        {
            if (Map != null && Container != null)
            {
                Point center = (Point)GetValue( SelectionCenterProperty );
                ScaleTransform mapScaleTransform = new ScaleTransform();

                // The frame grows with scale while the map is drawn at 1/scale, so the container
                // shows scale times as much map. A 40x30 base frame at scale 2 becomes 80x60, and
                // the map is drawn at half size. Setting these properties runs their callbacks,
                // which re-clamp the frame and move the map.
                SelectionWidth = Container.ActualWidth * BrowserWidth / Map.ActualWidth * scale;
                SelectionHeight = Container.ActualHeight * BrowserHeight / Map.ActualHeight * scale;

                mapScaleTransform = new ScaleTransform( 1 / scale, 1 / scale );

                Map.RenderTransform = mapScaleTransform;
                CheckSelectionPosition();
            }
        }

        #endregion

        #region controls events

        private void ScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider changes are ignored while Scale still holds its registered default of 0, as
            // before the constructor sets 1.0. Otherwise the slider value becomes Scale and is
            // shown as a whole percentage, so 1.25 shows as 125%.
            if ((double)GetValue( ScaleProperty ) != 0)
            {
                SetValue( ScaleProperty, ScaleSlider.Value );
                tbCurrentScale.Text = ((double)GetValue( ScaleProperty ) * 100).ToString( "0" ) + "%";
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Returns to zoom 1.0 and moves the slider to match.
            SetValue( ScaleProperty, 1.0 );
            ScaleSlider.Value = 1.0;
        }

        /// <summary>
        /// Raised by the fit button with null event arguments; fitting itself is left to
        /// subscribers.
        /// </summary>
        public event System.EventHandler FitAll;
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (FitAll!=null)
                FitAll(this, null);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Zooms out one 0.05 step through the slider, since ScaleSlider_ValueChanged copies
            // slider values into Scale and the percentage text; stops once Scale is at or below
            // 0.15.
            double d = (double)GetValue( ScaleProperty );
            if (d > 0.15)
                ScaleSlider.Value = d - 0.05;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Steps only while the result stays below maxScale. With maxScale 2.5, a Scale of 2.45
            // does not step, because 2.5 is not below 2.5.
            double d = (double)GetValue( ScaleProperty );
            if (d + 0.05 < maxScale)
                ScaleSlider.Value = d + 0.05;
        }

        #endregion
    }
}
