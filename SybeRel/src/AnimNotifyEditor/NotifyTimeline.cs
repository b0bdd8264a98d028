/*
 * Shows the anim notifies of one animation layer as draggable events on a WPF timeline, and turns
 * drags, drops and menu commands into undoable transactions on the parent control's transaction
 * stack. Setting Layer sets AnimSequence, which sizes the timeline to the sequence length, builds
 * one event per notify on the layer and then follows the sequence's notify collection. Drag deltas
 * on a selected event are clamped to the timeline range, and the same change is applied to the
 * sibling timelines of the parent LayeredTimeline. Start times are captured on the first drag
 * step, and on mouse up they are paired with the new times in a move transaction. A drop only
 * records the dropped name and time and opens a context menu, whose commands later create the
 * notify.
 */
namespace JalraRia.SybeRel.AnimNotifyEditor
{
    using Microsoft.Win32;
    using JalraRia.NinjaGUI;
    using JalraRia.NinjaGUI.Commands;
    using JalraRia.SybeRel;
    using JalraRia.SybeRel.AnimNotifyEditor;
    using JalraRia.SybeRel.AnimNotifyEditor.Transactions;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for NotifyTimeline.xaml
    /// </summary>
    public partial class NotifyTimeline : Timeline, INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// DragDropNewNotify compares these type names with the new notify's ActualTypeName to
        /// choose which property receives the dropped name.
        /// </summary>
        private const string WWiseEventType = "NTAnimNotify_Wwise_PostEvent";
        private const string FootstepEventType = "NTAnimNotify_Footstep";
        private const string ConditionalEventType = "NTAnimNotify_Conditional";
        /// <summary>
        /// Cached by ParentLayeredTimeline on first access.
        /// </summary>
        private LayeredTimeline parentLayeredTimeline;
        private IAnimSequence animSequence;
        /// <summary>
        /// Times of every selected notify across all sibling timelines, taken on the first drag
        /// step; null means no drag is in progress. On mouse up they are paired by index with
        /// SelectedNotifiesOnAllTimelines.
        /// </summary>
        private List<float> DragStartTimes;
        /// <summary>
        /// Written by a drop and read later, when a drop context menu command creates the notify.
        /// </summary>
        private string LastDragDropString;
        private float LastDragDropTime;
        /// <summary>
        /// The value -1 marks that no previous drop-ghost value is recorded; see
        /// OnDndTimelineEventValueChanged.
        /// </summary>
        private double previousValue = -1.0;
        /// <summary>
        /// A time in timeline units, set from the last mouse-down position or from the playhead;
        /// add and paste commands place notifies here.
        /// </summary>
        private double lastIndicatedLocation;

        #endregion

        #region dependency properties

        /// <summary>
        /// Changing it runs OnLayerChanged, which points the layer back at this timeline and loads
        /// the layer's sequence.
        /// </summary>
        public AnimLayer Layer
        {
            get { return (AnimLayer)GetValue(LayerProperty); }
            set { SetValue(LayerProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="Layer"/> Dependency Property.
        /// </summary>
        public static readonly DependencyProperty LayerProperty = DependencyProperty.Register
            ("Layer", typeof(AnimLayer), typeof(NotifyTimeline), new PropertyMetadata
            (null, new PropertyChangedCallback(OnLayerChanged)));

        public static readonly DependencyProperty EditorContextProperty = DependencyProperty.Register(
          "EditorContext", typeof(IAnimNotifyEditorContext), typeof(NotifyTimeline));

        /// <summary>
        /// Changing it runs OnParentControlChanged, which builds the slider event from the
        /// control's previewer.
        /// </summary>
        public IAnimNotifyEditorControl ParentControl
        {
            get { return (IAnimNotifyEditorControl)GetValue(ParentControlProperty); }
            set { SetValue(ParentControlProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ParentControl"/> Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ParentControlProperty = DependencyProperty.Register
            ("ParentControl", typeof(IAnimNotifyEditorControl), typeof(NotifyTimeline), new PropertyMetadata
            (null, new PropertyChangedCallback(OnParentControlChanged)));

        /// <summary>
        /// Found through FindParent on first access and cached. It throws when there is no
        /// LayeredTimeline ancestor, so every handler that reaches it needs the timeline placed
        /// inside one.
        /// </summary>
        public LayeredTimeline ParentLayeredTimeline
        {
            get
            {
                if (parentLayeredTimeline == null)
                {
                    parentLayeredTimeline = this.FindParent<LayeredTimeline>();
                    if (parentLayeredTimeline == null)
                    {
                        throw new Exception("NotifyTimeline can now only be used as a child of LayeredTimeline");
                    }
                }

                return parentLayeredTimeline;
            }
        }

        #endregion

        /// <summary>
        /// Minimum is fixed at 0, so event values are times from the start of the sequence. The
        /// position-to-time conversion in Timeline_PreviewMouseButtonDown relies on this.
        /// </summary>
        public NotifyTimeline()
        {
            InitializeComponent();
            Minimum = 0.0;
            PreviewMouseDown += Timeline_PreviewMouseButtonDown;
            PreviewMouseUp += Timeline_PreviewMouseButtonUp;
            TimelineEventsDragging += Timeline_TimelineEventsDragging;
            OnEventDrop += NotifyTimeline_OnEventDrop;
            OnQueryEventTooltipDetails += NotifyTimeline_OnQueryEventTooltipDetails;
            DragStarted += NotifyTimeline_DragStarted;
            DragStopped += NotifyTimeline_DragStopped;
            AddHereCommand = new RelayCommand(AddHereCommand_Execute);
            AddAtPlayheadCommand = new RelayCommand(AddAtPlayheadCommand_Execute);
            PasteHereCommand = new RelayCommand(PasteHereCommand_Execute);
            SelectAllOnLayerCommand = new RelayCommand(SelectAllOnLayerCommand_Execute);
            SnapToPlayheadCommand = new RelayCommand(SnapToPlayheadCommand_Execute, SnapToPlayheadCommand_CanExecute);
            ShowPropertiesWindowCommand = new RelayCommand(ShowPropertiesWindowCommand_Execute, ShowPropertiesWindowCommand_CanExecute);
            DropCreateNotify = new RelayCommand<string>(DropCreateNotify_Execute);
            DropCreateConditionalNotify = new RelayCommand<string>(DropCreateConditionalNotify_Execute);
        }

        #region Disposable

        /// <summary>
        /// Handlers are detached, so the timeline stops reacting to input, drop and sequence
        /// events.
        /// </summary>
        public override void Dispose()
        {
            // The slider exists only if CreateSlider found a previewer, so it may be null here.
            if (SliderTimelineEvent != null)
            {
                SliderTimelineEvent.Dispose();
            }

            PreviewMouseDown -= Timeline_PreviewMouseButtonDown;
            PreviewMouseUp -= Timeline_PreviewMouseButtonUp;
            OnEventDrop -= NotifyTimeline_OnEventDrop;
            OnQueryEventTooltipDetails -= NotifyTimeline_OnQueryEventTooltipDetails;
            DragStarted -= NotifyTimeline_DragStarted;
            DragStopped -= NotifyTimeline_DragStopped;
            // Detaching keeps the sequence from calling back into this timeline after disposal.
            if (animSequence != null)
            {
                animSequence.AnimNotifies.CollectionChanged -= AnimNotifies_CollectionChanged;
            }

            base.Dispose();
        }

        #endregion

        #region commands

        public ICommand AddHereCommand { get; private set; }
        public ICommand AddAtPlayheadCommand { get; private set; }
        public ICommand PasteHereCommand { get; private set; }
        public ICommand SelectAllOnLayerCommand { get; private set; }
        public ICommand SnapToPlayheadCommand { get; private set; }
        public ICommand ShowPropertiesWindowCommand { get; private set; }

        public ICommand DropCreateNotify { get; private set; }
        public ICommand DropCreateConditionalNotify { get; private set; }

        #endregion

        #region animation properties

        /// <summary>
        /// Get/Sets the anim sequence displayed by this NotifyTimeline.
        /// This property should only be set by the layer itself.
        /// </summary>
        public IAnimSequence AnimSequence
        {
            get { return animSequence; }
            // The order matters: the old sequence is detached first, the events are cleared and
            // Maximum is set before the rebuild, and the handler is attached last. For example, a
            // Length of 0 gives a Maximum of 0.1.
            internal set 
            {
                if (animSequence != null)
                {
                    animSequence.AnimNotifies.CollectionChanged -= AnimNotifies_CollectionChanged;
                }

                animSequence = value;
                ClearTimelineEvents();

                if (animSequence != null)
                {
                    Maximum = animSequence.Length;

                    // some notifies may break without a reasonable maximum (DivisionByZero for example)
                    if (Maximum < 0.1)
                    {
                        Maximum = 0.1;
                    }

                    ResetAllNotifies();
                    // Attached only after ResetAllNotifies, so the initial rebuild does not
                    // overlap with collection notifications.
                    animSequence.AnimNotifies.CollectionChanged += AnimNotifies_CollectionChanged;
                }

                NotifyPropertyChanged("HasAnimSequence");
            }
        }

        public bool HasAnimSequence
        {
            get { return AnimSequence != null; }
        }

        /// <summary>
        /// Gets a list of notify events, excluding the slider timeline event.
        /// </summary>
        public ReadOnlyCollection<NotifyTimelineEvent> NotifyTimelineEvents
        {
            // Builds a new read-only snapshot on each access, so later changes to TimelineEvents
            // do not show in a copy that was taken earlier.
            get { return TimelineEvents.Select(x => x as NotifyTimelineEvent).ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Reads through ParentControl, so ParentControl must be set before any caller uses this.
        /// </summary>
        private IAnimNotifyEditorContext EditorContext
        {
            get { return ParentControl.EditorContext; }
        }

        #endregion

        /// <summary>
        /// Returns null while no ParentControl is set, so callers must check the result.
        /// </summary>
        public BaseAnimPreviewer AnimPreviewer
        {
            get { return ParentControl == null ? null : ParentControl.AnimPreviewer; }
        }

        #region timeline events

        /// <summary>
        /// Handlers are attached only when the base accepts the event, so a rejected event gets no
        /// listeners.
        /// </summary>
        public override bool AddTimelineEvent(TimelineEvent timelineEvent)
        {
            if (!base.AddTimelineEvent(timelineEvent)) return false;

            timelineEvent.SelectionChanged += TimelineEvent_SelectionChanged;
            timelineEvent.HighlightChanged += TimelineEvent_HighlightChanged;
            timelineEvent.DragDelta += TimelineEvent_DragDelta;

            return true;
        }

        /// <summary>
        /// Mirrors AddTimelineEvent: handlers are detached only when the base actually removed the
        /// event.
        /// </summary>
        public override bool RemoveTimelineEvent(TimelineEvent timelineEvent)
        {
            if (!base.RemoveTimelineEvent(timelineEvent)) return false;

            timelineEvent.SelectionChanged -= TimelineEvent_SelectionChanged;
            timelineEvent.HighlightChanged -= TimelineEvent_HighlightChanged;
            timelineEvent.DragDelta -= TimelineEvent_DragDelta;

            return true;
        }
        #endregion

        #region DragNDrop Events

        /// <summary>
        /// While a drag-and-drop ghost moves over the timeline, the previewer's playhead follows
        /// it. The update happens while previousValue is still -1, or when the value differs from
        /// it by more than 0.001.
        /// </summary>
        protected override void OnDndTimelineEventValueChanged(double value)
        {
            base.OnDndTimelineEventValueChanged(value);

            if (previousValue == -1.0 || Math.Abs(previousValue - value) > 0.001)
            {
                // Uses the previewer of the parent LayeredTimeline's control rather than this
                // timeline's own ParentControl.
                var previewer = ParentLayeredTimeline.ParentControl.AnimPreviewer;
                if (previewer != null)
                {
                    previewer.CurrentTime = (float)value;
                }
            }
        }

        #endregion

        #region Event Dispatch

        /// <summary>
        /// Forwarded so that the parent LayeredTimeline can coordinate selection across all layers.
        /// </summary>
        private void TimelineEvent_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ParentLayeredTimeline.EventSelectionChanged(sender as TimelineEvent);
        }

        /// <summary>
        /// Forwarded to the parent, like selection changes.
        /// </summary>
        private void TimelineEvent_HighlightChanged(object sender, RoutedEventArgs e)
        {
            ParentLayeredTimeline.EventHighlightChanged(sender as TimelineEvent);
        }

        /// <summary>
        /// Converts a pixel drag into a time change that all selected events across layers share. A
        /// zero-width track would make the fraction undefined, so such a drag is ignored.
        /// </summary>
        private void TimelineEvent_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Track.ActualWidth == 0)
            {
                return;
            }

            // The fraction of the track width is rounded to three places and scaled by the range.
            // For example, a range of 0 to 2 with a 400-pixel track and a 10-pixel move gives
            // 10/400 = 0.025, so change = 0.05.
            double change = (Maximum - Minimum) * Math.Round(e.HorizontalChange / Track.ActualWidth, 3);

            if (change < 0)
            {
                // A leftward change is clamped so the earliest selected event on any layer stops
                // at 0. For example, with an earliest time of 0.03, a change of -0.05 becomes
                // -0.03.
                var eventsBeingModified = ParentLayeredTimeline.ChildTimelines.SelectMany(x => x.SelectedTimelineEvents);
                double min = eventsBeingModified.Min(x => x.Value);
                if (min + change < 0) change = -min;
            }
            else if (change > 0)
            {
                // A rightward change is clamped so the latest selected event on any layer stops at
                // this timeline's Maximum.
                var eventsBeingModified = ParentLayeredTimeline.ChildTimelines.SelectMany(x => x.SelectedTimelineEvents);
                double max = eventsBeingModified.Max(x => x.Value);
                if (max + change > this.Maximum) change = Maximum - max;
            }

            if (change == 0) return;

            // This timeline applies the change with true, and each sibling applies the same change
            // with false.
            HandleDragDelta(change, true);

            // Siblings get the change only when the dragged event belongs to this timeline, so
            // selected events on every layer move by the same amount.
            if (TimelineEvents.Contains(sender as TimelineEvent))
            {
                foreach (NotifyTimeline sibling in ParentLayeredTimeline.ChildTimelines.Where(x => x != this))
                {
                    sibling.HandleDragDelta(change, false);
                }
            }
        }

        /// <summary>
        /// Add and Remove are applied one notify at a time. Any other action, such as Reset,
        /// Replace or Move, rebuilds every event from the sequence.
        /// </summary>
        private void AnimNotifies_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                HandleNotifyAdd(e.NewItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                HandleNotifyRemove(e.OldItems);
            }
            else
            {
                ResetAllNotifies();
            }
        }

        /// <summary>
        /// Only notifies whose LayerId matches this layer get an event, and a notify already shown
        /// is skipped, so a duplicate Add creates no second event. Layer must be set.
        /// </summary>
        private void HandleNotifyAdd(IList added)
        {
            if (added == null) return;
            foreach (IAnimNotify animNotify in added)
            {
                if (animNotify.LayerId == Layer.Id)
                {
                    NotifyTimelineEvent existing = NotifyTimelineEvents.FirstOrDefault(x => x.AnimNotify == animNotify);
                    if (existing == null)
                    {
                        AddTimelineEvent(new NotifyTimelineEvent(animNotify, Layer));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the event for each removed notify on this layer; a notify with no event here is
        /// ignored.
        /// </summary>
        private void HandleNotifyRemove(IList removed)
        {
            if (removed == null) return;
            foreach (IAnimNotify animNotify in removed)
            {
                if (animNotify.LayerId == Layer.Id)
                {
                    NotifyTimelineEvent existing = NotifyTimelineEvents.FirstOrDefault(x => x.AnimNotify == animNotify);
                    if (existing != null)
                    {
                        RemoveTimelineEvent(existing);
                    }
                }
            }
        }

        /// <summary>
        /// Requires AnimSequence to be set. When Layer is null, every notify in the sequence is
        /// shown, not just one layer's.
        /// </summary>
        public void ResetAllNotifies()
        {
            ClearTimelineEvents();
            foreach (IAnimNotify animNotify in AnimSequence.AnimNotifies)
            {
                if (Layer == null || animNotify.LayerId == Layer.Id)
                {
                    AddTimelineEvent(new NotifyTimelineEvent(animNotify, Layer));
                }
            }
        }

        /// <summary>
        /// Without a previewer no slider is created, and SliderTimelineEvent keeps its previous
        /// value.
        /// </summary>
        private void CreateSlider()
        {
            if (AnimPreviewer != null)
            {
                SliderTimelineEvent = new NotifySliderTimelineEvent(AnimPreviewer);
            }
        }

        #endregion

        #region DependencyProperty notification

        /// <summary>
        /// Assumes the new Layer is not null. The back-reference is set first, and then assigning
        /// AnimSequence rebuilds all events for the layer.
        /// </summary>
        private static void OnLayerChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            NotifyTimeline timeline = dependencyObject as NotifyTimeline;
            timeline.Layer.ParentTimeline = timeline;
            timeline.AnimSequence = timeline.Layer.AnimSequence;
        }

        private static void OnParentControlChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Reached whenever ParentControl changes, so a new slider is built from the new
            // control's previewer.
            NotifyTimeline timeline = dependencyObject as NotifyTimeline;
            timeline.CreateSlider();
        }

        #endregion

        #region Selection

        /// <summary>
        /// After the base selection, only this timeline's layer is marked selected among the
        /// parent's layers; every other layer is deselected.
        /// </summary>
        protected override void SelectSingle(TimelineEvent toSelect)
        {
            base.SelectSingle(toSelect);
            ParentLayeredTimeline.AnimLayers.ToList()
                .ForEach(x => x.IsSelected = x == this.Layer);
        }

        /// <summary>
        /// Builds a new list on each access, in child-timeline order and then selection order
        /// within each timeline. Drag start times and end times are paired by index, so this order
        /// must stay the same between both reads.
        /// </summary>
        private List<IAnimNotify> SelectedNotifiesOnAllTimelines
        {
            get
            {
                return ParentLayeredTimeline.ChildTimelines
                    .SelectMany(x => x.SelectedTimelineEvents)
                    .OfType<NotifyTimelineEvent>()
                    .Select(x => x.AnimNotify)
                    .ToList();
            }
        }

        #endregion

        #region event listeners

        /// <summary>
        /// The X position as a fraction of the width is scaled by the range; Minimum is 0, so no
        /// offset is added. For example, a click at 125 of 500 pixels with Maximum 2 gives 0.25 * 2
        /// = 0.5.
        /// </summary>
        private void Timeline_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            LastIndicatedLocation = (e.GetPosition(this).X / ActualWidth) * (Maximum - Minimum);
        }

        /// <summary>
        /// Only the first dragging callback captures start times; later callbacks leave them alone
        /// while DragStartTimes is non-null.
        /// </summary>
        private void Timeline_TimelineEventsDragging(IEnumerable<TimelineEvent> draggedEvents)
        {
            if (DragStartTimes == null)
            {
                DragStartTimes = new List<float>(SelectedNotifiesOnAllTimelines.Select(x => x.Time));
            }
        }

        private void Timeline_PreviewMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button release ends a drag, and only when a control with a transaction
            // stack is available.
            if (e.ChangedButton != MouseButton.Left || ParentControl == null) return;

            // This is a bit hackish. When we start dragging some events, we don't know
            // if each of them will ultimately move. So we assume they do until we know
            // otherwise.
            // When the drag is first started, we store off the times of all selected
            // notifies on all timelines, THEN we handle the drag.
            // When we finish dragging, we collect all of the new times and send it to the move transaction.

            if (DragStartTimes == null)
            {
                return; // no drag in progress.
            }

            // A drag across layers made the sibling timelines capture start times too, after this
            // one had moved its events. The drag ends for all of them, so the next drag captures
            // fresh start times wherever it starts.
            List<float> dragStartTimes = DragStartTimes;
            // Clears the drag state on every sibling timeline, this one included.
            ParentLayeredTimeline.ChildTimelines.ForEach(x => x.DragStartTimes = null);

            // If the selection count changed during the drag, times cannot be paired by index. No
            // transaction is recorded then, and the notifies stay where they were dragged.
            if (SelectedNotifiesOnAllTimelines.Count == 0 || SelectedNotifiesOnAllTimelines.Count != dragStartTimes.Count)
            {
                return;
            }

            List<float> newTimes = new List<float>(SelectedNotifiesOnAllTimelines.Select(x => x.Time));
            // Start times and new times line up index by index with the selected notifies.
            MoveNotifiesTransaction moveTransaction = new MoveNotifiesTransaction(
                SelectedNotifiesOnAllTimelines, dragStartTimes, newTimes);

            // we have already moved the notifies, so undo this to add it to the transaction stack
            moveTransaction.Undo();

            ParentControl.TransactionStack.Do(moveTransaction);
        }

        #endregion

        #region drag and drop

        /// <summary>
        /// The parent's IsDragging flag is kept in step with this timeline's drag state.
        /// </summary>
        private void NotifyTimeline_DragStarted()
        {
            ParentLayeredTimeline.IsDragging = true;
        }

        private void NotifyTimeline_DragStopped()
        {
            ParentLayeredTimeline.IsDragging = false;
        }

        /// <summary>
        /// The tooltip for a dragged item shows the same name that a drop would apply.
        /// </summary>
        private string NotifyTimeline_OnQueryEventTooltipDetails(IDataObject dragAndDropData)
        {
            return GetEventName(dragAndDropData);
        }

        /// <summary>
        /// Nothing is created here. The name and time are stored for the drop context menu
        /// commands, and if no menu is defined, the drop has no further effect.
        /// </summary>
        private void NotifyTimeline_OnEventDrop(DnDTimelineEvent dndGhostEvent, IDataObject dragAndDropData)
        {
            if (EditorContext == null || AnimSequence == null) return;
            LastDragDropString = GetEventName(dragAndDropData);
            LastDragDropTime = (float)dndGhostEvent.Value;

            if (DropTargetContextMenu != null)
            {
                DropTargetContextMenu.Placement = PlacementMode.MousePoint;
                DropTargetContextMenu.PlacementTarget = this;
                DropTargetContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// The notify type comes from the menu item's command parameter, and the time from the last
        /// drop.
        /// </summary>
        private void DropCreateNotify_Execute(string type)
        {
            DragDropNewNotify(type, LastDragDropTime, false);
        }

        /// <summary>
        /// Like DropCreateNotify_Execute, but the dropped name is applied to the conditional
        /// notify's child.
        /// </summary>
        private void DropCreateConditionalNotify_Execute(string type)
        {
            DragDropNewNotify(type, LastDragDropTime, true);
        }

        /// <summary>
        /// Gets the unmanaged type name of the notify event dropped. 
        /// Currently this is just the name of the ak event.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        private string GetEventName(IDataObject dataObject)
        {
            try
            {
                Clipboard.SetDataObject(dataObject);
                return EditorContext.GetWwiseEventFromClipboard();
            }
            finally
            {
                // don't leave random data in the user's clipboard
                System.Windows.Clipboard.Clear();
            }
        }

        /// <summary>
        /// Runs an add transaction, writes the dropped name into a property chosen by the notify
        /// type, and then selects only the new notify. For example, a footstep notify receives the
        /// name in WwiseEvent, and an unlisted type receives it in Comment.
        /// </summary>
        private void DragDropNewNotify(string type, float time, bool conditionalNotify)
        {
            IAnimNotify newNotify = null;
            IAnimNotify updateNotify = null;

            if (conditionalNotify)
            {
                var transaction = new AddConditionalNotifyTransaction(
                    ParentControl, AnimSequence,
                    type, this.Layer.Id, time);

                ParentControl.TransactionStack.Do(transaction);

                newNotify = transaction.NewNotify;
                // For a conditional notify, the name goes to its child notify, not to the wrapper.
                updateNotify = ((IAnimNotifyConditional)newNotify).Child;
            }
            else
            {
                var transaction = new AddNotifyTransaction(ParentControl, AnimSequence, type, this.Layer.Id, time);
                ParentControl.TransactionStack.Do(transaction);
                newNotify = transaction.NewNotify;
                updateNotify = newNotify;
            }

            if (!String.IsNullOrEmpty(LastDragDropString))
            {
                string key;
                switch (updateNotify.ActualTypeName)
                {
                    case WWiseEventType: key = "EventName"; break;
                    case FootstepEventType: key = "WwiseEvent"; break;
                    default: key = "Comment"; break;
                }

                updateNotify.ObjectProperties[key].StringValue = LastDragDropString;
            }

            SelectNone();
            // The new notify must already have an event on this timeline, created by
            // HandleNotifyAdd when the notify appears in AnimSequence.AnimNotifies. Otherwise
            // First throws.
            TimelineEvents.First(x => (x as NotifyTimelineEvent).AnimNotify == newNotify).IsSelected = true;
        }

        #endregion

        #region commands

        /// <summary>
        /// Does nothing when no context is set or no notify types are offered. Cancelling the
        /// dialog creates nothing.
        /// </summary>
        private void ShowChooseTypeMenu()
        {
            if (EditorContext == null || EditorContext.NotifyTypes.Count == 0) return;

            NewNotifyWindow dlg = new NewNotifyWindow(EditorContext.NotifyTypes);
            if (dlg.ShowDialog() == true)
            {
                // The new notify is placed at the last clicked or playhead time, on this layer.
                // No name was dropped for it, so an earlier drop's name is not applied.
                LastDragDropString = null;
                DragDropNewNotify(dlg.ChosenType, (float)LastIndicatedLocation, false);
            }
        }

        private double LastIndicatedLocation
        {
            get { return lastIndicatedLocation; }
            set { lastIndicatedLocation = value; }
        }

        /// <summary>
        /// Uses the location recorded by the last mouse down on this timeline.
        /// </summary>
        private void AddHereCommand_Execute()
        {
            ShowChooseTypeMenu();
        }

        /// <summary>
        /// Moves the target time to the playhead before the dialog opens.
        /// </summary>
        private void AddAtPlayheadCommand_Execute()
        {
            LastIndicatedLocation = AnimPreviewer.CurrentTime;
            ShowChooseTypeMenu();
        }

        /// <summary>
        /// Pastes clipboard text as notifies on this layer at the last indicated time, after
        /// clearing the current selection; empty clipboard text does nothing.
        /// </summary>
        private void PasteHereCommand_Execute()
        {
            if (AnimSequence == null) return;

            string safeClipboardData = ClipboardHelper.SafeGetClipboardData();
            if (string.IsNullOrEmpty(safeClipboardData)) return;

            SelectNone();
            PasteNotifiesTransaction transaction = new PasteNotifiesTransaction(
                ParentControl, AnimSequence,
                safeClipboardData, this.Layer.Id, (float)LastIndicatedLocation);

            ParentControl.TransactionStack.Do(transaction);
        }

        /// <summary>
        /// Selects every notify event on this layer only; selections on other layers are cleared by
        /// SelectNone first.
        /// </summary>
        private void SelectAllOnLayerCommand_Execute()
        {
            SelectNone();
            NotifyTimelineEvents.ToList().ForEach(x => SelectAdditional(x, true));
        }

        /// <summary>
        /// Disabled without a previewer, because the snap reads its CurrentTime.
        /// </summary>
        private bool SnapToPlayheadCommand_CanExecute()
        {
            return AnimPreviewer != null;
        }

        private void SnapToPlayheadCommand_Execute()
        {
            // Every selected notify on all layers gets the same time, in one undoable step.
            List<IAnimNotify> notifies = SelectedNotifiesOnAllTimelines;
            ParentControl.TransactionStack.Do(new MoveNotifiesTransaction(notifies, notifies.Select(x => x.Time), notifies.Select(x => AnimPreviewer.CurrentTime)));
        }

        /// <summary>
        /// Enabled only with an editor context and a sequence to show.
        /// </summary>
        private bool ShowPropertiesWindowCommand_CanExecute()
        {
            return EditorContext != null && AnimSequence != null;
        }

        /// <summary>
        /// Collects only the notifies selected on this timeline, not those on sibling layers, and
        /// skips any event that is not a notify event.
        /// </summary>
        public void ShowPropertiesWindowCommand_Execute()
        {
            List<IAnimNotify> toShow = new List<IAnimNotify>();

            foreach (TimelineEvent timelineEvent in SelectedTimelineEvents)
            {
                if (timelineEvent is NotifyTimelineEvent)
                {
                    toShow.Add((timelineEvent as NotifyTimelineEvent).AnimNotify);
                }
            }

            EditorContext.IsPropertyWindowOpen = true;
            EditorContext.UpdatePropertiesWindow(toShow);
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Starts with an empty handler, so NotifyPropertyChanged can raise the event without a
        /// null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
