using System;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Undoable rename of a node model.
	/// </summary>
	public class RenameNodeTransaction
		: Transaction
	{
		public RenameNodeTransaction( INode nodeToRename, string newName )
		{
			if ( nodeToRename == null )
			{
				throw new ArgumentNullException( "nodeToRename" );
			}

			if ( newName == null )
			{
				throw new ArgumentNullException( "newName" );
			}

			NodeToRename	= nodeToRename;
			NewName			= newName;
			// The original name is taken at construction, so undo restores the name as it was when
			// this step was created, not when Do ran.
			OriginalName	= NodeToRename.FriendlyName;
		}



		/// <summary>
		/// The node to rename
		/// </summary>
		private INode	NodeToRename	{ get; set; }

		/// <summary>
		/// The name to change it to
		/// </summary>
		private string	NewName			{ get; set; }

		/// <summary>
		/// The original name of the node
		/// </summary>
		private string	OriginalName	{ get; set; }

		/// <summary>
		/// Has this transaction been performed at least once?
		/// </summary>
		private bool	HasDone			{ get; set; }



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string Description
		{
			// The stored original name, as the live name is the new one once Do has run.
			get { return string.Format( "Rename \"{0}\" to \"{1}\"", OriginalName, NewName ); }
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		override public void Do()
		{
			HasDone					= true;
			NodeToRename.FriendlyName	= NewName;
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

			NodeToRename.FriendlyName	= OriginalName;
		}
		#endregion
	}
}
