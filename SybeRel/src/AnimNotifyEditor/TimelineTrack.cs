/*
 * Extends the WPF Track so that, besides its own visual children, it shows the events owned by its
 * parent Timeline, plus an optional slider event and an optional drag-and-drop event. All event
 * lists come from ParentTimeline, so a track without a parent shows no events. The Timeline
 * attaches and detaches events through the internal AddVisualChildInternal and
 * RemoveVisualChildInternal calls. VisualChildrenCount and GetVisualChild list children in the
 * order base children, slider, events, drag-and-drop. ArrangeOverride then places each event
 * horizontally by its RelativeValue across the track width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class TimelineTrack : Track
    {
        public TimelineTrack()
        {
        }

        public Timeline ParentTimeline
        {
            get { return parentTimeline; }
            internal set { parentTimeline = value; }
        }
        private Timeline parentTimeline;

        internal void AddVisualChildInternal(TimelineEvent timelineEvent)
        {
            AddVisualChild(timelineEvent);
        }
        internal void RemoveVisualChildInternal(TimelineEvent timelineEvent)
        {
            RemoveVisualChild(timelineEvent);
        }

        public ReadOnlyCollection<TimelineEvent> TimelineEvents
        {
            get
            {
                if (ParentTimeline != null)
                {
                    return ParentTimeline.TimelineEvents;
                }
                else
                {
                    // With no parent, an empty list is returned, so callers can enumerate and
                    // count without null checks.
                    return new List<TimelineEvent>().AsReadOnly();
                }
            }
        }

        public DnDTimelineEvent DnDTimelineEvent
        {
            get
            {
                if (ParentTimeline != null)
                {
                    return ParentTimeline.DnDTimelineEvent;
                }
                else
                {
                    return null;
                }
            }
        }

        public SliderTimelineEvent SliderTimelineEvent
        {
            get
            {
                if (ParentTimeline != null)
                {
                    return ParentTimeline.SliderTimelineEvent;
                }
                else
                {
                    return null;
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                int dnd = DnDTimelineEvent == null ? 0 : 1;
                int slider = SliderTimelineEvent == null ? 0 : 1;
                // This count must agree with the indexing in GetVisualChild; for example, 3 base
                // children, 4 events, a slider and a drag-and-drop event give 9.
                return base.VisualChildrenCount + TimelineEvents.Count + dnd + slider;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Example with 3 base children, a slider and 4 events: index 3 gives -1 after the
            // slider decrement, which is the slider; index 4 gives the first event; index 8 gives
            // 4, which is past the events and so the drag-and-drop event.
            int extraChildIndex = index - base.VisualChildrenCount;
            if (extraChildIndex < 0)
                return base.GetVisualChild(index);

            if (SliderTimelineEvent != null)
				--extraChildIndex;

            if (extraChildIndex < 0)
                return SliderTimelineEvent;

            // Any index after the events is taken to be the drag-and-drop event, which comes last.
            if (extraChildIndex >= TimelineEvents.Count)
                return DnDTimelineEvent;

            return TimelineEvents.ElementAt(extraChildIndex);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Every event is arranged at the full size that the base Track returns, so only its
            // horizontal offset differs.
            Size availableSize = base.ArrangeOverride(arrangeSize);
            foreach (TimelineEvent timelineEvent in TimelineEvents)
            {
                Point position = GetEventPosition(availableSize, timelineEvent);
                timelineEvent.Arrange(new Rect(position, availableSize));
            }

            if (SliderTimelineEvent != null)
            {
                Point position = GetEventPosition(availableSize, SliderTimelineEvent);
                SliderTimelineEvent.Arrange(new Rect(position, availableSize));
            }

            if (DnDTimelineEvent != null)
            {
                Point position = GetEventPosition(availableSize, DnDTimelineEvent);
                DnDTimelineEvent.Arrange(new Rect(position, availableSize));
            }

            return availableSize;
        }

        private static Point GetEventPosition(Size trackSize, TimelineEvent timelineEvent)
        {
            // The rect is as wide as the track, so subtracting half the width puts the event's
            // centre at RelativeValue of the width; for example, width 200 and RelativeValue 0.25
            // give x = -100 + 50 = -50, centring the event at 50.
            double x = -trackSize.Width / 2 + trackSize.Width * timelineEvent.RelativeValue;
            return new Point(x, 0);
        }

        internal void BringToFront(TimelineEvent newFront)
        {
            RemoveVisualChild(newFront);
            AddVisualChild(newFront);
        }
    }
}
