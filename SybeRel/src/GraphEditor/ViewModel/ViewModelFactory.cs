using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.Transactions;
using System.Collections.Generic;
using System.Windows.Controls;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// Creates every editor view model and hands them the shared transaction executor and input
    /// provider; passes itself so graphs and links can make further view models.
    /// </summary>
    public class ViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// Creates an instance of a view model factory that uses the given transaction executor and node type lookup factory.
        /// </summary>
        public ViewModelFactory(ITransactionExecutor transactionExecutor, INodeTypeFactory nodeTypeFactory, IDialogFactory dialogFactory, IInputProvider inputProvider, INodeGrouper nodeGrouper)
        {
            TransactionExecutor = transactionExecutor;
            NodeTypeFactory = nodeTypeFactory;
            DialogFactory = dialogFactory;
            InputProvider = inputProvider;
            NodeGrouper = nodeGrouper;
        }

        /// <summary>
        /// Creates an instance of a graph view model.
        /// </summary>
        public IGraphViewModel CreateGraphViewModel(IGraph graphModel)
        {
            // The graph view model also gets the node type factory, dialog factory and node
            // grouper, which the other view models do not.
            return new GraphViewModel(graphModel, this, TransactionExecutor, NodeTypeFactory, DialogFactory, InputProvider, NodeGrouper);
        }

        /// <summary>
        /// Creates an instance of a node view model.
        /// </summary>
        public INodeViewModel CreateNodeViewModel(INode nodeModel)
        {
            return new NodeViewModel(nodeModel, TransactionExecutor, InputProvider);
        }

        /// <summary>
        /// Creates an instance of a group view model.
        /// </summary>
        public IGroupViewModel CreateGroupViewModel(IEnumerable<INodeViewModel> childNodeViewModels, string name)
        {
            return new GroupViewModel(childNodeViewModels, name, TransactionExecutor, InputProvider);
        }

        /// <summary>
        /// Creates an instance of a link view model.
        /// </summary>
        public ILinkViewModel CreateLinkViewModel(ILink linkModel, INodeViewModel source, INodeViewModel target, ILinkViewModel parent = null)
        {
            // parent is optional and passed on unchanged; the factory is passed so a link can
            // create view models too.
            return new LinkViewModel(linkModel, source, target, TransactionExecutor, this, InputProvider, parent);
        }

        /// <summary>
        /// Creates a search control view model for searching the given graph view model's nodes.
        /// </summary>
        public ISearchControlViewModel CreateSearchControlViewModel(IGraphViewModel graphViewModel)
        {
            // Searching is always by node name, through the same graph the search results point
            // back into.
            ISearchResultProvider resultProvider = new NodeSearchResultProvider(graphViewModel);
            return new SearchControlViewModel(resultProvider);
        }

        /// <summary>
        /// Creates a selection box view model for selecting elements from the given graph view model.
        /// </summary>
        public ISelectionBoxViewModel CreateSelectionBoxViewModel(IGraphViewModel graphViewModel)
        {
            return new SelectionBoxViewModel(graphViewModel);
        }

        private ITransactionExecutor TransactionExecutor;
        private INodeTypeFactory NodeTypeFactory;
        private IDialogFactory DialogFactory;
        private IInputProvider InputProvider;
        private INodeGrouper NodeGrouper;
    }
}
