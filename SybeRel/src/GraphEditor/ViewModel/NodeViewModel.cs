/*
 * Adapts one INode model for the editor view. Name, group, dummy flag and coordinates are read
 * from and written to the model, while root, search-result, width and height live only here.
 * Assigning the model subscribes to its name and coordinate events, so changes on the model side
 * are re-raised as property notifications and as this object's XChanged and YChanged events;
 * Dispose detaches those handlers. Renames are committed through the ITransactionExecutor, and
 * mouse enter, leave and drag-start requests are exposed as events. Two view models are equal when
 * they wrap the same node instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.Transactions;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    public class NodeViewModel : InteractableObject, INodeViewModel, IInteractableObject, IDisposable
    {
        public NodeViewModel(INode nodeModel, ITransactionExecutor transactionExecutor, IInputProvider inputProvider) : 
            base(inputProvider)
        {
            NodeModel = nodeModel;
            TransactionExecutor = transactionExecutor;
        }

        private INode NodeModel 
        { 
            get { return nodeModel; } 
            set 
            {
                // The handlers are detached from the previous model before switching, so a
                // replaced model no longer drives this object; a null value leaves no
                // subscriptions.
                if (nodeModel != null)
                {
                    nodeModel.FriendlyNameChanged -= OnFriendlyNameChanged;
                    nodeModel.XChanged -= OnXChanged;
                    nodeModel.YChanged -= OnYChanged;
                }

                nodeModel = value;

                if (nodeModel != null)
                {
                    nodeModel.FriendlyNameChanged += OnFriendlyNameChanged;
                    nodeModel.XChanged += OnXChanged;
                    nodeModel.YChanged += OnYChanged;
                }
            }
        }
        public ITransactionExecutor TransactionExecutor { get; private set; }

        public override string FriendlyName
        {
            get
            {
                return NodeModel.FriendlyName;
            }

            set
            {
                NodeModel.FriendlyName = value;
            }
        }

        public virtual string GroupName
        {
            get
            {
                return NodeModel.GroupName;
            }

            set
            {
                // Passes straight through to the model; no property notification is raised here.
                NodeModel.GroupName = value;
            }
        }

        public event Action<INodeViewModel, double> XChanged = (d, e) => { };
        private INode nodeModel = null;

        public virtual double X
        {
            get { return NodeModel.X; }
            set
            {
                // Equal values return early, so no notification or event fires. The comparison is
                // exact, so going from 1.0 to 1.0000001 still counts as a change.
                if (X == value)
                {
                    return;
                }

                // Writes every entry of GraphObjectModels, which for this class is only the
                // wrapped node; the Cast requires each entry to be an INode.
                GraphObjectModels.Cast<INode>().ToList().ForEach(n => { n.X = value; });
                // Notifies directly here; the model's XChanged is also wired to OnXChanged, so
                // coordinate changes reported by the model reach the view too.
                OnXChanged(value);
            }
        }

        protected void OnXChanged(double value)
        {
            OnPropertyChanged("X");
            XChanged(this, value);
        }

        public event Action<INodeViewModel, double> YChanged = (d, e) => { };
        public virtual double Y
        {
            get { return NodeModel.Y; }
            set
            {
                if (Y == value)
                {
                    return;
                }

                // Same flow as the X setter, for the vertical coordinate.
                GraphObjectModels.Cast<INode>().ToList().ForEach(n => { n.Y = value; });
                OnYChanged(value);
            }
        }

        protected void OnYChanged(double value)
        {
            OnPropertyChanged("Y");
            YChanged(this, value);
        }

        /// <summary>
        /// Plain values kept on the view model only, with no change notification.
        /// </summary>
        public virtual double Width { get; set; }
        public virtual double Height { get; set; }

        private bool isRoot = false;
        /// <summary>
        /// Stored only in the view model; the model is never consulted or updated.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return isRoot;
            }

            set
            {
                isRoot = value;
                OnPropertyChanged("IsRoot");
            }
        }

        public virtual bool IsDummy
        {
            get
            {
                return NodeModel.IsDummy;
            }
        }

        private bool isSearchResult = false;
        public bool IsSearchResult
        {
            get
            {
                return isSearchResult;
            }

            set
            {
                isSearchResult = value;
                OnPropertyChanged("IsSearchResult");
            }
        }

        /// <summary>
        /// Every node accepts links unless a subclass overrides this.
        /// </summary>
        public virtual bool IsLinkable
        {
            get { return true; }
        }

        public override IEnumerable<IGraphObject> GraphObjectModels
        {
            get
            {
                // Builds a new list on every read: one entry holding the wrapped node, or an empty
                // list when there is none.
                if (NodeModel != null)
                {
                    return new List<IGraphObject>() { NodeModel };
                }

                return new List<IGraphObject>();
            }
        }

        public virtual void Dispose()
        {
            // Detaches the same three handlers the NodeModel setter attached.
            if (nodeModel != null)
            {
                nodeModel.FriendlyNameChanged -= OnFriendlyNameChanged;
                nodeModel.XChanged -= OnXChanged;
                nodeModel.YChanged -= OnYChanged;
            }
        }

        protected override void ExecuteRenameTransaction(string newFriendlyName)
        {
            // By this point SubmitRename has already restored the old name, so the executor
            // receives both the node and the new name.
            TransactionExecutor.RenameNode(NodeModel, newFriendlyName);
        }

        public event Action<INodeViewModel> MouseEntered = (d) => { };
        public event Action<INodeViewModel> MouseLeft = (d) => { };

        protected override void HandleMouseEnter(MouseEventArgs mouseArgs)
        {
            // The base marks the event handled before MouseEntered is raised.
            base.HandleMouseEnter(mouseArgs);
            MouseEntered(this);
        }

        protected override void HandleMouseLeave(MouseEventArgs mouseArgs)
        {
            base.HandleMouseLeave(mouseArgs);
            MouseLeft(this);
        }

        private ICommand requestDragStartCommand = null;

        public ICommand RequestDragStartCommand
        {
            get
            {
                if (requestDragStartCommand == null)
                {
                    requestDragStartCommand = new RelayCommand<MouseEventArgs>(RequestDragStart);
                }

                return requestDragStartCommand;
            }
        }

        public event Action<INodeViewModel> RequestingDragStart = (d) => { };

        private void RequestDragStart(MouseEventArgs args)
        {
            // Only a left press requests a drag; other buttons leave the event unhandled.
            if (!InputProvider.IsLeftButtonPressed())
            {
                return;
            }

            RequestingDragStart(this);
            args.Handled = true;
        }

        public override string ToString()
        {
            // Delegates to the wrapped node. With no model, GraphObjectModels is empty and First
            // throws InvalidOperationException.
            return GraphObjectModels.First().ToString();
        }

        public override bool Equals(object obj)
        {
            // Compares the wrapped models by reference, so two view models over the same node
            // instance are equal.
            return obj is NodeViewModel && ((NodeViewModel)obj).NodeModel == this.NodeModel;
        }

        public override int GetHashCode()
        {
            // Uses the wrapped node's hash, so equal view models hash alike.
            return GraphObjectModels.First().GetHashCode();
        }
    }
}
