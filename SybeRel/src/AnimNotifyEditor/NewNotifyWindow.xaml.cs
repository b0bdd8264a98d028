/*
 * Lets the user pick one notify type from two lists: types named in the saved recent-types
 * setting, and all the others. The constructor splits the given types into private collections
 * that the markup binds to through read-only wrappers. The selection handlers leave at most one
 * list with a selection, and ChosenType reads whichever list has it. Confirming adds the choice to
 * the recent list, saves that list capped at twenty entries, and closes the dialog with a true
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using JalraRia.NinjaGUI;
using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.Properties;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public partial class NewNotifyWindow : Window
    {
        /// <summary>
        /// These are the mutable backing lists; other code sees them only through the read-only
        /// wrappers below.
        /// </summary>
        private CustomObservableCollection<string> RecentTypesPrivate;
        private CustomObservableCollection<string> NonRecentTypesPrivate;

        public ReadOnlyObservableCollection<string> RecentTypes { get; private set; }
        public ReadOnlyObservableCollection<string> NonRecentTypes { get; private set; }

        public ICommand OkCommand { get; private set; }

        public string ChosenType
        {
            get
            {
                // If both lists somehow hold a selection, the recent list wins; when neither does,
                // the result is null, which disables OK.
                return recentTypesListView.SelectedValue as string ?? nonRecentTypesListView.SelectedValue as string;
            }
        }

        public NewNotifyWindow(IEnumerable<string> allTypes) : base()
        {
            OkCommand = new RelayCommand(OkCommand_Execute, OkCommand_CanExecute);

            // This runs before InitializeComponent so the collections exist when the markup is
            // loaded.
            GenerateLists(allTypes);
            InitializeComponent();
        }
        
        
        private void GenerateLists(IEnumerable<string> allTypes)
        {
            // A setting that was never saved is null, so it is treated as empty and every type
            // lands in the non-recent list.
            List<string> recentTypesSettings = Settings.Default.RecentNotifyTypes != null ? Settings.Default.RecentNotifyTypes.ToList() : new List<string>();
            
            List<string> recentTypes = new List<string>();
            List<string> nonRecentTypes = new List<string>();
            // Each list keeps the order of allTypes, not the order of the saved setting.
            foreach(string type in allTypes)
            {
                if (recentTypesSettings.Contains(type))
                {
                    recentTypes.Add(type);
                }
                else
                {
                    nonRecentTypes.Add(type);
                }
            }

            RecentTypesPrivate = new CustomObservableCollection<string>(recentTypes);
            RecentTypes = new ReadOnlyObservableCollection<string>(RecentTypesPrivate);

            NonRecentTypesPrivate = new CustomObservableCollection<string>(nonRecentTypes);
            NonRecentTypes = new ReadOnlyObservableCollection<string>(NonRecentTypesPrivate);
        }

        private void SaveSettings()
        {
            List<string> data = RecentTypesPrivate.ToList();
            if (data.Count > 20)
            {
                // This keeps the last twenty entries in list order; for example, with 23 entries
                // it skips 3, leaving entries 4 through 23.
                data = new List<string>(data.ToList().Skip(data.Count - 20));
            }

            // A fresh collection replaces the old setting, so entries no longer in the list are
            // dropped before Save persists it.
            Settings.Default.RecentNotifyTypes = new StringCollection();
            data.ToList().ForEach(x => Settings.Default.RecentNotifyTypes.Add(x));
            Settings.Default.Save();
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OkCommand.Execute(null);
        }

        private void OkCommand_Execute()
        {
            // A newly chosen type goes to the end, so it survives when the twenty-entry cap trims
            // the front.
            if (!RecentTypesPrivate.Contains(ChosenType))
            {
                RecentTypesPrivate.Add(ChosenType);
            }

            SaveSettings();
            this.DialogResult = true;
            this.Close();
        }

        private bool OkCommand_CanExecute()
        {
            return !string.IsNullOrEmpty(ChosenType);
        }

        private void RecentTypesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This is totally awful, but WPF's inbuilt mechanism keeps firing events until a selection is set.
            // We don't want that, because when the mouse is used to trickle down from the top list to the bottom
            // list, it constantly sets the selected value to null and mucks up the display.

            if (e.AddedItems.Count > 0)
            {
                // Clearing the other list keeps ChosenType unambiguous.
                nonRecentTypesListView.SelectedValue = null;
            }
        }

        private void NonRecentTypesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                recentTypesListView.SelectedValue = null;
            }
        }
    }

    public static class StringCollectionExtensions
    {
        /// <summary>
        /// This gives StringCollection, which is not a generic sequence, a ToList that copies its
        /// items in order; a null collection would throw in the foreach.
        /// </summary>
        public static List<string> ToList(this StringCollection collection)
        {
            List<string> result = new List<string>();
            foreach (string item in collection)
            {
                result.Add(item);
            }

            return result;
        }
    }
}
