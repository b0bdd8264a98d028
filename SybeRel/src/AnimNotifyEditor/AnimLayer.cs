/*
 * A WPF element standing for one notify layer of an anim sequence, keyed by an integer id. Colour
 * and notify membership are read live from the sequence, while the name is cached and kept in step
 * by listening to the sequence's layer-name collection. Renaming runs through routed commands:
 * StartRename sets IsRenaming, the FriendlyName setter buffers typed text in PendingName, and
 * SubmitRename hands it to a RenameLayerTransaction on the shared transaction stack. Property
 * changes are raised for data binding, and Dispose unhooks the collection handler and disposes
 * ParentTimeline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.AnimNotifyEditor.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Provides a grouping of anim notifies and controls things like
    /// selecting layers, renaming layers, and settings colours on layers.
    /// </summary>
    public class AnimLayer : UIElement, IDisposable, INotifyPropertyChanged
    {
        #region Layer Colours

        /// <summary>
        /// Eight-entry colour palette shared by all layers, filled once by the static constructor.
        /// </summary>
        public static List<Color> LayerColors { get; private set; }

        #endregion

        /// <summary>
        /// StartRename and SetColor are disabled on the default layer through their CanExecute
        /// handlers, while SubmitRename and CancelRename have no CanExecute handler and always run.
        /// </summary>
        public static readonly RoutedUICommand StartRenameCommand = new RoutedUICommand("Rename Layer", "StartRenameCommand", typeof(AnimLayer));
        public static readonly RoutedUICommand SubmitRenameCommand = new RoutedUICommand("SubmitRenameCommand", "SubmitRenameCommand", typeof(AnimLayer));
        public static readonly RoutedUICommand CancelRenameCommand = new RoutedUICommand("CancelRenameCommand", "CancelRenameCommand", typeof(AnimLayer));
        public static readonly RoutedUICommand SetColorCommand = new RoutedUICommand("SetColorCommand", "SetColorCommand", typeof(AnimLayer));

        private TransactionStack TransactionStack;
        private string layerName;           // This is our real layer name, as stored in the anim sequence
        private string PendingName;         // The name entered while renaming this layer
        private bool isRenaming;
        private bool isSelected;

        public NotifyTimeline ParentTimeline { get; set; }
        public IAnimSequence AnimSequence { get; private set; }
        public int Id { get; private set; }

        // The anim notifies that are part of this layer.
        private List<IAnimNotify> Notifies { get { return AnimSequence.AnimNotifies.Where(x => x.LayerId == Id).ToList(); } }
        /// <summary>
        /// Stops at the first notify with this layer's id instead of building the full list as
        /// Notifies does.
        /// </summary>
        public bool HasAnyNotifies { get { return AnimSequence.AnimNotifies.FirstOrDefault(x => x.LayerId == Id) != null; } }
        /// <summary>
        /// The setter raises a change for FriendlyName, because that value is derived from this
        /// one; no event is raised under the name LayerName.
        /// </summary>
        public string LayerName { get { return layerName; } private set { layerName = value; NotifyPropertyChanged("FriendlyName"); } }
        /// <summary>
        /// A null or empty name marks the default layer, e.g. a name of "" makes FriendlyName
        /// return "Default Layer" and disables rename and colour commands.
        /// </summary>
        public bool IsDefault { get { return string.IsNullOrEmpty(LayerName); } }
        public string FriendlyName 
        { 
            get 
            { 
                if (string.IsNullOrEmpty(LayerName)) 
                    return "Default Layer"; 
                else 
                    return LayerName; 
            }

            // Assigning does not rename the layer; it only buffers the text until
            // SubmitRenameCommand runs, so reading FriendlyName still returns the old name.
            set
            {
                PendingName = value;
            }
        }

        public bool IsRenaming
        {
            get { return isRenaming; }
            set 
            { 
                isRenaming = value;

                // Ending a rename moves keyboard focus back to the timeline, so ParentTimeline
                // must be set before IsRenaming is set to false.
                if (!isRenaming)
                {
                    ParentTimeline.Focus();
                }

                NotifyPropertyChanged("IsRenaming");
            }
        }

        public Color Color
        {
            // Not cached here: the sequence stores the colour per layer id, so every read and
            // write goes through it.
            get { return AnimSequence.GetLayerColor(Id); }
            set 
            {
                AnimSequence.SetLayerColor(Id, value);

                NotifyPropertyChanged("Color");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Assigning the same value again returns early, so neither the property change nor
                // SelectionChanged fires.
                if (isSelected == value)
                    return;

                isSelected = value;
                NotifyPropertyChanged("IsSelected");

                // SelectionChanged starts as an empty lambda, so Invoke has a target unless a
                // caller assigns null.
                SelectionChanged.Invoke();
            }
        }

        /// <summary>
        /// Called when the selection state of this layer changes.
        /// </summary>
        public Action SelectionChanged = () => { };

        static AnimLayer()
        {
            LayerColors = new List<Color>
            {
                Colors.LightGreen, Colors.Pink, Colors.LightSkyBlue, Colors.Magenta,
                Colors.Azure, Colors.OrangeRed, Colors.GreenYellow, Colors.LightYellow,
            };
        }

        public AnimLayer(int id, IAnimSequence animSequence, TransactionStack transactionStack)
        {
            Id = id;
            LayerName = animSequence.GetLayerName(id);
            AnimSequence = animSequence;
            // The sequence now holds a reference to this layer through the handler until Dispose
            // removes it.
            AnimSequence.LayerNames.CollectionChanged += AnimSequenceLayerNames_CollectionChanged;

            TransactionStack = transactionStack;
            // Bindings sit on this element, so the commands are handled when they are routed
            // through this layer.
            RegisterCommands();
        }

        public void Dispose()
        {
            // Dispose also disposes ParentTimeline, so this layer acts as the timeline's owner.
            AnimSequence.LayerNames.CollectionChanged -= AnimSequenceLayerNames_CollectionChanged;

            if (ParentTimeline != null)
            {
                ParentTimeline.Dispose();
            }
        }

        private void RegisterCommands()
        {
            CommandBindings.Add(new CommandBinding(StartRenameCommand, StartLayerRename_Executed, StartLayerRename_CanExecute));
            CommandBindings.Add(new CommandBinding(SubmitRenameCommand, SubmitLayerRename_Executed));
            CommandBindings.Add(new CommandBinding(CancelRenameCommand, CancelLayerRename_Executed));
            CommandBindings.Add(new CommandBinding(SetColorCommand, SetColorCommand_Executed, SetColorCommand_CanExecute));
        }

        /// <summary>
        /// Called whenever AnimSequence.LayerNames is changed in some way (such as
        /// when a layer is renamed)
        /// </summary>
        private void AnimSequenceLayerNames_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            // Check whether we need to update our layer name to a new name
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                // Only Replace actions rename a layer; the matching index in OldItems selects the
                // item at the same index in NewItems. Example: OldItems ["Hits"] and NewItems
                // ["Impacts"] turn a layer named "Hits" into "Impacts". A non-string new item
                // becomes null through the as cast, which makes the layer read as default.
                if (args.OldItems.Contains(this.LayerName))
                {
                    for (int i = 0; i < args.OldItems.Count; ++i)
                    {
                        if (object.Equals(args.OldItems[i], this.LayerName))
                        {
                            // Rename ourselves!
                            this.LayerName = args.NewItems[i] as string;
                            return;
                        }
                    }
                }
            }
        }

        #region Layer renaming command

        private void StartLayerRename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsDefault;
        }

        private void StartLayerRename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IsRenaming = true;
        }

        /// <summary>
        /// LayerName is not assigned here; the transaction receives the new name, the current name
        /// and the sequence, and this layer's name changes only if the sequence's names raise a
        /// Replace. PendingName is not cleared afterwards.
        /// </summary>
        private void SubmitLayerRename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Renaming ends before the empty check, so submitting empty text still closes the
            // editor without creating a transaction.
            IsRenaming = false;

            // Pressing enter without typing anything would be useless, so avoid this
            if ((String.IsNullOrEmpty(PendingName)))
            {
                return;
            }

            // Create a rename layer transaction
            TransactionStack.Do(new RenameLayerTransaction(PendingName, LayerName, AnimSequence));
        }

        private void CancelLayerRename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IsRenaming = false;
        }

        /// <summary>
        /// Sets the color of this layer.
        /// </summary>
        private void SetColorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a boxed Color; anything else makes the cast throw.
            Color = (Color)e.Parameter;
        }

        private void SetColorCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsDefault;
        }
        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
