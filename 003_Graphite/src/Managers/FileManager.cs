/*
 * Moves the user's composition between memory and disk in two forms: plain .cmp files written by
 * Graph serialization, and .cmm zip packages that bundle the serialized graph with copies of the
 * files its nodes point to. Save, load, import and export each pick a path, through a file dialog
 * when needed, and record it in currentFileName, whose setter raises RenameFile. The isNew flag
 * and the extension of that name decide whether the next save or export asks for a name. Every
 * write clones Graph and stamps the browser's scale and selection center on the copy as its
 * camera. Package contents are staged in the app data working folder, and a timer writes autosave
 * copies under it.
 */
namespace Graphite.Managers
{
    using Graphite.Controls;
    using Ionic.Zip;
    using Ionic.Zlib;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using System.Windows.Forms;
    
    
    public class FileManager
        : Singleton<FileManager>
    {
        
        /// <summary>
        /// Backing store for currentFileName; writes should go through the property so listeners
        /// hear about the rename.
        /// </summary>
        private string _currentFileName;
        
        /// <summary>
        /// The composition that saves and exports clone; LoadFile also calls DeserializeGraph on
        /// it, so it must be set before any load or import.
        /// </summary>
        private Graph graph;
        
        private System.Collections.Generic.Dictionary<Node, NodeState> nodeStates;
        
        /// <summary>
        /// Read for the scale and selection center that are stored with each saved graph.
        /// </summary>
        private MapBrowser browser;
        
        public event System.Action<string> RenameFile;
        
        /// <summary>
        /// Setting the name raises RenameFile with only the file part, without the directory, for
        /// example "Plan.cmp" for a full path ending in that name.
        /// </summary>
        private string currentFileName
        {
            get
            {
                return _currentFileName;
            }
            set
            {
                _currentFileName = value;
                if ((this.RenameFile != null))
                {
                    this.RenameFile(new FileInfo(value).Name);
                }
            }
        }
        
        public Graph Graph
        {
            get
            {
                return graph;
            }
            set
            {
                graph = value;
            }
        }
        
        public System.Collections.Generic.Dictionary<Node, NodeState> NodeStates
        {
            get
            {
                return nodeStates;
            }
            set
            {
                nodeStates = value;
            }
        }
        
        public MapBrowser Browser
        {
            get
            {
                return browser;
            }
            set
            {
                browser = value;
            }
        }
        /// <summary>
        /// Packages and Graphes sit beside the running assembly and are only used as the starting
        /// folders of the dialogs.
        /// </summary>
        public string packagesFolder = (new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory + "\\Packages\\");
        
        public string graphesFolder = (new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory + "\\Graphes\\");
        
        public string appDataFolder = (System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Composer\\");
        
        public string autosaveFolder = (System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Composer\\Autosave");
        
        /// <summary>
        /// True until a save, load or import succeeds and again after NewGraph; it forces the
        /// dialog path in SaveGraph and ExportGraph and turns autosave off.
        /// </summary>
        private bool isNew = true;
        
        /// <summary>
        /// This first timer is replaced at once by ResetSaveTimer in the constructor, so its
        /// interval never takes effect.
        /// </summary>
        private System.Timers.Timer SaveTimer = new System.Timers.Timer(300000D);
        
        /// <summary>
        /// Fixed for the life of this instance, so every autosave in one session overwrites the
        /// same copy, while a new session writes a new file.
        /// </summary>
        private string suffix = System.Guid.NewGuid().ToString();
        
        public FileManager()
        {
            this.ResetSaveTimer();
            // The app data folder is only working space for exports and imports, so it is emptied
            // on every start, but for the autosaves of earlier sessions. It is created if it does
            // not exist.
            this.ClearFolder(this.appDataFolder);
            if ((System.IO.Directory.Exists(this.autosaveFolder) == false))
            {
                System.IO.Directory.CreateDirectory(this.autosaveFolder);
            }
        }
        
        /// <summary>
        /// Empties a folder recursively, removing the read-only flag first so Delete does not fail
        /// on such files, and creates the folder if it is missing. The autosave subfolder is
        /// matched by full path and left in place along with its contents.
        /// </summary>
        private void ClearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);
            if (System.IO.Directory.Exists(FolderName))
            {
                FileInfo[] fi = dir.GetFiles();
                foreach (FileInfo fileInfo in fi)
                {
                    fileInfo.IsReadOnly = false;
                    fileInfo.Delete();
                }
                DirectoryInfo[] di = dir.GetDirectories();
                foreach (DirectoryInfo subDir in di)
                {
                    if (subDir.FullName == this.autosaveFolder)
                        continue;
                    this.ClearFolder(subDir.FullName);
                    subDir.Delete();
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(FolderName);
            }
        }
        
        /// <summary>
        /// Serializes a clone so the camera values can be set without touching the live graph. It
        /// always returns true; any failure of SerializeGraph surfaces as an exception.
        /// </summary>
        private bool SaveFile(string fileName)
        {
            bool returnValue = true;
            Graph g = this.Graph.Clone();
            g.Scale = ((double)(this.Browser.GetValue(Graphite.Controls.MapBrowser.ScaleProperty)));
            g.CameraX = ((System.Windows.Point)(this.Browser.GetValue(Graphite.Controls.MapBrowser.SelectionCenterProperty))).X;
            g.CameraY = ((System.Windows.Point)(this.Browser.GetValue(Graphite.Controls.MapBrowser.SelectionCenterProperty))).Y;
            g.SerializeGraph(fileName);
            this.isNew = false;
            return returnValue;
        }
        
        /// <summary>
        /// Returns false only when the Save As dialog is cancelled.
        /// </summary>
        public bool SaveGraph()
        {
            bool returnValue = true;
            // A composition that has never been saved has no path yet, and one opened from a package
            // has no .cmp path, so either goes through the Save As dialog.
            if (this.isNew || !this.currentFileName.EndsWith(".cmp", StringComparison.OrdinalIgnoreCase))
            {
                returnValue = this.SaveGraphWithNewName();
            }
            else
            {
                this.SaveFile(this.currentFileName);
            }
            // The autosave countdown restarts after every save attempt, including a cancelled one.
            this.ResetSaveTimer();
            return returnValue;
        }
        
        /// <summary>
        /// False when the dialog is cancelled and nothing is saved.
        /// </summary>
        private bool SaveGraphWithNewName()
        {
            SaveFileDialog s = new SaveFileDialog();
            s.DefaultExt = ".cmp";
            s.Filter = "Composition File (.cmp)|*.cmp";
            s.InitialDirectory = this.graphesFolder;
            if ((s.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                this.SaveFile(s.FileName);
                this.currentFileName = s.FileName;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Always asks for a name, whatever isNew and the current name are.
        /// </summary>
        public bool SaveAsGraph()
        {
            bool returnValue = this.SaveGraphWithNewName();
            return returnValue;
        }
        
        /// <summary>
        /// Returns null when the dialog is cancelled.
        /// </summary>
        public Graph LoadGraph()
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.DefaultExt = ".cmp";
            openFile.Filter = "Composition File (.cmp)|*.cmp";
            openFile.InitialDirectory = this.graphesFolder;
            if ((openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                return this.LoadGraph(openFile.FileName);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Only a successful load clears isNew and changes the current name. A scale of 0 becomes 1
        /// before the graph is returned.
        /// </summary>
        public Graph LoadGraph(string fileName)
        {
            Graph g = this.LoadFile(fileName);
            if ((g != null))
            {
                if ((g.Scale == 0))
                {
                    g.Scale = 1;
                }
                this.isNew = false;
                this.currentFileName = fileName;
                return g;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// The plain load passes false and an empty folder; only a package import asks for
        /// resources to be replaced relative to its extraction folder.
        /// </summary>
        private Graph LoadFile(string fileName, bool replaceResource, string adhocFolder)
        {
            Graph tmpGraph = this.Graph.DeserializeGraph(fileName, replaceResource, adhocFolder);
            return tmpGraph;
        }
        
        private Graph LoadFile(string fileName)
        {
            return this.LoadFile(fileName, false, "");
        }
        
        /// <summary>
        /// Only .xmlg files are offered here, and the chosen path is handed to MergeFile.
        /// </summary>
        public void MergeGraph()
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.DefaultExt = ".xmlg";
            openFile.Filter = "XML Graph (.xmlg)|*.xmlg";
            openFile.InitialDirectory = this.graphesFolder;
            if ((openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                this.MergeFile(openFile.FileName);
            }
        }
        
        private void MergeFile(string fileName)
        {
        }
        
        public Graph ImportGraph()
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.DefaultExt = ".cmm";
            openFile.Filter = "Composition File | *.cmm";
            openFile.InitialDirectory = this.graphesFolder;
            if ((openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                return this.ImportGraph(openFile.FileName);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// The current name becomes the .cmm path, so a later SaveGraph goes through the dialog
        /// while ExportGraph overwrites the package in place.
        /// </summary>
        public Graph ImportGraph(string fileName)
        {
            Graph g = this.ImportGraphFromFile(fileName);
            if ((g != null))
            {
                if ((g.Scale == 0))
                {
                    g.Scale = 1;
                }
                this.isNew = false;
                this.currentFileName = fileName;
                return g;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Unpacks the package into a new GUID-named subfolder of the app data folder, so two
        /// imports never share files, and loads the first top-level .cmp found there. The folder is
        /// left behind and removed by ClearFolder on the next start. When the package does not
        /// exist, a message is shown and an empty new Graph is returned rather than null.
        /// </summary>
        private Graph ImportGraphFromFile(string fileName)
        {
            Graph tmpGraph = new Graph();
            if ((System.IO.Directory.Exists(this.appDataFolder) == false))
            {
                System.IO.Directory.CreateDirectory(this.appDataFolder);
            }
            string tempFolder = (this.appDataFolder + System.Guid.NewGuid().ToString());
            if ((System.IO.Directory.Exists(tempFolder) == false))
            {
                System.IO.Directory.CreateDirectory(tempFolder);
            }
            FileInfo f = new FileInfo(fileName);
            if (f.Exists)
            {
                System.Action addProgress = null;
                // Progress updates are marshalled to the UI dispatcher because this may run off
                // the UI thread; DoEvents afterwards lets the bar repaint.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new System.Action(
                        () =>
                        {
                            ProgressManager.Instance.Reset();
                            ProgressManager.Instance.Caption = "Opening composition...";
                            ProgressManager.Instance.ShowBar();
                        }));
                ProgressManager.Instance.DoEvents();
                ZipFile zip = new ZipFile(fileName);
                // The root is normalized to end in exactly one separator so the prefix test cannot
                // match a sibling folder whose name merely starts with the same text.
                string tempRoot = (System.IO.Path.GetFullPath(tempFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar);
                foreach (ZipEntry e in zip)
                {
                    // The lambda is created on the first entry and reused after that. The step is
                    // integer division: with 10 entries each adds 9, giving 90 before the bar is
                    // set to 100 at the end.
                    System.Windows.Application.Current.Dispatcher.Invoke(
                        addProgress ?? (
                            addProgress =
                                () => ProgressManager.Instance.Progress += 95 / zip.Count));
                    ProgressManager.Instance.DoEvents();
                    // Entries whose resolved path would land outside the extraction folder are
                    // skipped rather than extracted.
                    if ((this.IsEntryInsideFolder(tempRoot, e.FileName) == false))
                    {
                        continue;
                    }
                    e.Extract(tempFolder, ExtractExistingFileAction.OverwriteSilently);
                }
                // Lets the package go, so that it can be written again.
                zip.Dispose();
                DirectoryInfo di = new DirectoryInfo(tempFolder);
                FileInfo[] files = di.GetFiles("*.cmp", SearchOption.TopDirectoryOnly);
                // The extraction folder is passed on so the graph's resource paths can be replaced
                // with files unpacked there.
                tmpGraph = this.LoadFile(files[0].FullName, true, tempFolder);
                System.Windows.Application.Current.Dispatcher.Invoke(
                    new System.Action(
                        () =>
                        {
                            ProgressManager.Instance.Progress = 100;
                            ProgressManager.Instance.HideBar();
                        }));
                ProgressManager.Instance.DoEvents();
            }
            else
            {
                System.Windows.MessageBox.Show((fileName + " not found. Nodes resources maybe not available"));
            }
            return tmpGraph;
        }
        
        /// <summary>
        /// Combining and calling GetFullPath resolves any ".." parts, so an entry such as
        /// "../x.cmp" resolves above folderRoot and fails the prefix test. An empty or null name is
        /// rejected. folderRoot must already be a full path ending in a separator.
        /// </summary>
        private bool IsEntryInsideFolder(string folderRoot, string entryName)
        {
            if (string.IsNullOrEmpty(entryName))
            {
                return false;
            }
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(folderRoot, entryName));
            return target.StartsWith(folderRoot, System.StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Returns false when the dialog is cancelled.
        /// </summary>
        public bool ExportGraph()
        {
            bool returnValue = false;
            // Only a package is overwritten in place; a new composition or one opened from a .cmp
            // goes through the Save As dialog.
            if (this.isNew || !this.currentFileName.EndsWith(".cmm", StringComparison.OrdinalIgnoreCase))
            {
                SaveFileDialog s = new SaveFileDialog();
                s.DefaultExt = ".cmm";
                s.Filter = "Composition File | *.cmm";
                s.InitialDirectory = this.packagesFolder;
                if ((s.ShowDialog() == System.Windows.Forms.DialogResult.OK))
                {
                    returnValue = this.ExportGraphToFile(s.FileName);
                }
            }
            else
            {
                returnValue = this.ExportGraphToFile(this.currentFileName);
            }
            return returnValue;
        }
        
        /// <summary>
        /// Always asks for a package name, whatever the current name is.
        /// </summary>
        public bool ExportGraphAs()
        {
            bool returnValue = false;
            SaveFileDialog s = new SaveFileDialog();
            s.DefaultExt = ".cmm";
            s.Filter = "Composition File | *.cmm";
            s.InitialDirectory = this.packagesFolder;
            if ((s.ShowDialog() == System.Windows.Forms.DialogResult.OK))
            {
                returnValue = this.ExportGraphToFile(s.FileName);
            }
            return returnValue;
        }
        
        /// <summary>
        /// Any existing package at the target is deleted first so the archive is built from
        /// scratch.
        /// </summary>
        public bool ExportGraphToFile(string fileName)
        {
            System.Action addProgress = null;
            System.Windows.Application.Current.Dispatcher.Invoke(
                new System.Action(() =>
                {
                    ProgressManager.Instance.Reset();
                    ProgressManager.Instance.Caption = "Exporting composition...";
                    ProgressManager.Instance.ShowBar();
                }));
            ProgressManager.Instance.DoEvents();
            bool returnValue = true;
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
            string outputName = new FileInfo(fileName).Name;
            // The graph file takes the package name with its last three characters replaced, so
            // "Plan.cmm" gives "Plan.cmp" in the app data folder.
            string xFileName = (this.appDataFolder + outputName.Substring(0, (outputName.Length - 3)) + "cmp");
            Dictionary<string, string> pathes = this.SaveGraphToExport(xFileName);
            // After export the current name points to the package, not a .cmp file, so a later
            // Save Current Composition writes to this path and a plain save asks for a new name.
            this.currentFileName = fileName;
            ZipFile zip = new ZipFile(fileName) { CompressionLevel = CompressionLevel.BestSpeed };

            // Entries whose source file no longer exists are left out of the package without
            // notice.
            foreach (KeyValuePair<string, string> i in pathes)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    addProgress ?? (
                        addProgress = () =>
                            ProgressManager.Instance.Progress +=
                                95 / pathes.Count));
                ProgressManager.Instance.DoEvents();
                // A renamed resource is first copied into the app data folder under its package
                // name and added from there; an idea resource, whose key equals its path, is added
                // straight from where it lives. All files go to the archive root.
                if (System.IO.File.Exists(i.Value))
                {
                    string c = (this.appDataFolder + new FileInfo(i.Key).Name);
                    if ((i.Value != i.Key))
                    {
                        System.IO.File.Copy(i.Value, c);
                        zip.AddFile(c, "");
                    }
                    else
                    {
                        zip.AddFile(i.Value, "");
                    }
                }
            }
            try
            {
                // The serialized graph goes in last at the archive root beside the resources; any
                // exception from adding it is ignored and the archive is still saved.
                zip.AddFile(xFileName, "");
            }
            catch
            {
            }
            zip.Save();
            System.Windows.Application.Current.Dispatcher.Invoke(
                new System.Action(
                    () =>
                    {
                        ProgressManager.Instance.Progress = 100;
                        ProgressManager.Instance.HideBar();
                    }));
            ProgressManager.Instance.DoEvents();
            System.Windows.MessageBox.Show("Your composition has been saved successfully!");
            // Always true once the archive has been saved; failures before that point surface as
            // exceptions.
            return returnValue;
        }
        
        /// <summary>
        /// Works on a clone, so the renamed Resource and PresentMedia values only reach the written
        /// file. It returns a map from each file name used inside the package to the original path
        /// to copy from.
        /// </summary>
        public Dictionary<string, string> SaveGraphToExport(string filename)
        {
            Graph g = this.Graph.Clone();
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            foreach (Node v in g.Nodes)
            {
                if ((v.Type == NodeType.Idea))
                {
                    if (((string.IsNullOrEmpty(v.Resource) == false)
                                || (string.IsNullOrEmpty(v.PresentMedia) == false)))
                    {
                        string origin = v.Resource;
                        string x = v.Resource;
                        v.Resource = x;
                        // Idea nodes that share a resource path, such as new ideas on the empty
                        // board, share one packaged file.
                        if (!returnValue.ContainsKey(x))
                            returnValue.Add(x, origin);
                    }
                }
                else
                {
                    // Image URL, web and video URL nodes keep their Resource unchanged and add
                    // nothing to the package.
                    if (((v.Type != NodeType.ImageURL)
                                && ((v.Type != NodeType.Web) && (v.Type != NodeType.VideoURL))))
                    {
                        if ((string.IsNullOrEmpty(v.Resource) == false))
                        {
                            string origin = v.Resource;
                            // The new name is a GUID plus the original extension, so a resource at
                            // "C:\pics\a.png" is packaged as "<guid>.png".
                            string x = (System.Guid.NewGuid().ToString() + new FileInfo(v.Resource).Extension);
                            v.Resource = x;
                            returnValue.Add(x, origin);
                        }
                    }
                }
                // Every type's preview is renamed and packaged; an idea never opened has none.
                if ((string.IsNullOrEmpty(v.PresentMedia) == false))
                {
                    string originPreview = v.PresentMedia;
                    string xPreview = (System.Guid.NewGuid().ToString() + new FileInfo(v.PresentMedia).Extension);
                    v.PresentMedia = xPreview;
                    returnValue.Add(xPreview, originPreview);
                }
            }
            // Stamps the same camera values as SaveFile before writing the graph file.
            g.Scale = ((double)(this.Browser.GetValue(Graphite.Controls.MapBrowser.ScaleProperty)));
            g.CameraX = ((System.Windows.Point)(this.Browser.GetValue(Graphite.Controls.MapBrowser.SelectionCenterProperty))).X;
            g.CameraY = ((System.Windows.Point)(this.Browser.GetValue(Graphite.Controls.MapBrowser.SelectionCenterProperty))).Y;
            g.SerializeGraph(filename);
            return returnValue;
        }
        
        /// <summary>
        /// Only resets the flag and the name, which raises RenameFile with "MyComposition.cmp"; the
        /// graph itself and the save timer are left as they are.
        /// </summary>
        public bool NewGraph()
        {
            bool returnValue = true;
            this.isNew = true;
            this.currentFileName = "MyComposition.cmp";
            return returnValue;
        }
        
        /// <summary>
        /// Stopping and disposing the old timer keeps a single timer alive. The interval is
        /// 3,000,000 ms, which is 50 minutes.
        /// </summary>
        private void ResetSaveTimer()
        {
            if ((this.SaveTimer != null))
            {
                this.SaveTimer.Stop();
                this.SaveTimer.Dispose();
            }
            this.SaveTimer = new System.Timers.Timer(3000000);
            // Elapsed fires on a pool thread, so the save is run through the UI dispatcher, where
            // SaveFile can read the browser's dependency properties.
            this.SaveTimer.Elapsed +=
                (object sender, System.Timers.ElapsedEventArgs e) =>
                    System.Windows.Application.Current.Dispatcher.Invoke(
                        new System.Action(() =>
                        {
                            // Unsaved compositions are not autosaved. The copy leaves
                            // currentFileName as it is, so later manual saves go to the user's file.
                            if (!isNew)
                            {
                                // Every ".cmp" in the name is removed before the session suffix is
                                // added, so "Plan.cmp" is autosaved as
                                // "Autosave\Plan<suffix>.cmp".
                                string outputName =
                                    new FileInfo(currentFileName).Name.Replace(".cmp", "");
                                this.SaveFile((this.autosaveFolder
                                                + ("\\" + (outputName + (suffix + ".cmp")))));
                            }
                        }), new object[0]);
            this.SaveTimer.Start();
        }
    }
}
