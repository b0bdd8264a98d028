/*
 * A WPF user control that turns toolbar and menu actions into calls on the ICamMappableProxy it
 * holds, and each CanExecute handler enables its command from that proxy's state. Setting
 * CameraProxy hands the same proxy to splineControl, raises change notification and forces WPF to
 * re-query every command. The three external-change methods forward to splineControl inside an
 * EventSynchronizer scope, so any such call that arrives while another is still running is
 * dropped. Without a proxy, every command is disabled and the create and add actions return early.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace JalraRia.SybeRel.CameraEditor {
	/// <summary>
	/// Interaction logic for CameraEditorControl.xaml
	/// </summary>
	public partial class CameraEditorControl : UserControl, INotifyPropertyChanged {
		/// <summary>
		/// Each command uses its field name as both text and name and is owned by this control
		/// type, so the handlers below pair with it by command identity.
		/// </summary>
		public static readonly RoutedUICommand RefreshRemotePropagation = new RoutedUICommand(
				"RefreshRemotePropagation", "RefreshRemotePropagation", typeof(CameraEditorControl));

		public static readonly RoutedUICommand RemoveControlPoint = new RoutedUICommand(
			"RemoveControlPoint", "RemoveControlPoint", typeof(CameraEditorControl));

		public static readonly RoutedUICommand ShowNewCameraList = new RoutedUICommand(
			"ShowNewCameraList", "ShowNewCameraList", typeof(CameraEditorControl));

		public static readonly RoutedUICommand CreateStaticCamera = new RoutedUICommand(
			"CreateStaticCamera", "CreateStaticCamera", typeof(CameraEditorControl));

		public static readonly RoutedUICommand CreateFullyGuidedCamera = new RoutedUICommand(
			"CreateFullyGuidedCamera", "CreateFullyGuidedCamera", typeof(CameraEditorControl));

		public static readonly RoutedUICommand CreateGuidedMovementLockedPoiCamera = new RoutedUICommand(
			"CreateGuidedMovementLockedPoiCamera", "CreateGuidedMovementLockedPoiCamera", typeof(CameraEditorControl));

		public static readonly RoutedUICommand DeleteCamera = new RoutedUICommand(
			"DeleteCamera", "DeleteCamera", typeof(CameraEditorControl));

		public static readonly RoutedUICommand ToggleAutoUpdateControlPoint = new RoutedUICommand(
			"ToggleAutoUpdateControlPoint", "ToggleAutoUpdateControlPoint", typeof(CameraEditorControl));

		public static readonly RoutedUICommand UpdateControlPoint = new RoutedUICommand(
			"UpdateControlPoint", "UpdateControlPoint", typeof(CameraEditorControl));

		public static readonly RoutedUICommand UpdateStaticCamera = new RoutedUICommand(
			"UpdateStaticCamera", "UpdateStaticCamera", typeof(CameraEditorControl));

		/// <summary>
		/// Stays null until a caller assigns CameraProxy, which is why nearly every handler and
		/// CanExecute check tests for null first.
		/// </summary>
		private ICamMappableProxy cameraProxy;
		/// <summary>
		/// Shared by the three external-change methods so that only one of them runs at a time.
		/// </summary>
		private EventSynchronizer Synchronizer = new EventSynchronizer();

		public CameraEditorControl() {
			InitializeComponent();
		}

		public ICamMappableProxy CameraProxy {
			get { return cameraProxy; }
			set {
				cameraProxy = value;
                // The spline control gets the same proxy, so both views act on the same camera.
                splineControl.CameraProxy = value;

				NotifyPropertyChanged("CameraProxy");
				// WPF re-runs CanExecute handlers only on some input events, so without this a
				// proxy set from code could leave buttons in their old enabled state.
				ForceCommandSystemRefresh();
			}
		}

		private void WindowLoaded(object sender, System.EventArgs e) {
			// Hide the overflow button on the tool bar
			FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
			if (overflowGrid != null) {
				overflowGrid.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Called whenever there the event ControlPointsChanged event has been 
		/// fired by some other part of the codebase (generally the UI editor).
		/// </summary>
		public void OnControlPointsChangedExternally() {
			// A call that arrives while another external-change method is still inside its using
			// block returns at once, which stops the change notifications below from cycling back
			// in here.
			if (Synchronizer.InUse) { return; }
			// The using block ends the scope on every exit path, including an exception thrown by
			// the spline control.
			using (Synchronizer.Use()) {
				splineControl.OnControlPointsChangedExternally();

				// The proxy reference itself is unchanged, but raising this lets bindings reread
				// values that now differ inside it.
				NotifyPropertyChanged("CameraProxy");
				NotifyPropertyChanged("HasControlPointSelected");
				ForceCommandSystemRefresh();
			}
		}

		/// <summary>
		/// Called when something decides to change the selected control point externally.
		/// </summary>
		public void OnControlPointSelectionChangedExternally() {
			if (Synchronizer.InUse) { return; }
			using (Synchronizer.Use()) {
				splineControl.OnPointSelectionChangedExternally();

				NotifyPropertyChanged("CameraProxy");
				NotifyPropertyChanged("HasControlPointSelected");
				ForceCommandSystemRefresh();
			}
		}

		/// <summary>
		/// Called when something decides to change scrub progress externally.
		/// </summary>
		public void OnScrubProgressChangedExternally() {
			if (Synchronizer.InUse) { return; }
			using (Synchronizer.Use()) {
				splineControl.OnScrubProgressChangedExternally();

				NotifyPropertyChanged("CameraProxy");
				NotifyPropertyChanged("HasControlPointSelected");
				ForceCommandSystemRefresh();
			}
		}

		/// <summary>
		/// A CurrentControlPoint of -1 means nothing is selected: a null proxy gives false, index 0
		/// gives true.
		/// </summary>
		private bool HasControlPointSelected {
			get {
				return (CameraProxy != null) && (CameraProxy.CurrentControlPoint != -1);
			}
		}

		/// <summary>
		/// Something has happened that should cause the commands to reevaluate their current state.
		/// </summary>
		private void ForceCommandSystemRefresh() {
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// No null check here; the command can only run when CanRemoveControlPointExecuteHandler
		/// saw a selected point, which also requires a proxy.
		/// </summary>
		private void RemoveControlPointCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			CameraProxy.RemoveCurrentControlPoint();
		}

		private void CanRemoveControlPointExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = HasControlPointSelected;
		}

		private void RefreshRemotePropagationCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy != null) {
				CameraProxy.RefreshRemotePropagation();
			}		
		}

		private void CanRefreshRemotePropagationExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
			// Refreshing needs a proxy that also reports itself valid, not merely a non-null one.
			e.CanExecute = (CameraProxy != null) && (CameraProxy.IsValid);
		}

		private void ShowNewCameraListCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy == null) { return; }
			// Anchors the popup menu to the create button before opening it, so it appears next to
			// that button.
			createNewCameraMenu.PlacementTarget = createCameraButton;
			createNewCameraMenu.IsOpen = true;
		}

		private void CanShowNewCameraListCommandHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = (CameraProxy != null);
		}

		private void CreateStaticCameraCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy == null) { return; }
			CameraProxy.CreateNewStaticCamera();
		}

		private void CanCreateStaticCameraCommandHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = (CameraProxy != null);
		}

		private void CreateFullyGuidedCameraCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy == null) { return; }
			CameraProxy.CreateNewFullyGuidedCamera();
		}

		private void CanCreateFullyGuidedCameraCommandHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = (CameraProxy != null);
		}

		private void CreateGuidedMovementLockedPoiCameraCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy == null) { return; }
			CameraProxy.CreateNewGuidedMovementLockedPoiCamera();
		}

		private void CanCreateGuidedMovementLockedPoiCameraCommandHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = (CameraProxy != null);
		}

		private void DeleteCameraCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy != null) {
				// Only an explicit Yes deletes; No or closing the dialog leaves the camera in
				// place.
				var result = MessageBox.Show("Are you sure you want to delete the selected camera and all of its splines?", "Delete camera?",
					MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes) {
					CameraProxy.DeleteCamera();
				}
			}
		}

		private void CanDeleteCameraExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
			// A null or empty Name disables deletion even when a proxy is present.
			e.CanExecute = (CameraProxy != null) && (!string.IsNullOrEmpty(CameraProxy.Name));
		}

		private void ToggleAutoUpdateControlPointCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy != null) {
				// Flips the flag each time it runs; the command is enabled only while a control
				// point is selected.
				CameraProxy.IsAutoUpdatingControlPoint = !CameraProxy.IsAutoUpdatingControlPoint;
			}
		}

		private void CanAutoUpdateExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = HasControlPointSelected;
		}

		private void UpdateControlPointCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy != null) {
				CameraProxy.UpdateControlPoint();
			}			
		}

		private void CanUpdateControlPointExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = HasControlPointSelected;
		}

		private void UpdateStaticCameraCommandHandler(object sender, ExecutedRoutedEventArgs e) {
			if (CameraProxy != null) {
				CameraProxy.UpdateStaticCamera();
			}
		}

		private void CanUpdateStaticCameraExecuteHandler(object sender, CanExecuteRoutedEventArgs e) {
			// Enabled only for static cameras, so other camera kinds never reach
			// UpdateStaticCamera.
			e.CanExecute = (CameraProxy != null) && (CameraProxy.IsStaticCamera);
		}

		/// <summary>
		/// A plain click handler rather than a routed command, so it has no CanExecute gate and
		/// checks for a proxy itself.
		/// </summary>
		private void AddButton_Click(object sender, RoutedEventArgs e) {
			if (CameraProxy == null) { return; }
			CameraProxy.AddControlPoint();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged with this control as sender; when nothing has subscribed, the
		/// event is null and the call does nothing.
		/// </summary>
		private void NotifyPropertyChanged(string name) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
