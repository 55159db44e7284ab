// Small working replacement of the MediaViewer library (MediaViewer), written for the members
// this program calls (DocumentOverlay, which opens Text and Document nodes). It is a plain
// viewer, not a document renderer: a .txt file is shown as a flow document; any other file is
// named, with a button that opens it in the program Windows associates with it.

using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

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

        private readonly Border host = new Border();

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
        }

        /// <summary>
        /// The path of the file shown.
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
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension != ".txt")
            {
                host.Child = CreateUnsupported(path, null);
                return;
            }
            try
            {
                host.Child = CreateFlowViewer(LoadText(path));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException
                || ex is NotSupportedException || ex is ArgumentException)
            {
                host.Child = CreateUnsupported(path, ex.Message);
            }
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
    }
}
