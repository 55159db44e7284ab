using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Graphite.Controls;
using Graphite.Utilities;

namespace Graphite.Managers
{
    /// <summary>
    /// Turns what is dropped on the canvas into nodes: each file becomes a node of its type, and a
    /// web link a Web node.
    /// </summary>
    public class DragNDropManager : Singleton<DragNDropManager>
    {
        public GraphCanvas Graphite;
        public MapBrowser Browser;
        public ProgressBar pbFilesLoading;
        public Border progressBorder;

        /// <summary>
        /// Several dropped files are laid side by side, this far apart.
        /// </summary>
        private const double DropSpacing = 40;

        public void DropObject(object sender, DragEventArgs e)
        {
            Point point = e.GetPosition(Graphite);
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                Singleton<UndoRedoManager>.Instance.SaveState();
                bool showProgress = files.Length > 1;
                if (showProgress)
                {
                    pbFilesLoading.Minimum = 0;
                    pbFilesLoading.Maximum = files.Length;
                    pbFilesLoading.Value = 0;
                    progressBorder.Visibility = Visibility.Visible;
                }
                foreach (string file in files)
                {
                    Node node = new Node();
                    node.Type = Helper.GetNodeTypeByExtension(Path.GetExtension(file));
                    node.Label = Path.GetFileName(file);
                    node.Resource = file;
                    AddDroppedNode(node, point);
                    point.X += DropSpacing;
                    if (showProgress)
                    {
                        pbFilesLoading.Value++;
                        Singleton<ProgressManager>.Instance.DoEvents();
                    }
                }
                progressBorder.Visibility = Visibility.Hidden;
            }
            else
            {
                string link = (e.Data.GetData(DataFormats.UnicodeText) ?? e.Data.GetData(DataFormats.Text)) as string;
                if (!string.IsNullOrEmpty(link) && Helper.IsWebNode(link))
                {
                    link = link.Trim();
                    Singleton<UndoRedoManager>.Instance.SaveState();
                    Node node = new Node();
                    node.Type = NodeType.Web;
                    node.Label = WebTitle(link);
                    node.Resource = link;
                    AddDroppedNode(node, point);
                }
            }
        }

        /// <summary>
        /// The page's title, or the link itself when the page cannot be read or has none.
        /// </summary>
        private static string WebTitle(string link)
        {
            try
            {
                string title = Helper.FetchTitleFromHTML(Helper.FetchHTML(link));
                return string.IsNullOrEmpty(title) ? link : title;
            }
            catch (Exception)
            {
                return link;
            }
        }

        private void AddDroppedNode(Node node, Point point)
        {
            node.IsVisible = true;
            node.X = point.X;
            node.Y = point.Y;
            AddNodeProperties(node);
            Graphite.AddNode(node);
        }

        /// <summary>
        /// Gives a node the properties the cluster modes look up by name, as numbers that are
        /// equal or close for like nodes: the first letter of its label, its type, the order of
        /// magnitude of its file's size, the day of its file (today for what is not a file), a
        /// rating of 0 to edit, and a number that is the same for the same set of tags.
        /// </summary>
        public void AddNodeProperties(Node node)
        {
            FileInfo file = null;
            if (node.Type != NodeType.Web && File.Exists(node.Resource))
                file = new FileInfo(node.Resource);

            string label = node.Label.Trim();
            double name = label.Length > 0 ? char.ToUpperInvariant(label[0]) : 0;
            double size = file != null ? Math.Floor(Math.Log10(file.Length + 1)) : 0;
            DateTime date = file != null ? file.LastWriteTime : DateTime.Now;
            string tags = string.Join(" ", node.Description.ToLowerInvariant()
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct().OrderBy(t => t, StringComparer.Ordinal));
            double tagsValue = 0;
            foreach (char c in tags)
                tagsValue = (tagsValue * 31 + c) % 1000003;

            node.Properties = new[]
            {
                new NodeProperty("Name", name, false),
                new NodeProperty("Type", (double)node.Type, false),
                new NodeProperty("Size", size, false),
                new NodeProperty("Date", Math.Floor((date - DateTime.MinValue).TotalDays), false),
                new NodeProperty("Rating", 0, false),
                new NodeProperty("Tags", tagsValue, false)
            };
        }
    }
}
