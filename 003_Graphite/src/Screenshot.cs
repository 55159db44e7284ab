/*
 * Saves a JPEG image of a WPF element to a file. Ordinary elements are rendered off-screen through
 * a VisualBrush and encoded at quality 90. Elements whose type name marks them as a WebBrowser or
 * Windows Forms host are copied from the screen instead. Any exception is caught and written to
 * the console, so the caller never sees an error.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Graphite
{
    public static class Screenshot
    {
        /// <summary>
        /// Paints the element through a VisualBrush into a DrawingVisual, renders that into a
        /// 96-DPI Pbgra32 bitmap sized to RenderSize, and returns the encoded JPEG bytes.
        /// </summary>
        private static byte[] GetJpgImage(this UIElement source, int quality)
        {
            var height = source.RenderSize.Height;
            var width = source.RenderSize.Width;
            // A scale factor of 1 keeps the bitmap's pixel size equal to the render size, so a
            // 200x100 element gives a 200x100 image.
            var dpi = 1d;

            var renderBitmap = new RenderTargetBitmap((int)(width * dpi), (int)(height * dpi), 96d, 96d, PixelFormats.Pbgra32);

            var sourceBrush = new VisualBrush(source);

            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                drawingContext.PushTransform(new ScaleTransform(dpi, dpi));
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(width, height)));
            }

            renderBitmap.Render(drawingVisual);
            var encoder = new JpegBitmapEncoder { QualityLevel = quality };
            encoder.Frames.Add(BitmapFrame.Create(renderBitmap));

            byte[] bit;
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                bit = ms.ToArray();
                ms.Close();
            }

            return bit;
        }

        /// <summary>
        /// Creates a (jpg) screenshot of the provided <see cref="UIElement"/>.
        /// </summary>
        public static void TakeAndSaveScreenshot(this UIElement element)
        {
            // Names the file after the element's type, so a Grid is saved as d:\Grid.jpg.
            TakeAndSaveScreenshot(element, "d:\\" + element.GetType().Name + ".jpg");
        }
        public static void TakeAndSaveScreenshot(this UIElement source, string fileName)
        {
            try
            {
                Type elementType = source.GetType();

                Rect bounds = VisualTreeHelper.GetDescendantBounds(source);
                // WPF does not draw such hosted content into its own visuals, so a VisualBrush
                // would miss it. Copying the screen region works only if the element is visible
                // and uncovered at that moment.
                if (elementType.Name == "WebBrowser" || (elementType.Name.Contains("WindowsForms")))
                {
                    Point ps = source.PointToScreen(bounds.TopLeft);
                    System.Drawing.Point drawPoint = new System.Drawing.Point((int)ps.X, (int)ps.Y);

                    using (var bmp = new System.Drawing.Bitmap((int)bounds.Width, (int)bounds.Height))
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                    {
                        g.CopyFromScreen(drawPoint.X, drawPoint.Y, 0, 0, new System.Drawing.Size((int)bounds.Width, (int)bounds.Height));
                        bmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                }
                else
                {
                    byte[] data = source.GetJpgImage(90);
                    using (FileStream sw = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                    {
                        using (BinaryWriter bw = new BinaryWriter(sw))
                        {
                            bw.Write(data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
