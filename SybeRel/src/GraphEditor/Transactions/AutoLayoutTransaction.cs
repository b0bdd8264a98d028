using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Undoable automatic layout of every node in the graph; undo puts each node back where it
	/// stood before the latest Do.
	/// </summary>
	public class AutoLayoutTransaction
		: Transaction
	{
		public AutoLayoutTransaction( IGraphViewModel graphViewModel )
		{
			if ( graphViewModel == null )
			{
				throw new ArgumentNullException( "graphViewModel" );
			}

			GraphViewModel	= graphViewModel;
		}



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string	Description
		{
			get { return "Automatically layout nodes"; }
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		public override void Do()
		{
			HasDone = true;

			// Cleared first so a redo records the positions current at that moment, not those from
			// an earlier Do.
			OriginalPositions.Clear();
			// Positions are captured before the relayout moves anything; nodes added after Do are
			// not in the map and keep their new place on undo.
			GraphViewModel.Vertices.ToList().ForEach( nodeViewModel => OriginalPositions[ nodeViewModel ]	= new Vector( nodeViewModel.X, nodeViewModel.Y ) );
			GraphViewModel.ForceRelayout();

		}



		/// <summary>
		/// Undo the action that has already been done
		/// </summary>
		public override void Undo()
		{
			if ( !HasDone )
			{
				throw new InvalidOperationException( "Attempted to undo a transaction that hasn't been done" );
			}
			
			// Only nodes that existed at Do time are restored.
			foreach ( KeyValuePair< INodeViewModel, Vector > kvp in OriginalPositions )
			{
				INodeViewModel	nodeViewModel	= kvp.Key;
				Vector			originalPosition = kvp.Value;

				nodeViewModel.X	= originalPosition.X;
				nodeViewModel.Y	= originalPosition.Y;
			}
		}
		#endregion
		#region Members
		/// <summary>
		/// The view model on which we will perform the layout
		/// </summary>
		private IGraphViewModel	GraphViewModel	= null;

		/// <summary>
		/// The original position of the nodes so we can undo
		/// </summary>
		private Dictionary< INodeViewModel, Vector >	OriginalPositions = new Dictionary<INodeViewModel,Vector>();

		/// <summary>
		/// Has this transaction been performed at least once?
		/// </summary>
		private bool			HasDone					= false;
		#endregion
	}
}
