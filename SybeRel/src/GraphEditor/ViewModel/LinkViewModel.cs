using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.Transactions;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// View model of a link between two node view models. It stands for every link model running
    /// between them (a link to or from a collapsed group starts with none); while it stands for
    /// more than one, it has a child link view model for each, whose Parent is this link.
    /// </summary>
    public class LinkViewModel : InteractableObject, ILinkViewModel, IDisposable
    {
        public LinkViewModel(ILink linkModel, INodeViewModel source, INodeViewModel target, ITransactionExecutor transactionExecutor, IViewModelFactory viewModelFactory, IInputProvider inputProvider, ILinkViewModel parent) :
            base(inputProvider)
        {
            Source = source;
            Target = target;
            ViewModelFactory = viewModelFactory;
            Parent = parent;
            Children = new ReadOnlyObservableCollection<ILinkViewModel>(children);

            linkModels.CollectionChanged += LinkModels_CollectionChanged;
            if (linkModel != null)
            {
                linkModels.Add(linkModel);
            }
        }

        public IViewModelFactory ViewModelFactory { get; private set; }

        public INodeViewModel Source { get; private set; }
        public INodeViewModel Target { get; private set; }
        public ILinkViewModel Parent { get; private set; }
        public ReadOnlyObservableCollection<ILinkViewModel> Children { get; private set; }

        public IList<ILink> LinkModels
        {
            get { return linkModels; }
        }

        /// <summary>
        /// The names of the link models, joined. A link's name comes from its link object, which
        /// is edited in the property window, so setting it here does nothing.
        /// </summary>
        public override string FriendlyName
        {
            get { return string.Join(", ", LinkModels.Select(x => x.FriendlyName)); }
            set { }
        }

        public override IEnumerable<IGraphObject> GraphObjectModels
        {
            get { return LinkModels.Cast<IGraphObject>().ToList(); }
        }

        public bool IsLinkToSelf
        {
            get { return Source == Target; }
        }

        /// <summary>
        /// An empty link has no target, or the graph's hidden dummy node as its target.
        /// </summary>
        public bool IsEmptyLink
        {
            get { return Target == null || Target.IsDummy; }
        }

        /// <summary>
        /// Compares the model's ends with the models of this link's node view models, so a link
        /// to or from a group (whose node view model has no model) matches no link model.
        /// </summary>
        public bool LinksBetweenSameNodes(ILink linkModel)
        {
            return Source.GraphObjectModels.Contains(linkModel.Source) &&
                (Target == null ? linkModel.Target == null : Target.GraphObjectModels.Contains(linkModel.Target));
        }

        /// <summary>
        /// Announces the name again, after the link models or the visible links have changed.
        /// </summary>
        public void ForceRefreshName()
        {
            OnFriendlyNameChanged();
        }

        public void Dispose()
        {
            linkModels.CollectionChanged -= LinkModels_CollectionChanged;
            foreach (ILink linkModel in linkModels)
            {
                linkModel.FriendlyNameChanged -= OnFriendlyNameChanged;
            }

            DisposeChildren();
        }

        /// <summary>
        /// There is no transaction that renames a link: its name belongs to its link object.
        /// </summary>
        protected override void ExecuteRenameTransaction(string newFriendlyName)
        {
        }

        private void LinkModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ILink linkModel in e.OldItems)
                {
                    linkModel.FriendlyNameChanged -= OnFriendlyNameChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (ILink linkModel in e.NewItems)
                {
                    linkModel.FriendlyNameChanged += OnFriendlyNameChanged;
                }
            }

            // The children are made anew: the clear tells listeners to drop the old ones, then
            // each new child is announced as added.
            DisposeChildren();
            children.Clear();
            if (linkModels.Count > 1)
            {
                foreach (ILink linkModel in linkModels)
                {
                    children.Add(ViewModelFactory.CreateLinkViewModel(linkModel, Source, Target, this));
                }
            }

            OnFriendlyNameChanged();
        }

        private void DisposeChildren()
        {
            foreach (ILinkViewModel child in children)
            {
                ((IDisposable)child).Dispose();
            }
        }

        private ObservableCollection<ILink> linkModels = new ObservableCollection<ILink>();
        private ObservableCollection<ILinkViewModel> children = new ObservableCollection<ILinkViewModel>();
    }
}
