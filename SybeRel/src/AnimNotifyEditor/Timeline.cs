/*
 * Implements a horizontal range control. Its templated track holds event markers, a separate
 * slider marker and a temporary drop placeholder, and the control keeps tick spacing in step with
 * its width and range. Events added through AddTimelineEvent have their mouse, selection,
 * highlight and value notifications routed here: clicks drive selection, and value changes
 * re-arrange the track. Each event's IsSelected flag is the source of selection state, and the
 * change handlers mirror it into a selected list, resort the event list and raise
 * EventSelectionChanged or EventHighlightChanged. HandleDragDelta shifts every selected Value by
 * the same amount, raises TimelineEventsDragging and shows a time tooltip. An external drag over
 * the control creates a placeholder that follows the pointer, and on drop the placeholder and the
 * dragged data go to the OnEventDrop handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Deriving from RangeBase supplies Minimum, Maximum and their change overrides, and
    /// IDisposable lets an owner unhook the handlers this control installs.
    /// </summary>
    public class Timeline : RangeBase, IDisposable
    {
        #region Constructor/Finalizer

        /// <summary>
        /// Registers the dependency properties once per type. Only DropTargetContextMenu gets
        /// explicit metadata, so the others fall back to their type defaults: TickFrequency reads 0
        /// until UpdateTickFrequency first runs, and the brushes read null until set from a style
        /// or markup.
        /// </summary>
        static Timeline()
        {
            DropTargetContextMenuProperty = DependencyProperty.Register("DropTargetContextMenu", typeof(ContextMenu), typeof(Timeline), new PropertyMetadata(null));
            TickFrequencyProperty = DependencyProperty.Register("TickFrequency", typeof(double), typeof(Timeline));
            TrackBorderGradientTopProperty = DependencyProperty.Register("TrackBorderGradientTop", typeof(SolidColorBrush), typeof(Timeline));
            TrackBorderGradientBottomProperty = DependencyProperty.Register("TrackBorderGradientBottom", typeof(SolidColorBrush), typeof(Timeline));
            TrackBorderBackgroundProperty = DependencyProperty.Register("TrackBorderBackground", typeof(SolidColorBrush), typeof(Timeline));
        }

        /// <summary>
        /// AddTimelineEvent, RemoveTimelineEvent and the selection handlers rely on both lists
        /// starting empty and non-null. AllowDrop starts false and is turned on only by subscribing
        /// to OnEventDrop. Dispose detaches the same instance-method handlers attached here.
        /// </summary>
        public Timeline()
        {
            this.InternalTimelineEvents = new List<TimelineEvent>();
            this.InternalSelectedTimelineEvents = new List<TimelineEvent>();
            this.SizeChanged += new SizeChangedEventHandler(Timeline_SizeChanged);

            this.InitializeSlideTooltip();

            this.AllowDrop = false;
            this.DragEnter += new DragEventHandler(Timeline_DragEnter);
            this.DragOver += new DragEventHandler(Timeline_DragOver);
            this.DragLeave += new DragEventHandler(Timeline_DragLeave);
            this.Drop += new DragEventHandler(Timeline_Drop);

            this.MouseLeftButtonDown += new MouseButtonEventHandler(Timeline_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(Timeline_MouseLeftButtonUp);
            this.MouseMove += new MouseEventHandler(Timeline_MouseMove);
        }

        /// <summary>
        /// Undoes the wiring made in the constructor and by the track setter. Setting Track to null
        /// runs its setter, which takes the event visuals, the slider and the placeholder off the
        /// current track. Removing a handler with a freshly created delegate works because
        /// delegates compare equal when they target the same method on the same object.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.dndTimelineEvent != null)
            {
                this.dndTimelineEvent.ValueChanged -= new RoutedEventHandler(this.DndTimelineEvent_ValueChanged);
            }
            this.Track = null;
            this.SizeChanged -= new SizeChangedEventHandler(Timeline_SizeChanged);
            this.DragEnter -= new DragEventHandler(Timeline_DragEnter);
            this.DragOver -= new DragEventHandler(Timeline_DragOver);
            this.DragLeave -= new DragEventHandler(Timeline_DragLeave);
            this.Drop -= new DragEventHandler(Timeline_Drop);
            this.MouseLeftButtonDown -= new MouseButtonEventHandler(Timeline_MouseLeftButtonDown);
            this.MouseLeftButtonUp -= new MouseButtonEventHandler(Timeline_MouseLeftButtonUp);
            this.MouseMove -= new MouseEventHandler(Timeline_MouseMove);
        }
        #endregion

        #region Properties
        public SolidColorBrush TrackBorderGradientTop
        {
            get { return (SolidColorBrush)GetValue(TrackBorderGradientTopProperty); }
            set { SetValue(TrackBorderGradientTopProperty, value); }
        }

        public SolidColorBrush TrackBorderGradientBottom
        {
            get { return (SolidColorBrush)GetValue(TrackBorderGradientBottomProperty); }
            set { SetValue(TrackBorderGradientBottomProperty, value); }
        }

        public SolidColorBrush TrackBorderBackground
        {
            get { return (SolidColorBrush)GetValue(TrackBorderBackgroundProperty); }
            set { SetValue(TrackBorderBackgroundProperty, value); }
        }

        /// <summary>
        /// Spacing between ticks in value units. UpdateTickFrequency writes it on each change to
        /// width, Minimum or Maximum, so a value set directly lasts only until the next such
        /// change.
        /// </summary>
        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }
        #endregion

        #region Dependency properties
        public static readonly DependencyProperty TickFrequencyProperty;
        public static readonly DependencyProperty TrackBorderGradientTopProperty;
        public static readonly DependencyProperty TrackBorderGradientBottomProperty;
        public static readonly DependencyProperty TrackBorderBackgroundProperty;
        #endregion

        #region TemplateParts
        /// <summary>
        /// Drag enter turns off hit testing on this template border, and leave or drop turns it
        /// back on. It stays null if the template has no PART_OuterBorder.
        /// </summary>
        Border OuterBorder;
        #endregion

        #region Overrides

        /// <summary>
        /// Assigning Track goes through its setter, so events added before the template was applied
        /// are pushed onto the track here. A part that is missing or of another type leaves its
        /// field null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.Track = this.Template.FindName("PART_Track", this) as TimelineTrack;
            this.OuterBorder = this.Template.FindName("PART_OuterBorder", this) as Border;
        }
        #endregion

        #region Track

        /// <summary>
        /// Returns the tick spacing in value units for a pixel width and a range, and a zero width
        /// or a range of 0 to 0 gives 1. For a fractional maximum, width 300 with range 0..0.5
        /// gives 3 ticks and a raw spacing of about 0.1667. Because 0.5 needs two multiplications
        /// by 10 to reach 10, the result is rounded to 0.17.
        /// </summary>
        public static double CalculateTickFrequency(double actualWidth, double minimum, double maximum)
        {
            if (actualWidth == 0 || (minimum == 0 && maximum == 0))
            {
                return 1;
            }

            // Average tick space
            int averageTickSpace = 100;
            // The cast applies to actualWidth before the division, so this is integer division and
            // any pixels beyond a whole 100 are dropped. A width below 100 still gets one tick.
            int averageNumTicks = Math.Max(1, (int)actualWidth / averageTickSpace);

            // The whole range is split evenly over the tick count, before any rounding.
            var tickSpacing = (maximum - minimum) / averageNumTicks;

            // Round to nearest decimal based on number of decimal places in maximum
            int numberDecimalPlaces = 0;

            // Counts how many times maximum must be multiplied by 10 to reach 10. That count is
            // the number of decimal places kept. A maximum of 10 or more, or of 0 or less, keeps
            // none, so width 800 with range 0..120 gives 8 ticks and a spacing of 15.
            var digits = maximum;
            while (digits > 0 && digits < 10)
            {
                digits *= 10;
                numberDecimalPlaces++;
            }

            return Math.Round(tickSpacing, numberDecimalPlaces);
        }

        /// <summary>
        /// Height does not affect tick spacing, so only a width change recomputes it.
        /// </summary>
        void Timeline_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.WidthChanged)
            {
                return;
            }

            this.UpdateTickFrequency();
        }

        /// <summary>
        /// A new minimum feeds straight into the tick calculation together with the current width.
        /// </summary>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            this.UpdateTickFrequency();
        }

        /// <summary>
        /// A new maximum also changes how many decimal places the spacing keeps.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            this.UpdateTickFrequency();
        }

        /// <summary>
        /// ActualWidth is 0 before the first layout pass, and in that case the spacing comes out as
        /// 1.
        /// </summary>
        private void UpdateTickFrequency()
        {
            TickFrequency = CalculateTickFrequency(this.ActualWidth, this.Minimum, this.Maximum);
        }

        TimelineTrack track = null;
        public TimelineTrack Track
        {
            get
            {
                return this.track;
            }
            // Moves the event visuals from the old track to the new one. Only the added events are
            // moved in the loops. The slider and the drop placeholder are not in
            // InternalTimelineEvents, so they are taken off the old track and assigned to
            // themselves further down so that their setters add them to the new track. Setting
            // null detaches every visual from the old track.
            private set
            {
                // Remove old track
                if (this.track != null)
                {
                    this.track.ParentTimeline = null;

                    //remove visuals
                    foreach (var tlEvent in this.InternalTimelineEvents)
                    {
                        this.track.RemoveVisualChildInternal(tlEvent);
                    }
                    if (this.sliderTimelineEvent != null)
                    {
                        this.track.RemoveVisualChildInternal(this.sliderTimelineEvent);
                    }
                    if (this.dndTimelineEvent != null)
                    {
                        this.track.RemoveVisualChildInternal(this.dndTimelineEvent);
                    }
                }

                this.track = value;

                // Setup new track
                if (this.track != null)
                {
                    this.track.ParentTimeline = this;

                    //push visuals
                    foreach (var tlEvent in this.InternalTimelineEvents)
                    {
                        this.track.AddVisualChildInternal(tlEvent);
                    }

                    // SliderTimelineEvent
                    this.SliderTimelineEvent = this.SliderTimelineEvent;
                    this.DnDTimelineEvent = this.DnDTimelineEvent;
                }
            }
        }

        /// <summary>
        /// TimelineEvents that are associated with the Timeline
        /// </summary>
        List<TimelineEvent> internalTimelineEvents = null;
        /// <summary>
        /// Every replacement of the list goes through this setter so the public view is rebuilt
        /// around the new list. AsReadOnly wraps rather than copies, so Add and Remove on the same
        /// list show through TimelineEvents, but a replaced list would not.
        /// </summary>
        private List<TimelineEvent> InternalTimelineEvents
        {
            get
            {
                return this.internalTimelineEvents;
            }
            set
            {
                this.internalTimelineEvents = value;
                this.TimelineEvents = value == null ? null : value.AsReadOnly();
            }
        }
        /// <summary>
        /// Read-only view over InternalTimelineEvents, swapped each time that list is replaced.
        /// </summary>
        public ReadOnlyCollection<TimelineEvent> TimelineEvents { get; private set; }

        /// <summary>
        /// TimelineEvents that are currently selected
        /// </summary>
        List<TimelineEvent> internalSelectedTimelineEvents = null;
        /// <summary>
        /// Works the same way as InternalTimelineEvents: SelectedTimelineEvents wraps this list,
        /// which the selection handler changes in place.
        /// </summary>
        private List<TimelineEvent> InternalSelectedTimelineEvents
        {
            get
            {
                return this.internalSelectedTimelineEvents;
            }
            set
            {
                this.internalSelectedTimelineEvents = value;
                this.SelectedTimelineEvents = value == null ? null : value.AsReadOnly();
            }
        }
        public ReadOnlyCollection<TimelineEvent> SelectedTimelineEvents { get; private set; }

        /// <summary>
        /// Adds a TimelineEvent to the timeline.
        /// </summary>
        public virtual bool AddTimelineEvent(TimelineEvent timelineEvent)
        {
            // Adding a duplicate returns false, so each event is wired only once. Otherwise the
            // event is stored, its notifications are routed to this timeline and its visual goes
            // on the track. If no track exists yet, the Track setter adds the visual later from
            // this list.
            if (this.InternalTimelineEvents.Contains(timelineEvent))
            {
                return false;
            }

            this.InternalTimelineEvents.Add(timelineEvent);
            timelineEvent.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonDown);
            timelineEvent.PreviewMouseRightButtonDown += new MouseButtonEventHandler(TimelineEvent_PreviewMouseRightButtonDown);
            timelineEvent.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonUp);
            timelineEvent.SelectionChanged += new RoutedEventHandler(TimelineEvent_SelectionChanged);
            timelineEvent.HighlightChanged += new RoutedEventHandler(TimelineEvent_HighlightChanged);
            timelineEvent.ValueChanged += TimelineEvent_ValueChanged;

            // Update visuals
            if (this.Track != null)
            {
                this.Track.AddVisualChildInternal(timelineEvent);
                this.Track.InvalidateArrange();
            }

            return true;
        }

        /// <summary>
        /// Removes a TimelineEvent from the Timeline
        /// </summary>
        public virtual bool RemoveTimelineEvent(TimelineEvent timelineEvent)
        {
            // Returns false for an event that was never added. A removed event is dropped from the
            // selected list directly, so no EventSelectionChanged is raised for it, and all six
            // handlers attached by AddTimelineEvent are detached.
            if (!this.InternalTimelineEvents.Remove(timelineEvent))
            {
                return false;
            }

            this.InternalSelectedTimelineEvents.Remove(timelineEvent);
            timelineEvent.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonDown);
            timelineEvent.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(TimelineEvent_PreviewMouseRightButtonDown);
            timelineEvent.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonUp);
            timelineEvent.SelectionChanged -= new RoutedEventHandler(TimelineEvent_SelectionChanged);
            timelineEvent.HighlightChanged -= new RoutedEventHandler(TimelineEvent_HighlightChanged);
            timelineEvent.ValueChanged -= TimelineEvent_ValueChanged;

            // Update visuals
            if (this.Track != null)
            {
                Track.RemoveVisualChildInternal(timelineEvent);
                Track.InvalidateArrange();
            }

            return true;
        }

        SliderTimelineEvent sliderTimelineEvent = null;
        /// <summary>
        /// The slider is kept out of TimelineEvents, so SelectNone, ChangeTimelineEventSelection
        /// and IsMouseOverAnyNonSliderEvents skip it. It still gets the same six handlers as added
        /// events, so clicks select it and its value changes re-arrange the track. Assigning the
        /// current value again detaches and re-attaches it, which the Track setter uses to move it
        /// onto a new track.
        /// </summary>
        public SliderTimelineEvent SliderTimelineEvent
        {
            get
            {
                return this.sliderTimelineEvent;
            }
            set
            {
                // Remove old
                if (this.sliderTimelineEvent != null)
                {
                    this.sliderTimelineEvent.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonDown);
                    this.sliderTimelineEvent.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(TimelineEvent_PreviewMouseRightButtonDown);
                    this.sliderTimelineEvent.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonUp);
                    this.sliderTimelineEvent.SelectionChanged -= new RoutedEventHandler(TimelineEvent_SelectionChanged);
                    this.sliderTimelineEvent.HighlightChanged -= new RoutedEventHandler(TimelineEvent_HighlightChanged);
                    this.sliderTimelineEvent.ValueChanged -= TimelineEvent_ValueChanged;
                }
                if (this.Track != null && this.sliderTimelineEvent != null)
                {
                    this.Track.RemoveVisualChildInternal(this.sliderTimelineEvent);
                }

                this.sliderTimelineEvent = value;

                // Add new
                if (this.sliderTimelineEvent != null)
                {
                    this.sliderTimelineEvent.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonDown);
                    this.sliderTimelineEvent.PreviewMouseRightButtonDown += new MouseButtonEventHandler(TimelineEvent_PreviewMouseRightButtonDown);
                    this.sliderTimelineEvent.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(TimelineEvent_PreviewMouseLeftButtonUp);
                    this.sliderTimelineEvent.SelectionChanged += new RoutedEventHandler(TimelineEvent_SelectionChanged);
                    this.sliderTimelineEvent.HighlightChanged += new RoutedEventHandler(TimelineEvent_HighlightChanged);
                    this.sliderTimelineEvent.ValueChanged += TimelineEvent_ValueChanged;
                }

                // Update visual
                if (Track != null)
                {
                    if (this.sliderTimelineEvent != null)
                    {
                        this.Track.AddVisualChildInternal(this.sliderTimelineEvent);
                    }
                    // Arrange is invalidated even when the slider was set to null, so the track
                    // lays out without it.
                    Track.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// For deleting all events.
        /// </summary>
        public void ClearTimelineEvents()
        {
            // Removes from a copy, because RemoveTimelineEvent changes InternalTimelineEvents and
            // a List cannot be modified while it is being enumerated.
            this.InternalTimelineEvents.ToList().ForEach(x => RemoveTimelineEvent(x));
        }

        #region Drag & Drop
        public DnDTimelineEvent dndTimelineEvent = null;
        /// <summary>
        /// Only the placeholder's ValueChanged is hooked, forwarded to
        /// OnDndTimelineEventValueChanged, and it gets no selection or mouse handlers. Assigning a
        /// new placeholder takes the old one off the track first.
        /// </summary>
        public DnDTimelineEvent DnDTimelineEvent
        {
            get
            {
                return this.dndTimelineEvent;
            }
            set
            {
                // Remove old DnDTimelineEvent
                if (this.dndTimelineEvent != null)
                {
                    this.dndTimelineEvent.ValueChanged -= new RoutedEventHandler(this.DndTimelineEvent_ValueChanged);

                    // Update visual
                    if (this.Track != null)
                    {
                        this.Track.RemoveVisualChildInternal(this.dndTimelineEvent);
                    }
                }

                // Add new
                this.dndTimelineEvent = value;
                if (this.dndTimelineEvent != null)
                {
                    this.dndTimelineEvent.ValueChanged += new RoutedEventHandler(this.DndTimelineEvent_ValueChanged);
                }

                // Update visual
                if (this.Track != null)
                {
                    if (this.dndTimelineEvent != null)
                    {
                        this.Track.AddVisualChildInternal(this.dndTimelineEvent);
                    }
                    Track.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// The tooltip is cleared before the placeholder is, because ClearDragAndDropTooltip
        /// detaches the tooltip from whatever DnDTimelineEvent holds at that moment.
        /// </summary>
        public void ClearDnDTimelineEvent()
        {
            this.ClearDragAndDropTooltip();
            this.DnDTimelineEvent = null;
        }
        #endregion
        #endregion

        /// <summary>
        /// True while either Ctrl key is held, read at the moment of the mouse event.
        /// </summary>
        private bool IsCtrlDown
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            }
        }

        /// <summary>
        /// Lets timeline-level mouse handling step aside when the pointer is over an ordinary
        /// event, so that event's own handlers deal with the click.
        /// </summary>
        private bool IsMouseOverAnyNonSliderEvents()
        {
            return TimelineEvents.Where(x => !(x is SliderTimelineEvent)).Any(x => x.IsMouseOver);
        }


        /// <summary>
        /// A click on empty timeline space moves the slider there. The slider becomes the only
        /// selection, its RelativeValue becomes the pointer's X as a fraction of track width, and
        /// it captures the mouse so later moves keep dragging it. On a track 600 pixels wide, a
        /// click at X 150 gives 0.25, and the fraction is not clamped here.
        /// </summary>
        private void Timeline_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Track == null)
            {
                return;
            }

            if (this.SliderTimelineEvent == null)
            {
                return;
            }

            if (this.IsMouseOverAnyNonSliderEvents())
            {
                return;
            }

            SelectSingle(this.SliderTimelineEvent);
            this.SliderTimelineEvent.RelativeValue = e.GetPosition(Track).X / Track.ActualWidth;
            this.SliderTimelineEvent.Focus();
            this.SliderTimelineEvent.CaptureMouse();
        }

        /// <summary>
        /// Ends a slider drag started by a click or by MouseMove. Without this release the slider
        /// would keep receiving all mouse input.
        /// </summary>
        private void Timeline_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Track == null)
            {
                return;
            }

            if (this.SliderTimelineEvent == null)
            {
                return;
            }

            if (this.SliderTimelineEvent.IsMouseCaptured)
            {
                this.SliderTimelineEvent.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Moves the slider while it holds capture. Without capture, it takes capture only when the
        /// left button is down, the slider is selected and the pointer is not over another event;
        /// otherwise the move is ignored. UpdateLayout runs a layout pass at once so the slider
        /// tracks the pointer.
        /// </summary>
        private void Timeline_MouseMove(object sender, MouseEventArgs e)
        {
            if (Track == null)
            {
                return;
            }

            if (this.SliderTimelineEvent == null)
            {
                return;
            }

            if (!this.SliderTimelineEvent.IsMouseCaptured)
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed && this.SliderTimelineEvent.IsSelected && !this.IsMouseOverAnyNonSliderEvents())
                {
                    this.SliderTimelineEvent.Focus();
                    this.SliderTimelineEvent.CaptureMouse();
                }
                else
                {
                    return;
                }
            }

            this.SliderTimelineEvent.RelativeValue = e.GetPosition(Track).X / Track.ActualWidth;
            this.UpdateLayout();
        }

        /// <summary>
        /// With Ctrl up, an unselected event becomes the only selection at once, so a drag can
        /// start on it. If Ctrl is held or the event is already selected, the decision waits for
        /// button-up through ClickCandidate. That way, pressing to drag a multi-selection does not
        /// collapse it.
        /// </summary>
        private void TimelineEvent_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TimelineEvent timelineEvent = sender as TimelineEvent;
            if (timelineEvent == null)
            {
                return;
            }
            Track.BringToFront(timelineEvent);

            timelineEvent.CaptureMouse();

            if (!this.IsCtrlDown && !timelineEvent.IsSelected)
            {
                this.SelectSingle(timelineEvent);
            }
            else
            {
                ClickCandidate = timelineEvent;
            }
        }

        /// <summary>
        /// Right-click adds the event to the selection and never deselects the others.
        /// </summary>
        private void TimelineEvent_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TimelineEvent timelineEvent = sender as TimelineEvent;
            if (timelineEvent == null)
            {
                return;
            }

            this.SelectAdditional(timelineEvent, true);
        }

        /// <summary>
        /// Completes a deferred click. Nothing changes when the release is on another event or when
        /// a drag or leaving the control cleared the candidate. An unselected candidate, which
        /// means Ctrl was held at press, is added. A selected one is removed if Ctrl is held, and
        /// otherwise becomes the only selection.
        /// </summary>
        private void TimelineEvent_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clear slide tooltip
            this.ClearSlideTooltip();

            TimelineEvent timelineEvent = sender as TimelineEvent;
            if (timelineEvent == null || ClickCandidate != timelineEvent)
            {
                return;
            }

            // Normal selection behaviour
            if (!timelineEvent.IsSelected)
            {
                SelectAdditional(timelineEvent, true);
            }
            else if (this.IsCtrlDown)
            {
                this.SelectAdditional(timelineEvent, false);
            }
            else
            {
                this.SelectSingle(timelineEvent);
            }

            ClickCandidate = null;
        }

        #region Sliding
        /// <summary>
        /// Event pressed with Ctrl held or already selected, waiting for button-up to decide the
        /// selection; null when no click is pending.
        /// </summary>
        TimelineEvent ClickCandidate;
        /// <summary>
        /// Leaving the control abandons any pending click and hides the slide tooltip.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ClickCandidate = null;
            this.ClearSlideTooltip();
        }

        /// <summary>
        /// Adds change to the Value of each selected event. Clearing ClickCandidate first turns the
        /// press into a drag, so the later button-up leaves the selection alone. With nothing
        /// selected, the call only clears the candidate.
        /// </summary>
        protected void HandleDragDelta(double change, bool updateToolTip)
        {
            ClickCandidate = null;
            var selectedEvents = this.SelectedTimelineEvents;

            // Drag normally
            if (selectedEvents.Count > 1)
            {
                this.DragMultiple(selectedEvents, change, updateToolTip);
            }

            if (selectedEvents.Count == 1)
            {
                this.DragSingle(selectedEvents[0], change, updateToolTip);
            }
        }
        #endregion

        #region Tooltips
        /// <summary>
        /// Slide tooltip
        /// </summary>
        ToolTip SlideTooltip = null;
        /// <summary>
        /// One tooltip serves the whole control and starts closed. Its Hidden visibility keeps the
        /// content invisible until UpdateSlideTooltip sets Visible, and StaysOpen keeps it up
        /// through a drag until ClearSlideTooltip.
        /// </summary>
        private void InitializeSlideTooltip()
        {
            this.SlideTooltip = new ToolTip();
            this.SlideTooltip.Placement = PlacementMode.Relative;
            this.SlideTooltip.PlacementTarget = this;
            this.SlideTooltip.StaysOpen = true;
            this.SlideTooltip.IsOpen = false;
            this.SlideTooltip.Visibility = Visibility.Hidden;
            ToolTipService.SetToolTip(this, this.SlideTooltip);
        }

        /// <summary>
        /// Call when dragging several events.
        /// </summary>
        /// <param name="timelineEventStart">The earliest dragged event</param>
        /// <param name="timelineEventEnd">The latest dragged event</param>
        private void UpdateSlideTooltip(TimelineEvent timelineEventStart, TimelineEvent timelineEventEnd)
        {
            // Shows the span of the group, with times to two decimals and positions as whole
            // percentages. Values 1.5 and 2.25 at 0.3 and 0.45 read From 1.50s to 2.25s (30% to
            // 45%).
            this.SlideTooltip.Content = String.Format("From {0:0.00}s to {1:0.00}s ({2:0.}% to {3:0.}%)", timelineEventStart.Value, timelineEventEnd.Value, timelineEventStart.RelativeValue * 100, timelineEventEnd.RelativeValue * 100);
            // The tooltip is anchored at the earliest event and shifted 30 pixels left. At
            // RelativeValue 0.5 on a 600-pixel track the offset is 270.
            this.SlideTooltip.HorizontalOffset = timelineEventStart.RelativeValue * Track.ActualWidth - 30;
            this.UpdateSlideTooltip();
        }

        private void UpdateSlideTooltip(TimelineEvent timelineEvent)
        {
            // A Value of 1.234 at RelativeValue 0.256 reads Time: 1.23s (26%), and the offset
            // below is computed the same way as in the group overload.
            this.SlideTooltip.Content = String.Format("Time: {0:0.00}s ({1:0.}%)", timelineEvent.Value, timelineEvent.RelativeValue * 100);
            this.SlideTooltip.HorizontalOffset = timelineEvent.RelativeValue * Track.ActualWidth - 30;
            this.UpdateSlideTooltip();
        }

        /// <summary>
        /// Both overloads end here. A vertical offset equal to the control's height places the
        /// tooltip just below it, measured from its top-left corner.
        /// </summary>
        private void UpdateSlideTooltip()
        {
            this.SlideTooltip.VerticalOffset = this.ActualHeight;
            this.SlideTooltip.Visibility = Visibility.Visible;
            this.SlideTooltip.IsOpen = true;
        }

        /// <summary>
        /// Closing and hiding reverse what UpdateSlideTooltip set, and the null check covers a
        /// tooltip that was never created.
        /// </summary>
        private void ClearSlideTooltip()
        {
            if (this.SlideTooltip == null)
            {
                return;
            }
            this.SlideTooltip.IsOpen = false;
            this.SlideTooltip.Visibility = Visibility.Hidden;
        }
        #endregion
        #region Sliding Events

        /// <summary>
        /// Starts as an empty delegate so it can be invoked before anyone subscribes.
        /// </summary>
        Action<IEnumerable<TimelineEvent>> timelineEventsDragging = (d) => { };
        /// <summary>
        /// Called when TimelineEvents have been dragged from a change to their Value(s)
        /// </summary>
        public event Action<IEnumerable<TimelineEvent>> TimelineEventsDragging
        {
            // Changes the subscriber list without a lock. It builds the new delegate from the
            // value it read and stores it only if the field still holds that value; otherwise it
            // reads again and retries.
            add
            {
                Action<IEnumerable<TimelineEvent>> oldVal;
                Action<IEnumerable<TimelineEvent>> newVal;
                do
                {
                    oldVal = this.timelineEventsDragging;
                    newVal = (Action<IEnumerable<TimelineEvent>>)Delegate.Combine(oldVal, value);
                }
                while (oldVal != System.Threading.Interlocked.CompareExchange<Action<IEnumerable<TimelineEvent>>>(ref this.timelineEventsDragging, newVal, oldVal));
            }
            remove
            {
                Action<IEnumerable<TimelineEvent>> oldVal;
                Action<IEnumerable<TimelineEvent>> newVal;
                do
                {
                    oldVal = this.timelineEventsDragging;
                    newVal = (Action<IEnumerable<TimelineEvent>>)Delegate.Remove(oldVal, value);
                }
                while (oldVal != System.Threading.Interlocked.CompareExchange<Action<IEnumerable<TimelineEvent>>>(ref this.timelineEventsDragging, newVal, oldVal));
            }
        }

        /// <summary>
        /// No-op hooks a subclass can replace. DragStarted runs when an external drag enters, and
        /// DragStopped runs when it leaves or drops.
        /// </summary>
        protected Action DragStarted = () => { };
        protected Action DragStopped = () => { };

        /// <summary>
        /// Subscribers are told about the group before any value changes. The earliest and latest
        /// events by Value are taken first and every event moves by the same change, so the tooltip
        /// then reports those two at their new values.
        /// </summary>
        private void DragMultiple(IEnumerable<TimelineEvent> events, double change, bool updateToolTip)
        {
            this.timelineEventsDragging(events);

            // This is a deferred query, so First, Last and the loop each sort again. The loop
            // sorts once before it starts, so changing Value inside it does not disturb the pass.
            var ordered = events.OrderBy(x => x.Value);
            TimelineEvent start = ordered.First();
            TimelineEvent end = ordered.Last();
            foreach (var evt in ordered)
            {
                evt.Value += change;
            }

            if (updateToolTip)
            {
                this.UpdateSlideTooltip(start, end);
            }
        }

        /// <summary>
        /// Works like DragMultiple for one event: subscribers get a one-item list and the tooltip
        /// shows just this event's time.
        /// </summary>
        private void DragSingle(TimelineEvent timelineEvent, double change, bool updateToolTip)
        {
            this.timelineEventsDragging(new List<TimelineEvent> { timelineEvent });
            timelineEvent.Value += change;

            if (updateToolTip)
            {
                this.UpdateSlideTooltip(timelineEvent);
            }
        }
        #endregion

        #region TimelineEvents Selection Events
        /// <summary>
        /// Called when the selection of a TimelineEvent changed
        /// </summary>
        Action<TimelineEvent> eventSelectionChanged = (args) => { };
        /// <summary>
        /// Uses the same compare-and-swap subscription pattern as TimelineEventsDragging.
        /// </summary>
        public event Action<TimelineEvent> EventSelectionChanged
        {
            add
            {
                Action<TimelineEvent> oldVal;
                Action<TimelineEvent> newVal;
                do
                {
                    oldVal = this.eventSelectionChanged;
                    newVal = (Action<TimelineEvent>)Delegate.Combine(oldVal, value);
                }
                while (oldVal != System.Threading.Interlocked.CompareExchange<Action<TimelineEvent>>(ref this.eventSelectionChanged, newVal, oldVal));
            }
            remove
            {
                Action<TimelineEvent> oldVal;
                Action<TimelineEvent> newVal;
                do
                {
                    oldVal = this.eventSelectionChanged;
                    newVal = (Action<TimelineEvent>)Delegate.Remove(oldVal, value);
                }
                while (oldVal != System.Threading.Interlocked.CompareExchange<Action<TimelineEvent>>(ref this.eventSelectionChanged, newVal, oldVal));
            }
        }

        /// <summary>
        /// Selects the only selected TimelineEvents
        /// </summary>
        protected virtual void SelectSingle(TimelineEvent toSelect)
        {
            // Each added event is selected only if it is toSelect, and the slider is handled on
            // its own because it is not in TimelineEvents. Passing null clears the whole
            // selection, slider included. If a selection handler replaces the list mid-loop, the
            // loop keeps walking the old list, which stays unchanged because the handler builds a
            // new list.
            foreach (var tlEvent in TimelineEvents)
            {
                tlEvent.IsSelected = (tlEvent == toSelect);
            }

            if (this.SliderTimelineEvent != null)
            {
                this.SliderTimelineEvent.IsSelected = (this.SliderTimelineEvent == toSelect);
            }
        }

        /// <summary>
        /// Adds (or removes) a selected TimelineEvent
        /// </summary>
        protected virtual void SelectAdditional(TimelineEvent toSelect, bool selectionStatus)
        {
            // Changes only this event's flag and leaves the rest of the selection alone.
            toSelect.IsSelected = selectionStatus;
        }

        /// <summary>
        /// Selects none of the selectable TimelineEvents
        /// </summary>
        protected void SelectNone()
        {
            // Clears added events only, so the slider keeps its selection.
            foreach (var tlEvent in this.InternalTimelineEvents)
            {
                tlEvent.IsSelected = false;
            }
        }

        /// <summary>
        /// Change the selection status' of TimelineEvents, according to predicate
        /// </summary>
        public void ChangeTimelineEventSelection(Predicate<TimelineEvent> predicate, bool selectionStatus)
        {
            // The list is read once when Where is called, and the predicate runs lazily during the
            // loop. A handler that replaces the list mid-loop does not change which events are
            // visited, and the slider is never visited.
            var tlEvents = this.InternalTimelineEvents.Where(x => predicate(x));
            foreach (var tlEvent in tlEvents)
            {
                tlEvent.IsSelected = selectionStatus;
            }
        }

        /// <summary>
        /// Keeps the selected list and the event order in step with one event's flag. The list is
        /// rebuilt through the property so the public view follows it. Sorting by bool is stable
        /// and puts false first: unselected events come before selected ones, unhighlighted before
        /// highlighted within each group, and ties keep their earlier order. The slider is not in
        /// the sorted list but is still recorded in the selected list, so HandleDragDelta can move
        /// it.
        /// </summary>
        private void TimelineEvent_SelectionChanged(object sender, RoutedEventArgs e)
        {
            TimelineEvent timelineEvent = sender as TimelineEvent;
            if (timelineEvent == null)
            {
                return;
            }

            // Order by selection, then highlighted
            this.InternalTimelineEvents = this.InternalTimelineEvents.OrderBy(x => x.IsSelected).ThenBy(x => x.IsHighlighted).ToList();

            // Adds or removes according to the flag's new state; removing an event that is not in
            // the list does nothing.
            if (timelineEvent.IsSelected)
            {
                this.InternalSelectedTimelineEvents.Add(timelineEvent);
            }
            else
            {
                this.InternalSelectedTimelineEvents.Remove(timelineEvent);
            }

            // Invoke outer event
            var evt = this.eventSelectionChanged;
            // The field is read once into a local, so the check and the call use the same delegate
            // even if the subscribers change in between.
            if (evt != null)
            {
                evt(timelineEvent);
            }
        }
        #endregion

        #region Timeline Event Highlight Events
        /// <summary>
        /// Called when the highlight of a TimelineEvent changed
        /// </summary>
        Action<TimelineEvent> eventHighlightChanged = (args) => { };
        public event Action<TimelineEvent> EventHighlightChanged
        {
            add
            {
                Action<TimelineEvent> oldVal;
                Action<TimelineEvent> newVal;
                do
                {
                    oldVal = this.eventHighlightChanged;
                    newVal = (Action<TimelineEvent>)Delegate.Combine(oldVal, value);
                }
                while (oldVal != System.Threading.Interlocked.CompareExchange<Action<TimelineEvent>>(ref this.eventHighlightChanged, newVal, oldVal));
            }
            remove
            {
                Action<TimelineEvent> oldVal;
                Action<TimelineEvent> newVal;
                do
                {
                    oldVal = this.eventHighlightChanged;
                    newVal = (Action<TimelineEvent>)Delegate.Remove(oldVal, value);
                }
                while (oldVal != System.Threading.Interlocked.CompareExchange<Action<TimelineEvent>>(ref this.eventHighlightChanged, newVal, oldVal));
            }
        }

        /// <summary>
        /// Change the highlight of TimelineEvents, according to predicate
        /// </summary>
        public void ChangeTimelineEventHighlight(Predicate<TimelineEvent> predicate, bool highlightStatus)
        {
            // Filters lazily over added events, as ChangeTimelineEventSelection does, but sets
            // IsHighlighted.
            var tlEvents = this.InternalTimelineEvents.Where(x => predicate(x));
            foreach (var tlEvent in tlEvents)
            {
                tlEvent.IsHighlighted = highlightStatus;
            }
        }

        /// <summary>
        /// Highlight is the second sort key, so the list is resorted here as in the selection
        /// handler before EventHighlightChanged is raised. No list of highlighted events is kept.
        /// </summary>
        private void TimelineEvent_HighlightChanged(object sender, RoutedEventArgs e)
        {
            TimelineEvent timelineEvent = sender as TimelineEvent;
            if (timelineEvent == null)
            {
                return;
            }

            // Order by selection, then highlighted
            this.InternalTimelineEvents = this.InternalTimelineEvents.OrderBy(x => x.IsSelected).ThenBy(x => x.IsHighlighted).ToList();

            // Invoke outer event
            var evt = this.eventHighlightChanged;
            if (evt != null)
            {
                evt(timelineEvent);
            }
        }
        #endregion

        #region Drag and Drop
        /// <summary>
        /// Subscribing turns on AllowDrop so the timeline accepts drags, and unsubscribing turns it
        /// off when no handler remains.
        /// </summary>
        Action<DnDTimelineEvent, IDataObject> onEventDrop;
        public event Action<DnDTimelineEvent, IDataObject> OnEventDrop
        {
            add
            {
                this.onEventDrop = value;
                if (this.onEventDrop != null)
                {
                    this.AllowDrop = true;
                }
            }
            remove
            {
                this.onEventDrop -= value;
                if (this.onEventDrop == null)
                {
                    this.AllowDrop = false;
                }
            }
        }

        /// <summary>
        /// Optional handler that supplies extra tooltip text from the dragged data.
        /// </summary>
        Func<IDataObject, string> onQueryEventTooltipDetails;
        public event Func<IDataObject, string> OnQueryEventTooltipDetails
        {
            add
            {
                this.onQueryEventTooltipDetails = value;
            }
            remove
            {
                this.onQueryEventTooltipDetails -= value;
            }
        }

        private ToolTip DragAndDropTooltip { get; set; }

        /// <summary>
        /// Runs on each drag enter after a new placeholder is made, so a fresh tooltip is attached
        /// to that placeholder rather than to the control.
        /// </summary>
        private void InitializeDragAndDropTooltip()
        {
            this.DragAndDropTooltip = new ToolTip();
            this.DragAndDropTooltip.Placement = PlacementMode.Relative;
            this.DragAndDropTooltip.PlacementTarget = this;
            this.DragAndDropTooltip.StaysOpen = true;
            this.DragAndDropTooltip.IsOpen = false;
            ToolTipService.SetToolTip(this.DnDTimelineEvent, this.DragAndDropTooltip);
        }

        /// <summary>
        /// Positions the tooltip 30 pixels right of the placeholder and just below the control, and
        /// refreshes its text from the dragged data. Does nothing when there is no placeholder.
        /// </summary>
        private void UpdateDragAndDropTooltip(IDataObject dataObject)
        {
            if (this.DnDTimelineEvent == null)
            {
                return;
            }
            this.DragAndDropTooltip.Content = GetDragAndDropTooltipContent(dataObject);
            this.DragAndDropTooltip.HorizontalOffset = this.DnDTimelineEvent.RelativeValue * Track.ActualWidth + 30;
            this.DragAndDropTooltip.VerticalOffset = this.ActualHeight;
            this.DragAndDropTooltip.IsOpen = true;
        }

        /// <summary>
        /// Closes the tooltip and detaches it from the placeholder currently held.
        /// </summary>
        private void ClearDragAndDropTooltip()
        {
            this.DragAndDropTooltip.IsOpen = false;
            ToolTipService.SetToolTip(this.DnDTimelineEvent, null);
        }

        /// <summary>
        /// Falls back in steps. Without a placeholder it returns Unknown event. With no detail
        /// handler, or one that returns null or empty, it returns just the time line. Otherwise it
        /// adds a Detail line, so Value 0.5 at 0.25 with detail Hit gives Time: 0.50s (25%)
        /// followed by Detail: Hit.
        /// </summary>
        private object GetDragAndDropTooltipContent(IDataObject dataObject)
        {
            string content = "Unknown event";
            if (this.DnDTimelineEvent == null)
            {
                return content;
            }
            content = String.Format("Time: {0:0.00}s ({1:0.}%)", this.DnDTimelineEvent.Value, this.DnDTimelineEvent.RelativeValue * 100);
            
            var queryDetailsEvent = this.onQueryEventTooltipDetails;
            if (queryDetailsEvent == null)
            {
                return content;
            }

            var queryTooltip = queryDetailsEvent(dataObject);
            if (String.IsNullOrEmpty(queryTooltip))
            {
                return content;
            }

            return String.Format("{0}\nDetail: {1}", content, queryTooltip);
        }

        /// <summary>
        /// Starts showing a drop position. The outer border stops taking hit tests, and a new
        /// placeholder is put at the pointer's fraction of track width and given its tooltip.
        /// Effects None tells the drag source that no drop effect is offered, and marking the event
        /// handled stops its routing.
        /// </summary>
        private void Timeline_DragEnter(object sender, DragEventArgs e)
        {
            this.DragStarted();
            OuterBorder.IsHitTestVisible = false;
            e.Effects = DragDropEffects.None;
            this.DnDTimelineEvent = new DnDTimelineEvent();
            this.DnDTimelineEvent.RelativeValue = e.GetPosition(Track).X / Track.ActualWidth;
            Track.InvalidateArrange();
            this.InitializeDragAndDropTooltip();
            this.UpdateDragAndDropTooltip(e.Data);
            e.Handled = true;
        }

        /// <summary>
        /// Moves the placeholder to follow the pointer and refreshes the tooltip; it is ignored
        /// when no drag entered first.
        /// </summary>
        private void Timeline_DragOver(object sender, DragEventArgs e)
        {
            if (this.DnDTimelineEvent == null)
            {
                return;
            }
            this.DnDTimelineEvent.RelativeValue = e.GetPosition(Track).X / Track.ActualWidth;
            Track.InvalidateArrange();
            this.UpdateDragAndDropTooltip(e.Data);
            e.Handled = true;
        }

        /// <summary>
        /// Undoes DragEnter: hit testing comes back, the tooltip closes and the placeholder leaves
        /// the track.
        /// </summary>
        private void Timeline_DragLeave(object sender, DragEventArgs e)
        {
            this.DragStopped();
            OuterBorder.IsHitTestVisible = true;
            this.ClearDnDTimelineEvent();
            Track.InvalidateArrange();
            e.Handled = true;
        }

        /// <summary>
        /// Hands the placeholder, whose value marks the drop position, and the dragged data to the
        /// OnEventDrop handler. The handler runs before the clear, so it still sees the placeholder
        /// in DnDTimelineEvent.
        /// </summary>
        private void Timeline_Drop(object sender, DragEventArgs e)
        {
            this.DragStopped();
            OuterBorder.IsHitTestVisible = true;
            if (this.DnDTimelineEvent == null)
            {
                return;
            }
            var evt = this.onEventDrop;
            if (evt == null)
            {
                return;
            }

            evt(this.DnDTimelineEvent, e.Data);
            this.ClearDnDTimelineEvent();
            e.Handled = true;
        }

        public static readonly DependencyProperty DropTargetContextMenuProperty;
        public ContextMenu DropTargetContextMenu
        {
            get { return (ContextMenu)GetValue(DropTargetContextMenuProperty); }
            set { SetValue(DropTargetContextMenuProperty, value); }
        }

        /// <summary>
        /// Forwards the placeholder's current value to the overridable hook each time that value
        /// changes.
        /// </summary>
        private void DndTimelineEvent_ValueChanged(object sender, RoutedEventArgs e)
        {
            this.OnDndTimelineEventValueChanged(this.DnDTimelineEvent.Value);
        }

        /// <summary>
        /// Extension point for subclasses; the base class ignores the value.
        /// </summary>
        protected virtual void OnDndTimelineEventValueChanged(double value)
        {
            // Do nothing
        }
        #endregion

        /// <summary>
        /// A value change on any added event or on the slider invalidates the track's arrange so
        /// its layout is recomputed.
        /// </summary>
        private void TimelineEvent_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (Track != null)
            {
                Track.InvalidateArrange();
            }
        }
    }
}
