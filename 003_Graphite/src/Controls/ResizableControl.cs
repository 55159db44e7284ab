/*
 * Wraps content in a template whose corner borders act as grab handles, and turns a corner drag
 * into a uniform scale applied as a LayoutTransform on the content part. A mouse-down on a corner
 * records the start point and which axes are mirrored. Move and up events on the main window, not
 * the control, then track the drag. Every scale change, from a drag or the Scale setter, goes
 * through SetScale, which clamps the value and raises Resized; StartResize and EndResize mark the
 * start and end of a drag.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace Graphite.Controls
{
    #region ResizableControl
    [TemplatePart(Name = "PART_LeftTop", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RightBottom", Type = typeof(Border))]
    [TemplatePart(Name = "PART_CenterBottom", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Center", Type = typeof(Border))]
    [TemplatePart(Name = "PART_CenterTop", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RightTop", Type = typeof(Border))]
    [TemplatePart(Name = "PART_LeftCenter", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RightCenter", Type = typeof(Border))]
    [TemplatePart(Name = "PART_LeftBottom", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Container", Type = typeof(Grid))]

    public class ResizableControl : ContentControl
    {
        private Border Center;
        private Border LeftTop;
        private Border CenterTop;
        private Border RightTop;
        private Border LeftCenter;
        private Border RightCenter;
        private Border LeftBottom;
        private Border CenterBottom;
        private Border RightBottom;
        private ContentControl contentControl;
        private Grid Container;
        private Point dragStart;
        /// <summary>
        /// True from a corner mouse-down until any mouse-up on the main window; moves are ignored
        /// otherwise.
        /// </summary>
        private bool isResizing = false;
        private bool isHorizontal = false;
        private bool isVertical = false;
        /// <summary>
        /// Set for left corners and top corners respectively, so dragging left or up, which gives a
        /// negative delta, still enlarges the content.
        /// </summary>
        private bool isReverseX = false;
        private bool isReverseY = false;
        public event Action<double> Resized;
        public event Action StartResize;
        public event Action EndResize;


        /// <summary>
        /// 获取或设置缩放比例
        /// </summary>
        public double ScaleMax { get; set; }
        /// <summary>
        /// Both bounds default to 0, so they need setting before a scale is applied; ScaleMin is
        /// checked after ScaleMax and wins if the two overlap.
        /// </summary>
        public double ScaleMin { get; set; }
        private double scale = 1;
        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                SetScale();
            }
        }
        public bool IsResizable
        {
            set
            {
                // The catch covers calls made before OnApplyTemplate, when the corner borders are
                // still null.
                try
                {
                    Cursor cursor;
                    if (value)
                    {
                        RightBottom.Cursor = cursor = LeftTop.Cursor = Cursors.SizeNWSE;
                        RightTop.Cursor = cursor = LeftBottom.Cursor = Cursors.SizeNESW;
                    }
                    else
                        LeftTop.Cursor = cursor = LeftBottom.Cursor = RightBottom.Cursor = RightTop.Cursor = Cursors.Arrow;
                }
                catch { }
            }
        }

        static ResizableControl()
        {
            // Makes the control look up its default style, and so the template with the PART_
            // elements, by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizableControl), new FrameworkPropertyMetadata(typeof(ResizableControl)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Center = this.GetTemplateChild("PART_Center") as Border;
            LeftTop = this.GetTemplateChild("PART_LeftTop") as Border;
            CenterTop = this.GetTemplateChild("PART_CenterTop") as Border;
            RightTop = this.GetTemplateChild("PART_RightTop") as Border;
            LeftCenter = this.GetTemplateChild("PART_LeftCenter") as Border;
            RightCenter = this.GetTemplateChild("PART_RightCenter") as Border;
            LeftBottom = this.GetTemplateChild("PART_LeftBottom") as Border;
            CenterBottom = this.GetTemplateChild("PART_CenterBottom") as Border;
            RightBottom = this.GetTemplateChild("PART_RightBottom") as Border;
            contentControl = this.GetTemplateChild("PART_Content") as ContentControl;
            Container = this.GetTemplateChild("PART_Container") as Grid;

            //右下角
            RightBottom.MouseDown += (sender, e) =>
            {
                dragStart = new Point(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y);
                // The bottom-right handle grows with positive deltas on both axes, so neither axis
                // is reversed; the other corners differ only in which reverse flags they set.
                isResizing = true; isHorizontal = isVertical = true; isReverseX = isReverseY = false;
                if (StartResize != null) StartResize();
            };
            LeftTop.MouseDown += (sender, e) =>
            {
                dragStart = new Point(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y);
                isResizing = true; isHorizontal = isVertical = isReverseX = isReverseY = true;
                if (StartResize != null) StartResize();
            };
            LeftBottom.MouseDown += (sender, e) =>
            {
                dragStart = new Point(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y);
                isResizing = true; isHorizontal = isVertical = isReverseX = true; isReverseY = false;
                if (StartResize != null) StartResize();
            };
            RightTop.MouseDown += (sender, e) =>
            {
                dragStart = new Point(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y);
                isResizing = true; isHorizontal = isVertical = isReverseY = true; isReverseX = false;
                if (StartResize != null) StartResize();
            };
            // Hooked on the main window so the drag keeps tracking after the pointer leaves the
            // corner or the control; a move only resizes while a corner drag is active and the
            // left button is down.
            Application.Current.MainWindow.MouseMove += (sender, e) =>
            {
                #region Resizing
                if (Mouse.LeftButton == MouseButtonState.Pressed && isResizing)
                {
                    Point nowPosition = Mouse.GetPosition(this);
                    double vector_x = nowPosition.X - dragStart.X;//横向
                    double vector_y = nowPosition.Y - dragStart.Y;//纵向
                    // The start point moves to the current position every time, so each event
                    // applies only the delta since the previous move.
                    dragStart = new Point(nowPosition.X, nowPosition.Y);
                    // ActualWidth excludes the element's own LayoutTransform, so multiplying by
                    // scale gives the displayed size.
                    double lastWidth = contentControl.ActualWidth * scale;
                    double lastHeight = contentControl.ActualHeight * scale;
                    double nowWidth = contentControl.ActualWidth * scale + vector_x * (isReverseX ? -1 : 1);
                    double nowHeight = contentControl.ActualHeight * scale + vector_y * (isReverseY ? -1 : 1);
                    // A step that would make either size zero or negative leaves scale unchanged,
                    // though SetScale still runs.
                    if (nowWidth > 0 && nowHeight > 0)
                    {
                        // The axis that moved more decides the new ratio, which keeps the scale
                        // uniform; e.g. scale 1, unscaled width 200, a bottom-right drag of +20 x
                        // and +5 y gives nowWidth 220 and scale 1 * 220 / 200 = 1.1.
                        if (Math.Abs(vector_x) > Math.Abs(vector_y))
                            scale = scale * nowWidth / lastWidth;
                        else
                            scale = scale * nowHeight / lastHeight;
                    }
                    SetScale();
                }
                #endregion
            };
            Application.Current.MainWindow.MouseUp += (a, b) =>
            {
                // Runs on every mouse-up over the main window, so EndResize fires even when no
                // drag was in progress.
                isResizing = isHorizontal = isVertical = isReverseX = isReverseY = false;
                if (EndResize != null) EndResize();
            };
        }
        private void SetScale()
        {
            if (scale > ScaleMax) scale = ScaleMax;
            if (scale < ScaleMin) scale = ScaleMin;
            // Before the template is applied there is no content part, so the clamped value is
            // only stored and Resized is not raised.
            if (contentControl != null)
            {
                ScaleTransform st = new ScaleTransform(scale, scale);
                contentControl.LayoutTransform = st;
                if (Resized != null) Resized(scale);
            }
        }
        #endregion//resizablecontrol
    }//resizablecontrol
}
