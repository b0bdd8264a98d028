using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalraRia.SybeRel.CameraEditor {
	/// <summary>
	/// Shows the selected camera's control points evenly spaced on a NormalizedSpline, with the
	/// scrub slider at ScrubProgress. Clicking a point selects it on the camera; clicking or dragging
	/// on the track scrubs.
	/// </summary>
	public partial class SplineControl : UserControl {
		private ICamMappableProxy cameraProxy;
		// Guards against a change that this control writes to the camera coming back to it as an
		// external notification.
		private EventSynchronizer Synchronizer = new EventSynchronizer();

		public SplineControl() {
			InitializeComponent();
			spline.SliderPoint = new SliderPoint();
			spline.SelectionChanged += Spline_SelectionChanged;
			// Added after the spline's own handler, which gives the slider the mouse capture first.
			spline.MouseLeftButtonDown += Spline_MouseInput;
			spline.MouseMove += Spline_MouseInput;
		}

		public ICamMappableProxy CameraProxy {
			set {
				cameraProxy = value;
				OnControlPointsChangedExternally();
			}
		}

		public void OnControlPointsChangedExternally() {
			if (Synchronizer.InUse) { return; }
			using (Synchronizer.Use()) {
				spline.ClearSplinePoints();
				int count = (cameraProxy != null) ? cameraProxy.NumControlPoints : 0;
				for (int i = 0; i < count; i++) {
					// With 3 points they sit at 0, 0.5 and 1.
					spline.AddSplinePoint(new NormalizedSplinePoint { Value = (count > 1) ? (double)i / (count - 1) : 0 });
				}
			}
			OnPointSelectionChangedExternally();
			OnScrubProgressChangedExternally();
		}

		public void OnPointSelectionChangedExternally() {
			if (Synchronizer.InUse) { return; }
			using (Synchronizer.Use()) {
				int current = (cameraProxy != null) ? cameraProxy.CurrentControlPoint : -1;
				for (int i = 0; i < spline.SplinePoints.Count; i++) {
					spline.SplinePoints[i].IsSelected = (i == current);
				}
			}
		}

		public void OnScrubProgressChangedExternally() {
			if (Synchronizer.InUse) { return; }
			using (Synchronizer.Use()) {
				spline.SliderPoint.Value = (cameraProxy != null) ? cameraProxy.ScrubProgress : 0;
			}
		}

		private void Spline_SelectionChanged(NormalizedSplinePoint point) {
			// Selecting one point first clears the others; only the newly selected one is sent.
			if (Synchronizer.InUse || cameraProxy == null || !point.IsSelected) { return; }
			using (Synchronizer.Use()) {
				cameraProxy.CurrentControlPoint = spline.SplinePoints.IndexOf(point);
			}
		}

		private void Spline_MouseInput(object sender, MouseEventArgs e) {
			// The slider holds the capture while the button is down on the track or on the slider.
			if (Synchronizer.InUse || cameraProxy == null || spline.Track == null || !spline.SliderPoint.IsMouseCaptured) { return; }
			double progress = Math.Max(0, Math.Min(1, e.GetPosition(spline.Track).X / spline.Track.ActualWidth));
			spline.SliderPoint.Value = progress;
			using (Synchronizer.Use()) {
				cameraProxy.ScrubProgress = progress;
			}
		}
	}
}
