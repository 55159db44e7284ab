// Small working replacement of the ZoomControl library (ZoomContentPresenter), written for the
// members this program calls.

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZoomControl
{
    /// <summary>
    /// Holds the content of a <see cref="ZoomControl"/>, in its template as the child of a
    /// <see cref="System.Windows.Controls.Border"/>. The content is laid out at its natural size at
    /// the top left; the zoom control scales and moves it with this presenter's render transform.
    /// </summary>
    public class ZoomContentPresenter : ContentPresenter
    {
        /// <summary>
        /// Raised when the natural size of the content changes.
        /// </summary>
        internal event EventHandler ContentSizeChanged;

        /// <summary>
        /// The natural size of the content, as measured with no limit.
        /// </summary>
        internal Size ContentSize { get; private set; }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            UIElement child = Child;
            if (child == null)
            {
                return new Size();
            }

            child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size natural = child.DesiredSize;

            // The presenter asks for no more than it is offered, so a large content does not
            // make the zoom control (and its window) grow.
            return new Size(
                double.IsInfinity(constraint.Width) ? natural.Width : Math.Min(natural.Width, constraint.Width),
                double.IsInfinity(constraint.Height) ? natural.Height : Math.Min(natural.Height, constraint.Height));
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElement child = Child;
            Size natural = child == null ? new Size() : child.DesiredSize;
            if (child != null)
            {
                child.Arrange(new Rect(natural));
            }

            if (natural != ContentSize)
            {
                ContentSize = natural;
                EventHandler handler = ContentSizeChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            return arrangeSize;
        }

        private UIElement Child
        {
            get { return VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null; }
        }
    }
}
