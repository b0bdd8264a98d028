/*
 * Drives the camera editor's toolbar actions through an NTCamMappableProxy built on the editor
 * mode tools' camera mode, and checks their effects in the record that Engine keeps for the mode
 * it entered. The proxy is the side the tests act on, and Mode is a fresh read of the engine's
 * record after each call. MoveViewport stands in for the user moving the view before pressing a
 * button.
 */
using System.Linq;
using JalraRia.QuariTo.CameraEditor;
using JalraRia.SybeRel.CameraEditor;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The camera editor's toolbar actions through the proxy that NTCameraEditor builds for its
    /// control, on a camera mode just entered. (The control and its window are WPF.)
    /// </summary>
    public unsafe class CameraEditorJobTests
    {
        /// <summary>
        /// Field initializers run in textual order, so the camera mode is entered before the proxy
        /// below reads it through StaticValues. xUnit builds a new instance for each test, so each
        /// test enters its own mode.
        /// </summary>
        readonly FNTEdModeCamera* m_mode = Engine.EnterCameraMode();
        readonly ICamMappableProxy m_proxy = new NTCamMappableProxy(StaticValues.GetCameraMode(StaticValues.GEditorModeTools()));

        /// <summary>
        /// Read again on each access, so assertions see the state left by the proxy's latest call.
        /// </summary>
        CameraModeRecord Mode
        {
            get { return Engine.GetCameraMode(m_mode); }
        }

        /// <summary>
        /// Only X varies between calls; yaw stays at 90, so a point's X shows which viewport
        /// position it recorded.
        /// </summary>
        void MoveViewport(float x)
        {
            Engine.MoveViewport(m_mode, new CameraView { X = x, Yaw = 90 });
        }

        [Fact]
        public void NewCameraMenuMakesEachKindAndDeleteAndStaticUpdateActOnTheSelectedOne()
        {
            // A mode just entered has no selected camera, so the proxy reports it as invalid with
            // an empty name.
            Assert.False(m_proxy.IsValid);
            Assert.Equal("", m_proxy.Name);

            m_proxy.CreateNewFullyGuidedCamera();
            Assert.True(m_proxy.IsSplineBasedCamera);
            m_proxy.CreateNewGuidedMovementLockedPoiCamera();
            Assert.True(m_proxy.IsSplineBasedCamera && !m_proxy.IsStaticCamera);
            m_proxy.CreateNewStaticCamera();
            Assert.True(m_proxy.IsValid && m_proxy.IsStaticCamera && !m_proxy.IsSplineBasedCamera);
            // The number in the name counts across kinds: the third camera made, of any kind, gets
            // _2, as the names left after the delete also show.
            Assert.Equal("StaticCamera_2", m_proxy.Name);
            Assert.Equal(new[] { CameraKind.FullyGuided, CameraKind.GuidedMovementLockedPoi, CameraKind.Static }, Mode.Cameras.Select(x => x.Kind).ToArray());

            // UpdateStaticCamera copies the current viewport into the selected static camera's
            // view: X 7 here.
            MoveViewport(7);
            m_proxy.UpdateStaticCamera();
            Assert.Equal(7, Mode.Selected.StaticView.X);
            // A static camera takes no control points, so the count stays 0.
            m_proxy.AddControlPoint();
            Assert.Equal(0, m_proxy.NumControlPoints);

            // Deleting clears the selection and keeps the other cameras in their order.
            m_proxy.DeleteCamera();
            Assert.False(m_proxy.IsValid);
            Assert.Equal("", m_proxy.Name);
            Assert.Equal(new[] { "FullyGuidedCamera_0", "GuidedMovementLockedPoiCamera_1" }, Mode.Cameras.Select(x => x.Name));
        }

        [Fact]
        public void PointButtonsAutoUpdateSplineAndRefreshEditTheSelectedSplineCamera()
        {
            // Each AddControlPoint records the viewport and makes the new point current, so after
            // two points the current index is 1.
            m_proxy.CreateNewFullyGuidedCamera();
            MoveViewport(1);
            m_proxy.AddControlPoint();
            MoveViewport(2);
            m_proxy.AddControlPoint();
            Assert.Equal(2, m_proxy.NumControlPoints);
            Assert.Equal(1, m_proxy.CurrentControlPoint);

            // UpdateControlPoint rewrites only the current point: point 0 goes from 1 to 3, and
            // point 1 keeps 2.
            m_proxy.CurrentControlPoint = 0;
            MoveViewport(3);
            m_proxy.UpdateControlPoint();
            Assert.Equal(new[] { 3f, 2f }, Mode.Selected.ControlPoints.Select(x => x.X));

            // With auto-update on, moving the viewport rewrites the current point with no button
            // press.
            m_proxy.IsAutoUpdatingControlPoint = !m_proxy.IsAutoUpdatingControlPoint;
            Assert.True(m_proxy.IsAutoUpdatingControlPoint);
            MoveViewport(4);
            Assert.Equal(4, Mode.Selected.ControlPoints[0].X);

            // Removing the current point leaves no point current (-1) and keeps the other point.
            m_proxy.RemoveCurrentControlPoint();
            Assert.Equal(-1, m_proxy.CurrentControlPoint);
            Assert.Equal(new[] { 2f }, Mode.Selected.ControlPoints.Select(x => x.X));

            m_proxy.ScrubProgress = 0.25;
            Assert.Equal(0.25, m_proxy.ScrubProgress);
            // Each refresh adds one to the selected camera's propagation count.
            m_proxy.RefreshRemotePropagation();
            Assert.Equal(1, Mode.Selected.RemotePropagations);
        }
    }
}
