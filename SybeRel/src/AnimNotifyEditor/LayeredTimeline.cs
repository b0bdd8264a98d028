/*
 * Shows one row (AnimLayer) for each layer id of an animation sequence and keeps those rows in
 * step with the sequence's LayerNames collection. It also exposes the time range and tick spacing
 * that the timeline views use. Setting AnimSequence rebuilds the rows, sets the range from the
 * sequence length, selects the first row and subscribes to LayerNames changes; Dispose removes
 * that subscription and disposes the rows. The add and remove layer commands act only through
 * transactions on the parent control's transaction stack, and the rows then follow from the Add
 * and Remove events of LayerNames. ParentControl must be set before a non-null sequence is
 * assigned, because each row is built with its transaction stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraRia.NinjaGUI;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.AnimNotifyEditor.Transactions;
using System.Linq;
namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Interaction logic for LayeredTimeline.xaml
    /// </summary>
    public partial class LayeredTimeline : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Both commands are bound to their handlers in RegisterCommands, which the constructor
        /// calls.
        /// </summary>
        public static readonly RoutedUICommand AddLayerCommand = new RoutedUICommand("Add Layer", "AddLayerCommand", typeof(LayeredTimeline));
        public static readonly RoutedUICommand RemoveLayersCommand = new RoutedUICommand("Remove Layers", "RemoveLayersCommand", typeof(LayeredTimeline));

        public AnimNotifyEditorControl ParentControl { get; set; }
        public IAnimNotifyEditorContext EditorContext { get { return ParentControl.EditorContext; } }
        /// <summary>
        /// Rows without a timeline are skipped, and a new list is built on every read.
        /// </summary>
        public List<NotifyTimeline> ChildTimelines { get { return AnimLayersPrivate.Where(x => x.ParentTimeline != null).Select(x => x.ParentTimeline).ToList(); } }

        /// <summary>
        /// The single backing store for the rows; PopulateLayers replaces its whole contents with
        /// Reset.
        /// </summary>
        CustomObservableCollection<AnimLayer> AnimLayersPrivate = new CustomObservableCollection<AnimLayer>();
        double minimum;
        double maximum;
        bool isDragging;
        ReadOnlyObservableCollection<AnimLayer> animLayers;
        IAnimSequence animSequence;

        public AnimLayer SelectedLayer
        {
            get { return trackEditor.SelectedItem != null ? trackEditor.SelectedItem as AnimLayer : null; }
            private set { trackEditor.SelectedItem = value; }
        }
        public IEnumerable<AnimLayer> SelectedLayers { get { return trackEditor.SelectedItems.Cast<AnimLayer>(); } }
        /// <summary>
        /// Gives 0 when nothing is selected, which is also the id of the single row made for a
        /// sequence with no layers.
        /// </summary>
        public int SelectedLayerId { get { return SelectedLayer != null ? SelectedLayer.Id : 0; } }
        public double Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                NotifyPropertyChanged("Minimum");
                // Tick spacing depends on the range, so bindings to it are refreshed too.
                NotifyPropertyChanged("TickFrequency");
            }
        }
        public double Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                NotifyPropertyChanged("Maximum");
                NotifyPropertyChanged("TickFrequency");
            }
        }
        public double TickFrequency
        {
            get
            {
                // Takes the first child timeline's spacing so all rows agree; only when no row has
                // a timeline is it computed from this control's width and range.
                if (ChildTimelines.Count > 0)
                {
                    return ChildTimelines[0].TickFrequency;
                }

                return Timeline.CalculateTickFrequency(ActualWidth, Minimum, Maximum);
            }
        }
        public bool IsDragging
        {
            get { return isDragging; }
            set
            {
                isDragging = value;
                NotifyPropertyChanged("IsDragging");
            }
        }
        public ReadOnlyObservableCollection<AnimLayer> AnimLayers
        {
            get
            {
                if (animLayers == null)
                    animLayers = new ReadOnlyObservableCollection<AnimLayer>(AnimLayersPrivate);
                return animLayers;
            }
        }
        /// <summary>
        /// The delegates default to no-ops, so they can be invoked without a null check.
        /// </summary>
        public Action LayerSelectionChanged = () => { };
        public Action<TimelineEvent> EventSelectionChanged = d => { };
        public Action<TimelineEvent> EventHighlightChanged = d => { };
        public IAnimSequence AnimSequence
        {
            get { return animSequence; }
            internal set
            {
                // Detaches from the old sequence so its later name changes no longer alter these
                // rows.
                if (animSequence != null)
                {
                    animSequence.LayerNames.CollectionChanged -= AnimSequenceLayerNames_CollectionChanged;
                }

                animSequence = value;

                // The rows are rebuilt before the handler is attached to the new sequence, so
                // names PopulateLayers generates do not raise AddLayer and add duplicate rows.
                PopulateLayers();

                if (animSequence == null)
                {
                    Maximum = Minimum = 0;
                }
                else
                {
                    Maximum = animSequence.Length;
                    // A length of 0 or 0.05 gives a Maximum of 0.1, so the range is never shorter
                    // than 0.1.
                    if (Maximum < 0.1)
                    {
                        Maximum = 0.1;
                    }

                    animSequence.LayerNames.CollectionChanged += AnimSequenceLayerNames_CollectionChanged;
                }

                if (AnimLayers.Count > 0)
                {
                    SelectedLayer = AnimLayers[0];
                }

                // The dummy timeline takes the raw sequence length, not the clamped Maximum: a
                // length of 0.05 gives it 0.05 while Maximum is 0.1.
                RefreshDummyTimeline();
                tickBar.UpdateGlyphs();

                NotifyPropertyChanged("AnimSequence");
            }
        }

        public LayeredTimeline()
        {
            InitializeComponent();
            RegisterCommands();

            trackEditor.SelectionChanged += TrackEditor_SelectionChanged;
        }

        public void Dispose()
        {
            trackEditor.SelectionChanged -= TrackEditor_SelectionChanged;
            // ToList copies the rows first, so disposing cannot change the collection being
            // walked.
            AnimLayersPrivate.ToList().ForEach(x => x.Dispose());
            if (AnimSequence != null)
            {
                AnimSequence.LayerNames.CollectionChanged -= AnimSequenceLayerNames_CollectionChanged;
            }
        }

        void RegisterCommands()
        {
            CommandBindings.Add(new CommandBinding(AddLayerCommand, AddLayer_Executed));
            CommandBindings.Add(new CommandBinding(RemoveLayersCommand, RemoveLayers_Executed, RemoveLayers_CanExecute));
        }

        void RefreshDummyTimeline()
        {
            DummyChildTimeline.Minimum = 0;
            DummyChildTimeline.Maximum = AnimSequence != null ? AnimSequence.Length : 0;
        }

        void PopulateLayers()
        {
            // The old rows are always disposed; for a null sequence they are simply cleared.
            AnimLayersPrivate.ToList().ForEach(x => x.Dispose());

            if (AnimSequence == null)
            {
                AnimLayersPrivate.Clear();
                return;
            }

			IEnumerable<int> namedLayerIds = AnimSequence.LayerNames.Select(x => AnimSequence.GetLayerId(x));
            IEnumerable<int> notifyLayerIds = AnimSequence.AnimNotifies.Select(x => x.LayerId);

            // For example, named ids {3, 1} and notify ids {0, 3, 3} give the rows {0, 1, 3}.
            int[] allLayerIds = namedLayerIds
                .Concat(notifyLayerIds)
                .Distinct()
                .OrderBy(x => x).ToArray();

            // A sequence with no names and no notifies still gets one row, with id 0.
            if (allLayerIds.Length == 0)
			{
				allLayerIds = new int[] { 0 };
			}

            // Positive ids that have no name get a generated one. Id 0 is never named here. The
            // unnamed ids are listed before any name is added, because the sequence gives an added
            // name the first unnamed id its notifies use, which need not be the id at hand.
            foreach (int id in allLayerIds.Where(x => x > 0 && String.IsNullOrEmpty(AnimSequence.GetLayerName(x))).ToList())
            {
                AnimSequence.LayerNames.Add(GetUniqueNewLayerName());
            }

            // One row per id, in ascending id order; all rows are built after every name has been
            // added.
            AnimLayer[] animLayerArray = allLayerIds.Select(x => new AnimLayer(x, AnimSequence, ParentControl.TransactionStack)).ToArray();
            AnimLayersPrivate.Reset(animLayerArray);
        }

		void AddLayer(string name)
		{
			// The id is looked up from the name, which the sequence has already added by the time
			// the Add event arrives.
			AnimLayer newLayer = new AnimLayer(AnimSequence.GetLayerId(name), AnimSequence, ParentControl.TransactionStack);
			AnimLayersPrivate.Add(newLayer);
		}

		void RemoveLayer(string name)
		{
			// Empty names are ignored, so the empty-named row added below is never removed here.
			if (String.IsNullOrEmpty(name)) return;

			// Matches case-insensitively, like GetUniqueNewLayerName; First throws if no row has
			// that name.
			AnimLayer existing = AnimLayersPrivate.First(x => String.Equals(x.LayerName, name, StringComparison.CurrentCultureIgnoreCase));
			existing.Dispose();
			AnimLayersPrivate.Remove(existing);

			// Keeps the list from becoming empty by adding a row for an empty name.
			if (AnimLayersPrivate.Count == 0)
			{
				AddLayer(String.Empty);
			}
		}

		void AnimSequenceLayerNames_CollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			// Only Add and Remove are handled; Replace, Move and Reset leave the rows unchanged.
			switch (args.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					foreach (string name in args.NewItems)
					{
						this.AddLayer(name);
					}
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					foreach (string name in args.OldItems)
					{
						this.RemoveLayer(name);
					}
					break;
			}
		}

		void AddNewNotify(string type, float time, int layerId)
		{
			AddNotifyTransaction transaction = new AddNotifyTransaction(ParentControl, AnimSequence, type, layerId, time);
			ParentControl.TransactionStack.Do(transaction);
		}

		float GetTimeClicked(Point point, ListBox clicked)
		{
			// Maps the click's fraction of the list width onto the span: x = 150 on a 300-wide
			// list with a range of 0 to 2 gives 1.0.
			return (float)(point.X / clicked.ActualWidth * (Maximum - Minimum));
		}

		void TrackEditor_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			LayerSelectionChanged();
		}

		void This_KeyUp(object sender, KeyEventArgs e)
		{
			// Nothing happens unless the selected row has a timeline to receive the command.
			if ((SelectedLayer == null) || (SelectedLayer.ParentTimeline == null))
				return;

			// ctrl+a select all
			if (e.Key == Key.A)
			{
				bool ctrl = e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl);
				bool alt = e.KeyboardDevice.IsKeyDown(Key.LeftAlt) || e.KeyboardDevice.IsKeyDown(Key.RightAlt);
				// Ctrl+A with Alt up sends SelectAll to the selected row's timeline.
				if (ctrl && !alt)
				{
					ApplicationCommands.SelectAll.Execute(null, SelectedLayer.ParentTimeline);
				}
			}
		}

        private void This_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Tick spacing depends on ActualWidth when no child timeline exists.
            NotifyPropertyChanged("TickFrequency");
        }

        private void AddLayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string newLayerName = GetUniqueNewLayerName();
            AddLayerTransaction transaction = new AddLayerTransaction(newLayerName, AnimSequence);
            ParentControl.TransactionStack.Do(transaction);
            // The transaction is expected to add the name to LayerNames, whose Add event creates
            // the row; otherwise First throws. The new row is selected and renaming starts on it.
            SelectedLayer = AnimLayers.First(x => String.Equals(x.LayerName, newLayerName));
            AnimLayer.StartRenameCommand.Execute(null, SelectedLayer);
        }

        string GetUniqueNewLayerName()
        {
            // If "New Layer" and "new layer 1" exist, the loop tries 1 and then returns "New Layer
            // 2".
            string layerName = "New Layer";
            uint suffix = 0;
            // The sequence's names are read, not the layer rows, because PopulateLayers names
            // several layers before the rows are rebuilt.
            while (AnimSequence.LayerNames.Any(x => String.Equals(x, layerName, StringComparison.CurrentCultureIgnoreCase)))
            {
                layerName = String.Format("New Layer {0}", ++suffix);
            }

            return layerName;
        }

        private void RemoveLayers_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied into a list, so later changes to it do not alter the set
            // being removed.
            List<AnimLayer> layersToRemove = new List<AnimLayer>(trackEditor.SelectedItems.Cast<AnimLayer>());

            // check whether any of the layers have notifies on them
            if (layersToRemove.Any(x => x.HasAnyNotifies))
            {
                string message = String.Format("Are you sure you want to remove the selected layers?{0}Any notifies on them will be removed as well.", Environment.NewLine);
                var result = MessageBox.Show(
                    message,
                    "Remove layers?",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.No) return;
            }

            // Layers are passed by name; their rows are removed by RemoveLayer when the Remove
            // events arrive.
            RemoveLayersTransaction transaction = new RemoveLayersTransaction(
                layersToRemove.Select(x => x.LayerName),
                AnimSequence);
            ParentControl.TransactionStack.Do(transaction);
        }

        void RemoveLayers_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled when nothing is selected or when any selected row is the default one.
            e.CanExecute =
                SelectedLayers.Count() > 0 &&
                !SelectedLayers.Any(x => x.IsDefault);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
