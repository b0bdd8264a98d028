/*
 * Drives native-side editor windows through Module1's exports. Each window struct holds a handle
 * to a managed window that records every call in Received, so the tests compare exact call
 * sequences. Landscape notices are dropped while no window is attached, while the foliage window's
 * settings save throws without one. The welcome and new-map screens are module-level singletons
 * whose host frames show a panel, follow modal callbacks and are freed on destroy.
 */
using System;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>The host's own windows, driven through Module1's exports as the host calls them.</summary>
    public unsafe class HostWindowsTests
    {
        [Fact]
        public void LandscapeNotificationsReachTheAttachedWindowOnly()
        {
            var e = (FLandscapeEditWindow*)Module1.@new((uint)sizeof(FLandscapeEditWindow));
            // The window-control root must be constructed before the handle helpers cast and use
            // it.
            Engine.ConstructRoot(&e->WindowControl._handle);
            FString tool = default(FString);
            FString.Assign(&tool, "Sculpt");
            // No window is attached yet, so this notice reaches nothing and must not appear in
            // Received.
            Module1.LandscapeEditWindow_NotifyCurrentToolChanged(e, &tool);

            var window = new MLandscapeEditWindow();
            Module1.LandscapeEditWindowHandle_Assign((msclr.LandscapeEditWindowHandle*)&e->WindowControl, window);
            Module1.LandscapeEditWindow_NotifyCurrentToolChanged(e, &tool);
            // Any non-zero value is passed on as True, and zero as False.
            Module1.LandscapeEditWindow_NotifyMaskEnableChanged(e, 0xFFFFFFFFu);
            Module1.LandscapeEditWindow_NotifyMaskEnableChanged(e, 0u);
            Module1.LandscapeEditWindow_NotifyBrushSizeChanged(e, 64f);
            Module1.LandscapeEditWindow_NotifyBrushComponentSizeChanged(e, 2);
            // Resetting to null disposes the window, so the notice sent afterwards with 3 is not
            // recorded.
            Module1.LandscapeEditWindowHandle_Reset((msclr.LandscapeEditWindowHandle*)&e->WindowControl, null);
            Module1.LandscapeEditWindow_NotifyBrushComponentSizeChanged(e, 3);

            Assert.Equal(new[]
            {
                "NotifyCurrentToolChanged Sculpt", "NotifyMaskEnableChanged True", "NotifyMaskEnableChanged False",
                "NotifyBrushSizeChanged 64", "NotifyBrushComponentSizeChanged 2", "Dispose",
            }, window.Received);
            // The root is destructed before the struct's memory is freed.
            Module1.LandscapeEditWindowRoot_Destruct(&e->WindowControl);
            Module1.delete(e);
        }

        [Fact]
        public void FoliageWindowGetsItsEventsInOrderAndNeedsAWindow()
        {
            var e = (FFoliageEditWindow*)Module1.@new((uint)sizeof(FFoliageEditWindow));
            Engine.ConstructRoot(&e->WindowControl._handle);
            // With no window attached, saving settings is not skipped; it throws
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Module1.FoliageEditWindow_SaveWindowSettings(e));

            var window = new MFoliageEditWindow();
            Module1.FoliageEditWindowHandle_Reset((msclr.FoliageEditWindowHandle*)&e->WindowControl, window);
            Module1.FoliageEditWindow_Send(e, ECallbackEventType.CALLBACK_NewCurrentLevel);
            // MapChange and RefreshEditor both end in RefreshMeshList, as the expected list shows.
            Module1.FoliageEditWindow_Send(e, ECallbackEventType.CALLBACK_MapChange);
            Module1.FoliageEditWindow_Send(e, ECallbackEventType.CALLBACK_RefreshEditor);
            // The mesh notice reaches the window as a change of its FoliageMeshesValue.
            Module1.FoliageEditWindow_NotifyFoliageMeshesChanged(e);
            Module1.FoliageEditWindow_SaveWindowSettings(e);

            Assert.Equal(new[]
            {
                "NotifyNewCurrentLevel", "RefreshMeshList", "RefreshMeshList", "FoliageMeshesValue changed", "SaveWindowSettings",
            }, window.Received);
            Module1.FoliageEditWindowRoot_Destruct(&e->WindowControl);
            Module1.delete(e);
        }

        [Fact]
        public void WelcomeScreenIsMadeOnceShowsItsPanelAndLocksDuringModals()
        {
            Module1.ShowWelcomeScreen();
            FWelcomeScreen* screen = Module1.WelcomeScreen;
            // A second show reuses the existing screen, so the pointer stays the same.
            Module1.ShowWelcomeScreen();
            Assert.True(Module1.WelcomeScreen == screen);

            MHostFrame frame = Module1.HostFrameRoot_Get(&screen->HostFrame);
            WindowRecord window = Engine.GetWindow(frame.GetWindowHandle());
            Assert.True(window.Shown);
            Assert.NotNull(frame.Content);
            // The frame's content is the very object held by the welcome panel's root.
            Assert.Same(Module1.WelcomeScreenPanelRoot_Get(&screen->WelcomeScreenPanel), frame.Content);

            Module1.WelcomeScreen_Send(screen, ECallbackEventType.CALLBACK_EditorPreModal);
            Assert.False(window.Enabled);
            // MapChange arriving between the modal callbacks leaves the window disabled; only
            // EditorPostModal re-enables it.
            Module1.WelcomeScreen_Send(screen, ECallbackEventType.CALLBACK_MapChange);
            Assert.False(window.Enabled);
            Module1.WelcomeScreen_Send(screen, ECallbackEventType.CALLBACK_EditorPostModal);
            Assert.True(window.Enabled);
        }

        [Fact]
        public void DestroyingTheNewMapScreenFreesItOnce()
        {
            FNewMapScreen* screen = Engine.ShowNewMapScreen();
            MHostFrame frame = Module1.HostFrameRoot_Get(&screen->HostFrame);
            Assert.IsType<MNewMapPanel>(frame.Content);

            // Destroying clears the static pointer, frees the screen and hides its window.
            Module1.DestroyNewMapScreen();
            Assert.True(Module1.NewMapScreen == null);
            Assert.False(Engine.IsAllocated(screen));
            Assert.False(Engine.GetWindow(frame.GetWindowHandle()).Shown);
            // A second destroy, with nothing left to destroy, must return without failing.
            Module1.DestroyNewMapScreen();
        }
    }
}
