/*
 * Shows one animation notify as a draggable event on a notify timeline and keeps the two in step.
 * A change to the notify's Time property moves the thumb, and moving the thumb writes the notify's
 * Time back. Each direction skips the write when the values already agree within Epsilon, so the
 * pair does not echo back and forth. Brushes come from the display colour for the notify's type,
 * and selection is linked with the owning layer.
 */
using System;
using System.Windows.Media;
using System.Windows;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    #region NotifyTimelineEvent

    public class NotifyTimelineEvent : TimelineEvent
    {
        /// <summary>
        /// Tolerance for comparing the thumb's Value with the notify's float Time; for Time 1.5, a
        /// Value of 1.5000004 counts as equal and nothing is written.
        /// </summary>
        private const float Epsilon = 0.000001f;

        public static readonly DependencyProperty BackgroundHueTopProperty;
        public static readonly DependencyProperty BackgroundHueBottomProperty;
        public static readonly DependencyProperty GlowForegroundProperty;
        public static readonly DependencyProperty GlowDropShadowProperty;

        /// <summary>
        /// Layer this event belongs to; its SelectionChanged is watched from construction until
        /// Dispose.
        /// </summary>
        private AnimLayer Layer;

        private NotifyTimeline ParentNotifyTimeline
        {
            get
            {
                return ParentTimeline as NotifyTimeline;
            }
        }

        /// <summary>
        /// Swapping the notify moves the Time-changed subscription from the old object to the new
        /// one. A non-null notify also recolours the event and moves the thumb to its Time at once.
        /// </summary>
        public IAnimNotify AnimNotify
        {
            get
            {
                return animNotify;
            }
            private set
            {
                if (animNotify != null)
                {
                    animNotify.ObjectProperties["Time"].StringValueChanged -= AnimNotify_StringValueChanged;
                }
                animNotify = value;
                if (animNotify != null)
                {
                    animNotify.ObjectProperties["Time"].StringValueChanged += AnimNotify_StringValueChanged;
                    UpdateColors();
                    SynchronizeThumbFromNotify();
                }
            }
        }
        private IAnimNotify animNotify;

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                if (base.IsSelected == value)
                {
                    return;
                }

                base.IsSelected = value;

				// Selection only propagates upward: selecting the event selects the layer, while
				// deselecting it leaves the layer alone.
				if (base.IsSelected)
				{
					Layer.IsSelected = true;
				}
            }
        }

        static NotifyTimelineEvent()
        {
            BackgroundHueTopProperty = DependencyProperty.Register("BackgroundHueTop", typeof(SolidColorBrush), typeof(NotifyTimelineEvent));
            BackgroundHueBottomProperty = DependencyProperty.Register("BackgroundHueBottom", typeof(SolidColorBrush), typeof(NotifyTimelineEvent));
            GlowForegroundProperty = DependencyProperty.Register("GlowForeground", typeof(SolidColorBrush), typeof(NotifyTimelineEvent));
            GlowDropShadowProperty = DependencyProperty.Register("GlowDropShadow", typeof(SolidColorBrush), typeof(NotifyTimelineEvent));
        }

        public NotifyTimelineEvent(IAnimNotify animNotify, AnimLayer layer)
        {
            // Assigned before ValueChanged is hooked, so the initial thumb placement from the
            // notify's Time is not written back to the notify.
            AnimNotify = animNotify;

            this.ValueChanged += new RoutedEventHandler(NotifyTimelineEvent_ValueChanged);

            Layer = layer;
            Layer.SelectionChanged += new Action(Layer_SelectionChanged);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing the notify detaches the Time-changed handler through the property setter.
            AnimNotify = null;

            Layer.SelectionChanged -= new Action(Layer_SelectionChanged);
        }

        private void AnimNotify_StringValueChanged(BaseObjectProperty property, string oldValue, string newValue)
        {
            SynchronizeThumbFromNotify();
        }

        private void Layer_SelectionChanged()
        {
            // Only the layer's deselection is mirrored; the layer becoming selected does not
            // select this event.
            if (!Layer.IsSelected)
            {
                IsSelected = false;
            }
        }

        /// <summary>
        /// Moves the thumb only when it differs from Time by more than Epsilon; the resulting
        /// ValueChanged reaches SynchronizeNotifyFromThumb, which then finds them equal and stops.
        /// </summary>
        private void SynchronizeThumbFromNotify()
        {
            if (Value < AnimNotify.Time - Epsilon || Value > AnimNotify.Time + Epsilon)
            {
                Value = animNotify.Time;
            }
        }

        private void NotifyTimelineEvent_ValueChanged(object sender, RoutedEventArgs e)
        {
            SynchronizeNotifyFromThumb();
        }

        private void SynchronizeNotifyFromThumb()
        {
            // Writes the thumb position, narrowed to float, only on a real difference. If the Time
            // change comes back through the property's event, SynchronizeThumbFromNotify sees
            // nothing beyond Epsilon.
            if (Value < AnimNotify.Time - Epsilon || Value > AnimNotify.Time + Epsilon)
            {
                AnimNotify.Time = (float)Value;
            }
        }
        
        private void UpdateColors()
        {
            if (AnimNotify == null)
            {
                return;
            }

            // The colour for the notify's actual type name has its alpha replaced with 125, giving
            // a partly transparent base.
            var nodeColor = AnimNotifyDisplayOptions.GetByType(AnimNotify.ActualTypeName).Color;
            nodeColor = Color.FromArgb(125, nodeColor.R, nodeColor.G, nodeColor.B);
            // Top and bottom keep the base alpha (the added alpha term is 0) and are a lighter and
            // a darker shade of it.
            var topColor = nodeColor + Color.FromArgb(0, 20, 20, 20);
            var bottomColor = nodeColor - Color.FromArgb(0, 20, 20, 20);

            // Glow colours add a 255 alpha term and larger offsets than the background, so they
            // come out brighter and less transparent than the base.
            var glowForeground = nodeColor + Color.FromArgb(255, 70, 70, 70);
            var glowBackground = nodeColor + Color.FromArgb(255, 40, 40, 40);

            BackgroundHueTop = new SolidColorBrush(topColor);
            BackgroundHueBottom = new SolidColorBrush(bottomColor);
            GlowForeground = new SolidColorBrush(glowForeground);
            GlowDropShadow = new SolidColorBrush(glowBackground);
        }

        public SolidColorBrush BackgroundHueTop
        {
            get
            {
                return (SolidColorBrush)GetValue(BackgroundHueTopProperty);
            }
            set
            {
                SetValue(BackgroundHueTopProperty, value);
            }
        }

        public SolidColorBrush BackgroundHueBottom
        {
            get
            {
                return (SolidColorBrush)GetValue(BackgroundHueBottomProperty);
            }
            set
            {
                SetValue(BackgroundHueBottomProperty, value);
            }
        }

        public SolidColorBrush GlowForeground
        {
            get
            {
                return (SolidColorBrush)GetValue(GlowForegroundProperty);
            }
            set
            {
                SetValue(GlowForegroundProperty, value);
            }
        }

        public SolidColorBrush GlowDropShadow
        {
            get
            {
                return (SolidColorBrush)GetValue(GlowDropShadowProperty);
            }
            set
            {
                SetValue(GlowDropShadowProperty, value);
            }
        }
    }

    #endregion
}
