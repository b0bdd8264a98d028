// Stand-in of the in-house framework NinjaGUI: an ObservableCollection that adds and removes
// many items with one event carrying them, and replaces all its items with one Reset event.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace JalraRia.NinjaGUI
{
    public class CustomObservableCollection<T> : ObservableCollection<T>
    {
        public CustomObservableCollection()
        {
        }

        public CustomObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            int startIndex = Count;
            List<T> added = items.ToList();
            added.ForEach(Items.Add);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex));
        }

        /// <summary>
        /// Items that are not in the collection are skipped; the event carries the removed ones.
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            List<T> removed = items.Where(Items.Remove).ToList();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed));
        }

        public void Reset(IEnumerable<T> items)
        {
            CheckReentrancy();
            Items.Clear();
            items.ToList().ForEach(Items.Add);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Raise(NotifyCollectionChangedEventArgs args)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(args);
        }
    }
}
