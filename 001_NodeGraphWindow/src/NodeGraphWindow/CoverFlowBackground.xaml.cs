/*
 * Lets the user pick a background image in a cover-flow browser and exposes the choice as
 * SelectedImagePath. On load it fills the shared string list with twelve stock asset paths, then
 * with .jpg files unpacked from the content.c archive into a temp folder. Images or links dropped
 * on the window are copied or downloaded into that folder, added to content.c for later loads, and
 * appended to the list. A selection change uses the cover-flow index directly as a position in
 * that list.
 */
using System.Windows;

using CoverFlowLib.Controls;
using Ionic.Zip;
using System.Windows.Input;
using System.IO;
using System.Net;
using System;

namespace NodeGraphWindow
{
    /// <summary>
    /// Interaction logic for CoverFlowBackground.xaml
    /// </summary>
    public partial class CoverFlowBackground : Window
    {
        string m_SelectedImagePath;
        StringCollection m_FileDir;
        const string ZIPPATH = @"content.c";
        readonly string m_DropFileDir;


        public string SelectedImagePath
        {
            get { return m_SelectedImagePath; }
            private set { m_SelectedImagePath = value; }
        }

        public CoverFlowBackground()
        {
            m_DropFileDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                                "PrilaLioComposerBackgrounds");


            InitializeComponent();

            this.Loaded += CoverWindow_Loaded;

            this.AllowDrop = true;
            this.Drop += DropHandler;
            this.DragEnter += DragEnterhandler;
        }

        private void CoverWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource returns the resource instance itself, so entries added here change that
            // shared resource rather than a copy.
            m_FileDir =
                this.FindResource("StringDir") as StringCollection;
            // Add the blank image at the beginning.
            string[] stock =
                    { "Assets/1.png",
                      "Assets/2.png",
                      "Assets/3.png",
                      "Assets/4.png",
                      "Assets/5.png",
                      "Assets/6.png",
                      "Assets/7.png",
                      "Assets/8.png",
                      "Assets/9.png",
                      "Assets/10.png",
                      "Assets/11.png",
                      "Assets/12.png" };

            // Stock paths go first, so positions 0 to 11 stay fixed whatever the archive holds.
            foreach (string key in stock)
                m_FileDir.Add(key);

            // The archive path is relative and resolves against the current working directory;
            // with no archive the temp folder is not scanned.
            if (File.Exists(@"content.c"))
            {
                using (var zip = new ZipFile(@"content.c"))
                    zip.ExtractAll(m_DropFileDir, ExtractExistingFileAction.OverwriteSilently);
                // Only .jpg files are listed, and the Contains check keeps any path from appearing
                // twice.
                string[] absoluteInputPaths = System.IO.Directory.GetFiles(m_DropFileDir, "*.jpg");
                foreach (string s in absoluteInputPaths)
                    if (!m_FileDir.Contains(s))
                        m_FileDir.Add(s);
            }

            // The handler is attached before the index is set, so the starting selection, index 5
            // or Assets/6.png, goes through it.
            coverFlow1.SelectedIndexChanged += _CoverFlow_SelectedIndexChanged;
            coverFlow1.SelectedIndex = 5;
        }


        private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            // The cast truncates the value, so 3.7 selects index 3.
            coverFlow1.SelectedIndex = (int)args.NewValue;
        }

        private void _CoverFlow_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index, meaning no selection, leaves the previous path in place.
            if (m_FileDir != null && coverFlow1.SelectedIndex >= 0)
            {
                SelectedImagePath = m_FileDir[coverFlow1.SelectedIndex];
            }
        }

        private void DropHandler(object sender, DragEventArgs e)
        {
            string FilePath = ExtractFilePath(e.Data, true);
            if (!string.IsNullOrEmpty(FilePath))
            {
                // A new path is appended without moving the selection; a known path instead jumps
                // the browser to its existing position.
                if (!m_FileDir.Contains((FilePath)))
                {
                    m_FileDir.Add(FilePath);
                }
                else
                {
                    // file path was already found.  Set the
                    // image browser to that file.
                    int id = m_FileDir.IndexOf(FilePath);
                    if (id >= 0 && id < m_FileDir.Count)
                    {
                        coverFlow1.SelectedIndex = id;
                    }
                }
            }
        }

        private void DragEnterhandler(object sender, DragEventArgs e)
        {
            // Passing false only checks type and extension, so hovering never copies or downloads;
            // without a match Effects is left unchanged.
            string FilePath = ExtractFilePath(e.Data, false);
            if (!string.IsNullOrEmpty(FilePath))
                e.Effects = DragDropEffects.Copy;
        }


        private string ExtractFilePath(IDataObject data, bool MakeCache)
        {
            if (!data.GetDataPresent(DataFormats.FileDrop) &&
                !data.GetDataPresent(DataFormats.Text))
                return null;

            string[] filenames = null;
            string filename = null;

            // Only the first of several dropped files is considered; text, such as a dragged link,
            // is used when no file list is present.
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                filenames = (string[])data.GetData(DataFormats.FileDrop);
                filename = filenames[0];
            }
            else if (data.GetDataPresent(DataFormats.Text))
            {
                filename = data.GetData(System.Windows.DataFormats.Text).ToString();
            }

            // Text that cannot be a path, such as one with quotes or angle brackets, is no image.
            if (filename.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                return null;
            string ext = System.IO.Path.GetExtension(filename).ToLower();
            string ostr = null;
            if (ext == ".gif" || ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp")
            {
                ostr = filename;
                if (MakeCache)
                    ostr = CacheFile(filename);
            }

            return ostr;
        }

        private string
        CacheFile(string file)
        {
            string dir = m_DropFileDir;
            string filename = System.IO.Path.GetFileName(file);
            string outf = System.IO.Path.Combine(dir, filename);

            // The cache is keyed by file name alone: if that name already exists in the temp
            // folder, nothing is copied or archived and the existing file is returned.
            if (!File.Exists(outf))
            {
                try
                {
                    if (!System.IO.Directory.Exists(dir))
                        System.IO.Directory.CreateDirectory(dir);
                    if (file.ToLower().StartsWith("http://") || file.ToLower().StartsWith("https://"))
                    {
                        // Links are fetched with a GET request and written to disk in 4096-byte
                        // blocks until Read returns zero.
                        WebRequest req = WebRequest.Create(file);
                        req.Method = "GET";
                        using (System.IO.Stream reader = req.GetResponse().GetResponseStream())
                        {
                            byte[] buffer = new byte[4096];

                            using (System.IO.FileStream fs = new System.IO.FileStream(outf, System.IO.FileMode.Create))
                            {
                                int bytesRead = 0;
                                while ((bytesRead = reader.Read(buffer, 0, 4096)) > 0)
                                    fs.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                    else
                    {
                        System.IO.File.Copy(file, outf);
                    }

                    // lets store the file for the next time, at the top of the archive, where the
                    // next opening lists it
                    using (var zip = new ZipFile(@"content.c"))
                    {
                        // The empty directory argument stores the file at the archive root, so the
                        // next load's ExtractAll unpacks it straight into the temp folder.
                        zip.AddFile(outf, "");
                        zip.Save();
                    }
                }
                catch (System.Exception e)
                {
                    // Failures are only written to the console; the existence check below then
                    // decides the result.
                    System.Console.WriteLine(e);
                }
            }


            // A copy or download that failed leaves no file, and no cover is added.
            return File.Exists(outf) ? outf : null;
        }

        private void MouseDoubleClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking accepts only with a current selection; setting DialogResult ends a
            // window shown with ShowDialog.
            if (coverFlow1.SelectedIndex >= 0)
                this.DialogResult = true;
        }


        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // OK and Cancel both just hide the window, leaving SelectedImagePath as last chosen.
            Hide();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
