using System;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Makes a node the graph's root; undo restores the root found at construction.
	/// </summary>
	public class SetNodeAsRootTransaction
		: Transaction
	{
		public SetNodeAsRootTransaction( IGraph graphModel, INode newRoot )
		{
			if ( graphModel == null )
			{
				throw new ArgumentNullException( "graphModel" );
			}
			if ( newRoot == null )
			{
				throw new ArgumentNullException( "newRoot" );
			}

			GraphModel	= graphModel;
			NewRoot		= newRoot;
			// Captured here, not in Do, so the previous root may be null if the graph had none,
			// and undo then sets the root back to null.
			OldRoot		= graphModel.RootNode;
		}



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string	Description
		{
			get { return string.Format( "Set \"{0}\" as root", NewRoot.FriendlyName ); }
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		override public void Do()
		{
			HasDone				= true;

			// Sets the root only; no links or nodes are changed.
			GraphModel.RootNode	= NewRoot;
		}



		/// <summary>
		/// Undo the action that has already been done
		/// </summary>
		override public void Undo()
		{
			if ( !HasDone )
			{
				throw new InvalidOperationException();
			}

			GraphModel.RootNode	= OldRoot;
		}
		#endregion
		#region Members
		/// <summary>
		/// The concerned graph
		/// </summary>
		private IGraph	GraphModel	{ get; set; }

		/// <summary>
		/// The new node as a root
		/// </summary>
		private INode	NewRoot		{ get; set; }

		/// <summary>
		/// The old root node to remove
		/// </summary>
		private INode	OldRoot		{ get; set; }

		/// <summary>
		/// Has the transaction been done?
		/// </summary>
		private bool	HasDone		{ get; set; }
		#endregion
	}
}
