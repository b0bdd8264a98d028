/*
 * Adds a node of a given type to a graph at a given position as an undoable step. Do asks the
 * graph model to create the node through AddExistingNode and keeps the node it returns. Undo
 * removes that node again, and throws if Do has not run. Description names the node type until a
 * node has been added, then the added node's friendly name.
 */
using System;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	public class AddExistingNodeTransaction
		: Transaction
	{
		public AddExistingNodeTransaction( IGraph graphModel, INodeType nodeTypeToAdd, double xPosition, double yPosition )
		{
			// Both arguments are checked in one test, so the exception carries no parameter name.
			if ( graphModel == null || nodeTypeToAdd == null )
			{
				throw new ArgumentNullException();
			}

			GraphModel		= graphModel;
			NodeTypeToAdd	= nodeTypeToAdd;
			XPosition		= xPosition;
			YPosition		= yPosition;
		}



		private IGraph			GraphModel		{ get; set; }
		private INodeType		NodeTypeToAdd	{ get; set; }
		private double			XPosition		{ get; set; }
		private double			YPosition		{ get; set; }
		public INode			ExistingNodeModelAdded { get; private set; }



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string Description
		{
			get
			{
				if ( ExistingNodeModelAdded == null )
				{
					return string.Format( "Add existing node of type \"{0}\"", NodeTypeToAdd.Name );
				}

				return string.Format( "Add existing node \"{0}\"", ExistingNodeModelAdded.FriendlyName );
			}
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		override public void Do()
		{
			// HasDone is set before the call, so Undo's check passes even if AddExistingNode
			// throws; the null check in Undo then leaves the graph alone.
			HasDone						= true;
			ExistingNodeModelAdded		= GraphModel.AddExistingNode( NodeTypeToAdd, XPosition, YPosition );
		}



		/// <summary>
		/// Undo the action that has already been done
		/// </summary>
		override public void Undo()
		{
			if ( !HasDone )
			{
				throw new InvalidOperationException( "Attempted to undo a transaction that hasn't been done" );
			}

			if ( ExistingNodeModelAdded != null )
			{
				GraphModel.RemoveNode( ExistingNodeModelAdded );
			}
		}
		#endregion
		#region Members
		/// <summary>
		/// Has the transaction been done?
		/// </summary>
		private bool		HasDone					= false;
		#endregion
	}
}
