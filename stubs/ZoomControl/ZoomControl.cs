// Small working replacement of the ZoomControl library (ZoomControl), written for the members
// this program calls.

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZoomControl
{
    /// <summary>
    /// A content control that shows its content scaled by <see cref="Zoom"/>. Its visual tree is a
    /// <see cref="Border"/> (clipping, with the control's background) whose child is a
    /// <see cref="ZoomContentPresenter"/> holding the content. A change of zoom is animated over
    /// <see cref="AnimationLength"/> and keeps the point at the centre of the control in place;
    /// dragging with the left button pans the content; <see cref="ZoomControlModes.CustomZoomFit"/>
    /// fits the content to the control.
    /// </summary>
    public class ZoomControl : ContentControl
    {
        private const string PresenterPartName = "PART_Presenter";

        /// <summary>
        /// Identifies the <see cref="Zoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(ZoomControl),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnZoomChanged, CoerceZoom));

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode", typeof(ZoomControlModes), typeof(ZoomControl),
            new FrameworkPropertyMetadata(ZoomControlModes.CustomZoomFit, OnModeChanged));

        private static readonly ControlTemplate DefaultTemplate = CreateTemplate();

        private readonly ScaleTransform scale = new ScaleTransform(1.0, 1.0);
        private readonly TranslateTransform translate = new TranslateTransform();
        private ZoomContentPresenter presenter;

        // The view the control is showing or animating to: content point p is drawn at
        // p * zoom + (offsetX, offsetY).
        private double offsetX;
        private double offsetY;

        // Set while the control changes Zoom itself (fitting), so the change keeps the mode and
        // uses the offsets already computed.
        private bool settingZoom;
        private bool animateSetZoom;

        private bool panning;
        private Point panStart;
        private double panStartX;
        private double panStartY;

        static ZoomControl()
        {
            // No theme style: the template below is the control's look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZoomControl),
                new FrameworkPropertyMetadata(typeof(ZoomControl)));
            // A background makes the whole area hit-testable, so a press beside the content still
            // reaches the control (and starts a pan).
            BackgroundProperty.OverrideMetadata(typeof(ZoomControl),
                new FrameworkPropertyMetadata(Brushes.Transparent));
        }

        /// <summary>
        /// Creates a zoom control at zoom 1, fitting its content.
        /// </summary>
        public ZoomControl()
        {
            AnimationLength = TimeSpan.FromMilliseconds(200);
            Template = DefaultTemplate;
        }

        /// <summary>
        /// The scale of the content: 1 shows it at its natural size. Values that are not positive
        /// numbers are taken as the smallest zoom, 0.01.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// How the zoom is set. Setting <see cref="ZoomControlModes.CustomZoomFit"/> fits the
        /// content to the control.
        /// </summary>
        public ZoomControlModes Mode
        {
            get { return (ZoomControlModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// How long a change of zoom takes on screen. Zero or less changes it at once.
        /// </summary>
        public TimeSpan AnimationLength { get; set; }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            presenter = GetTemplateChild(PresenterPartName) as ZoomContentPresenter;
            if (presenter != null)
            {
                var group = new TransformGroup();
                group.Children.Add(scale);
                group.Children.Add(translate);
                presenter.RenderTransform = group;
                presenter.ContentSizeChanged += Presenter_ContentSizeChanged;
            }
        }

        /// <inheritdoc />
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (Mode == ZoomControlModes.CustomZoomFit)
            {
                Fit(false);
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || presenter == null || !CaptureMouse())
            {
                return;
            }
            panning = true;
            panStart = e.GetPosition(this);
            panStartX = offsetX;
            panStartY = offsetY;
            e.Handled = true;
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!panning)
            {
                return;
            }
            Vector moved = e.GetPosition(this) - panStart;
            if (moved.X == 0 && moved.Y == 0)
            {
                return;
            }
            SetCurrentValue(ModeProperty, ZoomControlModes.Custom);
            offsetX = panStartX + moved.X;
            offsetY = panStartY + moved.Y;
            // Panning follows the pointer at once.
            SetOffsets(false);
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (panning)
            {
                panning = false;
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        /// <inheritdoc />
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            panning = false;
        }

        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(ClipToBoundsProperty, true);

            var content = new FrameworkElementFactory(typeof(ZoomContentPresenter), PresenterPartName);
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
            border.AppendChild(content);

            var template = new ControlTemplate(typeof(ZoomControl));
            template.VisualTree = border;
            template.Seal();
            return template;
        }

        private static object CoerceZoom(DependencyObject d, object value)
        {
            double zoom = (double)value;
            if (double.IsNaN(zoom) || double.IsInfinity(zoom) || zoom < 0.01)
            {
                return 0.01;
            }
            return zoom;
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomControl)d).OnZoomChanged((double)e.OldValue, (double)e.NewValue);
        }

        private void OnZoomChanged(double oldZoom, double newZoom)
        {
            if (!settingZoom)
            {
                // A zoom from outside (the slider) leaves fit mode and keeps the content point at
                // the centre of the control where it is.
                SetCurrentValue(ModeProperty, ZoomControlModes.Custom);
                Size view = ViewSize;
                double centreX = view.Width / 2;
                double centreY = view.Height / 2;
                double pointX = (centreX - offsetX) / oldZoom;
                double pointY = (centreY - offsetY) / oldZoom;
                offsetX = centreX - pointX * newZoom;
                offsetY = centreY - pointY * newZoom;
            }
            bool animate = !settingZoom || animateSetZoom;
            Animate(scale, ScaleTransform.ScaleXProperty, newZoom, animate);
            Animate(scale, ScaleTransform.ScaleYProperty, newZoom, animate);
            SetOffsets(animate);
        }

        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ZoomControl)d;
            if ((ZoomControlModes)e.NewValue == ZoomControlModes.CustomZoomFit)
            {
                control.Fit(true);
            }
        }

        private void Presenter_ContentSizeChanged(object sender, EventArgs e)
        {
            if (Mode == ZoomControlModes.CustomZoomFit)
            {
                Fit(false);
            }
        }

        /// <summary>
        /// Scales the content to fill the control in one direction and centres it.
        /// </summary>
        private void Fit(bool animate)
        {
            if (presenter == null)
            {
                return;
            }
            Size content = presenter.ContentSize;
            Size view = ViewSize;
            if (content.Width <= 0 || content.Height <= 0 || view.Width <= 0 || view.Height <= 0)
            {
                return;
            }

            double zoom = Math.Min(view.Width / content.Width, view.Height / content.Height);
            zoom = (double)CoerceZoom(this, zoom);
            offsetX = (view.Width - content.Width * zoom) / 2;
            offsetY = (view.Height - content.Height * zoom) / 2;

            settingZoom = true;
            animateSetZoom = animate;
            try
            {
                if (Zoom == zoom)
                {
                    // No change notification comes, but the offsets may have moved.
                    SetOffsets(animate);
                }
                else
                {
                    SetCurrentValue(ZoomProperty, zoom);
                }
            }
            finally
            {
                settingZoom = false;
            }
        }

        private void SetOffsets(bool animate)
        {
            Animate(translate, TranslateTransform.XProperty, offsetX, animate);
            Animate(translate, TranslateTransform.YProperty, offsetY, animate);
        }

        private void Animate(Animatable target, DependencyProperty property, double to, bool animate)
        {
            if (animate && AnimationLength > TimeSpan.Zero)
            {
                var animation = new DoubleAnimation(to, new Duration(AnimationLength));
                animation.EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut };
                target.BeginAnimation(property, animation);
            }
            else
            {
                target.BeginAnimation(property, null);
                target.SetValue(property, to);
            }
        }

        private Size ViewSize
        {
            get
            {
                if (presenter != null && presenter.RenderSize.Width > 0 && presenter.RenderSize.Height > 0)
                {
                    return presenter.RenderSize;
                }
                return RenderSize;
            }
        }
    }
}
