/*
 * Provides a text box that suggests completions for the word behind the caret, using a list of
 * tags. On each text change it lists every tag that starts with that word, ignoring case, in a
 * popup. When text was added it also selects the first tag, and that selection writes the rest of
 * the tag into the text as a highlighted preview. Edits the control makes itself set concatProc so
 * that they do not rebuild the list. Return raises EndEditEvent, and a click or Return in the list
 * accepts the preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Text;

namespace Graphite.Controls
{
	/// <summary>
	/// Interaction logic for AutoCompleteTextBox.xaml
	/// </summary>
	public partial class AutoCompleteTextBox : UserControl
	{
        /// <summary>
        /// Raised with no arguments when Return is pressed in the text box.
        /// </summary>
        public event Action EndEditEvent;

        public AutoCompleteTextBox()
		{
			this.InitializeComponent();
            // Gives Tags a value before the first text change reads it; the empty string yields a
            // list holding one empty tag.
            TagsString = "";
        }

        public List<string> Tags
        {
            get;
            set;
        }

        /// <summary>
        /// The getter rebuilds the text box contents with each space-separated word trimmed and
        /// followed by one space, so "a b" reads back as "a b ". The setter ignores the text box
        /// and replaces Tags with the words of the value.
        /// </summary>
        public string TagsString
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                string[] parts = tbText.Text.Split(' ');
                foreach(string s in parts)
                {
                    sb.Append(s.Trim());
                    sb.Append(" ");
                }
                return sb.ToString();
            }
            set
            {
                Tags = new List<string>();
                string[] parts = value.Split(' ');
                foreach (string s in parts)
                {
                    Tags.Add(s.Trim());
                }
            }
        }
        public string Text
        {
            get { return tbText.Text; }
            set { tbText.Text = value; }
        }
        /// <summary>
        /// Set just before the control edits tbText itself; the next TextChanged skips the refresh
        /// and clears the flag, giving one skipped refresh per such edit.
        /// </summary>
        bool concatProc = false;
        private void tbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!concatProc)
            {
                List<string> items;
                var token = GetCurrentToken();
                //find items that start with the string in the textbox
                items = Tags.Where(t => t.ToLower().IndexOf(token.ToLower()) == 0).ToList();
                // Matching is by prefix: the token "ap" lists both "apple" and "Apricot", and an
                // empty token lists every tag because any string starts with the empty string.
                suggestionListbox.Items.Clear();
                if (items.Count > 0)
                {

                    foreach (var item in items)
                    {
                        suggestionListbox.Items.Add(item);
                    }
                    suggestionPopup.IsOpen = true;

                    // A change that only removed text, such as a Backspace over a character or
                    // over a previewed completion, leaves nothing selected so the completion is
                    // not typed straight back in.
                    if (suggestionListbox.Items.Count > 0)
                        if (e.Changes.First().AddedLength != 0)
                            suggestionListbox.SelectedIndex = 0;
                }
                else
                    suggestionPopup.IsOpen = false;
            }
            else
            {
                e.Handled = false;
                concatProc = false;
            }
        }
        /// <summary>
        /// Deletes any text still selected (the previous preview), then inserts the tag's
        /// characters beyond the token's length at the caret and selects them. With token "gr" and
        /// tag "green" it inserts "een"; the characters are taken by length alone, so token "GR"
        /// gives "GReen".
        /// </summary>
        void SelectSuggestionInTextbox()
        {
            int selection;
            //remove the selected text if any
            if (tbText.SelectionLength != 0)
            {
                selection = tbText.CaretIndex;
                concatProc = true;
                tbText.Text = tbText.Text.Remove(tbText.SelectionStart, tbText.SelectionLength);
                tbText.CaretIndex = selection;
            }

            var token = GetCurrentToken();
            var selectedItem = suggestionListbox.SelectedItem as string;
            //see the difference between the item in the list and the string in the textbox
            //add the difference in the textbox and highlight it
            var initLength = selectedItem.Length - token.Length;
            if (initLength > 0)
            {
                var substring = selectedItem.Substring(selectedItem.Length - initLength, initLength);
                concatProc = true;
                selection = tbText.CaretIndex;
                tbText.Text = tbText.Text.Insert(tbText.CaretIndex, substring);
                tbText.CaretIndex = selection;
                tbText.Select(tbText.CaretIndex, initLength);
            }
        }
        /// <summary>
        /// Replaces the last space-separated word of the whole text with the selected tag, whatever
        /// the caret position, so "red gr" becomes "red green".
        /// </summary>
        void SelectSugestion()
        {
            string[] allWords = tbText.Text.Split(' ');
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < allWords.Count() - 1; i++)
            {
                sb.Append(allWords[i]);
                sb.Append(" ");
            }

            sb.Append(suggestionListbox.SelectedItem);
            tbText.Text = sb.ToString();

            tbText.Focus();
            tbText.SelectionStart = tbText.Text.Length;

            suggestionPopup.IsOpen = false;
        }
        /// <summary>
        /// A selection made while the left button is held accepts the tag and closes the popup. A
        /// selection made from the keyboard only previews the tag, and a cleared selection has
        /// nothing to preview.
        /// </summary>
        private void suggestionListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                SelectSuggestionInTextbox();
                tbText.Focus();
                tbText.SelectionStart = tbText.Text.Length;
                suggestionPopup.IsOpen = false;
            }
            else
            {
                if (suggestionListbox.SelectedItem != null)
                    SelectSuggestionInTextbox();
            }
        }
        /// <summary>
        /// Up or Down moves focus to the first list item if its container exists, so the arrow keys
        /// then move through the suggestions.
        /// </summary>
        private void tbText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                var firstItem = suggestionListbox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (firstItem != null)
                    firstItem.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                if (EndEditEvent != null) EndEditEvent();
                e.Handled = true;                    
            }
        }
        private void suggestionListbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                tbText.Focus();
                tbText.SelectionStart = tbText.Text.Length;
                suggestionPopup.IsOpen = false;
            }
        }
        private void suggestionListbox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tbText.Focus();
            tbText.SelectionStart = tbText.Text.Length;
            suggestionPopup.IsOpen = false;
        }
        public void SetTextFocus()
        {
            tbText.Focus();
        }
        void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Collects characters leftward from the caret until it reaches a space or the start of the
        /// text, so "red gre" with the caret at the end gives "gre". A caret at zero or just after
        /// a space gives "".
        /// </summary>
        string GetCurrentToken()
        {
            string token = "";
            if (!String.IsNullOrEmpty(tbText.Text))
            {
                var nextCharIndex = tbText.CaretIndex - 1;

                if (nextCharIndex >= 0)
                {
                    while (tbText.Text[nextCharIndex] != ' ')
                    {
                        token = tbText.Text[nextCharIndex] + token;
                        nextCharIndex--;
                        if (nextCharIndex < 0)
                        {
                            break;
                        }
                    }
                }

            }
            return token;
        }

        /// <summary>
        /// Marking LostFocus handled stops ordinary handlers on the control's parents from
        /// receiving it.
        /// </summary>
        private void tbText_LostFocus(object sender, RoutedEventArgs e)
        {
            
            e.Handled = true;
        }
	}
}
