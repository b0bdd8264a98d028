using System;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Undoable rename of a group view model.
	/// </summary>
	public class RenameGroupTransaction
		: Transaction
	{
		public RenameGroupTransaction( IGroupViewModel groupToRename, string newName )
		{
			if ( groupToRename == null )
			{
				throw new ArgumentNullException( "groupToRename" );
			}

			if ( newName == null )
			{
				throw new ArgumentNullException( "newName" );
			}

			GroupToRename	= groupToRename;
			NewName			= newName;
			// The name is captured at construction, not in Do, so undo restores the name the group
			// had when this step was created.
			OriginalName	= GroupToRename.FriendlyName;
		}



		/// <summary>
		/// The group to rename
		/// </summary>
		private IGroupViewModel	GroupToRename	{ get; set; }

		/// <summary>
		/// The name to change it to
		/// </summary>
		private string			NewName			{ get; set; }

		/// <summary>
		/// The original name of the group
		/// </summary>
		private string			OriginalName	{ get; set; }

		/// <summary>
		/// Has this transaction been performed at least once?
		/// </summary>
		private bool			HasDone			{ get; set; }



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
			HasDone							= true;
			GroupToRename.FriendlyName		= NewName;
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

			// Undo restores the constructor-time name even if something else renamed the group in
			// between.
			GroupToRename.FriendlyName		= OriginalName;
		}
		#endregion
	}
}
