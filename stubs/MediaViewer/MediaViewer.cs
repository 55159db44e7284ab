// Small working replacement of the MediaViewer library (MediaViewer), written for the members
// this program calls. It is a plain viewer, not a document renderer: images are shown as images,
// XPS documents in a DocumentViewer, RTF and plain text as a flow document; any other file is
// named, with a button that opens it in the program Windows associates with it.

using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;

namespace MediaViewer
{
    /// <summary>
    /// Shows the file at <see cref="Source"/>.
    /// </summary>
    public class MediaViewer : Control
    {
        /// <summary>
        /// Identifies the <see cref="Source"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(string), typeof(MediaViewer),
            new FrameworkPropertyMetadata(null, OnSourceChanged));

        private static readonly string[] ImageExtensions =
            { ".bmp", ".gif", ".ico", ".jpeg", ".jpg", ".png", ".tif", ".tiff", ".wdp", ".jxr" };

        private static readonly string[] TextExtensions =
            { ".txt", ".text", ".log", ".csv", ".xml", ".json", ".ini", ".cs", ".htm", ".html", ".md" };

        private readonly Border host = new Border();
        private XpsDocument openXps;

        static MediaViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaViewer),
                new FrameworkPropertyMetadata(typeof(MediaViewer)));
        }

        /// <summary>
        /// Creates an empty viewer.
        /// </summary>
        public MediaViewer()
        {
            AddVisualChild(host);
            AddLogicalChild(host);
            // An open XPS package is closed when the viewer leaves the tree, and shown again if it
            // comes back.
            Unloaded += (sender, e) =>
            {
                if (openXps != null)
                {
                    CloseXps();
                    host.Child = null;
                }
            };
            Loaded += (sender, e) =>
            {
                if (host.Child == null && !string.IsNullOrEmpty(Source))
                {
                    Show(Source);
                }
            };
        }

        /// <summary>
        /// The path of the file shown; null or empty shows nothing.
        /// </summary>
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <inheritdoc />
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <inheritdoc />
        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return host;
        }

        /// <inheritdoc />
        protected override System.Collections.IEnumerator LogicalChildren
        {
            get { return new object[] { host }.GetEnumerator(); }
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            host.Measure(constraint);
            return host.DesiredSize;
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MediaViewer)d).Show((string)e.NewValue);
        }

        private void Show(string path)
        {
            CloseXps();
            host.Child = null;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            string extension = (Path.GetExtension(path) ?? string.Empty).ToLowerInvariant();
            try
            {
                if (Array.IndexOf(ImageExtensions, extension) >= 0)
                {
                    host.Child = CreateImage(path);
                }
                else if (extension == ".xps" || extension == ".oxps")
                {
                    host.Child = CreateXpsViewer(path);
                }
                else if (extension == ".rtf")
                {
                    host.Child = CreateFlowViewer(LoadRtf(path));
                }
                else if (Array.IndexOf(TextExtensions, extension) >= 0)
                {
                    host.Child = CreateFlowViewer(LoadText(path));
                }
                else
                {
                    host.Child = CreateUnsupported(path, null);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException
                || ex is NotSupportedException || ex is ArgumentException || ex is InvalidOperationException
                || ex is FormatException)
            {
                CloseXps();
                host.Child = CreateUnsupported(path, ex.Message);
            }
        }

        private static UIElement CreateImage(string path)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(Path.GetFullPath(path));
            // The whole file is read now, so it is not kept open while shown.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();

            var image = new Image();
            image.Source = bitmap;
            image.Stretch = Stretch.Uniform;
            image.StretchDirection = StretchDirection.DownOnly;
            return image;
        }

        private UIElement CreateXpsViewer(string path)
        {
            openXps = new XpsDocument(Path.GetFullPath(path), FileAccess.Read);
            var viewer = new DocumentViewer();
            viewer.Document = openXps.GetFixedDocumentSequence();
            return viewer;
        }

        private static FlowDocument LoadRtf(string path)
        {
            var document = new FlowDocument();
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            using (FileStream stream = File.OpenRead(path))
            {
                range.Load(stream, DataFormats.Rtf);
            }
            return document;
        }

        private static FlowDocument LoadText(string path)
        {
            var document = new FlowDocument();
            document.FontFamily = new FontFamily("Consolas, Courier New");
            foreach (string line in File.ReadAllLines(path))
            {
                var paragraph = new Paragraph(new Run(line));
                paragraph.Margin = new Thickness(0);
                document.Blocks.Add(paragraph);
            }
            return document;
        }

        private static UIElement CreateFlowViewer(FlowDocument document)
        {
            var viewer = new FlowDocumentScrollViewer();
            viewer.IsToolBarVisible = false;
            viewer.Document = document;
            return viewer;
        }

        private static UIElement CreateUnsupported(string path, string error)
        {
            var panel = new StackPanel();
            panel.HorizontalAlignment = HorizontalAlignment.Center;
            panel.VerticalAlignment = VerticalAlignment.Center;

            var text = new TextBlock();
            text.TextWrapping = TextWrapping.Wrap;
            text.TextAlignment = TextAlignment.Center;
            text.Margin = new Thickness(8);
            text.Text = error == null
                ? string.Format("{0} cannot be shown here.", Path.GetFileName(path))
                : string.Format("{0} cannot be shown here: {1}", Path.GetFileName(path), error);
            panel.Children.Add(text);

            var open = new Button();
            open.Content = "Open with its program";
            open.HorizontalAlignment = HorizontalAlignment.Center;
            open.Padding = new Thickness(8, 2, 8, 2);
            open.Click += (sender, e) =>
            {
                try
                {
                    Process.Start(new ProcessStartInfo(Path.GetFullPath(path)) { UseShellExecute = true });
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (FileNotFoundException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            panel.Children.Add(open);
            return panel;
        }

        private void CloseXps()
        {
            if (openXps != null)
            {
                openXps.Close();
                openXps = null;
            }
        }
    }
}
