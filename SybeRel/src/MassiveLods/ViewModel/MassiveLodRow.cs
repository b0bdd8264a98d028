/*
 * View model for one massive LOD row, wrapping the model's children as ComponentRow items and
 * tracking selection through their IsSelected flags. ForceRequery rebuilds the child rows from the
 * model and carries the selection over by fully qualified name, so each command that changes the
 * model calls it afterwards. Selection is recomputed from the rows on every read rather than
 * stored. Dialogs go through IDialogFactory so they can be replaced in tests.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.MassiveLods.Model;

namespace JalraRia.SybeRel.MassiveLods.ViewModel
{
    // No interface as it is not expected that more than one implementation will exist.
    public class MassiveLodRow : RowViewModel
    {
        // The current Model - exposed for view binding - object-private.
        public IMassiveLod MassiveLodModel { get; private set; }
        // Used to display dialogs.  For testability.
        protected IDialogFactory DialogFactory { get; private set; }

        /// <summary>
        /// The empty list must be assigned before ForceRequery runs, because ForceRequery first
        /// reads Selection, which enumerates ChildComponents.
        /// </summary>
        public MassiveLodRow(IMassiveLod massiveLodModel, IDialogFactory dialogFactory)
            : base(massiveLodModel)
        {
            this.MassiveLodModel = massiveLodModel;
            this.DialogFactory = dialogFactory;

            this.RemoveSelectedCommand = new RelayCommand(this.RemoveSelected, this.CanRemoveSelected);
            this.AddUnrealSelectionCommand = new RelayCommand(this.AddUnrealSelection);
            
            // Create an empty list for now.
            this.ChildComponents = new List<ComponentRow>().AsReadOnly();
            // Now we allocate the real list
            this.ForceRequery();
        }

        public ReadOnlyCollection<ComponentRow> ChildComponents { get; private set; }
        /// <summary>
        /// Builds fresh row objects, so the old selection is matched by fully qualified name. For
        /// example, if B was selected among A and B, and the model now lists B and C, only the new
        /// B row ends up selected.
        /// </summary>
        private void ForceRequery()
        {
            // Keep old selection names
            List<string> oldSelectionNames = this.Selection.Select(x => x.ComponentModel.FullyQualifiedName).ToList();
            // Update the Children list
            this.ChildComponents =
                this.MassiveLodModel.Children.Select(x => new ComponentRow(x)).ToList().AsReadOnly();
            // Reset selection
            this.ResetSelection(this.ChildComponents.Where(x => oldSelectionNames.Contains(x.ComponentModel.FullyQualifiedName)));
            // Notify that the list was changed
            NotifyPropertyChanged(null);
        }

        public IEnumerable<ComponentRow> Selection
        {
            // Builds a new snapshot list on every read, so changing IsSelected on the returned
            // rows does not disturb it.
            get { return this.ChildComponents.Where(x => x.IsSelected).ToList().AsReadOnly(); }
        }
        internal void ResetSelection()
        {
            this.ResetSelection(new List<ComponentRow>());
        }
        /// <summary>
        /// Clears every currently selected row before selecting the given ones, so any row not in
        /// components ends up unselected.
        /// </summary>
        internal void ResetSelection(IEnumerable<ComponentRow> components)
        {
            foreach (ComponentRow component in this.Selection.ToArray())
                component.IsSelected = false;

            foreach (ComponentRow component in components)
                component.IsSelected = true;

            this.NotifyPropertyChanged("Selection");
        }

        /// <summary>
        /// Rebuilds the rows first, so that Refresh reaches the new child rows rather than the
        /// discarded ones.
        /// </summary>
        internal void RefreshAll()
        {
            this.ForceRequery();
            this.Refresh();
        }

        /// <summary>
        /// Refreshes this row through the base class, then each current child row.
        /// </summary>
        internal override void Refresh()
        {
            base.Refresh();

            foreach (ComponentRow childRow in this.ChildComponents)
                childRow.Refresh();
        }

        #region Column Exposers - as they avoid excessively complex binding expressions
        public string NameColumn
        {
            get { return this.MassiveLodModel.Name; }
            // No setter as an existing MassiveLOD component's Name cannot be changed.
        }

        public string TagColumn
        {
            get { return this.MassiveLodModel.Tag; }
            set
            {
                this.MassiveLodModel.Tag = value;
                this.NotifyPropertyChanged("TagColumn");
            }
        }

        public string LevelColumn
        {
            get { return this.MassiveLodModel.Level; }
            // No setter as an existing MassiveLOD component's Level cannot be changed.
        }

        public int ChildCountColumn
        {
            // Counts the model's children directly, so it can differ from ChildComponents until
            // the next requery.
            get { return this.MassiveLodModel.Children.Count(); }
            // No setter as an existing MassiveLOD component's Children cannot be changed.
        }
        #endregion Column Exposers - as they avoid excessively complex binding expressions

        public string ToolTipText
        {
            get { return this.MassiveLodModel.FullyQualifiedName; }
        }

        /// <summary>
        /// Two rows are equal when their models share a fully qualified name, which lets Except in
        /// AddUnrealSelection match rebuilt rows against older ones.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MassiveLodRow))
                return false;

            // Not really fully-qualyfied, but reasonably commensurate
            return (obj as MassiveLodRow).MassiveLodModel.FullyQualifiedName ==
                   this.MassiveLodModel.FullyQualifiedName;
        }

        public override int GetHashCode()
        {
            return this.MassiveLodModel.FullyQualifiedName.GetHashCode();
        }

        #region AddUnrealSelectionCommand
        public ICommand AddUnrealSelectionCommand { get; private set; }
        /// <summary>
        /// Warns and returns when the model reports nothing to add. Otherwise it snapshots the
        /// current rows, adds, requeries, and marks as selected only the rows absent from the
        /// snapshot. With old rows A and B and added C, only C is newly selected, while A or B keep
        /// any selection through ForceRequery.
        /// </summary>
        private void AddUnrealSelection()
        {
            if (!this.MassiveLodModel.CanAddUnrealSelection)
            {
                this.DialogFactory.ShowOkMessageBox("There is no relevant selection in Unreal to add.",
                                                    "Nothing selected",
                                                    MessageBoxImage.Asterisk);
                return;
            }

            var currentKids = this.ChildComponents.ToList();

            this.MassiveLodModel.AddUnrealSelection();
            this.ForceRequery();

            foreach (ComponentRow component in this.ChildComponents.Except(currentKids))
                component.IsSelected = true;
        }
        #endregion AddUnrealSelectionCommand

        #region RemoveSelectedCommand
        public ICommand RemoveSelectedCommand { get; private set; }
        /// <summary>
        /// Snapshots the selection before removing, since each removal changes the model. The
        /// selection is then cleared before the requery, so no names are carried into the rebuilt
        /// rows.
        /// </summary>
        private void RemoveSelected()
        {
            foreach (var subject in this.Selection.ToArray())
                subject.ComponentModel.RemoveFromParent();

            this.ResetSelection();
            this.ForceRequery();
        }
        /// <summary>
        /// Enables the command only while at least one row is selected.
        /// </summary>
        private bool CanRemoveSelected()
        {
            return this.Selection.Count() > 0;
        }
        #endregion RemoveSelectedCommand
    }
}
