/*
 * Provides a timeline slider event with two brush properties, and a subclass that ties the slider
 * to an animation previewer's playhead. The subclass moves the thumb whenever the previewer's
 * current time changes or the previewer refreshes. While the previewer is stopped, a thumb drag
 * sets both its start and current time. Both directions share one EventSynchronizer, so a sync
 * that starts while the other holds it returns at once, which keeps a thumb update from bouncing
 * back into the previewer and the reverse.
 */
using System.Windows.Media;
using System.Windows;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    #region SliderTimelineEvent

    public class SliderTimelineEvent : TimelineEvent
    {
        public static readonly DependencyProperty SliderBackgroundProperty;
        public static readonly DependencyProperty SliderDropShadowProperty;

        static SliderTimelineEvent()
        {
            SliderBackgroundProperty = DependencyProperty.Register("SliderBackground", typeof(SolidColorBrush), typeof(SliderTimelineEvent));
            SliderDropShadowProperty = DependencyProperty.Register("SliderDropShadow", typeof(SolidColorBrush), typeof(SliderTimelineEvent));
        }

        /// <summary>
        /// New sliders start neither selected nor highlighted.
        /// </summary>
        public SliderTimelineEvent()
        {
            IsSelected = false;
            IsHighlighted = false;
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
            }
        }

        public SolidColorBrush SliderBackground
        {
            get
            {
                return (SolidColorBrush)GetValue(SliderBackgroundProperty);
            }
            set
            {
                SetValue(SliderBackgroundProperty, value);
            }
        }

        public SolidColorBrush SliderDropShadow
        {
            get
            {
                return (SolidColorBrush)GetValue(SliderDropShadowProperty);
            }
            set
            {
                SetValue(SliderDropShadowProperty, value);
            }
        }
    }

    #endregion

    #region NotifySliderTimelineEvent

    public class NotifySliderTimelineEvent : SliderTimelineEvent, System.IDisposable
    {
        private BaseAnimPreviewer animPreviewer;
        /// <summary>
        /// Re-entrancy guard shared by both sync methods: while one runs inside its Use scope, a
        /// nested sync call sees InUse and returns.
        /// </summary>
        private EventSynchronizer Synchronizer = new EventSynchronizer();

        /// <summary>
        /// The previewer must not be null, since CurrentTimeChanged is subscribed on it directly.
        /// The thumb is placed from its current time before ValueChanged is hooked, so that first
        /// placement is not written back.
        /// </summary>
        public NotifySliderTimelineEvent(BaseAnimPreviewer previewer)
        {
            AnimPreviewer = previewer;
            AnimPreviewer.CurrentTimeChanged += new BaseAnimPreviewer.CurrentTimeChangedHandler(AnimPreviewer_CurrentTimeChanged);
            this.ValueChanged += new RoutedEventHandler(This_ValueChanged);
        }

        public override void Dispose()
        {
            // Unsubscribed before AnimPreviewer is cleared, because afterwards the property is
            // null. Clearing it detaches Refreshed too.
            AnimPreviewer.CurrentTimeChanged -= new BaseAnimPreviewer.CurrentTimeChangedHandler(AnimPreviewer_CurrentTimeChanged);
            AnimPreviewer = null;
            base.Dispose();
        }

        private void AnimPreviewer_CurrentTimeChanged(float currentTime)
        {
            SynchronizeThumbFromPreviewer();
        }

        private void NotifySliderTimelineEvent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SynchronizeThumbFromPreviewer();
        }

        public BaseAnimPreviewer AnimPreviewer
        {
            get
            {
                return animPreviewer;
            }
            private set
            {
                if (animPreviewer != null)
                {
                    animPreviewer.Refreshed -= TimeRefreshedHandler;
                }
                animPreviewer = value;
                if (animPreviewer != null)
                {
                    animPreviewer.Refreshed += TimeRefreshedHandler;
                }
                // Runs after every swap; with a null previewer the sync returns and the thumb
                // stays where it is.
                SynchronizeThumbFromPreviewer();
            }
        }

        // React to the preview being refreshed. The current time might not change, but this is a special case we need to catch.
        private void TimeRefreshedHandler()
        {
            SynchronizeThumbFromPreviewer();
        }

        private void This_ValueChanged(object sender, RoutedEventArgs e)
        {
            SynchronizePreviewerFromThumb();
        }

        private void SynchronizeThumbFromPreviewer()
        {
            if (Synchronizer.InUse)
            {
                return;
            }

            using (Synchronizer.Use())
            {
                if (AnimPreviewer == null)
                {
                    return;
                }
                // Exact comparison; after a move the parent track is asked to re-arrange so the
                // thumb is drawn at its new position.
                if (Value != AnimPreviewer.CurrentTime)
				{
					Value = AnimPreviewer.CurrentTime;
                    if (ParentTrack != null)
                    {
                        ParentTrack.InvalidateArrange();
                    }
                }
            }
        }

        private void SynchronizePreviewerFromThumb()
        {
            if (Synchronizer.InUse)
            {
                return;
            }

            using (Synchronizer.Use())
            {
                // Drags only reach a stopped previewer, so during playback the thumb just follows
                // the previewer. StartTime and CurrentTime both take the thumb value narrowed to
                // float.
                if (AnimPreviewer != null && AnimPreviewer.IsStopped == true)
                {
                    AnimPreviewer.StartTime = (float)Value;
                    AnimPreviewer.CurrentTime = (float)Value;
                }
            }
        }
    }

    #endregion
}
