/*
 * Finds table rows by each row's ActualNotify and changes the ListView's SelectedItems to match.
 * The ListView's own SelectionChanged event, handled here, then sets IsSelected on the rows that
 * left or joined the selection and raises this class's event. Every change, including clicks in
 * the list, goes through that handler, so the selection methods never set IsSelected themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Selects the notify table's rows by the notifies they wrap, keeps each row's IsSelected in
    /// step with the list's selection and tells of every change.
    /// </summary>
    public class NotifyTableItemSelector
    {
        private readonly ListView listView;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action SelectionChanged = () => { };

        public NotifyTableItemSelector(ListView listView)
        {
            this.listView = listView;
            listView.SelectionChanged += ListView_SelectionChanged;
        }

        /// <summary>
        /// The selected rows.
        /// </summary>
        public IEnumerable<IAnimNotifyDecorator> Selection
        {
            get { return listView.SelectedItems.OfType<IAnimNotifyDecorator>(); }
        }

        public bool SelectionContains(IAnimNotify notify)
        {
            return Selection.Any(x => x.ActualNotify == notify);
        }

        public void SetSelection(IAnimNotify notify)
        {
            SetSelection(new[] { notify });
        }

        public void SetSelection(IEnumerable<IAnimNotify> notifies)
        {
            // Clearing and each Add can each raise the list's SelectionChanged, so one call may
            // raise this class's event several times.
            listView.SelectedItems.Clear();
            Rows(notifies).ForEach(x => listView.SelectedItems.Add(x));
        }

        public void AddToSelection(IAnimNotify notify)
        {
            // Rows that are already selected are left out, so no row is added twice.
            Rows(new[] { notify }).Where(x => !listView.SelectedItems.Contains(x)).ToList().ForEach(x => listView.SelectedItems.Add(x));
        }

        public void RemoveFromSelection(IAnimNotify notify)
        {
            Rows(new[] { notify }).ForEach(x => listView.SelectedItems.Remove(x));
        }

        public void SelectAll()
        {
            listView.SelectAll();
        }

        /// <summary>
        /// Rows come in the table's order, not the argument's order, and a notify with no row is
        /// skipped.
        /// </summary>
        private List<IAnimNotifyDecorator> Rows(IEnumerable<IAnimNotify> notifies)
        {
            return listView.Items.OfType<IAnimNotifyDecorator>().Where(x => notifies.Contains(x.ActualNotify)).ToList();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (IAnimNotifyDecorator row in e.RemovedItems.OfType<IAnimNotifyDecorator>())
            {
                row.IsSelected = false;
            }
            foreach (IAnimNotifyDecorator row in e.AddedItems.OfType<IAnimNotifyDecorator>())
            {
                row.IsSelected = true;
            }
            SelectionChanged();
        }
    }
}
