using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Graphite.Controls
{
    public partial class PropertiesListbox : Graphite.Windows.AnimatedWindow
    {
        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public List<NodeProperty> Properties
        {
            get { return _Properties; }
            set
            {
                _Properties = value;
                lbProperties.ItemsSource = value;
            }
        }

        // Internal field. Never use this directly unless you absolutely have to.
        private List<NodeProperty> _Properties = new List<NodeProperty>();

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesListbox"/> class.
        /// </summary>
        public PropertiesListbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when render occurs.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Each row is 25 units tall; the extra row is the entry line and the extra unit keeps
            // the last row from clipping. Three properties give 25 * 4 + 1 = 101.
            Height = 25 * (lbProperties.Items.Count + 1) + 1;
        }

        #region --= Events =--
        /// <summary>
        /// Called when the 'key down' event occurs on the name textbox.
        /// </summary>
        private void tbName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Both fields must be filled and the value must parse as a double, or Return
                // leaves the inputs untouched and adds nothing.
                if (tbNewName.Text != String.Empty && tbNewValue.Text != String.Empty)
                {
                    double value;
                    if (Double.TryParse(tbNewValue.Text, out value))
                    {
                        Properties.Add(new NodeProperty(tbNewName.Text, value, cbNewIsBasis.IsChecked.Value));
                        // A List<T> raises no change notifications, so the source is set again and
                        // the items refreshed for the new row to show.
                        lbProperties.ItemsSource = Properties;
                        lbProperties.Items.Refresh();

                        // The inputs are cleared and focus goes back to the name box, so the next
                        // property can be typed at once.
                        tbNewName.Text = "";
                        tbNewValue.Text = "";
                        cbNewIsBasis.IsChecked = false;
                        tbNewName.Focus();
                    }
                }
            }
            // The height is recalculated on every key so the window tracks the row count between
            // renders.
            Height = 25 * (lbProperties.Items.Count + 1) + 1;
        }

        /// <summary>
        /// Called when the 'key down' event occurs on the listbox.
        /// </summary>
        private void lbProperties_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (lbProperties.SelectedItem != null)
                {
                    // Delete acts only with a selection; with nothing selected the list stays as
                    // it is.
                    Properties.Remove((NodeProperty)lbProperties.SelectedItem);
                    lbProperties.ItemsSource = Properties;
                    lbProperties.Items.Refresh();
                }
            }
            Height = 25 * (lbProperties.Items.Count + 1) + 1;
        }
        #endregion
    }
}
