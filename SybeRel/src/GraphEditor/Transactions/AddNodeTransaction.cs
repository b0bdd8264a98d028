using System;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    /** Transaction for adding a node to a graph model at a certain location. */
    public class AddNodeTransaction : Transaction
    {
        /** Whether do() has been invoked. */
        private bool HasDone;

        /** The graph model to edit. */
        private IGraph GraphModel
        {
            get;
            set;
        }

        /** The type of model to add. */
        private INodeType NodeTypeToAdd
        {
            get;
            set;
        }

        /** The x position to add the node at. */
        private double XPosition
        {
            get;
            set;
        }

        /** The y position to add the node at. */
        private double YPosition
        {
            get;
            set;
        }

        /** The model added to the graph after do() has been invoked. */
        public INode NodeModelAdded
        {
            get;
            private set;
        }

        /**
         * @see Transaction::Description
         */
        public override string Description
        {
            get
            {
                // Before Do the node has no name yet, so the type name is shown; afterwards the
                // node's own friendly name is used.
                if (NodeModelAdded == null)
                {
                    return String.Format("Add node of type \"{0}\"", NodeTypeToAdd.Name);
                }
                return String.Format("Add node \"{0}\"", NodeModelAdded.FriendlyName);
            }
        }

        /**
         * Constructor.
         * 
         * @param graphModel The model to add a node to.
         * @param nodeTypeToAdd The type of node to add to the graph model.
         * @param xPosition The x position to add the node in the graph.
         * @param yPosition The y position to add the node in the graph.
         */
        public AddNodeTransaction(IGraph graphModel, INodeType nodeTypeToAdd, double xPosition, double yPosition)
        {
            if (graphModel == null || nodeTypeToAdd == null)
            {
                // Both are dereferenced later, in Do and in Description, so they are checked up
                // front.
                throw new ArgumentNullException();
            }
            GraphModel = graphModel;
            NodeTypeToAdd = nodeTypeToAdd;
            XPosition = xPosition;
            YPosition = yPosition;
        }

        /**
         * @see Transaction::Do()
         */
        public override void Do()
        {
            // Set before AddNode, so Undo is allowed even if AddNode threw or returned null.
            HasDone = true;
            NodeModelAdded = GraphModel.AddNode(NodeTypeToAdd, XPosition, YPosition);
        }

        /**
         * @see Transaction::Undo()
         */
        public override void Undo()
        {
            if (!HasDone)
            {
                throw new InvalidOperationException("Attempted to undo a transaction that hasn't been done");
            }

            // AddNode may return null, in which case there is nothing to remove. NodeModelAdded is
            // kept after undo, so Description still names the node.
            if (NodeModelAdded != null)
            {
                GraphModel.RemoveNode(NodeModelAdded);
            }
        }
    }
}
