using System;
using System.Collections.Generic;
using System.Linq;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Pastes clipboard data onto an existing object; undo writes the object's earlier serialized
	/// state back and removes objects the paste added.
	/// </summary>
	public class PasteOntoGraphObjectTransaction
		: AbstractPasteTransaction
	{
		public PasteOntoGraphObjectTransaction( IGraph graphModel, IGraphObjectSerializer serializer, List< byte > clipboardData, IGraphObject graphObject )
			: base( graphModel, serializer, clipboardData )
		{
			if ( graphObject == null )
			{
				throw new ArgumentNullException( "graphObject" );
			}
			GraphObject = graphObject;
		}



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string	Description
		{
			get { return string.Format( "Paste onto {0}", GraphObject.FriendlyName ); }
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		public override void Do()
		{
			// The target's current state is saved before it is overwritten; a non-null snapshot
			// also serves as the done flag for Undo.
			OriginalGraphObjectData			= new List< byte >( Serializer.Serialize( new List< IGraphObject >{ GraphObject } ) );
			IEnumerable< IGraphObject >		graphObjects	= Serializer.DeserializeOnto( ClipboardData, GraphObject, GraphModel );

			HandleDeserializedObjects( graphObjects );
		}



		/// <summary>
		/// Undo the action that has already been done
		/// </summary>
		public override void Undo()
		{
			if ( OriginalGraphObjectData == null )
			{
				throw new InvalidOperationException( "Attempted to undo a transaction that hasn't been done" );
			}

			// Restores the target first, then removes links before nodes.
			Serializer.DeserializeOnto( OriginalGraphObjectData, GraphObject, GraphModel );

			// It's possible that we may have a new Variant group and/or nodes from the attributes being deserialized.
			// We need to undo all this.
			LinksAdded.ToList().ForEach( x => GraphModel.RemoveLink( x ) );
			NodesAdded.ToList().ForEach( x => GraphModel.RemoveNode( x ) );
		}



		/// <summary>
		/// The object on to which we're pasting
		/// </summary>
		private IGraphObject	GraphObject						{ get; set; }

		/// <summary>
		/// The attributes that are currently in place before a paste of variant group attributes
		/// </summary>
		private List< byte >	OriginalGraphObjectData			{ get; set; }
		#endregion
	}
}
