/*
 * Hosts the anim notify editor: it keeps the selected mesh, anim set and sequence in step with
 * their combo boxes and list box, and pushes each choice to the previewer, the notify table and
 * the layered timeline. Selection and highlight are mirrored both ways between the notify table
 * and the timeline. EventSynchronizer guards stop each mirror or combo update from re-entering its
 * own handler. Routed commands drive clipboard, undo/redo, paste and property-window actions.
 * Edits go through a shared TransactionStack, which is cleared whenever the sequence changes.
 * Per-mesh camera positions are saved to and restored from application settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.AnimNotifyEditor.Transactions;
using JalraRia.SybeRel.Properties;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Interaction logic for AnimNotifyEditorControl.xaml
    /// </summary>
    public partial class AnimNotifyEditorControl : UserControl,
        IAnimNotifyEditorControl, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Pastes onto the single selected layer; bound to Ctrl+Alt+V in the static constructor.
        /// </summary>
        public static readonly RoutedUICommand PasteHere =
            new RoutedUICommand("PasteHere", "PasteHere", typeof(AnimNotifyEditorControl));

        /// <summary>
        /// Opens the property window for the selected notifies; bound to F4.
        /// </summary>
        public static readonly RoutedUICommand ShowPropertiesWindow =
            new RoutedUICommand("ShowPropertiesWindow", "ShowPropertiesWindow", 
                typeof(AnimNotifyEditorControl));

        /// <summary>
        /// Selects every notify on the single selected layer; bound to Ctrl+Alt+A.
        /// </summary>
        public static readonly RoutedUICommand SelectAllOnLayer =
            new RoutedUICommand("SelectAllOnLayer", "SelectAllOnLayer",
                typeof(AnimNotifyEditorControl));

        /// <summary>
        /// Gestures are added once per type here, so every control instance shares the same key
        /// bindings.
        /// </summary>
        static AnimNotifyEditorControl()
        {
            PasteHere.InputGestures.Add(new KeyGesture(
                Key.V, ModifierKeys.Alt | ModifierKeys.Control));
            ShowPropertiesWindow.InputGestures.Add(new KeyGesture(Key.F4));
            SelectAllOnLayer.InputGestures.Add(new KeyGesture(
                Key.A, ModifierKeys.Alt | ModifierKeys.Control));
        }

        // ----------------------------------------------------------------------------
        private TransactionStack transactionStack;
        /// <summary>
        /// Created lazily on first access, so callers never see null. The same stack is reset each
        /// time a new sequence is selected.
        /// </summary>
        public TransactionStack TransactionStack
        {
            get
            {
                if (transactionStack == null)
                {
                    transactionStack = new TransactionStack();
                }
                return transactionStack;
            }
        }

        private BaseAnimPreviewer animPreviewer;
        /// <summary>
        /// The setter forwards the previewer to the playback control and, when present, to the
        /// notify table. Null is accepted and is what the parameterless constructor assigns.
        /// </summary>
        public BaseAnimPreviewer AnimPreviewer
        {
            get { return animPreviewer; }
            set
            {
                animPreviewer = value;
                playbackControl.AnimPreviewer = value;
                if (NotifyTable != null)
                {
                    NotifyTable.AnimPreviewer = AnimPreviewer;
                }
                NotifyPropertyChanged("AnimPreviewer");
            }
        }

        private IntPtr PreviewWindowHwnd;
        private NativeControlHost NativePreviewControl;

        private NotifyTable NotifyTable
        {
            get { return notifyTable; }
        }

        private LayeredTimeline LayeredTimeline
        {
            get { return layeredTimeline; }
        }

        public PlaybackControl PlaybackControl
        {
            get { return playbackControl; }
        }

        /// <summary>
        /// Returns a fresh empty list when there is no editor context, so bindings and Exists/Find
        /// calls never get null. Adding to that empty list has no effect on any context.
        /// </summary>
        public List<ISkeletalMesh> AvailableMeshes
        {
            get
            {
                if (EditorContext != null)
                {
                    return EditorContext.SkelMeshes;
                }
                return new List<ISkeletalMesh>();
            }
        }

        public List<IAnimSet> AvailableAnimSets
        {
            get
            {
                if (EditorContext != null)
                {
                    return EditorContext.AnimSets;
                }
                return new List<IAnimSet>();
            }
        }

        /// <summary>
        /// Depends on SelectedAnimSet, which is why the anim set setter also raises a change
        /// notification for this property.
        /// </summary>
        public List<IAnimSequence> AvailableAnimSequences
        {
            get
            {
                if (SelectedAnimSet != null)
                {
                    return SelectedAnimSet.AnimSequences;
                }
                return new List<IAnimSequence>();
            }
        }

        private ISkeletalMesh selectedMesh = null;
        /// <summary>
        /// The order matters. SaveSettings runs while selectedMesh still holds the old mesh, so
        /// that mesh's camera is stored under its own name. ApplySettings runs after the previewer
        /// has the new mesh and restores that mesh's camera. Any extra mesh is cleared each time
        /// the main mesh changes.
        /// </summary>
        public ISkeletalMesh SelectedMesh
        {
            get { return selectedMesh; }
            set
            {
                SaveSettings();

                selectedMesh = value;
                // The current sequence is told about the new mesh, matching what the sequence
                // setter does when the sequence changes instead.
                if (selectedMesh != null && SelectedAnimSequence != null)
                {
                    SelectedAnimSequence.OnSelected(selectedMesh);
                }                

                if (AnimPreviewer != null)
                {
                    AnimPreviewer.SetMesh(value);
                }

                ApplySettings();

                SelectedExtraMesh = null;
                extraMeshesCombo.SelectedItem = null;
            }
        }

        private ISkeletalMesh selectedExtraMesh = null;
        public ISkeletalMesh SelectedExtraMesh
        {
            get { return selectedExtraMesh; }
            set
            {
                selectedExtraMesh = value;
                if (AnimPreviewer != null)
                {
                    AnimPreviewer.SetExtraMesh(value);
                }
            }
        }

        /// <summary>
        /// Selecting a set also picks its mesh, syncs the set combo and falls through to selecting
        /// its first sequence. Null clears the combo and the sequence, then returns early.
        /// </summary>
        private IAnimSet selectedAnimSet = null;
        public IAnimSet SelectedAnimSet
        {
            get { return selectedAnimSet; }
            set
            {
                selectedAnimSet = value;
                NotifyPropertyChanged("SelectedAnimSet");
                NotifyPropertyChanged("AvailableAnimSequences");

                if (AnimPreviewer != null)
                {
                    AnimPreviewer.SetAnimSet(value);
                }

                if (selectedAnimSet == null)
                {
                    // Change to null AnimSet
                    if (!SetSelectedAnimSetSynchronizer.InUse)
                    {
                        using (SetSelectedAnimSetSynchronizer.Use())
                        {
                            animSetsCombo.SelectedIndex = -1;
                        }
                    }
                    SelectedAnimSequence = null;
                    return;
                }

                // Defaults to the first mesh when the set names no mesh or its mesh cannot be
                // found. For example, a set whose MeshName matches the entry at index 2 selects
                // index 2, while an unmatched name gives -1 and falls back to 0.
                int meshesCombo_index = 0;
                if (!String.IsNullOrEmpty(selectedAnimSet.MeshName))
                {
                    // Make sure the associated mesh has been loaded
                    selectedAnimSet.EnsureMeshLoaded();

                    // Refresh the skelmesh list if the mesh has not shown up in the
                    // editor context yet
                    if (EditorContext.SkelMeshes.FirstOrDefault(
                        x => string.Equals(x.Name, selectedAnimSet.MeshName)) == null)
                    {
                        // The list is rebuilt only when the mesh is missing, after
                        // EnsureMeshLoaded may have loaded it. Bindings are then told that
                        // AvailableMeshes changed.
                        EditorContext.RefreshSkelMeshes();
                        NotifyPropertyChanged("AvailableMeshes");
                    }

                    // Set meshesCombo_index to the index of the mesh that matches
                    meshesCombo_index = EditorContext.SkelMeshes.FindIndex(
                        x => string.Equals(x.Name, selectedAnimSet.MeshName));
                    if (meshesCombo_index == -1)
                    {
                        meshesCombo_index = 0;
                    }
                }
                // Only the combo is set here. SelectedMesh follows through the combo's
                // SelectionChanged route to MeshesCombo_SelectionChanged, not by direct
                // assignment.
                meshesCombo.SelectedIndex = meshesCombo_index;

                // Sync the anim set combo with the selected AnimSet
                if (!SetSelectedAnimSetSynchronizer.InUse)
                {
                    using (SetSelectedAnimSetSynchronizer.Use())
                    {
                        // Matches by name, so an equivalent instance from a refreshed list still
                        // selects correctly. No match gives -1, which clears the combo.
                        animSetsCombo.SelectedIndex = AvailableAnimSets.FindIndex(
                            x => x.Name == selectedAnimSet.Name);
                    }
                }

                // Set the SelectedAnimSequence to the first sequence in the set
                // Null if AnimSequences is empty
                SelectedAnimSequence = selectedAnimSet.AnimSequences.Count > 0 ?
                    selectedAnimSet.AnimSequences[0] : null;
            }
        }

        private IAnimSequence selectedAnimSequence = null;
        /// <summary>
        /// Changing the sequence resets the undo history, rebuilds the timeline and notify table,
        /// rewinds the previewer and syncs the list box. Undo entries never cross sequences.
        /// </summary>
        public IAnimSequence SelectedAnimSequence
        {
            get { return selectedAnimSequence; }
            set
            {
                selectedAnimSequence = value;
                if (selectedAnimSequence != null)
                {
                    // Called with the current SelectedMesh, which may be null before a mesh is
                    // chosen.
                    selectedAnimSequence.OnSelected(SelectedMesh);
                }
                    
                // Transactions refer to the previous sequence's notifies, so they are discarded
                // rather than left undoable against the new sequence.
                TransactionStack.Reset();

                // The timeline is given the sequence first. NotifyTable.Setup then takes the
                // timeline's layer ids, so the table lists the same layers the timeline just
                // built.
                LayeredTimeline.AnimSequence = value;
                NotifyTable.Setup(value, LayeredTimeline.AnimLayers.Select(x => x.Id));

                if (AnimPreviewer != null)
                {
                    AnimPreviewer.SetAnimSequence(value);
                    AnimPreviewer.ShowParticles = true;
                    AnimPreviewer.ShowParticles = false;
                    AnimPreviewer.StartTime = 0.0f;
                    AnimPreviewer.CurrentTime = 0.0f;
                }

                if (!SetSelectedAnimSequenceSynchronizer.InUse)
                {
                    using (SetSelectedAnimSequenceSynchronizer.Use())
                    {
                        if (value == null)
                        {
                            animSequencesListBox.SelectedIndex = -1;
                        }
                        else
                        {
                            // Looks up by name in AvailableAnimSequences, which comes from the
                            // selected set. A sequence outside that set gives -1 and clears the
                            // list box selection.
                            animSequencesListBox.SelectedIndex = AvailableAnimSequences.FindIndex(
                                x => x.Name == value.Name);
                            // Keeps the chosen sequence visible when it was selected from code
                            // rather than by clicking.
                            animSequencesListBox.ScrollIntoView(
                                animSequencesListBox.SelectedItem);
                        }
                    }
                }
            }
        }

        private IAnimNotifyEditorContext editorContext = null;
        /// <summary>
        /// Assigning the context, even the same instance again, raises change notifications for
        /// every list derived from it. It also hands the context to the notify table, which
        /// OnDataChangedExternally relies on.
        /// </summary>
        public IAnimNotifyEditorContext EditorContext
        {
            get { return editorContext; }
            set
            {
                editorContext = value;
                NotifyPropertyChanged("EditorContext");

                NotifyPropertyChanged("AvailableMeshes");
                NotifyPropertyChanged("AvailableAnimSets");
                NotifyPropertyChanged("AvailableAnimSequences");

                NotifyTable.EditorContext = EditorContext;
            }
        }

        // Indicates whether the SelectedAnimSet property is being set from within the
        // AnimSetsListBox_SelectionChanged handler.
        // This is to prevent the SelectedIndex from being re-entrantly set.
        EventSynchronizer SetSelectedAnimSetSynchronizer = new EventSynchronizer();

        // Same as above but for setting the animSequencesListBox.SelectedIndex property
        EventSynchronizer SetSelectedAnimSequenceSynchronizer = new EventSynchronizer();

        // Same as above but for NotifyTable / LayeredTimeline selection
        EventSynchronizer SelectionChangedSynchronizer = new EventSynchronizer();

        // Same as above but for NotifyTable / LayeredTimeline highlighting
        EventSynchronizer HighlightChangedSynchronizer = new EventSynchronizer();

        // ----------------------------------------------------------------------------

        public AnimNotifyEditorControl()
        {
            // The handlers below are subscribed only after InitializeComponent, because the named
            // table, timeline and playback elements exist only from then on.
            InitializeComponent();
            // Passes null through the setter so the playback control and notify table start in a
            // known, previewer-less state.
            AnimPreviewer = null;

            NotifyTable.ParentControl = this;
            LayeredTimeline.ParentControl = this;
            NotifyTable.ItemSelector.SelectionChanged += NotifyTable_SelectionChanged;
            NotifyTable.ItemHighlighter.HighlightChanged += NotifyTable_HighlightChanged;
            LayeredTimeline.EventSelectionChanged += LayeredTimeline_EventSelectionChanged;
            LayeredTimeline.EventHighlightChanged += LayeredTimeline_EventHighlightChanged;
        }

        /// <summary>
        /// AnimPreviewer is set before EditorContext so the previewer is already in place when the
        /// context setter notifies bindings. The window handle is only stored here and is used when
        /// the control loads.
        /// </summary>
        public AnimNotifyEditorControl(IAnimNotifyEditorContext context,
            BaseAnimPreviewer previewer, IntPtr previewWindowHwnd)
            : this()
        {
            AnimPreviewer = previewer;
            EditorContext = context;
            PreviewWindowHwnd = previewWindowHwnd;
        }

        /// <summary>
        /// Reapplies the context to refresh every bound list, then reselects the previous mesh, set
        /// and sequence by name. Items that no longer exist stay as the setters left them.
        /// </summary>
        public void OnDataChangedExternally()
        {
            ISkeletalMesh oldMesh = SelectedMesh;
            IAnimSet oldAnimSet = SelectedAnimSet;
            IAnimSequence oldAnimSequence = SelectedAnimSequence;

            EditorContext = EditorContext;

            if (oldMesh != null && AvailableMeshes.Exists(x => x.Name == oldMesh.Name))
            {
                SelectedMesh = AvailableMeshes.Find(x => x.Name == oldMesh.Name);
            }

            if (oldAnimSet != null && AvailableAnimSets.Exists(x => x.Name == oldAnimSet.Name))
            {
                // Setting the anim set resets the sequence to the set's first one. That is why the
                // old sequence is restored only after this step.
                SelectedAnimSet = AvailableAnimSets.Find(x => x.Name == oldAnimSet.Name);
            }

            if (oldAnimSequence != null && 
                AvailableAnimSequences.Exists(x => x.Name == oldAnimSequence.Name))
            {
                SelectedAnimSequence = AvailableAnimSequences.Find(
                    x => x.Name == oldAnimSequence.Name);
            }
        }

        /// <summary>
        /// Settings are saved first so the current mesh's camera is kept. Handlers are unsubscribed
        /// before the table and timeline are disposed, so no mirror event runs during teardown.
        /// </summary>
        public void Dispose()
        {
            SaveSettings();
            NotifyTable.ItemSelector.SelectionChanged -= NotifyTable_SelectionChanged;
            NotifyTable.ItemHighlighter.HighlightChanged -= NotifyTable_HighlightChanged;
            LayeredTimeline.EventSelectionChanged -= LayeredTimeline_EventSelectionChanged;
            LayeredTimeline.EventHighlightChanged -= LayeredTimeline_EventHighlightChanged;
            NotifyTable.Dispose();
            LayeredTimeline.Dispose();
            if (AnimPreviewer != null)
            {
                AnimPreviewer.Dispose();
            }
        }

        // ----------------------------------------------------------------------------

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            // Built on Loaded rather than in the constructor because the border's ActualWidth and
            // ActualHeight are only measured after layout. The host embeds the stored preview
            // window handle.
            NativePreviewControl = new NativeControlHost(NativeHostBorder.ActualWidth,
                NativeHostBorder.ActualHeight, PreviewWindowHwnd);
            NativeHostBorder.Child = NativePreviewControl;

            // Defaults to the first available mesh and anim set when none were chosen before
            // loading. Selecting the set also selects its first sequence.
            if (SelectedMesh == null && AvailableMeshes.Count > 0)
            {
                SelectedMesh = AvailableMeshes[0];
            }
            if (SelectedAnimSet == null && AvailableAnimSets.Count > 0)
            {
                SelectedAnimSet = AvailableAnimSets[0];
            }
        }

        private void This_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles playback, but is ignored while a TextBox has focus so typed spaces
            // still reach the text.
            if (e.Key == Key.Space)
            {
                // space
                if (AnimPreviewer == null || e.OriginalSource is TextBox)
                {
                    return;
                }

                if (AnimPreviewer.IsPlaying)
                {
                    AnimPreviewer.Stop();
                }
                else
                {
                    AnimPreviewer.Play();
                }
                // The playback control is refreshed after toggling so its buttons match the
                // previewer's new state.
                playbackControl.RefreshPlaybackState();
            }

            else if (e.Key == Key.Home)
            {
                // Home
                if (AnimPreviewer == null)
                {
                    return;
                }
                // Home rewinds both the current and the start time to zero, as selecting a
                // sequence does.
                AnimPreviewer.CurrentTime = 0.0f;
                AnimPreviewer.StartTime = 0.0f;
            }
        }

        public void SelectNotifies(IEnumerable<IAnimNotify> toSelect)
        {
            NotifyTable.ItemSelector.SetSelection(toSelect);
        }

        /// <summary>
        /// Mirrors one timeline event's selection state into the notify table. Holding the
        /// synchronizer makes the table's resulting SelectionChanged return at once instead of
        /// rewriting the timeline.
        /// </summary>
        private void LayeredTimeline_EventSelectionChanged(TimelineEvent timelineEvent)
        {
            if (SelectionChangedSynchronizer.InUse)
            {
                return;
            }

            using (SelectionChangedSynchronizer.Use())
            {
                var notifyEvent = timelineEvent as NotifyTimelineEvent;
                // Timeline events that are not notify events have nothing to mirror.
                if (notifyEvent == null)
                {
                    return;
                }

                var notify = notifyEvent.AnimNotify;
                if (timelineEvent.IsSelected)
                {
                    NotifyTable.ItemSelector.AddToSelection(notify);
                }
                else
                {
                    NotifyTable.ItemSelector.RemoveFromSelection(notify);
                }
                UpdatePropertiesWindowIfOpen();
            }
        }

        /// <summary>
        /// Highlighting is single-valued in the table, so un-highlighting any notify event clears
        /// the table's highlight entirely.
        /// </summary>
        private void LayeredTimeline_EventHighlightChanged(TimelineEvent timelineEvent)
        {
            if (HighlightChangedSynchronizer.InUse)
            {
                return;
            }

            using (HighlightChangedSynchronizer.Use())
            {
                var notifyEvent = timelineEvent as NotifyTimelineEvent;
                if (notifyEvent == null)
                {
                    return;
                }

                IAnimNotify notify = notifyEvent.AnimNotify;
                if (timelineEvent.IsHighlighted)
                {
                    NotifyTable.ItemHighlighter.Highlighted = notify;
                }
                else
                {
                    NotifyTable.ItemHighlighter.Highlighted = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the timeline selection from the table. Events whose notify is in the table's
        /// selection are selected, and all others are deselected.
        /// </summary>
        private void NotifyTable_SelectionChanged()
        {
            if (SelectionChangedSynchronizer.InUse)
            {
                return;
            }

            using (SelectionChangedSynchronizer.Use())
            {
                foreach (NotifyTimeline timeline in LayeredTimeline.ChildTimelines)
                {
                    timeline.ChangeTimelineEventSelection(
                        x => NotifyTable.ItemSelector.SelectionContains(
                        ((NotifyTimelineEvent)x).AnimNotify),
                        true);
                    timeline.ChangeTimelineEventSelection(
                        x => !NotifyTable.ItemSelector.SelectionContains(
                        ((NotifyTimelineEvent)x).AnimNotify),
                        false);
                }

                // A layer left with no selected events is deselected, so the single-layer checks
                // for PasteHere and SelectAllOnLayer see a consistent layer selection.
                foreach (var layer in LayeredTimeline.AnimLayers)
                {
                    if (layer.ParentTimeline != null &&
                        layer.ParentTimeline.SelectedTimelineEvents.Count == 0)
                    {
                        layer.IsSelected = false;
                    }
                }
                // A property window that is already open is refreshed for the new selection. A
                // closed one stays closed.
                UpdatePropertiesWindowIfOpen();
            }
        }

        private void NotifyTable_HighlightChanged()
        {
            if (HighlightChangedSynchronizer.InUse)
            {
                return;
            }

            using (HighlightChangedSynchronizer.Use())
            {
                foreach (NotifyTimeline timeline in LayeredTimeline.ChildTimelines)
                {
                    // The same two-pass pattern as selection: the event matching the highlighted
                    // notify is highlighted, and every other event is cleared.
                    timeline.ChangeTimelineEventHighlight(
                        x => NotifyTable.ItemHighlighter.Highlighted ==
                        ((NotifyTimelineEvent)x).AnimNotify,
                        true);
                    timeline.ChangeTimelineEventHighlight(
                        x => NotifyTable.ItemHighlighter.Highlighted !=
                        ((NotifyTimelineEvent)x).AnimNotify,
                        false);
                }
            }
        }

        private void UpdatePropertiesWindowIfOpen()
        {
            if (EditorContext.IsPropertyWindowOpen)
            {
                // Runs the same handler as F4, which reopens the window and passes it the current
                // selection.
                ShowPropertiesWindow.Execute(null, this);
            }
        }

        #region Command Handlers

        // ---------------------

        private void HelpCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            WebUtils.OpenWebPageInBrowser("http://wiki.example:8080/display/SW/Anim+Notify+Editor");
        }

        private void PasteHereCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // ElementAt(0) relies on CanPasteHereExecuteHandler allowing the command only when
            // exactly one layer is selected.
            LayeredTimeline.SelectedLayers.ElementAt(0).ParentTimeline.PasteHereCommand.Execute(null);
        }

        private void CanPasteHereExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (LayeredTimeline.SelectedLayers.Count() == 1);
        }

        private void ShowPropertiesWindowCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Marks the window open before filling it, so later selection changes refresh it
            // through UpdatePropertiesWindowIfOpen.
            EditorContext.IsPropertyWindowOpen = true;
            EditorContext.UpdatePropertiesWindow(NotifyTable.ActualSelectedNotifies);
        }

        private void SelectAllOnLayerCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Guarded by CanSelectAllOnLayerExecuteHandler, which requires exactly one selected
            // layer.
            LayeredTimeline.SelectedLayers.ElementAt(0).ParentTimeline.SelectAllOnLayerCommand.Execute(null);
        }

        private void CanSelectAllOnLayerExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (LayeredTimeline.SelectedLayers.Count() == 1);
        }

        // ---------------------

        private void UndoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            TransactionStack.Undo();
        }

        private void RedoCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            TransactionStack.Redo();
        }

        private void CanUndoExecuteCommandHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TransactionStack.CanUndo;
        }

        private void CanRedoExecuteCommandHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TransactionStack.CanRedo;
        }

        // ---------------------

        private void DeleteCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyTable.DeleteSelectedNotifies();
        }

        private void CanDeleteExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = NotifyTable.AnyItemsSelected;
        }

        private void CutCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Cut serializes the selection in the same way as Copy, then removes it with the
            // silent delete variant rather than DeleteSelectedNotifies.
            ClipboardHelper.SafeSetClipboardData(AnimNotifySerializer.Serialize(
                NotifyTable.ActualSelectedNotifies, EditorContext));
            NotifyTable.DeleteSelectedNotifiesSilently();
        }

        private void CanCutExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Guards against a missing table, unlike the Delete check.
            e.CanExecute = (NotifyTable != null) ? NotifyTable.AnyItemsSelected : false;
        }

        private void CopyCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ClipboardHelper.SafeSetClipboardData(AnimNotifySerializer.Serialize(
                NotifyTable.ActualSelectedNotifies, EditorContext));
        }

        private void CanCopyExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (NotifyTable != null) ? NotifyTable.AnyItemsSelected : false;
        }

        private void PasteCommandHandler(object sender, ExecutedRoutedEventArgs e)

        {
            // Does nothing without a sequence to paste into, or when the clipboard has no text.
            if (SelectedAnimSequence == null)
            {
                return;
            }

            string clipboardData = ClipboardHelper.SafeGetClipboardData();
            if (String.IsNullOrEmpty(clipboardData))
            {
                return;
            }

            // Pastes onto the selected layer, or onto layer id 0 when no layer is selected.
            int layerId = (LayeredTimeline.SelectedLayer != null) ?
                LayeredTimeline.SelectedLayer.Id : 0;
            var pasteTrans = new PasteNotifiesTransaction(
                this,
                SelectedAnimSequence,
                clipboardData,
                layerId,
                null);
            // Paste goes through the transaction stack so it can be undone. The pasted notifies
            // then become the table's selection, which mirrors into the timeline.
            TransactionStack.Do(pasteTrans);

            NotifyTable.ItemSelector.SetSelection(pasteTrans.PastedNotifies);
        }

        private void CanPasteExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled. Empty clipboards and a missing sequence are handled inside
            // PasteCommandHandler instead.
            e.CanExecute = true;
        }

        private void SelectAllCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyTable.ItemSelector.SelectAll();
        }

        private void CanSelectAllExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion // Command Handlers

        #region Temporary UI events

        private void MeshesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedMesh = meshesCombo.SelectedItem as ISkeletalMesh;
        }

        private void ExtraMeshesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedExtraMesh = extraMeshesCombo.SelectedItem as ISkeletalMesh;
        }

        /// <summary>
        /// Entering the synchronizer before assigning makes the SelectedAnimSet setter skip writing
        /// back to animSetsCombo.
        /// </summary>
        private void AnimSetsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!SetSelectedAnimSetSynchronizer.InUse)
            {
                using (SetSelectedAnimSetSynchronizer.Use())
                {
                    SelectedAnimSet = (IAnimSet)animSetsCombo.SelectedItem;
                }
            }
        }

        /// <summary>
        /// Same guard as the set handler, so the sequence setter does not reset
        /// animSequencesListBox while the box itself is changing.
        /// </summary>
        private void AnimSequencesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!SetSelectedAnimSequenceSynchronizer.InUse)
            {
                using (SetSelectedAnimSequenceSynchronizer.Use())
                {
                    SelectedAnimSequence = (IAnimSequence)animSequencesListBox.SelectedItem;
                }
            }
        }

        #endregion // Temporary UI events

        #region Camera Positions

        /// <summary>
        /// Camera position and rotation are stored as strings keyed by mesh name, so meshes sharing
        /// a name share one camera. The dictionaries are created on first use. Settings are saved
        /// on every call, even when there is no mesh or previewer to store.
        /// </summary>
        void SaveSettings()
        {
            if (SelectedMesh != null && AnimPreviewer != null)
            {
                if (Settings.Default.CameraPositions == null)
                {
                    Settings.Default.CameraPositions = new StringDictionary();
                }
                if (Settings.Default.CameraRotations == null)
                {
                    Settings.Default.CameraRotations = new StringDictionary();
                }

                Settings.Default.CameraPositions[selectedMesh.Name] = 
                    AnimPreviewer.CameraPosition.ToString();
                Settings.Default.CameraRotations[selectedMesh.Name] = 
                    AnimPreviewer.CameraRotation.ToString();
            }
            Settings.Default.Save();
        }

        /// <summary>
        /// Restores only the entries present for the current mesh's name, parsing each string back
        /// through the Vector3d string constructor. A mesh with no saved entry keeps the
        /// previewer's current camera.
        /// </summary>
        void ApplySettings()
        {
            if (SelectedMesh != null && AnimPreviewer != null)
            {
                if (Settings.Default.CameraPositions != null &&
                    Settings.Default.CameraPositions.ContainsKey(selectedMesh.Name))
                {
                    AnimPreviewer.CameraPosition =
                        new Vector3d(Settings.Default.CameraPositions[selectedMesh.Name]);
                }

                if (Settings.Default.CameraRotations != null &&
                    Settings.Default.CameraRotations.ContainsKey(selectedMesh.Name))
                {
                    AnimPreviewer.CameraRotation =
                        new Vector3d(Settings.Default.CameraRotations[selectedMesh.Name]);
                }
            }
        }

        #endregion // Camera Positions

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A plain INotifyPropertyChanged raise. Property names are passed as literal strings, so
        /// renaming a property means updating these strings and the bindings that use them.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
