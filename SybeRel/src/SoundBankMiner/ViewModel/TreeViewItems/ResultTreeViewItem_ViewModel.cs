using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using JalraRia.NinjaGUI.Commands;
using System.ComponentModel;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems
{
    /// <summary>
    /// A base class that defines the ICommand and display name of a result node.
    /// </summary>
    abstract class ResultTreeViewItem_ViewModel : INotifyPropertyChanged
    {
        #region Private Properties
        private List<ResultTreeViewItem_ViewModel> ChildrenPrivate = null;
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the icon to be used with this ViewModel.
        /// Can be an empty string.
        /// </summary>
        public abstract  string IconPath
        {
            get;
        }

        /// <summary>
        /// Return the name of the asset to be displayed in the Tree View.
        /// </summary>
        public String Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Return the extra info about the asset to be displayed in the Tree View.
        /// </summary>
        public virtual String ExtraInfo
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// All entries must have children.
        /// </summary>
        public ReadOnlyCollection<ResultTreeViewItem_ViewModel> Children
        {
            get;
            private set;
        }

        /// <summary>
        /// The Command that returns an object to show the properties of the Result Node.
        /// </summary>
        public ICommand ShowPropertiesCommand
        {
            get;
            private set;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ResultTreeViewItem_ViewModel(String name)
            : this(name, new List<ResultTreeViewItem_ViewModel>())
        {
        }

        /// <summary>
        /// Action to be triggered when show properties has been requested.
        /// </summary>
        public Action<ResultTreeViewItem_ViewModel> ViewPropertiesRequested =
            delegate { };

        /// <summary>
        /// Constructor
        /// </summary>
        public ResultTreeViewItem_ViewModel(String name, IEnumerable<ResultTreeViewItem_ViewModel> children)
        {
            Name = name;

            // Copies the given children, so later changes to the passed sequence do not reach this
            // node; a null sequence throws here.
            ChildrenPrivate = new List<ResultTreeViewItem_ViewModel>(children);
            // Sorts with the current culture's string comparison, once at construction, so the
            // order does not change afterwards. A child whose Name is null makes this sort throw.
            ChildrenPrivate.Sort((vm1, vm2) => vm1.Name.CompareTo(vm2.Name));
            // Wraps the private list rather than copying it, so Children always reflects
            // ChildrenPrivate.
            Children = new ReadOnlyCollection<ResultTreeViewItem_ViewModel>(ChildrenPrivate);

            ShowPropertiesCommand =
                new RelayCommand(ShowPropertiesCommand_Execute,
                                 ShowPropertiesCommand_CanExecute);
        }
        #endregion

        #region Commands
        private void ShowPropertiesCommand_Execute()
        {
            // The field starts as an empty delegate, so invoking it works with no subscriber
            // attached.
            ViewPropertiesRequested.Invoke(this);
        }

        /// <summary>
        /// By default, this node does not support showing properties.
        /// </summary>
        protected virtual bool ShowPropertiesCommand_CanExecute()
        {
            // Returning false keeps bound controls disabled until a subclass overrides this.
            return false;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The Notification that a property has changed.
        /// </summary>
        private void NotifyPropertyChanged(String name)
        {
            // Copying the handler to a local first means a subscriber leaving between the null
            // check and the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
