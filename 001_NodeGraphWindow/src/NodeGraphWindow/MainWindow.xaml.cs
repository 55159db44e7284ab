/*
 * Runs the main editor window. It turns shortcuts, right-click popup items, top-menu events and
 * file drops into calls on GraphControl, which holds the composition itself, and it reflects the
 * control's events back into the menu bar and the popup's check items. The background is stored as
 * a number: LoadBackgroundImage maps that number to an asset image, and ChangeBackground maps the
 * picked image back to a number. Two System.Timers.Timer instances raise events on pool threads
 * and go back through the Dispatcher: one closes the popup a second after the pointer leaves it,
 * and the other ends an unregistered session after an hour. Closing the window clears the graph
 * and then deletes the contents of a scratch folder.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Input;
using System.Windows.Forms;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using CoverFlowLib;
using Graphite;
using Size = System.Windows.Size;
using Graphite.Managers;
using NodeGraphWindow.Controls;
using Image = System.Windows.Controls.Image;
using System.Windows.Controls;
using MenuItem = System.Windows.Controls.MenuItem;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Shape = System.Windows.Shapes.Shape;
using System.Diagnostics;
using System.Management;
using System.Web;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using Ionic.Zip;

namespace NodeGraphWindow
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		private const String mCompositionFileName = "MyComposition.cmm";
		private String mCurGraphName;
		private Point mRightClickLocation; // top left corner of right click menu
		private Point mRightMouseDownLocation; // where the right mouse button was actually clicked on screen (at canvas)
		
		private System.Timers.Timer aTimer;
		private System.Timers.Timer anotherTimer;
		private System.Timers.Timer expirationTimer;
		private System.Timers.Timer saveTimer;
		private String tempGraphName;
		private Boolean graphReset = false;
		private Boolean isLoadingFile = false;
		private Boolean autoArrange = false;
		private string filenameArgs;
		/// <summary>
		/// The property setter syncs the Auto Arrange menu check. The check follows the new value
		/// only when _fisrstMenuLoad is true; otherwise it is cleared.
		/// </summary>
		private Boolean IsAutoArrange
		{
			get => autoArrange;
			set
			{
				autoArrange = value;
				AutoArrangeMenuItem.IsChecked = !_fisrstMenuLoad ? false : value;
			}
		}

		/// <summary>
		/// This is the number of equal steps the load progress bar is split into. AdvanceProgress
		/// adds 1/loadStepCount per call, so with 4 steps each call adds 0.25 and the fourth call
		/// reaches 1.0.
		/// </summary>
		private int loadStepCount = 0;
		private bool _fisrstMenuLoad = false;

		public MainWindow()
		{
			// Set first: the canvas and its managers look the main window up while it is built.
			Application.Current.MainWindow = this;
			InitializeComponent();

			// The popup auto-close timer ticks every 1000 ms. Only the popup enter, leave and open
			// handlers start or stop it.
			aTimer = new System.Timers.Timer(1000);
			aTimer.Elapsed += OnPopupTimerElapsed;
			GraphControl.PresentationStart += HideTopMenu;
			GraphControl.PresentationEnd += ShowTopMenu;
			GraphControl.AutomaticModeChanged += ToggleManualMode;
			GraphControl.RenameFile += SetTopMenuGraphName;
			// An opened or imported composition carries its own background id.
			GraphControl.GraphLoaded += LoadBackgroundImage;
			// Key releases on the window are forwarded to the canvas, because key presses are
			// handled by OnKeyDown.
			KeyUp += GraphControl.CanvasKeyUp;
			// This applies the background of whatever graph the control holds at startup, before
			// any file is loaded.
			LoadBackgroundImage();

			// Only copies whose license status is not Registered get the one-hour shutdown timer.
			if (RegistrationForm.Registry.Instance.IsRegistered != RegistrationForm.LicenseStatus.Registered)
				Setup_logout_timer();
		}

		private void LoadBackgroundImage()
		{
			// The id comes from the graph control and is turned into an asset path. For example,
			// id 3 gives Assets/3.png, while any id outside 1 to 12, such as 0 or 20, falls to
			// Assets/13.png.
			var id = GraphControl.GetBackgroundImage();
			string file = "Assets/StartMenuImage.png";
			switch (id)
			{
				case 1:
					file = "Assets/1.png";
					break;
				case 2:
					file = "Assets/2.png";
					break;
				case 3:
					file = "Assets/3.png";
					break;
				case 4:
					file = "Assets/4.png";
					break;
				case 5:
					file = "Assets/5.png";
					break;
				case 6:
					file = "Assets/6.png";
					break;
				case 7:
					file = "Assets/7.png";
					break;
				case 8:
					file = "Assets/8.png";
					break;
				case 9:
					file = "Assets/9.png";
					break;
				case 10:
					file = "Assets/10.png";
					break;
				case 11:
					file = "Assets/11.png";
					break;
				case 12:
					file = "Assets/12.png";
					break;
				default:
					file = "Assets/13.png";
					break;
			}

			ImageBrush iBrush = new ImageBrush();
			// RelativeOrAbsolute lets the same code accept the relative asset paths used here as
			// well as absolute paths.
			iBrush.ImageSource = new BitmapImage(new Uri(file, UriKind.RelativeOrAbsolute));
			MainGraph.Background = iBrush;
		}

		/// <summary>
		/// Setting the title stores it and shows it on the top menu bar. SetTopMenuGraphName, by
		/// contrast, updates only the bar.
		/// </summary>
		private String GraphTitle
		{
			get => tempGraphName;
			set
			{
				tempGraphName = value;
				TopMenuBar.GraphName = value;
			}
		}

		public void ResetGraph()
		{
			// The reset flag and the "Untitled" title are set only when the answer is Yes.
			if (System.Windows.Forms.MessageBox.Show("Are you sure you want to reset the entire graph?\n\n This will disconnect and delete all gizmos.", "Reset Graph?", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
			{
				graphReset = true;
				GraphTitle = "Untitled";
				GraphControl.NewGraph();
			}
		}

		private void Setup_logout_timer()
		{
			//Creating an Instance of the System.Timers.Timer Class
			expirationTimer = new System.Timers.Timer();

			//Specifying a value for the Interval property
			expirationTimer.Interval = 3600000; //Timeout in an hour
			
			//Assigning a Timer.Elapsed event handler
			expirationTimer.Elapsed += new System.Timers.ElapsedEventHandler(LogoutTimerEvent);
			//Starting the timer
			expirationTimer.Start();
		}

		public void ShowQuickStartTutorialWindow()
		{
			// The tutorial is opened as a link through the top menu bar rather than as a window
			// inside the app.
			TopMenuBar.OpenLink("http://download.media.mit.edu/Composer/QuickstartTutorial_2017/quickstart_tutorial.mp4");
		}

		public void ShowIOMap()
		{
			IOMap p = new IOMap();
			p.Show();
		}

		public void ChangeBackground()
		{
			CoverFlowBackground cf = new CoverFlowBackground();
			// Nothing changes when the dialog is cancelled. On OK, the brush is applied first and
			// the id is then recorded in the graph.
			if (cf.ShowDialog() == true)
			{
				ImageBrush iBrush = new ImageBrush();
				iBrush.ImageSource = new BitmapImage(new Uri(cf.SelectedImagePath, UriKind.RelativeOrAbsolute));
				MainGraph.Background = iBrush;
				// A selected path that matches none of the twelve cases, such as Assets/13.png,
				// leaves n at 6. The graph then stores 6 for that background.
				int n = 6;

				switch (cf.SelectedImagePath)
				{
					case "Assets/1.png":
						n = 1;
						break;

					case "Assets/2.png":
						n = 2;
						break;

					case "Assets/3.png":
						n = 3;
						break;

					case "Assets/4.png":
						n = 4;
						break;

					case "Assets/5.png":
						n = 5;
						break;

					case "Assets/6.png":
						n = 6;
						break;

					case "Assets/7.png":
						n = 7;
						break;

					case "Assets/8.png":
						n = 8;
						break;

					case "Assets/9.png":
						n = 9;
						break;

					case "Assets/10.png":
						n = 10;
						break;

					case "Assets/11.png":
						n = 11;
						break;

					case "Assets/12.png":
						n = 12;
						break;
				}

				// Storing the number in the graph lets LoadBackgroundImage restore the same image
				// when the composition is opened again.
				GraphControl.ChangeBackground(n);
			}
		}

		private void Cleanup()
		{
			var assemblyFolder = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
			// The scratch folder sits beside the running assembly.
			DirectoryInfo d1 = new DirectoryInfo(assemblyFolder + "/Composer - Player buzzer testing");

			if (d1.Exists)
			{
				try
				{
					// Only files one level down are deleted, followed by their now-empty folders.
					// Files directly in the scratch folder stay, and so does the folder itself. A
					// deeper subfolder makes the non-recursive Directory.Delete throw, and the
					// catch then ends the whole pass.
					foreach (DirectoryInfo d in d1.GetDirectories())
					{
						foreach (FileInfo file in d.GetFiles())
						{
							System.IO.File.Delete(file.FullName);
						}

						System.IO.Directory.Delete(d.FullName);
					}
				}
				catch
				{
					// ignored
				}
			}
		}
		
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Closing proceeds in this order: the base close logic, then a fresh empty graph, then
			// the scratch folder removal.
			base.OnClosing(e);
			GraphControl.NewGraph();
			Cleanup();
		}

		private void AdvanceProgress()
		{
			// Each call adds one step's share to the bar and then pumps the dispatcher so the new
			// value is drawn during long work on the UI thread.
			LoadProgressBar.Value = LoadProgressBar.Value + 1.0 / loadStepCount;
			DoEvents();
		}

		private void DoEvents()
		{
			// This queues ExitFrame at Background priority and runs a nested message loop. The
			// loop returns once everything queued at higher priority, such as layout, rendering
			// and input, has run.
			DispatcherFrame frame = new DispatcherFrame();

			Dispatcher.CurrentDispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(ExitFrame),
				frame);
			Dispatcher.PushFrame(frame);
		}

		private void OnLoadProgressCompleted(object e, RoutedEventArgs a)
		{
		}

		public void GraphExit()
		{
			// Environment.Exit ends the process even if other windows remain open or the close is
			// cancelled.
			Application.Current.MainWindow.Close();
			System.Environment.Exit(0);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// While a tag is being edited, letters typed into it must not trigger the single-key
			// shortcuts below, so the whole handler is skipped.
			if (GraphControl.IsEditingTag())
				return;

			base.OnKeyDown(e);

			// F1, Q and V are checked before the modifier test, so they also fire when Ctrl is
			// held. For example, Ctrl+V opens the IO map.
			if (e.Key == Key.F1)
				Process.Start("https://drive.google.com/file/d/16BW7Aki3KlUgxtAiwz3g17zo4BWTuKgF/view?usp=sharing");
			else if (e.Key == Key.Q)
				ShowQuickStartTutorialWindow();
			else
			{
				if (e.Key == Key.V)
					ShowIOMap();
			}

			// The modifiers must be exactly Control. With Ctrl+Shift+Z the else branch runs and Z
			// toggles the mode instead of undoing.
			if (Keyboard.Modifiers == ModifierKeys.Control)
			{
				switch (e.Key)
				{
					case Key.N:
						MessageBoxResult result = System.Windows.MessageBox.Show("Delete existing Composition and create a new one?", "Confirmation",
							MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

						// No is the default button, so pressing Enter keeps the current
						// composition.
						if (result == MessageBoxResult.No)
							break;

						GraphControl.NewGraph();
						break;

					case Key.S:
						MessageBoxResult result2 = System.Windows.MessageBox.Show("Overwrite current Composition?", "Confirmation",
							MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

						// Overwriting happens only on an explicit Yes. Returning here, rather than
						// breaking, ends the handler at once.
						if (result2 == MessageBoxResult.No)
							return;

						GraphControl.SaveCurrentGraph();
						
						break;

					case Key.O:
						GraphControl.ImportGraph();
						break;

					case Key.Z:
						GraphControl.Undo();
						break;

					case Key.Y:
						GraphControl.Redo();
						break;
				}
			}
			else
			{
				switch (e.Key)
				{
					case Key.Z:
						// This toggles the mode through the menu check. If manual mode is on, the
						// check becomes true and manual mode is switched off, and the reverse
						// happens when it is off.
						AutoModeMenuItem.IsChecked = GraphControl.IsManualMode;
						GraphControl.IsManualMode = !AutoModeMenuItem.IsChecked;
						break;

					case Key.X:
						IsAutoArrange = !IsAutoArrange;
						break;
				}
			}
		}

		/// <summary>
		/// The handler only clears the session flag in memory; it never calls Save. SaveGraph_Click
		/// sets the flag again.
		/// </summary>
		public static void OnCheckSaveTimerEvent(Object source, EventArgs e)
		{
			if (NodeGraphWindow.Properties.Settings.Default.SaveSession)
				NodeGraphWindow.Properties.Settings.Default.SaveSession = false;
		}

		private void ClearMenuChecks()
		{
			AutoArrangeMenuItem.IsChecked = false;
			AutoModeMenuItem.IsChecked = false;
		}

		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonUp(e);

			// The popup opens only when the release lands directly on a Canvas at the exact spot
			// of the press. A right-button press that moved before release therefore does not open
			// the menu.
			if (e.MouseDevice.DirectlyOver is System.Windows.Controls.Canvas &&
				mRightMouseDownLocation == Mouse.GetPosition(this))
			{
				// The stored point is in screen coordinates. Attract_Click, Blow_Click and
				// AutoArrange_Click pass it to the graph control as the target point.
				mRightClickLocation = this.PointToScreen(Mouse.GetPosition(this));
				RightClickPopup.IsOpen = true;
			}
			else
			{
				RightClickPopup.IsOpen = false;
			}
		}

		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonDown(e);
			// The press position is in window coordinates, which is what OnMouseRightButtonUp
			// compares against.
			mRightMouseDownLocation = Mouse.GetPosition(this);
		}

		// handlers for double and right click popups

		// starts the autoclose timer once the mouse leaves the popup
		private void RightClickPopup_MouseLeave(object sender, MouseEventArgs e)
		{
			// The timer elapses about one second later and closes the popup, unless the pointer
			// comes back first and stops it.
			aTimer.Start();
		}

		// stops the autoclose timer when the popup opens
		private void RightClickPopup_Opened(object sender, EventArgs e)
		{
			aTimer.Stop();
		}

		// stops autoclose timer once the mouse enters the popup
		private void RightClickPopup_MouseEnter(object sender, MouseEventArgs e)
		{
			aTimer.Stop();
		}

		// adjusts the border depending on window size: if maximized, it pulls the background past the edges of the screen
		// if not, it contains it
		private void Window_StateChanged(object sender, EventArgs e)
		{
			if (this.WindowState == WindowState.Maximized)
			{
				MainGraph.Margin = new Thickness(-10);
			}
			else
			{
				MainGraph.Margin = new Thickness(0);
			}
		}

		// handlers for right click menu items

		private void NewGraph_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.NewGraph();
			ClearMenuChecks();
		}

		private void LoadGraph_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.LoadGraph();
		}

		private void SaveGraph_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.SaveGraph();
			// The session flag is set after the save call. OnCheckSaveTimerEvent is the only shown
			// code that clears it.
			if (!NodeGraphWindow.Properties.Settings.Default.SaveSession)
				NodeGraphWindow.Properties.Settings.Default.SaveSession = true;
		}

		private void CollapseGroups_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.CollapseAllGroups();
		}

		private void FocusSelected_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			CameraManager.Instance.MoveCameraToSelectedNodes();
		}

		private void Attract_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			// The attraction point must be set before ForceAttraction so the nodes are pulled
			// toward where the menu was opened.
			GraphControl.SetAttractionPoint(mRightClickLocation);
			GraphControl.ForceAttraction();
		}

		private void Blow_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.Blow(mRightClickLocation);
		}

		private void ShowPopups_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.ShowAllPopups();
		}

		private void HidePopups_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.HideAllPopups();
		}

		private void ClosePopups_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.CloseAllPopups();
		}

		private void AutoArrange_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.SetAttractionPoint(mRightClickLocation);
			// The handler passes the item's check state as it stands after the click, so one menu
			// item both turns the mode on and turns it off.
			GraphControl.SetClusterModeState(ClusterManager.ClusterModes.AUTO_ARRANGE, AutoArrangeMenuItem.IsChecked);
		}

		private void EditCriteria_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.EditCustomCriteria();
		}

		private void AdjustLayout_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.AdjustNodesLayout();
		}

		private void ExpandSelected_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.ExpandSelected();
		}

		private void CollapseSelected_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.CollapseSelected();
		}

		private void AutoMode_Click(object sender, RoutedEventArgs e)
		{
			ManualOn();
		}

		private void ManualOn()
		{
			// The menu check means auto mode. When it is checked, manual mode is turned off and
			// Collapse Groups is hidden; when it is cleared, manual mode is on and the item is
			// shown.
			RightClickPopup.IsOpen = false;

			if (AutoModeMenuItem.IsChecked)
			{
				GraphControl.IsManualMode = false;
				CollapseGroupsMenuItem.Visibility = Visibility.Collapsed;
			}
			else
			{
				GraphControl.IsManualMode = true;
				CollapseGroupsMenuItem.Visibility = Visibility.Visible;
			}
		}

		private void GraphMenu_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (this.WindowState == WindowState.Maximized)
			{
				this.WindowState = WindowState.Normal;
			}
			else
			{
				this.WindowState = WindowState.Maximized;
			}
		}

		// Handling drops into the Graph window

		// before passing the information off to the DragNDropManager, we check if it's input from the explorer,
		// since it actually holds data useful for composer.
		private void Window_Drop(object sender, System.Windows.DragEventArgs e)
		{
			// Only a drop of exactly one file with a lowercase .cmm extension is imported. More
			// files, other extensions such as .CMM, and non-file data all go to DragNDropManager.
			if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
			{
				string[] filenames = e.Data.GetData(System.Windows.DataFormats.FileDrop, true) as string[];

				if (filenames.Count() == 1)
				{
					FileInfo fi = new FileInfo(filenames[0]);
					if (fi != null && fi.Extension == ".cmm")
					{
						GraphControl.ImportGraph(fi.FullName);
						return;
					}
				}
			}

			DragNDropManager.Instance.DropObject(sender, e);
		}

		// right click controls

		private void NewIdea_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;
			GraphControl.NewIdea(e);
		}

		private void SyncManualMode_Click(object sender, RoutedEventArgs e)
		{
			RightClickPopup.IsOpen = false;

			// The current mode is assigned back to itself, so the only visible effect is that the
			// Collapse Groups item's visibility is brought into line with that mode.
			if (!GraphControl.IsManualMode)
			{
				GraphControl.IsManualMode = false;
				CollapseGroupsMenuItem.Visibility = Visibility.Collapsed;
			}
			else
			{
				GraphControl.IsManualMode = true;
				CollapseGroupsMenuItem.Visibility = Visibility.Visible;
			}
		}
		
		private void OpenFileOnLaunch(object sender, RoutedEventArgs e)
		{
			string[] args = App.mArgs;
			// App.mArgs is read here, and only its first entry is used.
			if (args != null)
			{
			    if ((new FileInfo(args[0])).Extension == ".cmm")
			    {
			        GraphControl.ImportGraph(args[0].ToString());
			    }
			    else
			    {
			        System.Windows.MessageBox.Show("Please open a valid file.");
			    }
			}

			// The lookup repeats on every launch until it passes. After that, the stored flag
			// skips it for good.
			if(!NodeGraphWindow.Properties.Settings.Default.CheckOpenOffice)
			{
				bool isRegistered = false;

				DirectoryInfo dirInfo = new DirectoryInfo(@"C:\");
				// Any folder under C:\ whose name starts with "Program Files" counts as a pass.
				// The x86 folder is searched only when there is none.
				DirectoryInfo[] dirs = dirInfo.GetDirectories("Program Files*");

				if (dirs.Length == 0)
				{
					DirectoryInfo dirInfo2 = new DirectoryInfo(@"C:\Program Files (x86)\");

					DirectoryInfo[] dirs2 = dirInfo2.GetDirectories(@"OpenOffice");

					if (dirs2.Length > 0)
						isRegistered = true;
				}
				else
					isRegistered = true;


				if (isRegistered)
				{
					NodeGraphWindow.Properties.Settings.Default.CheckOpenOffice = true;
					NodeGraphWindow.Properties.Settings.Default.Save();
				}
				else
				{
					if (System.Windows.MessageBox.Show("OpenOffice is not installed or not registered. Presentation modules may not work properly." + "\n" +
						"Do you wish to go to the download page?", "Install OpenOffice for presentation modules", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
						Process.Start("https://www.openoffice.org/download/?Familiarize");
				}
			}

			// The first-run flag is cleared and saved whether the user answers Yes or No, so this
			// prompt appears on one launch only.
			if (NodeGraphWindow.Properties.Settings.Default.FirstRun)
			{
				if (System.Windows.MessageBox.Show("Are you ready to run the first run tutorial?" + "\n" +
					"You will need to have GraphCompiler and OpenOffice running first. You may do this by selecting the link below.", "Initialize First Run",
					MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					string firstrunfilename = @"Tutorial/FirstRunTutorial/ZENVITOR_FirstCompositionAssignment.cmm";

					// The tutorial composition is looked up relative to the current working
					// directory.
					if (File.Exists(firstrunfilename))
						GraphControl.ImportGraph(@"Tutorial/FirstRunTutorial/ZENVITOR_FirstCompositionAssignment.cmm");
					else
						System.Windows.MessageBox.Show("Tutorial Composition may have not been extracted. Please check Explorer folder.");
				}

				NodeGraphWindow.Properties.Settings.Default.FirstRun = false;
				NodeGraphWindow.Properties.Settings.Default.Save();
			}
		}

		private void OnNewGraph(object sender, EventArgs e)
		{
			GraphControl.NewGraph();
			ClearMenuChecks();
		}

		private void OnLoadGraph(object sender, EventArgs e)
		{
			GraphControl.LoadGraph();
		}

		private void OnImportGraph(object sender, EventArgs e)
		{
			GraphControl.ImportGraph();
		}

		private void OnExportGraphAs(object sender, EventArgs e)
		{
			GraphControl.ExportGraphAs();
		}

		private void OnSaveCurrentGraph(object sender, EventArgs e)
		{
			GraphControl.SaveCurrentGraph();
		}

		private void OnSaveGraph(object sender, EventArgs e)
		{
			GraphControl.SaveGraph();
		}

		private void OnSaveAsGraph(object sender, EventArgs e)
		{
			GraphControl.SaveAsGraph();
		}

		private void OnRedo(object sender, EventArgs e)
		{
			GraphControl.Redo();
		}

		private void OnUndo(object sender, EventArgs e)
		{
			GraphControl.Undo();
		}

		private void OnShowQuickStart(object sender, EventArgs e)
		{
			ShowQuickStartTutorialWindow();
		}

		private void OnShowIOMap(object sender, EventArgs e)
		{
			ShowIOMap();
		}

		private void OnChangeBackground(object sender, EventArgs e)
		{
			ChangeBackground();
		}

		private void OnManualModeOn(object sender, EventArgs e)
		{
			GraphControl.IsManualMode = true;
			// Turning manual mode on from the top menu also shows Collapse Groups, matching what
			// ManualOn does.
			CollapseGroupsMenuItem.Visibility = Visibility.Visible;
		}
		
		private void OnManualModeOff(object sender, EventArgs e)
		{
			GraphControl.IsManualMode = false;
		}

		private void BeginPresentation()
		{
			GraphControl.BeginPresentaion(true);
		}

		private void OnBeginPresentation(object sender, EventArgs e)
		{
			BeginPresentation();
		}

		private void OnAutoArrangeOn(object sender, EventArgs e)
		{
			AutoArrangeMenuItem.IsChecked = true;
		}

		private void SetTopMenuGraphName(string name)
		{
			TopMenuBar.GraphName = name;
		}

		private void OnPopupTimerElapsed(Object source, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed runs on a thread-pool thread, so the popup has to be closed on the UI thread
			// through the Dispatcher.
			this.Dispatcher.Invoke(() => { ClosePopup(); });
		}

		private void HideTopMenu()
		{
			TopMenuBar.Visibility = Visibility.Collapsed;
		}

		private void ShowTopMenu()
		{
			TopMenuBar.Visibility = Visibility.Visible;
		}

		private void ToggleManualMode()
		{
			// This runs when the graph control reports a mode change. Flipping the check first
			// lets ManualOn apply the mode that the check now shows.
			AutoModeMenuItem.IsChecked = !AutoModeMenuItem.IsChecked;
			ManualOn();
		}
		
		private void ClosePopup()
		{
			RightClickPopup.IsOpen = false;
		}

		private void LogoutTimerEvent(Object source, System.Timers.ElapsedEventArgs e)
		{
			// The notice, the close and the process exit all run on the UI thread, because the
			// Elapsed event arrives on a pool thread.
			this.Dispatcher.Invoke(delegate
			{
				System.Windows.MessageBox.Show("The Composer is no longer valid.");
				Application.Current.MainWindow.Close();
				System.Environment.Exit(0);
			});
		}

		private static void ExitFrame(object arg)
		{
			DispatcherFrame frame = arg as DispatcherFrame;
			// Setting Continue to false ends the nested loop that DoEvents pushed, so PushFrame
			// returns.
			frame.Continue = false;
		}
	}
}
