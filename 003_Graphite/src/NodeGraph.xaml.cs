/*
 * Hosts the graph canvas (Graphite) and its map browser, and wires canvas events, two timers,
 * multitouch zoom, the presentation control and several singleton managers in the constructor.
 * Keyboard shortcuts, context-menu clicks and the four toolbar keys call into the canvas or into
 * OperationsManager, UndoRedoManager, ClusterManager and FileManager. A right-click stores the
 * clicked node in ns and node, and every popup menu handler reads them from there. Panning depends
 * on prevCoords, graphiteMouseDown and justLoaded, which the mouse overrides set and clear.
 * Loading or importing clears the canvas, rebuilds the graph, resets the camera, recomputes
 * attractions and raises GraphLoaded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Graphite;
using System.Xml.Serialization;
using Ionic.Zip;
using System.Windows.Resources;
using Windows7.Multitouch;
using System.Threading;
using Graphite.Windows;
using Data = Graphite.Utility;
using Graphite.Managers;
using Graphite.Controls;

namespace Graphite
{
	public partial class NodeGraph : System.Windows.Controls.UserControl
	{
		#region Fields
		/// <summary>
		/// Every 1000 ms this timer pushes the current node states into Browser.
		/// System.Timers.Timer raises Elapsed on a pool thread, so the handler marshals its work to
		/// the UI thread through Dispatcher.
		/// </summary>
		System.Timers.Timer refreshTimer = new System.Timers.Timer(1000);
		/// <summary>
		/// Counts canvas redraws through AddTick and reports a rate on FPSPeriodElapsed, which
		/// InitFPS shows in tbFps.
		/// </summary>
		FPSProc fpsProc = new FPSProc();
		/// <summary>
		/// Pointer position in canvas coordinates, taken on left button down over the canvas
		/// itself; OnGraphite_MouseMove measures the drag from it.
		/// </summary>
		Point prevCoords;
		private int totalFiles;
		/// <summary>
		/// Set by the canvas MouseDown and cleared on left button up; mouse moves pan the map
		/// selection only while it is true.
		/// </summary>
		private bool graphiteMouseDown;
		private Windows7.Multitouch.GestureHandler handler;
		/// <summary>
		/// One-shot flag so the placement in OnRender runs on the first render only.
		/// </summary>
		private Boolean CanvasInitalizated = false;
		/// <summary>
		/// Closes popupEdit one second after the last restart. AutoReset keeps its default of true,
		/// so it keeps firing every second, closing the popup each time, until popupEdit_MouseEnter
		/// stops it.
		/// </summary>
		private System.Timers.Timer PopupHideTimer = new System.Timers.Timer(1000);
		#endregion
		/// <summary>
		/// Each event is raised after a null check, so having no subscriber is allowed.
		/// </summary>
		public event EventHandler CriteriaSelected;
		public event Action PresentationStart;
		public event Action PresentationEnd;
		public event Action AutomaticModeChanged;
		public event Action<string> RenameFile;
		public event Action GraphLoaded;

		/// <summary>
		/// Reports true only when the canvas Mode is Manual. The setter also syncs the toolbar:
		/// aKey is checked exactly when the mode is automatic, and in automatic mode cKey is
		/// unchecked and disabled.
		/// </summary>
		public bool IsManualMode
		{
			get
			{
				return Graphite.Mode == Modes.Manual ? true : false;
			}
			set
			{
				aKey.IsChecked = !value;
				if (value)
				{
					Graphite.Mode = Modes.Manual;
					cKey.IsEnabled = true;
				}
				else
				{
					Graphite.Mode = Modes.Auto;
					cKey.IsChecked = false;
					cKey.IsEnabled = false;
				}
			}
		}
		#region Contructor methods

		/// <summary>
		/// InitializeComponent must come first, because every Init method touches elements named in
		/// the XAML.
		/// </summary>
		public NodeGraph()
		{
			InitializeComponent();
			InitMapBrowser();
			// The timer fires on a pool thread, so Invoke runs the close on the UI thread and
			// waits for it.
			PopupHideTimer.Elapsed += (a, b) => 
				{
					Dispatcher.Invoke(new Action(() =>
						{
							popupEdit.IsOpen = false;
						}));
				};
			InitGraphiteHandlers();
			InitRefreshTimer();
			InitFPS();
			InitPresentationControl();
			InitManagers();
			InitMultitouch();
		}

		/// <summary>
		/// A pinch with ZoomFactor above 1.0 zooms in and one below 1.0 zooms out, each by one
		/// slider step; a factor of exactly 1.0 does nothing.
		/// </summary>
		private void InitMultitouch()
		{
			handler = Singleton<MultitouchManager>.Instance.InitMultitouch(Application.Current.MainWindow);
			handler.Zoom += (s, e) =>
				{
					if (e.ZoomFactor > 1.0)
					{
						IncreaseScale();
					}
					if (e.ZoomFactor < 1.0)
					{
						DecreaseLevel();
					}
				};
		}

		public void Button_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// FitAll from the map browser moves the camera onto the selected nodes.
		/// </summary>
		private void InitMapBrowser()
		{
			Browser.BrowserWidth = 250;
			Browser.FitAll += (a,b) => 
				{
				  	Singleton<CameraManager>.Instance.MoveCameraToSelectedNodes();
				};
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// The canvas is three times the primary screen in each direction, for example 5760 by 3240
		/// on a 1920 by 1080 screen. Camera requests are bound to the CameraManager instance that
		/// exists when this runs.
		/// </summary>
		private void InitGraphiteHandlers()
		{
			this.Graphite.Height = SystemParameters.PrimaryScreenHeight * 3;
			this.Graphite.Width = SystemParameters.PrimaryScreenWidth * 3;
			this.Graphite.MoveCamera += new GraphCanvas.MoveDelegate(Singleton<CameraManager>.Instance.MoveCamera);
			this.Graphite.MoveCameraToPoint += new GraphCanvas.MoveToPointHandler(Singleton<CameraManager>.Instance.MoveCameraToPoint);

			this.Graphite.MouseDown += (a, b) => 
				{
					graphiteMouseDown = true;
				};
			// FPS
			this.Graphite.Redrawing += () =>
				{
					fpsProc.AddTick();
				};
			// This works only in manual mode: a hidden presentation is shown again, otherwise a
			// new one starts.
			this.Graphite.StartPresentationClick += () =>
				{
					if (this.Graphite.Mode == Modes.Manual)
						if (Presentation.IsHided)
							Presentation.Unhide();
						else
							BeginPresentaion();
				};
			this.Graphite.VisualNodeRightClick += VisualNodeRightButtonDown;
		}

		private void InitRefreshTimer()
		{
			// Copies node states into the browser and redraws the map on the UI thread.
			refreshTimer.Elapsed += (a, b) =>
				{
					Dispatcher.BeginInvoke(new Action(() =>
					{
						Browser.Nodes = Graphite.NodeStates.Values.ToList();
						Browser.RefreshMap();
					}));
				};
			refreshTimer.Start();
		}

		private void InitFPS()
		{
			// Replaces the FPS caption with the latest rate each time a counting period ends.
			fpsProc.FPSPeriodElapsed += () =>
				{
					tbFps.Text = "Your composition is rendering at: " + fpsProc.FPS.ToString() + " frames per second";
				};
			fpsProc.Start();
		}

		/// <summary>
		/// WhiteBlank and BlackBlank toggle a full blank in that colour. When the presentation
		/// finishes, the blank is hidden, the main window is enabled, canvas popups and the four
		/// toolbar keys are shown again, and PresentationEnd is raised.
		/// </summary>
		private void InitPresentationControl()
		{
			Presentation.WhiteBlank += () =>
				{
					ToggleBlank(new SolidColorBrush(System.Windows.Media.Colors.White));
				};
			Presentation.BlackBlank += () =>
				{
					ToggleBlank(new SolidColorBrush(System.Windows.Media.Colors.Black));
				};
			Presentation.FinishPresentationEvent += () =>
				{
					Blank.Visibility = System.Windows.Visibility.Hidden;
					Application.Current.MainWindow.IsEnabled = true;
					Graphite.ShowAllPopups();
					aKey.Visibility = cKey.Visibility = hKey.Visibility = pKey.Visibility = System.Windows.Visibility.Visible;
					if (PresentationEnd != null)
						PresentationEnd();
				};
		}

		/// <summary>
		/// Hands this control's canvas, graph, browser and progress elements to the singleton
		/// managers, which need them before any of their operations run.
		/// </summary>
		private void InitManagers()
		{
			Singleton<FileManager>.Instance.Browser = Browser;
			Singleton<FileManager>.Instance.Graph = this.Graphite.Graph;
			Singleton<FileManager>.Instance.NodeStates = this.Graphite.NodeStates;
			Singleton<FileManager>.Instance.RenameFile += (newName) =>
				{
					if (RenameFile != null)
						RenameFile(newName);
				};
			Singleton<CameraManager>.Instance.Browser = this.Browser;
			Singleton<CameraManager>.Instance.Graphite = this.Graphite;
			Singleton<CameraManager>.Instance.NodeGraph = this;
			// Keeps cKey in step with the cluster state; when clustering is switched off, the tag
			// clustering visuals are hidden as well.
			Singleton<ClusterManager>.Instance.ChangeClusterState += (value) =>
				{
					cKey.IsChecked = value;
					if (!value)
					{
						Graphite.SetTagsClusteringVisibility(false);
					}
				};
			Singleton<DragNDropManager>.Instance.Graphite = this.Graphite;
			Singleton<DragNDropManager>.Instance.Browser = this.Browser;
			Singleton<DragNDropManager>.Instance.pbFilesLoading = this.pbFilesLoading;
			Singleton<DragNDropManager>.Instance.progressBorder = this.progressBorder;
			Singleton<UndoRedoManager>.Instance.Graphite = this.Graphite;
			Singleton<OperationsManager>.Instance.Graphite = this.Graphite;
			Singleton<ProgressManager>.Instance.ProgressBar = this.progress;
		}
		#endregion
		
		/// <summary>
		/// Clears the canvas and then its graph data.
		/// </summary>
		public void ClearGraph()
		{
				Graphite.Clean();
				Graphite.Graph.Clean();
		}

		/// <summary>
		/// blowCenter is in screen coordinates and is converted to canvas coordinates before the
		/// canvas uses it.
		/// </summary>
		public void Blow(System.Windows.Point blowCenter)
		{
			this.Graphite.Blow(this.Graphite.PointFromScreen(blowCenter));
		}

		/// <summary>
		/// Returns early while any node is being edited, so letters typed into a node do not fire
		/// commands. Each key is tested on its own, and one key event matches at most one branch.
		/// </summary>
		public void CanvasKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (Graphite.EditedNodes() != 0) return;
			if (e.Key == Key.P)
			{
				HandleP();
			}
			if (e.Key == Key.Space)
			{
				Graphite.SwitchFreeze();
			}
			if (e.Key == Key.T)
			{
				// With exactly one node selected, undo state is saved and that node's tag editor
				// opens. With none, a message is shown. With two or more, EditTags runs on the
				// whole selection.
				if (Graphite.SelectedNodes.Count == 1)
				{
				   e.Handled = false;
				   Singleton<UndoRedoManager>.Instance.SaveState();
				   Graphite.UnfreezeLayout();
				   popupEdit.IsOpen = false;
				   Graphite.VisualNode_EditTags(Graphite.NodeStates[Graphite.SelectedNodes[0]].Visual, null);
				}
				else if (Graphite.SelectedNodes.Count == 0)
					System.Windows.MessageBox.Show("Please select at least one note to proceed.");
				else if (Graphite.SelectedNodes.Count != 0)
				{
					if (Graphite.SelectedNodes.Count != 0)
						Graphite.EditTags();
				}
			}
			if (e.Key == Key.Delete)
			{
				Singleton<OperationsManager>.Instance.DeleteSelectedNodes();
			}
			if (e.Key == Key.U)
			{
				Singleton<OperationsManager>.Instance.UngroupSelectedNodes();
			}
			if (e.Key == Key.G)
			{
				Singleton<OperationsManager>.Instance.GroupSelectedNodes();
			}
			if (e.Key == Key.M)
			{
				Graphite.ShowNodeInfo();
			}
			if (e.Key == Key.F)
			{
				ToggleShowFPS();
			}
			if (e.Key == Key.N)
			{
				Graphite.Refresh();
			}
			if (e.Key == Key.D)
			{
				Singleton<OperationsManager>.Instance.DetachSelectedNodes();
			}
			if (e.Key == Key.J)
			{
				Singleton<OperationsManager>.Instance.JoinSelectedNodes();
			}
			if (e.Key == Key.C)
			{
				Singleton<OperationsManager>.Instance.CloneSelectedNodes();
			}
			if (e.Key == Key.R)
			{
				Graphite.RenameNode();
			}
			if (e.Key == Key.S)
			{
			}
			// W and B toggle the blank. The brush matters only when the blank is shown; when it is
			// hidden the brush is ignored.
			if (e.Key == Key.W)
			{
				ToggleBlank(System.Windows.Media.Brushes.White);
			}
			if (e.Key == Key.B)
			{
				ToggleBlank(System.Windows.Media.Brushes.Black);
			}
		}

		/// <summary>
		/// With a selection, P toggles the presentation status of the selected nodes. Without one,
		/// in manual mode it resumes a hidden presentation or starts a new one, and the toolbar
		/// keys are hidden in both cases.
		/// </summary>
		private void HandleP()
		{
			if (Graphite.SelectedNodes.Count() != 0)
			{
				Graphite.ToggleNodePresentationStatus();
			}
			else
			{
				if (Graphite.Mode == Modes.Manual)
					if (Presentation.IsHided)
					{
						Presentation.Unhide();
						hKey.Visibility = cKey.Visibility = aKey.Visibility = pKey.Visibility = System.Windows.Visibility.Hidden;
					}
					else
						BeginPresentaion();
			}
		}

		private void ToggleShowFPS()
		{
			if (tbFps.Visibility == System.Windows.Visibility.Visible)
				tbFps.Visibility = System.Windows.Visibility.Hidden;
			else
				tbFps.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Showing the blank hides the presentation popup and all canvas popups and paints the
		/// blank with brush. Hiding it reverses both steps.
		/// </summary>
		private void ToggleBlank(System.Windows.Media.Brush brush)
		{
			if (Blank.Visibility == System.Windows.Visibility.Visible)
			{
				Presentation.ShowPopup();
				Blank.Visibility = System.Windows.Visibility.Hidden;
				Graphite.ShowAllPopups();
			}
			else
			{
				Presentation.HidePopup();
				Blank.Visibility = System.Windows.Visibility.Visible;
				Blank.Background = brush;
				Graphite.HideAllPopups();
			}
		}

		/// <summary>
		/// Manual start; the toolbar keys are hidden only when the overload returns true.
		/// </summary>
		public void BeginPresentaion()
		{
			if (BeginPresentaion(false))
				hKey.Visibility = cKey.Visibility = aKey.Visibility = pKey.Visibility = System.Windows.Visibility.Hidden;
		}

		/// <summary>
		/// Requires one node flagged PresentGroup and one flagged StartSlide; if either is missing,
		/// a message is shown and false is returned. The result reports only these two checks. When
		/// GetPresentNodeStates is empty nothing is shown and PresentationStart is not raised, but
		/// true is still returned.
		/// </summary>
		public bool BeginPresentaion(bool isAuto)
		{
			if (GetPresentGroupNode() != null)
			{
				if (GetStartSlide() != null)
				{
					var states = this.Graphite.GetPresentNodeStates();
					if (states.Count > 0)
					{
						Presentation.SetNodeStates(states);
						Presentation.Visibility = System.Windows.Visibility.Visible;
						if (isAuto)
							Presentation.StartAutoPresentation();
						else
							Presentation.StartPresentation(false);
						if (PresentationStart != null)
							PresentationStart();
					}
					return true;
				}
				else
				{
					System.Windows.MessageBox.Show("Please select Start Slide before proceeding.");
					return false;
				}
			}
			else
			{
				System.Windows.MessageBox.Show("Please select Present Group before proceeding.");
				return false;
			}
		}
		/// <summary>
		/// First node flagged PresentGroup, or null when none is.
		/// </summary>
		private Node GetPresentGroupNode()
		{
			return Graphite.Nodes.Where(n => n.PresentGroup).FirstOrDefault();
		}
		/// <summary>
		/// First node flagged StartSlide, or null when none is.
		/// </summary>
		private Node GetStartSlide()
		{
			return Graphite.Nodes.Where(n => n.StartSlide).FirstOrDefault();
		}

		/// <summary>
		/// Перетаскивание
		/// </summary>
		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			// The start point is recorded only when the pointer is directly over the canvas and
			// not over one of its child visuals.
			base.OnMouseLeftButtonDown(e);
			if (Mouse.DirectlyOver == Graphite)
			{
				prevCoords = Mouse.GetPosition(Graphite);
			}
		}

		/// <summary>
		/// Set by LoadGraph and cleared on the next left button release; while set, mouse moves do
		/// not pan.
		/// </summary>
		private bool justLoaded;
		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			justLoaded = false;
			graphiteMouseDown = false;
		}

		/// <summary>
		/// Links the browser to the container and canvas and centres the canvas: left = container
		/// width / 2 − canvas width / 2, so a 1000-wide container and a 5760-wide canvas give a
		/// left of −2380.
		/// </summary>
		private void graphite_Loaded(object sender, RoutedEventArgs e)
		{
			Browser.Container = Container;
			Browser.Map = Graphite;
			Graphite.MouseMove += OnGraphite_MouseMove;
			Graphite.SetValue(Canvas.LeftProperty, Container.ActualWidth / 2 - Graphite.ActualWidth / 2);
			Graphite.SetValue(Canvas.TopProperty, Container.ActualHeight / 2 - Graphite.ActualHeight / 2);
		}

		private void OnGraphite_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Pans only when the pointer is directly over the canvas, no load is pending, the left
			// button is held and no node is being dragged.
			if (Mouse.DirectlyOver == Graphite && !justLoaded && Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !Graphite.DragState.IsDragging)
			{
				var movePoint = Mouse.GetPosition(Graphite);
				// Turns a drag in canvas pixels into units of the browser selection. A 5760-wide
				// canvas in a 250-wide browser gives koeff = 11520 / 250 = 46.08, so a 92 px drag
				// moves the selection about 2 units, in the opposite direction to the pointer.
				var koeff = Graphite.Width * 2 / Browser.ActualWidth;
				var delX = (prevCoords.X - movePoint.X) / koeff;
				var delY = (prevCoords.Y - movePoint.Y) / koeff;
				if (graphiteMouseDown)
				{
					var center = (Point)Browser.GetValue(MapBrowser.SelectionCenterProperty);
					center = new Point(center.X + delX, center.Y + delY);
					Browser.SetValue(MapBrowser.SelectionCenterProperty, center);
				}
			}
		}
        /// <summary>
        /// Зум колесиком мыши
        /// </summary>
		protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
		{
			// Each wheel notch moves the slider by 1/70 of its range, for example 0.1 on a 0 to 7
			// slider. Wheel up lowers the value, as IncreaseScale does.
			base.OnMouseWheel(e);
			if (e.Delta > 0)
			{
				Browser.ScaleSlider.Value -= (Browser.ScaleSlider.Maximum - Browser.ScaleSlider.Minimum) / 70;
			}
			else
			{
				Browser.ScaleSlider.Value += (Browser.ScaleSlider.Maximum - Browser.ScaleSlider.Minimum) / 70;

			}
		}
		
		/// <summary>
		/// Уменьшает масштаб
		/// </summary>
		public void DecreaseLevel()
		{
			// Raises the slider value by 1/70 of its range; a higher value zooms out, the reverse
			// of IncreaseScale.
			Browser.ScaleSlider.Value += (Browser.ScaleSlider.Maximum - Browser.ScaleSlider.Minimum) / 70;
		}

		/// <summary>
		/// Увеличивает масштаб
		/// </summary>
		public void IncreaseScale()
		{
			// Lowers the slider value by the same 1/70 step that DecreaseLevel adds.
			Browser.ScaleSlider.Value -= (Browser.ScaleSlider.Maximum - Browser.ScaleSlider.Minimum) / 70;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);


			// On the first render only, the canvas goes back to the origin, the browser is linked,
			// and the canvas is centred with the same formula as graphite_Loaded.
			if (!CanvasInitalizated)
			{
				CanvasInitalizated = true;
				Graphite.SetValue(Canvas.LeftProperty, 0.0);
				Graphite.SetValue(Canvas.TopProperty, 0.0);
				var prescale = (double)Browser.GetValue(MapBrowser.ScaleProperty);
				Browser.Container = Container;
				Browser.Map = Graphite;
				Graphite.SetValue(Canvas.LeftProperty, Container.ActualWidth / 2 - Graphite.ActualWidth / 2);
				Graphite.SetValue(Canvas.TopProperty, Container.ActualHeight / 2 - Graphite.ActualHeight / 2);
			}
			else
			{
			}
		}
		
		/// <summary>
		/// After a resize, the visible area and the maximum scale are recomputed at the current
		/// scale, and the selection is moved back into range.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			Browser.CalculateMapVisibleArea((double)Browser.GetValue(MapBrowser.ScaleProperty));
			Browser.RecalculateMaxScale((double)Browser.GetValue(MapBrowser.ScaleProperty));
			Browser.CheckSelectionPosition();
		}
		/// <summary>
		/// Refreshes the map as soon as the pointer enters, without waiting for the next timer
		/// tick.
		/// </summary>
		private void Browser_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Browser.Nodes = Graphite.NodeStates.Values.ToList();
			Browser.RefreshMap();
		}
		public void ShowFeedback()
		{
			// Modal dialog owned by the main window.
			var wnd = new Graphite.Windows.FeedbackWindow();
			wnd.Owner = Application.Current.MainWindow;
			wnd.ShowDialog();
		}
		public void ChangeBackground(int selection)
		{
			Graphite.SetBackgroundImage(selection);
		}
		public int GetBackgroundImage()
		{
			return Graphite.GetBackgroundImageIndex();
		}
		/// <summary>
		/// Opens a modeless editor filled with the current custom criteria and suggestions drawn
		/// from every node's tags; the canvas stays disabled until the window closes. Done enables
		/// clustering, stores the tags, turns tag clustering on only in manual mode, recomputes tag
		/// attractions, updates the cluster visuals and raises CriteriaSelected with null
		/// arguments.
		/// </summary>
		public void EditCustomCriteria()
		{
			var wnd = new Graphite.Windows.EditTagsWindow();
			wnd.Tags = Singleton<ClusterManager>.Instance.CustomCriteria;
			wnd.Suggestions = Singleton<ClusterManager>.Instance.GetAllTags(Graphite.Nodes.ToList());
			wnd.Owner = Application.Current.MainWindow;
			wnd.Done += (a, b) =>
			{
				Singleton<ClusterManager>.Instance.IsEnabled = true;
				Singleton<ClusterManager>.Instance.CustomCriteria = wnd.Tags;
				Singleton<ClusterManager>.Instance.IsTagClustering = Graphite.Mode == Modes.Manual;
				Singleton<ClusterManager>.Instance.CalculateNodeTagsAttractions(Graphite.Nodes.ToList());
				Graphite.SetTagsClusteringVisibility(Singleton<ClusterManager>.Instance.IsTagClustering);
				if (CriteriaSelected != null)
					CriteriaSelected(this, null);
				wnd.Close();
				Graphite.IsEnabled = true;
			};
			// Closed without Done, the window gives the canvas back too.
			wnd.Closed += (a, b) => Graphite.IsEnabled = true;
			Graphite.IsEnabled = false;
			wnd.Show();
		}
		/// <summary>
		/// Edits the global repulsion coefficient, and every ValueChanged reapplies the node scale
		/// to the canvas.
		/// </summary>
		public void AdjustNodesLayout()
		{
			LayoutAdjustWindow wnd = new LayoutAdjustWindow();
			wnd.Koeff = Singleton<ClusterManager>.Instance.RepulsionUserKoeff;
			wnd.Owner = Application.Current.MainWindow;
			wnd.ValueChanged += (a,b) => 
				{
					Graphite.SetNodesAdjustScale();
				};
			wnd.Show();
		}
		/// <summary>
		/// Saves undo state before the window opens and seeds it with this node's own
		/// RepulsionKoeff; unlike the global overload, no ValueChanged handler is attached here.
		/// </summary>
		public void AdjustNodesLayout(NodeState nodeState)
		{
			Singleton<UndoRedoManager>.Instance.SaveState();
			LayoutAdjustWindow wnd = new LayoutAdjustWindow(nodeState);
			wnd.Koeff = nodeState.Node.RepulsionKoeff;
			wnd.Owner = Application.Current.MainWindow;
			wnd.Show();
		}
		private void Button_Click_2(object sender, RoutedEventArgs e)
		{
			Undo();
		}
		public void CollapseAllGroups()
		{
			Graphite.CollapseAllGroups();
		}
		public void ExpandSelected()
		{
			Graphite.ExpandSelected();
		}
		public void CollapseSelected()
		{
			Graphite.CollapseSelected();
		}
		public void Undo()
		{
			Singleton<UndoRedoManager>.Instance.Undo();
		}
		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			Redo();
		}
		public void Redo()
		{
			Singleton<UndoRedoManager>.Instance.Redo();
		}
		/// <summary>
		/// True while any node is in edit mode; CanvasKeyUp uses the same test to ignore shortcuts.
		/// </summary>
		public bool IsEditingTag()
		{
			return Graphite.EditedNodes() != 0;
		}

		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
		}

		private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
		{
		}

		private void cbCluster_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Sets the mode for all nodes, copies parent-derived properties into every node that has
		/// parents, then recomputes attractions. The tag step runs when mode is Tags or tag
		/// clustering is already on. Example: mode Size with isBasis false while tag clustering is
		/// on in manual mode recomputes tag attractions, sets IsTagClustering to false and hides
		/// the tag visuals.
		/// </summary>
		public void SetClusterModeState(Graphite.Managers.ClusterManager.ClusterModes mode, bool isBasis)
		{
			Singleton<ClusterManager>.Instance.SetClusterModeState(Graphite.Nodes.ToList(), mode, isBasis);
			foreach (var node in Graphite.Nodes)
			{
				if (node.ParentNodes().Count != 0)
					node.Properties = Graphite.CalculateParentProperties(node.ParentNodes()).ToArray();
			}
			Singleton<ClusterManager>.Instance.CalculateAttractions(Graphite.Nodes.ToList());
			if (mode == ClusterManager.ClusterModes.Tags || Singleton<ClusterManager>.Instance.IsTagClustering)
			{
				if (mode == ClusterManager.ClusterModes.Tags)
					Singleton<ClusterManager>.Instance.IsTagClustering = isBasis && Graphite.Mode == Modes.Manual;
				// Because of the left operand, this test is the same as isBasis or mode other than
				// Tags, so Tags with isBasis false skips the recalculation.
				if (isBasis || (!isBasis && mode != ClusterManager.ClusterModes.Tags))
				{
					Singleton<ClusterManager>.Instance.CalculateNodeTagsAttractions(Graphite.Nodes.ToList());
					Singleton<ClusterManager>.Instance.IsTagClustering = isBasis && Graphite.Mode == Modes.Manual;
				}
				Graphite.SetTagsClusteringVisibility(isBasis);
			}
		}
		/// <summary>
		/// point is in screen coordinates and is stored in canvas coordinates.
		/// </summary>
		public void SetAttractionPoint(System.Windows.Point point)
		{
			Singleton<ClusterManager>.Instance.AttractionPointEnabled = true;
			Singleton<ClusterManager>.Instance.AttractionPoint = Graphite.PointFromScreen(point);
		}
		public void ForceAttraction()
		{
			Graphite.ForceAttraction();
		}
		public void ShowAllPopups()
		{
			Graphite.ShowAllPopups();
		}
		public void HideAllPopups()
		{
			Graphite.HideAllPopups();
		}
		/// <summary>
		/// Builds an idea node with a new GUID as its ID, fixed label and description text, and the
		/// default resource pack. DragNDropManager fills in its properties, and the node is placed
		/// 5 px right of and 5 px below the pointer on the canvas.
		/// </summary>
		public void NewIdea(RoutedEventArgs e)
		{
			Node node = new Node();
			DateTime d = DateTime.Now;
			node.Label = "My Great Idea";
			node.Description = "My Great Idea";
			node.ID = System.Guid.NewGuid().ToString();
			node.Type = NodeType.Idea;
			node.PresentContent = false;
			node.Holded = false;
			node.IsVisible = true;
			node.Order = 0;
			Point tmp;
            tmp = new Point();
			string resource = "Resources\\default.pak";

			node.Resource = resource;
            Singleton<DragNDropManager>.Instance.AddNodeProperties(node);
			Graphite.AddNode(node);
			tmp = (Point)Mouse.GetPosition(Graphite);
			tmp.X += 5;
			tmp.Y += 5;

			Graphite.AddNode(node);
			Graphite.SetNodePosition(node, tmp);
		}

		/// <summary>
		/// Acts on the node stored by the last right-click and swaps the Pin item for Unpin.
		/// </summary>
		private void mPin_Click(object sender, RoutedEventArgs e)
		{
			ns.IsPinned = true;
			ns.Visual.PinNode();
			mPin.Visibility = System.Windows.Visibility.Collapsed;
			mUnpin.Visibility = System.Windows.Visibility.Visible;
			popupEdit.IsOpen = false;
		}
		/// <summary>
		/// Unpinning a folder also unpins its group on the canvas.
		/// </summary>
		private void mUnpin_Click(object sender, RoutedEventArgs e)
		{
			ns.IsPinned = false;
			ns.Visual.UnpinNode();
			mPin.Visibility = System.Windows.Visibility.Visible;
			mUnpin.Visibility = System.Windows.Visibility.Collapsed;
			popupEdit.IsOpen = false;
			if (ns.Node.Type == NodeType.Folder)
			{
				Graphite.UnpinGroup(ns.Node);
			}
		}
		/// <summary>
		/// These menu handlers share one pattern: run the operation on the current selection, not
		/// on the right-clicked node, unfreeze the layout, then close the popup.
		/// </summary>
		private void MenuItem_Click_1(object sender, RoutedEventArgs e)
		{
			Singleton<OperationsManager>.Instance.JoinSelectedNodes();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
		}

		private void MenuItem_Click_2(object sender, RoutedEventArgs e)
		{
			Singleton<OperationsManager>.Instance.DetachSelectedNodes();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
		}

		private void MenuItem_Click_3(object sender, RoutedEventArgs e)
		{
			Singleton<OperationsManager>.Instance.GroupSelectedNodes();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
		}

		private void MenuItem_Click_4(object sender, RoutedEventArgs e)
		{
			Singleton<OperationsManager>.Instance.UngroupSelectedNodes();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
		}

		private void MenuItem_Click_5(object sender, RoutedEventArgs e)
		{
			Singleton<OperationsManager>.Instance.DeleteSelectedNodes();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
		}

		private void MenuItem_Click_6(object sender, RoutedEventArgs e)
		{
			Singleton<OperationsManager>.Instance.CloneSelectedNodes();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
		}
		
		/// <summary>
		/// Leaving or opening the popup restarts the one-second countdown; popupEdit_MouseEnter
		/// stops it, so the popup stays open while the pointer is over it.
		/// </summary>
		private void popupEdit_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			PopupHideTimer.Stop();
			PopupHideTimer.Start();
		}

		private void popupEdit_Opened(object sender, EventArgs e)
		{
			PopupHideTimer.Stop();
			PopupHideTimer.Start();
		}

		private void popupEdit_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			PopupHideTimer.Stop();
		}

		/// <summary>
		/// Clearing PresentContent also clears StartSlide, so a start slide is never left without
		/// presented content; the presentation is renumbered afterwards.
		/// </summary>
		private void mPresentContent_Click(object sender, RoutedEventArgs e)
		{
			Singleton<UndoRedoManager>.Instance.SaveState();
			Graphite.UnfreezeLayout();
			node.PresentContent = mPresentContent.IsChecked;
			if (!node.PresentContent)
			{
				node.StartSlide = false;
			}
			Graphite.RenumberPresentation();
			popupEdit.IsOpen = false;
		}

		/// <summary>
		/// Checking marks the node as present group on the canvas; unchecking removes its present
		/// content. The presentation icons are refreshed in both cases.
		/// </summary>
		private void mPresentGroup_Click(object sender, RoutedEventArgs e)
		{
			Singleton<UndoRedoManager>.Instance.SaveState();
			Graphite.UnfreezeLayout();
			node.PresentGroup = mPresentGroup.IsChecked;
			if (mPresentGroup.IsChecked)
			{
				Graphite.VisualNode_SetAsPresentGroup(ns.Visual, null);
			}
			else
				Graphite.RemovePresentContent(ns.Node);
			ns.Visual.CheckPresentationIconsVisibiliy();
			popupEdit.IsOpen = false;
		}

		/// <summary>
		/// Checking forces PresentContent on. If any present group exists, the node's parent, found
		/// by ParentID, also becomes a present group and the node is set as start slide. Unchecking
		/// clears only StartSlide and leaves PresentContent as it was.
		/// </summary>
		private void mStartSlide_Click(object sender, RoutedEventArgs e)
		{
			Singleton<UndoRedoManager>.Instance.SaveState();
			Graphite.UnfreezeLayout();
			node.StartSlide = mStartSlide.IsChecked;
			if (node.StartSlide)
			{
				if (!node.PresentContent)
					node.PresentContent = true;
			}
			if (mStartSlide.IsChecked)
			{
				if (GetPresentGroupNode() != null)
				{
					Node tmp = Graphite.Nodes.Where(n => n.ID == node.ParentID).FirstOrDefault();
					if (tmp != null)
					{
						tmp.PresentGroup = true;
						Graphite.VisualNode_SetAsPresentGroup(Graphite.NodeStates[tmp].Visual, null);
					}
					node.StartSlide = true;					
					Graphite.VisualNode_SetAsStartSlide(ns.Visual, null);
				}
				else
				{
					// Without a Present Group the node keeps the flags it had before the click.
					node.StartSlide = false;
					node.PresentContent = mPresentContent.IsChecked;
					System.Windows.MessageBox.Show("Please select Present Group before proceeding.");
				}
			}
			Graphite.RenumberPresentation();
			popupEdit.IsOpen = false;
		}
		private void mEditTags_Click(object sender, RoutedEventArgs e)
		{
			Singleton<UndoRedoManager>.Instance.SaveState();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
			Graphite.VisualNode_EditTags(ns.Visual, null);
		}
		/// <summary>
		/// Node state and node stored by VisualNodeRightButtonDown; every popup handler acts on
		/// these, so they refer to the most recently right-clicked node and are null until the
		/// first right-click.
		/// </summary>
		NodeState ns;
		Node node;
		private void mAdjustLayout_Click(object sender, RoutedEventArgs e)
		{
			popupEdit.IsOpen = false;
			Graphite.UnfreezeLayout();
			AdjustNodesLayout(ns);
		}

		private void mSetGroupColor_Click(object sender, RoutedEventArgs e)
		{
			Singleton<UndoRedoManager>.Instance.SaveState();
			Graphite.UnfreezeLayout();
			popupEdit.IsOpen = false;
			ColorWindow wnd = new ColorWindow();
			wnd.Owner = Application.Current.MainWindow;
			if(ns.Node.CustomColor)
				wnd.Color = ns.Node.Color;
			wnd.Show();
			wnd.Closed += (a, b) => 
				{
					ns.Node.CustomColor = true;
					ns.Node.Color = wnd.Color;
					Graphite.FillNodesColor(ns.Node, ns.Node.Color);
				};
		}

		private void mResetGroupColor_Click(object sender, RoutedEventArgs e)
		{
			popupEdit.IsOpen = false;
			Graphite.UnfreezeLayout();
			ns.Node.CustomColor = false;
			Graphite.FillNodesColor(ns.Node, ns.Node.Color); 
			
		}

		public void CloseAllPopups()
		{
			Graphite.CloseAllPopups();
		}

		/// <summary>
		/// Shows the content items for ordinary nodes and the group items for folders. sender must
		/// be a VisualNode or the cast throws. FillPresentationMenuItems runs afterwards, so the
		/// check marks come from the node's flags. Setting IsOpen to false before true makes the
		/// popup open again even if it is already open.
		/// </summary>
		private void VisualNodeRightButtonDown(object sender, EventArgs e)
		{
			mStartSlide.Visibility = System.Windows.Visibility.Visible;
			mPresentContent.Visibility = System.Windows.Visibility.Visible;
			mPresentGroup.Visibility = System.Windows.Visibility.Collapsed;

			mAdjustLayout.Visibility = System.Windows.Visibility.Collapsed;
			mSetGroupColor.Visibility = System.Windows.Visibility.Collapsed;
			
			VisualNode vn = (VisualNode)sender;
			ns = vn.NodeState;
			node = ns.Node;
			if (ns.IsPinned)
			{
				mPin.Visibility = System.Windows.Visibility.Collapsed;
				mUnpin.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				mPin.Visibility = System.Windows.Visibility.Visible;
				mUnpin.Visibility = System.Windows.Visibility.Collapsed;
			}
			if (node.Type == NodeType.Folder)
			{
				mPresentGroup.IsChecked = false;
				mPresentGroup.Visibility = System.Windows.Visibility.Visible;
				mStartSlide.Visibility = System.Windows.Visibility.Collapsed;
				mPresentContent.Visibility = System.Windows.Visibility.Collapsed;
				mAdjustLayout.Visibility = System.Windows.Visibility.Visible;
				mSetGroupColor.Visibility = System.Windows.Visibility.Visible;
			}
			CheckPopupMenuItems();

			FillPresentationMenuItems();
			popupEdit.IsOpen = false;
			popupEdit.IsOpen = true;

			PopupHideTimer.Start();

		}
		/// <summary>
		/// In automatic mode all eight edit items are disabled. In manual mode they are enabled and
		/// then narrowed: Join needs exactly two selected nodes, Group two or more, Ungroup needs
		/// parent nodes, and Detach needs a non-empty ParentID. With three nodes selected, Join is
		/// off and Group is on. node must already be set.
		/// </summary>
		public void CheckPopupMenuItems()
		{
			if (!IsManualMode)
			{
				mJoin.IsEnabled = mDetach.IsEnabled = mGroup.IsEnabled = mUngroup.IsEnabled = mDelete.IsEnabled = mClone.IsEnabled = mPin.IsEnabled = mUnpin.IsEnabled = false;
			}
			else
			{
				mJoin.IsEnabled = mDetach.IsEnabled = mGroup.IsEnabled = mUngroup.IsEnabled = mDelete.IsEnabled = mClone.IsEnabled = mPin.IsEnabled = mUnpin.IsEnabled = true;

				if (Graphite.SelectedNodes.Count == 2)
					mJoin.IsEnabled = true;
				else
					mJoin.IsEnabled = false;
				if (Graphite.SelectedNodes.Count >= 2)
					mGroup.IsEnabled = true;
				else
					mGroup.IsEnabled = false;
				if (node.ParentNodes().Count == 0)
					mUngroup.IsEnabled = false;
				else
					mUngroup.IsEnabled = true;
				if (node.ParentID == "")
					mDetach.IsEnabled = false;
				else
					mDetach.IsEnabled = true;
			}
		}
		public void FillPresentationMenuItems()
		{
			mStartSlide.IsChecked = node.StartSlide;
			mPresentGroup.IsChecked = node.PresentGroup;
			mPresentContent.IsChecked = node.PresentContent;
		}

		/// <summary>
		/// Only raises AutomaticModeChanged; Mode is not changed here.
		/// </summary>
		private void aKey_Click(object sender, RoutedEventArgs e)
		{
			if(AutomaticModeChanged != null)
				AutomaticModeChanged();
		}

		/// <summary>
		/// Checking opens the criteria editor; unchecking disables clustering without touching the
		/// stored criteria.
		/// </summary>
		private void cKey_Click(object sender, RoutedEventArgs e)
		{
			if (cKey.IsChecked.Value)
			{
				EditCustomCriteria();
			}
			else
			{
				Singleton<ClusterManager>.Instance.IsEnabled = false;
			}
		}

		private void hKey_Click(object sender, RoutedEventArgs e)
		{
			Singleton<CameraManager>.Instance.MoveCameraToSelectedNodes();
		}
		private void pKey_Click(object sender, RoutedEventArgs e)
		{
			HandleP();
		}

		public void SaveGraph()
		{
			Singleton<FileManager>.Instance.SaveGraph();
		}
		public void LoadGraph()
		{
			LoadGraph("");
		}
		/// <summary>
		/// A null or empty name uses FileManager's parameterless load. justLoaded is set even when
		/// nothing loads. When no graph comes back, the current graph is left as it is.
		/// </summary>
		public void LoadGraph(string fileName)
		{
			justLoaded = true;
			Graph g;
			if (string.IsNullOrEmpty(fileName))
				g = Singleton<FileManager>.Instance.LoadGraph();
			else
				g = Singleton<FileManager>.Instance.LoadGraph(fileName);
			if (g != null)
			{
				ClearGraph();
				Graphite.Graph.RefreshGraph(g);
				Singleton<CameraManager>.Instance.LoadGraph(Graphite.Graph);
				Graphite.CheckNodesVisibility();
				Singleton<ClusterManager>.Instance.CalculateAttractions(Graphite.Nodes.ToList());
				if (GraphLoaded != null)
					GraphLoaded();
			}
		}
		public void SaveAsGraph()
		{
			Singleton<FileManager>.Instance.SaveAsGraph();
		}
		public void ImportGraph()
		{
			ImportGraph("");
		}
		/// <summary>
		/// Same steps as LoadGraph, except that justLoaded is not set, so panning is not held back.
		/// </summary>
		public void ImportGraph(string fileName)
		{
			Graph g;
			if (string.IsNullOrEmpty(fileName))
				g = Singleton<FileManager>.Instance.ImportGraph();
			else
				g = Singleton<FileManager>.Instance.ImportGraph(fileName);
			if (g != null)
			{
				ClearGraph();
				Graphite.Graph.RefreshGraph(g);
				Singleton<CameraManager>.Instance.LoadGraph(Graphite.Graph);
				Graphite.CheckNodesVisibility();
				Singleton<ClusterManager>.Instance.CalculateAttractions(Graphite.Nodes.ToList());
				if (GraphLoaded != null)
					GraphLoaded();
			}
		}
		public void ExportGraphAs()
		{
			Singleton<FileManager>.Instance.ExportGraphAs();
		}
		/// <summary>
		/// Сохранение текущей композиции
		/// </summary>
		public void SaveCurrentGraph()
		{
			// No is the default button, so pressing Enter cancels.
			MessageBoxResult result = System.Windows.MessageBox.Show("You are about to overwrite your current composition. Are you sure?",
				"Warning",
				MessageBoxButton.YesNo,
				MessageBoxImage.Warning, MessageBoxResult.No);

			if (result == MessageBoxResult.No)
			{
				return;
			}
			Singleton<FileManager>.Instance.ExportGraph();
		}

		/// <summary>
		/// The canvas is cleared only when FileManager.NewGraph returns true, but the rest always
		/// runs: manual mode is set, any visible presentation is finished, clustering is reset, and
		/// each of the six cluster modes is turned off in turn.
		/// </summary>
		public void NewGraph()
		{
			if (Singleton<FileManager>.Instance.NewGraph())
				ClearGraph();
			Graphite.Mode = Modes.Manual;
			if (Presentation.Visibility == System.Windows.Visibility.Visible)
				Presentation.FinishPresentation();
			Singleton<ClusterManager>.Instance.Reset();
			SetClusterModeState(ClusterManager.ClusterModes.Date, false);
			SetClusterModeState(ClusterManager.ClusterModes.Name, false);
			SetClusterModeState(ClusterManager.ClusterModes.Rating, false);
			SetClusterModeState(ClusterManager.ClusterModes.Size, false);
			SetClusterModeState(ClusterManager.ClusterModes.Tags, false);
			SetClusterModeState(ClusterManager.ClusterModes.Type, false);
		}
		public void MergeGraph()
		{
			Singleton<FileManager>.Instance.MergeGraph();
		}


		private void Window1_OnLoaded(object sender, RoutedEventArgs e)
		{
			// A canvas that has loaded with this control is set up at once, since its Loaded event
			// has no handler when it is raised; otherwise it is set up when it loads.
			if (this.Graphite.IsLoaded)
				graphite_Loaded(this.Graphite, e);
			else
				this.Graphite.Loaded += graphite_Loaded;
		}
		
	}
}
