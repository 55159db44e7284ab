using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphite.Controls
{
    /// <summary>
    /// A palette of colour swatches; a click on one makes it the selected colour, shown below.
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        /// <summary>
        /// The order here is the order of the swatches in the panel. Each swatch's tooltip shows
        /// its colour's value.
        /// </summary>
        private static readonly Color[] palette =
        {
            Colors.White, Colors.LightGray, Colors.Gray, Colors.Black, Colors.Brown, Colors.Maroon,
            Colors.Red, Colors.OrangeRed, Colors.Orange, Colors.Gold, Colors.Yellow, Colors.YellowGreen,
            Colors.LightGreen, Colors.Green, Colors.Teal, Colors.Turquoise, Colors.LightSkyBlue, Colors.DeepSkyBlue,
            Colors.RoyalBlue, Colors.Blue, Colors.Navy, Colors.Purple, Colors.Violet, Colors.Pink
        };

        private Color selectedColor;

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                // The setter repaints selectedSwatch, so it must run after InitializeComponent has
                // created that element.
                selectedSwatch.Background = new SolidColorBrush(value);
            }
        }

        public ColorPicker()
        {
            InitializeComponent();
            foreach (Color color in palette)
            {
                Button swatch = new Button();
                swatch.Width = swatch.Height = 24;
                swatch.Margin = new Thickness(2);
                swatch.Background = new SolidColorBrush(color);
                swatch.ToolTip = color.ToString();
                // Each handler captures its own copy, so a click selects that swatch's colour and
                // not whatever the loop variable holds later.
                Color swatchColor = color;
                swatch.Click += (sender, e) => SelectedColor = swatchColor;
                swatches.Children.Add(swatch);
            }
            // This runs after the swatches are built, so the selected swatch shows white from the
            // start.
            SelectedColor = Colors.White;
        }
    }
}
