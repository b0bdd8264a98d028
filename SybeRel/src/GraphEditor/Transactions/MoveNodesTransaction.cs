/*
 * Shifts a set of node view models by a fixed vector as an undoable step. Do adds Delta to each
 * node's X and Y, and Undo subtracts it. There is no done-check, so Undo restores positions only
 * when it follows a matching Do. For example, with Delta (5, -2), a node at (10, 10) moves to (15,
 * 8), and Undo returns it to (10, 10).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    public class MoveNodesTransaction : Transaction
    {
        public MoveNodesTransaction(IEnumerable<INodeViewModel> nodes, Vector delta)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }

            // Copying into a list fixes which nodes move, whatever later happens to the sequence
            // passed in.
            Nodes = nodes.ToList();
            Delta = delta;
        }

        private List<INodeViewModel> Nodes { get; set; }

        private Vector Delta { get; set; }

        #region Transaction Methods
        /// <summary>
        /// A user-friendly description of the transaction
        /// </summary>
        public override string Description
        {
            // Gives "Move node" for exactly one node and "Move nodes" for any other count, zero
            // included.
            get { return string.Format("Move node{0}", Nodes.Count() == 1 ? string.Empty : "s"); }
        }



        /// <summary>
        /// Perform the required action
        /// </summary>
        override public void Do()
        {
            Nodes.ForEach(node =>
            {
                node.X += Delta.X;
                node.Y += Delta.Y;
            });
        }



        /// <summary>
        /// Undo the action that has already been done
        /// </summary>
        override public void Undo()
        {
            Nodes.ForEach(node =>
            {
                node.X -= Delta.X;
                node.Y -= Delta.Y;
            });
        }
        #endregion
    }
}
