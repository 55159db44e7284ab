// Small working replacement of the InkCanvasAdv library (InkCanvasAdvLib.InkCanvasAdv), written
// for the members this program calls: the MediaBoard of an idea note (PaintWindow).
//
// Board file (Save and Open; the program names it *.pak): one UTF-8 XML document.
//
//   <?xml version="1.0" encoding="utf-8"?>
//   <Board version="1" background="#AARRGGBB">
//     <Strokes>ISF strokes (StrokeCollection.Save), base64</Strokes>
//     <Text x="" y="" width="" height="" foreground="#AARRGGBB" fontFamily="Arial" fontSize="14"
//           fontWeight="Bold" fontStyle="Italic" decorations="Underline" bullet="true">the text</Text>
//     <Image x="" y="" width="" height="" source="C:\path\picture.jpg" />
//     <Video x="" y="" width="" height="" source="C:\path\clip.wmv" />
//   </Board>
//
// The root is required and version is 1; every attribute and child is optional: background is
// written only for a solid colour brush, Strokes only when there are strokes, width and height
// only when the item has a set size, foreground only for a solid colour, decorations as a comma
// list of TextDecorationLocation names, bullet only when true. Items follow in their z-order
// (the order of Children). Numbers use the invariant culture. A carriage return in a text is
// written as &#xD; so that line breaks come back as they were. An empty board is
//
//   <?xml version="1.0" encoding="utf-8"?>
//   <Board version="1" />
//
// Open of a missing or empty (0-byte) file gives an empty board.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

namespace InkCanvasAdvLib
{
    /// <summary>
    /// An ink canvas that also holds text, image and video items. While a
    /// <see cref="MediaMode"/> is on, a click on the empty board places an item of that kind
    /// there: a text box to type in, or an image or a video the user picks. Choosing an ink
    /// editing mode (anything but <see cref="InkCanvasEditingMode.None"/>) turns the media mode
    /// off. The <c>Item*</c> properties style new text items and are applied to the selected text
    /// items and to the text item being written in the current text mode.
    /// </summary>
    public class InkCanvasAdv : InkCanvas
    {
        private const string BulletText = "\u2022 ";
        private const string ImageFilter =
            "Images (*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff|All files (*.*)|*.*";
        private const string VideoFilter =
            "Video files (*.avi;*.wmv;*.mpg;*.mpeg;*.mp4;*.m4v;*.mov;*.3gp;*.asf)|*.avi;*.wmv;*.mpg;*.mpeg;*.mp4;*.m4v;*.mov;*.3gp;*.asf|All files (*.*)|*.*";
        private const double NewImageMaxSide = 320;
        private const double NewVideoWidth = 320;
        private const double NewVideoHeight = 240;

        private InkCanvasAdvMediaMode mediaMode = InkCanvasAdvMediaMode.None;
        private InkCanvasAdvTextMode textMode = InkCanvasAdvTextMode.Normal;
        private Brush itemForeground = Brushes.Black;
        private FontWeight itemFontWeight = FontWeights.Normal;
        private FontStyle itemFontStyle = FontStyles.Normal;
        private TextDecorationCollection itemTextDecorations;
        private FontFamily itemFontFamily = SystemFonts.MessageFontFamily;
        private double itemFontSize = 14;

        // The text box last written in while the Text media mode is on; the Item* properties
        // apply to it until another tool is chosen.
        private TextBox activeTextBox;

        /// <summary>
        /// What a click on the empty board places.
        /// </summary>
        public enum InkCanvasAdvMediaMode
        {
            /// <summary>
            /// Nothing: the board behaves as an ink canvas.
            /// </summary>
            None,

            /// <summary>
            /// A text box.
            /// </summary>
            Text,

            /// <summary>
            /// An image chosen by the user.
            /// </summary>
            Image,

            /// <summary>
            /// A video chosen by the user.
            /// </summary>
            Video
        }

        /// <summary>
        /// How new text items begin their lines.
        /// </summary>
        public enum InkCanvasAdvTextMode
        {
            /// <summary>
            /// Each line of a new text item starts with a bullet.
            /// </summary>
            Bullet,

            /// <summary>
            /// Plain lines.
            /// </summary>
            Normal
        }

        /// <summary>
        /// The data of <see cref="MediaModeChanged"/>; the new mode is the sender's
        /// <see cref="MediaMode"/>.
        /// </summary>
        public class InkCanvasAdvMediaModeChangedArgs : EventArgs
        {
        }

        private enum ItemKind
        {
            Text,
            Image,
            Video
        }

        /// <summary>
        /// Raised whenever <see cref="MediaMode"/> changes, also when choosing an ink editing mode
        /// turns it off.
        /// </summary>
        public event EventHandler<InkCanvasAdvMediaModeChangedArgs> MediaModeChanged;

        /// <summary>
        /// What a click on the empty board places.
        /// </summary>
        public InkCanvasAdvMediaMode MediaMode
        {
            get { return mediaMode; }
            set
            {
                if (mediaMode == value)
                {
                    return;
                }
                mediaMode = value;
                if (value != InkCanvasAdvMediaMode.Text)
                {
                    activeTextBox = null;
                }
                UpdateCursor();

                EventHandler<InkCanvasAdvMediaModeChangedArgs> handler = MediaModeChanged;
                if (handler != null)
                {
                    handler(this, new InkCanvasAdvMediaModeChangedArgs());
                }
            }
        }

        /// <summary>
        /// Whether new text items are bulleted.
        /// </summary>
        public InkCanvasAdvTextMode TextMode
        {
            set { textMode = value; }
        }

        /// <summary>
        /// The text colour of text items.
        /// </summary>
        public Brush ItemForeground
        {
            set { ApplyToTextItems(ref itemForeground, value, TextBox.ForegroundProperty); }
        }

        /// <summary>
        /// The font weight of text items.
        /// </summary>
        public FontWeight ItemFontWeight
        {
            set { ApplyToTextItems(ref itemFontWeight, value, TextBox.FontWeightProperty); }
        }

        /// <summary>
        /// The font style of text items.
        /// </summary>
        public FontStyle ItemFontStyle
        {
            set { ApplyToTextItems(ref itemFontStyle, value, TextBox.FontStyleProperty); }
        }

        /// <summary>
        /// The decorations (underline and the like) of text items; null for none.
        /// </summary>
        public TextDecorationCollection ItemTextDecorations
        {
            set { ApplyToTextItems(ref itemTextDecorations, value, TextBox.TextDecorationsProperty); }
        }

        /// <summary>
        /// The font family of text items.
        /// </summary>
        public FontFamily ItemFontFamily
        {
            set { ApplyToTextItems(ref itemFontFamily, value, TextBox.FontFamilyProperty); }
        }

        /// <summary>
        /// The font size of text items, in device-independent pixels; 14 at first.
        /// </summary>
        public double ItemFontSize
        {
            get { return itemFontSize; }
            set { ApplyToTextItems(ref itemFontSize, value, TextBox.FontSizeProperty); }
        }

        /// <summary>
        /// Replaces the board with the one saved in <paramref name="path"/> (see the file layout at
        /// the top of this file). A missing or empty file gives an empty board.
        /// </summary>
        public void Open(string path)
        {
            RemoveAll();
            if (!File.Exists(path) || new FileInfo(path).Length == 0)
            {
                return;
            }

            XDocument document;
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                document = XDocument.Load(reader);
            }

            XElement board = document.Root;
            string background = Attribute(board, "background");
            if (background != null)
            {
                Background = new SolidColorBrush(ParseColor(background));
            }

            foreach (XElement element in board.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "Strokes":
                        using (var stream = new MemoryStream(Convert.FromBase64String(element.Value)))
                        {
                            Strokes.Add(new StrokeCollection(stream));
                        }
                        break;
                    case "Text":
                        AddItem(ReadText(element), element);
                        break;
                    case "Image":
                        AddItem(CreateImageItem(Attribute(element, "source")), element);
                        break;
                    case "Video":
                        AddItem(CreateVideoItem(Attribute(element, "source")), element);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the board to <paramref name="path"/> (see the file layout at the top of this
        /// file), creating its folder if needed. Text items with no text are left out.
        /// </summary>
        public void Save(string path)
        {
            var board = new XElement("Board", new XAttribute("version", 1));

            var background = Background as SolidColorBrush;
            if (background != null)
            {
                board.Add(new XAttribute("background", FormatColor(background.Color)));
            }

            if (Strokes.Count > 0)
            {
                using (var stream = new MemoryStream())
                {
                    Strokes.Save(stream);
                    board.Add(new XElement("Strokes", Convert.ToBase64String(stream.ToArray())));
                }
            }

            foreach (UIElement child in Children)
            {
                XElement item = WriteItem(child);
                if (item != null)
                {
                    board.Add(item);
                }
            }

            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineHandling = NewLineHandling.Entitize,
                Encoding = new System.Text.UTF8Encoding(false)
            };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                new XDocument(new XDeclaration("1.0", "utf-8", null), board).Save(writer);
            }
        }

        /// <summary>
        /// Removes every stroke and item from the board. The background stays.
        /// </summary>
        public void RemoveAll()
        {
            Strokes.Clear();
            Children.Clear();
            activeTextBox = null;
        }

        /// <inheritdoc />
        protected override void OnEditingModeChanged(RoutedEventArgs e)
        {
            // An ink tool ends the media mode before the editing mode change is announced, so
            // listeners see both modes in step.
            if (EditingMode != InkCanvasEditingMode.None)
            {
                MediaMode = InkCanvasAdvMediaMode.None;
            }
            base.OnEditingModeChanged(e);
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (e.Handled || MediaMode == InkCanvasAdvMediaMode.None
                || FindItem(e.OriginalSource as DependencyObject) != null)
            {
                // A click on an item goes to the item (a text box gets the caret).
                return;
            }

            Point position = e.GetPosition(this);
            switch (MediaMode)
            {
                case InkCanvasAdvMediaMode.Text:
                    PlaceText(position);
                    break;
                case InkCanvasAdvMediaMode.Image:
                    // The file dialog opens after the click has been dealt with.
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => PlaceImage(position)));
                    break;
                case InkCanvasAdvMediaMode.Video:
                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => PlaceVideo(position)));
                    break;
            }
            e.Handled = true;
        }

        private void PlaceText(Point position)
        {
            if (activeTextBox != null && IsEmpty(activeTextBox))
            {
                Children.Remove(activeTextBox);
            }

            TextBox box = CreateTextBox(textMode == InkCanvasAdvTextMode.Bullet);
            box.Foreground = itemForeground;
            box.FontFamily = itemFontFamily;
            box.FontSize = itemFontSize;
            box.FontWeight = itemFontWeight;
            box.FontStyle = itemFontStyle;
            box.TextDecorations = itemTextDecorations;
            if (textMode == InkCanvasAdvTextMode.Bullet)
            {
                box.Text = BulletText;
            }
            SetLeft(box, position.X);
            SetTop(box, position.Y);
            Children.Add(box);

            activeTextBox = box;
            box.CaretIndex = box.Text.Length;
            // The box takes the caret once it is laid out.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => Keyboard.Focus(box)));
        }

        private void PlaceImage(Point position)
        {
            string file = AskForFile("Choose an image for the board", ImageFilter);
            if (file == null)
            {
                return;
            }

            FrameworkElement item = CreateImageItem(file);
            var image = ((Border)item).Child as Image;
            var bitmap = image == null ? null : image.Source as BitmapSource;
            if (bitmap != null && bitmap.Width > 0 && bitmap.Height > 0)
            {
                double scale = Math.Min(1.0, NewImageMaxSide / Math.Max(bitmap.Width, bitmap.Height));
                item.Width = bitmap.Width * scale;
                item.Height = bitmap.Height * scale;
            }
            else
            {
                item.Width = NewImageMaxSide;
                item.Height = NewImageMaxSide * 3 / 4;
            }
            SetLeft(item, position.X);
            SetTop(item, position.Y);
            Children.Add(item);
        }

        private void PlaceVideo(Point position)
        {
            string file = AskForFile("Choose a video for the board", VideoFilter);
            if (file == null)
            {
                return;
            }

            FrameworkElement item = CreateVideoItem(file);
            item.Width = NewVideoWidth;
            item.Height = NewVideoHeight;
            SetLeft(item, position.X);
            SetTop(item, position.Y);
            Children.Add(item);
        }

        private string AskForFile(string title, string filter)
        {
            var dialog = new OpenFileDialog();
            dialog.Title = title;
            dialog.Filter = filter;
            dialog.CheckFileExists = true;
            Window owner = Window.GetWindow(this);
            bool? chosen = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            return chosen == true ? dialog.FileName : null;
        }

        private TextBox CreateTextBox(bool bullet)
        {
            var box = new TextBox();
            box.Tag = new ItemInfo(ItemKind.Text, null, bullet);
            box.AcceptsReturn = true;
            box.AcceptsTab = true;
            box.TextWrapping = TextWrapping.NoWrap;
            box.MinWidth = 40;
            box.Background = Brushes.Transparent;
            box.BorderThickness = new Thickness(1);
            box.BorderBrush = Brushes.Transparent;

            // The frame shows only while the box is being written in.
            box.GotKeyboardFocus += (sender, e) =>
            {
                box.BorderBrush = Brushes.Gray;
                if (MediaMode == InkCanvasAdvMediaMode.Text)
                {
                    activeTextBox = box;
                }
            };
            box.LostKeyboardFocus += (sender, e) => box.BorderBrush = Brushes.Transparent;
            box.PreviewKeyDown += TextBox_PreviewKeyDown;
            return box;
        }

        private static void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = (TextBox)sender;
            var info = (ItemInfo)box.Tag;
            if (!info.Bullet || e.Key != Key.Enter || Keyboard.Modifiers != ModifierKeys.None)
            {
                return;
            }

            // A new line of a bulleted item starts with its bullet.
            string insert = Environment.NewLine + BulletText;
            int start = box.SelectionStart;
            box.SelectedText = insert;
            box.Select(start + insert.Length, 0);
            e.Handled = true;
        }

        private static FrameworkElement CreateImageItem(string path)
        {
            var frame = new Border();
            frame.Tag = new ItemInfo(ItemKind.Image, path, false);
            frame.Background = Brushes.Transparent;

            ImageSource source = LoadImage(path);
            if (source != null)
            {
                var image = new Image();
                image.Stretch = Stretch.Uniform;
                image.Source = source;
                frame.Child = image;
            }
            else
            {
                // The file is gone or unreadable: a frame with its name keeps the item (and its
                // path) on the board.
                frame.BorderBrush = Brushes.Gray;
                frame.BorderThickness = new Thickness(1);
                frame.Child = CreateNameLabel(path, Brushes.Gray);
            }
            return frame;
        }

        /// <summary>
        /// The file name of an item whose file is gone, shown in its place.
        /// </summary>
        private static TextBlock CreateNameLabel(string path, Brush foreground)
        {
            var name = new TextBlock();
            name.Text = Path.GetFileName(path ?? string.Empty);
            name.Foreground = foreground;
            name.Margin = new Thickness(4);
            name.TextTrimming = TextTrimming.CharacterEllipsis;
            return name;
        }

        private static ImageSource LoadImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(Path.GetFullPath(path));
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception ex) when (ex is IOException || ex is NotSupportedException
                || ex is UnauthorizedAccessException || ex is ArgumentException || ex is FormatException)
            {
                return null;
            }
        }

        private FrameworkElement CreateVideoItem(string path)
        {
            var frame = new Border();
            frame.Tag = new ItemInfo(ItemKind.Video, path, false);
            frame.Background = Brushes.Black;

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                frame.Child = CreateNameLabel(path, Brushes.White);
                return frame;
            }

            var video = new MediaElement();
            video.LoadedBehavior = MediaState.Manual;
            video.UnloadedBehavior = MediaState.Close;
            video.ScrubbingEnabled = true;
            video.Stretch = Stretch.Uniform;
            video.Source = new Uri(Path.GetFullPath(path));
            frame.Child = video;

            // The video waits on its first frame; a click (outside the selection tool) plays or
            // pauses it, and at its end it goes back to the start.
            bool playing = false;
            video.Loaded += (sender, e) =>
            {
                playing = false;
                video.Pause();
            };
            video.MediaEnded += (sender, e) =>
            {
                playing = false;
                video.Pause();
                video.Position = TimeSpan.Zero;
            };
            frame.MouseLeftButtonDown += (sender, e) =>
            {
                if (EditingMode != InkCanvasEditingMode.None)
                {
                    return;
                }
                if (playing)
                {
                    video.Pause();
                }
                else
                {
                    video.Play();
                }
                playing = !playing;
                e.Handled = true;
            };
            return frame;
        }

        private TextBox ReadText(XElement element)
        {
            TextBox box = CreateTextBox(Attribute(element, "bullet") == "true");
            box.Text = element.Value;
            box.FontSize = itemFontSize;
            box.FontFamily = itemFontFamily;

            string value = Attribute(element, "foreground");
            box.Foreground = value != null ? new SolidColorBrush(ParseColor(value)) : itemForeground;
            value = Attribute(element, "fontFamily");
            if (value != null)
            {
                box.FontFamily = new FontFamily(value);
            }
            value = Attribute(element, "fontSize");
            if (value != null)
            {
                box.FontSize = ParseNumber(value);
            }
            value = Attribute(element, "fontWeight");
            if (value != null)
            {
                box.FontWeight = (FontWeight)new FontWeightConverter().ConvertFromInvariantString(value);
            }
            value = Attribute(element, "fontStyle");
            if (value != null)
            {
                box.FontStyle = (FontStyle)new FontStyleConverter().ConvertFromInvariantString(value);
            }
            value = Attribute(element, "decorations");
            if (value != null)
            {
                var decorations = new TextDecorationCollection();
                foreach (string name in value.Split(','))
                {
                    var decoration = new TextDecoration();
                    decoration.Location = (TextDecorationLocation)Enum.Parse(typeof(TextDecorationLocation), name.Trim());
                    decorations.Add(decoration);
                }
                box.TextDecorations = decorations;
            }
            return box;
        }

        private void AddItem(FrameworkElement item, XElement element)
        {
            string value = Attribute(element, "x");
            if (value != null)
            {
                SetLeft(item, ParseNumber(value));
            }
            value = Attribute(element, "y");
            if (value != null)
            {
                SetTop(item, ParseNumber(value));
            }
            value = Attribute(element, "width");
            if (value != null)
            {
                item.Width = ParseNumber(value);
            }
            value = Attribute(element, "height");
            if (value != null)
            {
                item.Height = ParseNumber(value);
            }
            Children.Add(item);
        }

        private static XElement WriteItem(UIElement child)
        {
            var element = child as FrameworkElement;
            var info = element == null ? null : element.Tag as ItemInfo;
            if (info == null)
            {
                // Not one of the board's items.
                return null;
            }

            var box = element as TextBox;
            if (box != null && IsEmpty(box))
            {
                return null;
            }

            string name = box != null ? "Text" : info.Kind == ItemKind.Image ? "Image" : "Video";
            var item = new XElement(name);
            double x = GetLeft(element);
            double y = GetTop(element);
            if (!double.IsNaN(x))
            {
                item.Add(new XAttribute("x", FormatNumber(x)));
            }
            if (!double.IsNaN(y))
            {
                item.Add(new XAttribute("y", FormatNumber(y)));
            }
            if (!double.IsNaN(element.Width))
            {
                item.Add(new XAttribute("width", FormatNumber(element.Width)));
            }
            if (!double.IsNaN(element.Height))
            {
                item.Add(new XAttribute("height", FormatNumber(element.Height)));
            }

            if (box == null)
            {
                item.Add(new XAttribute("source", info.Source ?? string.Empty));
                return item;
            }

            var foreground = box.Foreground as SolidColorBrush;
            if (foreground != null)
            {
                item.Add(new XAttribute("foreground", FormatColor(foreground.Color)));
            }
            item.Add(new XAttribute("fontFamily", box.FontFamily.Source));
            item.Add(new XAttribute("fontSize", FormatNumber(box.FontSize)));
            item.Add(new XAttribute("fontWeight", new FontWeightConverter().ConvertToInvariantString(box.FontWeight)));
            item.Add(new XAttribute("fontStyle", new FontStyleConverter().ConvertToInvariantString(box.FontStyle)));
            if (box.TextDecorations != null && box.TextDecorations.Count > 0)
            {
                var locations = new List<string>();
                foreach (TextDecoration decoration in box.TextDecorations)
                {
                    locations.Add(decoration.Location.ToString());
                }
                item.Add(new XAttribute("decorations", string.Join(",", locations)));
            }
            if (info.Bullet)
            {
                item.Add(new XAttribute("bullet", "true"));
            }
            item.Add(new XText(box.Text));
            return item;
        }

        /// <summary>
        /// Keeps <paramref name="value"/> in <paramref name="field"/> for new text items and sets
        /// it on the text boxes the Item* properties apply to.
        /// </summary>
        private void ApplyToTextItems<T>(ref T field, T value, DependencyProperty property)
        {
            field = value;
            foreach (TextBox box in TargetTextBoxes())
            {
                box.SetValue(property, value);
            }
        }

        /// <summary>
        /// The text boxes the Item* properties apply to: the selected ones and the one being
        /// written in.
        /// </summary>
        private List<TextBox> TargetTextBoxes()
        {
            var boxes = new List<TextBox>();
            foreach (UIElement element in GetSelectedElements())
            {
                var box = element as TextBox;
                if (box != null)
                {
                    boxes.Add(box);
                }
            }
            if (activeTextBox != null && Children.Contains(activeTextBox) && !boxes.Contains(activeTextBox))
            {
                boxes.Add(activeTextBox);
            }
            return boxes;
        }

        /// <summary>
        /// The board item that contains <paramref name="source"/>, or null when it is the board
        /// itself.
        /// </summary>
        private UIElement FindItem(DependencyObject source)
        {
            DependencyObject current = source;
            while (current != null && current != this)
            {
                var element = current as UIElement;
                if (element != null && Children.Contains(element))
                {
                    return element;
                }
                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : LogicalTreeHelper.GetParent(current);
            }
            return null;
        }

        private void UpdateCursor()
        {
            switch (MediaMode)
            {
                case InkCanvasAdvMediaMode.Text:
                    UseCustomCursor = true;
                    Cursor = Cursors.IBeam;
                    break;
                case InkCanvasAdvMediaMode.Image:
                case InkCanvasAdvMediaMode.Video:
                    UseCustomCursor = true;
                    Cursor = Cursors.Cross;
                    break;
                default:
                    ClearValue(CursorProperty);
                    UseCustomCursor = false;
                    break;
            }
        }

        private static bool IsEmpty(TextBox box)
        {
            return string.IsNullOrWhiteSpace(box.Text.Replace(BulletText.Trim(), string.Empty));
        }

        private static string Attribute(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        private static string FormatNumber(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double ParseNumber(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string FormatColor(Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        private static Color ParseColor(string value)
        {
            return (Color)ColorConverter.ConvertFromString(value);
        }

        /// <summary>
        /// What a board item is, kept in its Tag: its kind, the file of an image or video, and
        /// whether a text item is bulleted.
        /// </summary>
        private sealed class ItemInfo
        {
            public ItemInfo(ItemKind kind, string source, bool bullet)
            {
                Kind = kind;
                Source = source;
                Bullet = bullet;
            }

            public ItemKind Kind { get; private set; }

            public string Source { get; private set; }

            public bool Bullet { get; private set; }
        }
    }
}
