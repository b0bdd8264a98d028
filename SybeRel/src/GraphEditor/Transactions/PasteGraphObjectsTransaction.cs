using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Pastes clipboard data into the graph as new objects; undo removes whatever the paste added.
	/// </summary>
	public class PasteGraphObjectsTransaction
		: AbstractPasteTransaction
	{
		public PasteGraphObjectsTransaction( IGraph graphModel, IGraphObjectSerializer serializer, List< byte > clipboardData )
			: base( graphModel, serializer, clipboardData )
		{
		}



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string	Description
		{
			get { return "Paste"; }
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		public override void Do()
		{
			HasDone						= true;
			// Deserialization happens on every Do, so redo creates new objects from the same
			// bytes.
			IEnumerable< IGraphObject >	graphObjects	= Serializer.Deserialize( ClipboardData, GraphModel );
			HandleDeserializedObjects( graphObjects );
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

			// Do removing the links so that the streams are sane (compatible).
			// Do removing the nodes after removing the links.
			LinksAdded.ToList().ForEach( x => GraphModel.RemoveLink( x ) );
			// Nodes are removed only after their links, matching the order used when removing
			// objects.
			NodesAdded.ToList().ForEach( x => GraphModel.RemoveNode( x ) );
		}
		#endregion
		#region Members
		/// <summary>
		/// Has this transaction been performed at least once?
		/// </summary>
		private bool	HasDone			= false;
		#endregion
	}
}
