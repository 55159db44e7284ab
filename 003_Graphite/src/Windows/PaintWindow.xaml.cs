/*
 * A drawing board window around an InkCanvasAdv that lets the user draw ink, place text, image and
 * video items, and style them. The constructor opens the given resource, and Window_Loaded opens
 * SourceFile as well when it is set. Toolbar handlers map radio buttons, combo boxes and toggle
 * buttons onto the canvas's editing mode, media mode, drawing attributes and text settings. The
 * canvas's mode-change events check the matching button back, so buttons and modes stay in step
 * either way. TakeScreenshot writes a JPEG under the AppData Composer folder and raises
 * NotifySnapShotPath. Closing saves the canvas to a new .pak file whose path is left in filepath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.IO;
using Graphite.Windows;
using InkCanvasAdvLib;

namespace Graphite.Windows
{
    /// <summary>
    /// Interaction logic for PaintWindow.xaml
    /// </summary>
    public partial class PaintWindow : AnimatedWindow, IDetachableWindow
    {
        public event EventHandler WindowAttach;
        public event EventHandler WindowDetach;
        public event EventHandler CloseButtonPressed;

        // Event allow caller to receive temp file path
        public event EventHandler NotifySnapShotPath;

        /// <summary>
        /// Holds the path of the last snapshot; NotifySnapShotPath passes null args, so listeners
        /// read the path here.
        /// </summary>
        public string SnapShotFilePath;
        /// <summary>
        /// Starts as the constructor's resource and is replaced by the new .pak path when the
        /// window closes.
        /// </summary>
        public string filepath;

        /*
		** Dependency property holding the file
		** opened when the window is loaded
		*/
        public static readonly DependencyProperty SourceFileProperty =
                DependencyProperty.Register(
                        "SourceFile",
                        typeof(string),
                        typeof(PaintWindow),
                        new UIPropertyMetadata(string.Empty)
                );

        private List<TextBox> m_selectedTextBoxes = new List<TextBox>();

        /*
		** Public Constructor
		*/
        public PaintWindow(String resource)
        {
            InitializeComponent();
            filepath = resource;
            // The resource is opened at once; if SourceFile is also set, Window_Loaded opens that
            // file afterwards.
            xInkCanvas.Open(resource);
        }

        /*
		** EventHandler used to trigger the closed button pressed
		** Invoked when click triggered on the ContextMenu
		*/
        public void FireCloseButtonPressedEvent(object sender)
        {
            // Raised with null args; the caller's sender is passed through unchanged.
            if (CloseButtonPressed != null)
                CloseButtonPressed(sender, null);
        }

        /*
		** Saves a snapshot of the InkCanvas
		** to a new file and notifies listeners
		** of its path
		** 
		** Override
		*/
        protected override void TakeScreenshot()
        {

            String p = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Guid g = Guid.NewGuid();
            // A new GUID per call gives each snapshot its own file, so earlier snapshots are never
            // overwritten.
            string file = p+@"\Composer\MediaPadSnapshot-"+g.ToString()+@".jpg" ;
            Screenshot.TakeAndSaveScreenshot(xInkCanvas, file);
            SnapShotFilePath =  file;

            if (NotifySnapShotPath != null)
                this.NotifySnapShotPath(this, null);
        }

        /*
		** Returns the resource File path of the InkCanvasMedia
		** component
		**
		** @see PaintWindow.SourceFileProperty
		*/
        public String SourceFile
        {
            get { return (String)GetValue(SourceFileProperty); }
            set { SetValue(SourceFileProperty, value); }
        }

        #region Event Handlers

        // Called when a tool button is checked; sets the canvas mode from its tag.

        private void toolBtn_Checked(object sender, RoutedEventArgs e)
        {

            RadioButton radioBtn = (RadioButton)sender;

            // The tag is matched as a string, and an unknown tag leaves the modes unchanged. Text,
            // Image and Video set EditingMode to None so the canvas neither inks nor selects;
            // Select and Ink leave MediaMode as it was.
            switch (radioBtn.Tag.ToString())
            {
                case "Select":
                    xInkCanvas.EditingMode = InkCanvasEditingMode.Select;
                    break;
                case "Ink":
                    xInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    break;
                case "Text":
                    xInkCanvas.EditingMode = InkCanvasEditingMode.None;
                    xInkCanvas.MediaMode = InkCanvasAdvLib.InkCanvasAdv.InkCanvasAdvMediaMode.Text;                   
                    break;
                case "Image":
                    xInkCanvas.EditingMode = InkCanvasEditingMode.None;
                    xInkCanvas.MediaMode = InkCanvasAdvLib.InkCanvasAdv.InkCanvasAdvMediaMode.Image;
                    break;
                case "Video":
                    xInkCanvas.EditingMode = InkCanvasEditingMode.None;
                    xInkCanvas.MediaMode = InkCanvasAdvLib.InkCanvasAdv.InkCanvasAdvMediaMode.Video;
                    break;
                default:
                    break;
            }
        }

        private void cbBrushSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double brushSize;
            StrokeCollection strokeCollection;

            ComboBox cb = sender as ComboBox;
            ComboBoxItem cbi = cb.SelectedItem as ComboBoxItem;

            // Each item's FontSize doubles as its brush size; copying it to the combo makes the
            // closed box show that size.
            brushSize = cbi.FontSize;
            cb.FontSize = brushSize;

            // A fresh DrawingAttributes replaces the default one; it keeps the current colour and
            // highlighter flag, so only the size changes.
            DrawingAttributes dAttributes = new DrawingAttributes();
            dAttributes.Width = brushSize;
            dAttributes.Height = brushSize;
            dAttributes.Color = xInkCanvas.DefaultDrawingAttributes.Color;
            dAttributes.IsHighlighter = xInkCanvas.DefaultDrawingAttributes.IsHighlighter;
            xInkCanvas.DefaultDrawingAttributes = dAttributes;

            strokeCollection = xInkCanvas.GetSelectedStrokes();
            // Selected strokes take the new size on a copy of their own attributes, so they keep
            // their colour and highlighter setting.
            foreach (Stroke s in strokeCollection)
            {
                s.DrawingAttributes = s.DrawingAttributes.Clone();
                s.DrawingAttributes.Width = brushSize;
                s.DrawingAttributes.Height = brushSize;
            }
        }

        private void cbBrushColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StrokeCollection strokeCollection;
            ComboBox cb = sender as ComboBox;
            ComboBoxItem cbi = cb.SelectedItem as ComboBoxItem;

            // The tag goes through GetColorFromString, and the same colour becomes ItemForeground,
            // so text items share the ink colour.
            Color iColor = GetColorFromString(cbi.Tag.ToString());
            SolidColorBrush colorBrush = new SolidColorBrush(iColor);
            xInkCanvas.ItemForeground = colorBrush;

            // Width, height and highlighter flag are copied from the current defaults, so only the
            // colour changes.
            DrawingAttributes dAttributes = new DrawingAttributes();
            dAttributes.Width = xInkCanvas.DefaultDrawingAttributes.Width;
            dAttributes.Height = xInkCanvas.DefaultDrawingAttributes.Height;
            dAttributes.Color = iColor;
            dAttributes.IsHighlighter = xInkCanvas.DefaultDrawingAttributes.IsHighlighter;
            xInkCanvas.DefaultDrawingAttributes = dAttributes;

            strokeCollection = xInkCanvas.GetSelectedStrokes();
            // Selected strokes take the new colour and keep their own size.
            foreach (Stroke s in strokeCollection)
            {
                s.DrawingAttributes = s.DrawingAttributes.Clone();
                s.DrawingAttributes.Color = iColor;
            }
        }

        /// <summary>
        /// Any name not listed, including an empty one, falls back to black.
        /// </summary>
        private Color GetColorFromString(string str)
        {
            switch (str)
            {
                case "Red":
                    return Colors.Red;
                case "Green":
                    return Colors.Green;
                case "Blue":
                    return Colors.Blue;
                case "Yellow":
                    return Colors.Yellow;
                default:
                    return Colors.Black;
            }
        }

        // Sets the default tool and font, then opens the source file
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The pen becomes the default tool; Arial is selected only if the list holds it,
            // otherwise the font choice stays as it was.
            btnPen.IsChecked = true; // default mode
            foreach (System.Windows.Media.FontFamily font in xFontFamiliesCombo.Items)
                if (font.Source == "Arial")
                {
                    xFontFamiliesCombo.SelectedItem = font;
                    break;
                }


            // SourceFile defaults to an empty string, so this second open runs only when a caller
            // has set it.
            if (!String.IsNullOrEmpty(SourceFile))
            {
                xInkCanvas.Open(SourceFile);
            }
        }

        /*
         *  TOOLBAR ITEMS EVENT FUNCTIONS
         */

        private void btnBold_Checked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.ItemFontWeight = FontWeights.Bold;
        }
        private void btnBold_Unchecked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.ItemFontWeight = FontWeights.Normal;
        }
        private void btnItalic_Checked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.ItemFontStyle = FontStyles.Italic;
        }
        private void btnItalic_Unchecked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.ItemFontStyle = FontStyles.Normal;
        }
        private void btnUnderline_Checked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.ItemTextDecorations = TextDecorations.Underline;
        }
        private void btnUnderline_Unchecked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.ItemTextDecorations = null;
        }
        private void xFontFamiliesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;

            FontFamily family = cb.SelectedItem as FontFamily;
            xInkCanvas.ItemFontFamily = family;
        }
        private void btnFontsizeUp_Click(object sender, RoutedEventArgs e)
        {
            // Steps of 2, allowed only below 72: 70 goes to 72 and stops there, but 71 goes to 73.
            if (xInkCanvas.ItemFontSize < 72)
            {
                xInkCanvas.ItemFontSize += 2;
            }
        }
        private void btnFontsizeDown_Click(object sender, RoutedEventArgs e)
        {
            // Allowed only above 8: 10 goes to 8 and stops there, but 9 goes to 7.
            if (xInkCanvas.ItemFontSize > 8)
            {
                xInkCanvas.ItemFontSize -= 2;
            }
        }


        /*
        **  Hooks onto the InkCanvas's EditingModeChanged event (Found in XAML)
        */
        private void xInkCanvas_EditingModeChanged(object sender, RoutedEventArgs e)
        {

            // Only Ink and Select have a matching button; other editing modes leave the tool
            // buttons unchanged.
            InkCanvasAdvLib.InkCanvasAdv curInkCanvas = (InkCanvasAdvLib.InkCanvasAdv)sender;

            if (curInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
            {
                btnPen.IsChecked = true;
            }
            else
            {

                if (curInkCanvas.EditingMode == InkCanvasEditingMode.Select)
                {
                    btnArrow.IsChecked = true;
                }

            }


        }

        /*
        **  Hooks onto InkCanvasAdv's MediaModeChanged event (Found in XAML)
        */
        private void xInkCanvas_MediaModeChanged(object sender, InkCanvasAdv.InkCanvasAdvMediaModeChangedArgs args)
        {


            InkCanvasAdvLib.InkCanvasAdv curInkCanvas = (InkCanvasAdvLib.InkCanvasAdv)sender;
            // Each media mode checks its button; any other mode leaves the buttons as they are.
            if (curInkCanvas.MediaMode == InkCanvasAdvLib.InkCanvasAdv.InkCanvasAdvMediaMode.Image)
            {
                btnImage.IsChecked = true;
            }
            else if (curInkCanvas.MediaMode == InkCanvasAdvLib.InkCanvasAdv.InkCanvasAdvMediaMode.Text)
            {
                btnText.IsChecked = true;
            }
            else if (curInkCanvas.MediaMode == InkCanvasAdvLib.InkCanvasAdv.InkCanvasAdvMediaMode.Video)
            {
                btnVideo.IsChecked = true;
            }
        }

        private void xInkCanvas_Loaded(object sender, RoutedEventArgs e)
        {
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            // The save runs before base.OnClosing, so it happens even if a Closing handler then
            // cancels the close.
            SaveOnce();
            
            base.OnClosing(e);
        }


        private void SaveOnce()
        {
            String p = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Guid g = Guid.NewGuid();
            // Each save writes a new GUID-named file rather than overwriting the opened resource,
            // and filepath is then pointed at it.
            string file = p + @"\Composer\" + g.ToString() + ".pak";
            filepath = file;
            xInkCanvas.Save(file);
        }

       

        private void xDeleteAllBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms message box; the canvas is cleared only on Yes.
            if (System.Windows.Forms.MessageBox.Show("Confirm discard changes to MediaBoard?", "Clean MediaBoard", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {

              
                xInkCanvas.RemoveAll();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

            System.Windows.Controls.MenuItem menuItems = (System.Windows.Controls.MenuItem)sender;
            // The menu header text picks the colour; the ARGB values give opaque pastel
            // backgrounds, and any other header leaves the background as it is.
            switch (menuItems.Header.ToString())
            {
                case "White":
                    xInkCanvas.Background = Brushes.White;
                    break;
                case "Yellow":
                    xInkCanvas.Background = new SolidColorBrush( Color.FromArgb(255,246,244,187) );
                    break;
                case "Blue":
                    xInkCanvas.Background = new SolidColorBrush( Color.FromArgb(255,172,201,209) );
                    break;
                case "Green":
                    xInkCanvas.Background = new SolidColorBrush( Color.FromArgb(255,205,243,192) );
                    break;
                case "Purple":
                    xInkCanvas.Background = new SolidColorBrush( Color.FromArgb(255,239,192,242));
                    break;
                default :
                    break;
            }


        }

        private void btnBullet_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the toggle sets bullet text mode, and unchecking restores normal text.
            xInkCanvas.TextMode = InkCanvasAdv.InkCanvasAdvTextMode.Bullet;
        }

        private void btnBullet_Unchecked(object sender, RoutedEventArgs e)
        {
            xInkCanvas.TextMode = InkCanvasAdv.InkCanvasAdvTextMode.Normal;
        }

        public bool IsCloseButtonEventNull()
        {
            // True when nothing has subscribed to CloseButtonPressed.
            return CloseButtonPressed == null ? true : false;
        }
        #endregion
    }
}
