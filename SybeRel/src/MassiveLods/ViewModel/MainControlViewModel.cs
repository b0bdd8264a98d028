using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using JalraRia.SybeRel.MassiveLods.Model;

namespace JalraRia.SybeRel.MassiveLods.ViewModel
{
    /// <summary>
    /// The massive LODs page: one row per massive LOD that the manager finds.
    /// </summary>
    public class MainControlViewModel : INotifyPropertyChanged
    {
        IManager Manager;
        IDialogFactory DialogFactory;

        public MainControlViewModel(IManager manager)
            : this(manager, new DialogFactory())
        {
        }

        // For unit testing sake: the dialogs (WPF) are given.
        internal MainControlViewModel(IManager manager, IDialogFactory dialogFactory)
        {
            this.Manager = manager;
            this.DialogFactory = dialogFactory;
            this.MassiveLods = new ReadOnlyCollection<MassiveLodRow>(new MassiveLodRow[0]);
            this.RefreshAll();
        }

        public ReadOnlyCollection<MassiveLodRow> MassiveLods { get; private set; }

        /// <summary>
        /// Re-reads the shown values of every row.
        /// </summary>
        public void Refresh()
        {
            foreach (MassiveLodRow row in this.MassiveLods)
                row.Refresh();
        }

        /// <summary>
        /// Finds the massive LODs again. Every row wraps the component found now; a row that was
        /// already listed (same FullyQualifiedName) keeps its children's selection.
        /// </summary>
        public void RefreshAll()
        {
            var rows = this.Manager.MassiveLods.Select(x => new MassiveLodRow(x, this.DialogFactory)).ToList();
            foreach (MassiveLodRow row in rows)
            {
                int oldIndex = this.MassiveLods.IndexOf(row);
                if (oldIndex >= 0)
                    row.ResetSelection(row.ChildComponents.Intersect(this.MassiveLods[oldIndex].Selection));
            }
            this.MassiveLods = rows.AsReadOnly();

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs("MassiveLods"));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
