// Small working replacement of the ZoomControl library (ZoomControlModes), written for the
// members this program calls.

namespace ZoomControl
{
    /// <summary>
    /// How a <see cref="ZoomControl"/> sets its zoom.
    /// </summary>
    public enum ZoomControlModes
    {
        /// <summary>
        /// The zoom is what <see cref="ZoomControl.Zoom"/> says; the user zooms and pans freely.
        /// </summary>
        Custom,

        /// <summary>
        /// The content is fitted to the control and centred: <see cref="ZoomControl.Zoom"/>
        /// becomes the fit factor, and is recomputed when the control or the content changes
        /// size. A zoom or a pan by the user returns to <see cref="Custom"/>.
        /// </summary>
        CustomZoomFit
    }
}
