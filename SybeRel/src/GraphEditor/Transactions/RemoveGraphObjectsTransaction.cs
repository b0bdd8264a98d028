using System;
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Undoable removal of nodes and links; links touching any removed node are removed too so no
	/// link is left dangling.
	/// </summary>
	public class RemoveGraphObjectsTransaction
		: Transaction
	{
		public RemoveGraphObjectsTransaction( IGraph graphModel, IGraphObject objectToRemove )
		{
			if ( objectToRemove == null )
			{
				throw new ArgumentNullException( "objectToRemove" );
			}

			// Single-object form; wraps the object in a one-item list.
			Init( graphModel, new List< IGraphObject >{ objectToRemove } );
		}



		public RemoveGraphObjectsTransaction( IGraph graphModel, IEnumerable< IGraphObject > objectsToRemove )
		{
			Init( graphModel, objectsToRemove );
		}



		/// <summary>
		/// Empty input is rejected so the description and undo always have something to act on.
		/// </summary>
		private void Init( IGraph graphModel, IEnumerable< IGraphObject > objectsToRemove )
		{
			if ( graphModel == null || objectsToRemove == null )
			{
				throw new ArgumentNullException();
			}

			if ( objectsToRemove.Count() == 0 )
			{
				throw new ArgumentOutOfRangeException( "List of objects to remove cannot be empty" );
			}
			
			GraphModel			= graphModel;
			ObjectsToRemove		= new List< IGraphObject >( objectsToRemove );
			HasDone				= false;

			// Objects that are neither nodes nor links are kept in ObjectsToRemove for the
			// description but are never removed.
			NodeModelsToRemove	= ObjectsToRemove.OfType< INode >().ToList();
			LinkModelsToRemove	= ObjectsToRemove.OfType< ILink >().ToList();
			
			foreach ( INode nodeModelToRemove in NodeModelsToRemove )
			{
				// Connected links are gathered at construction; links added to the graph later are
				// not included.
				foreach ( ILink linkToRemove in GraphModel.Links.Where( x => x.Source == nodeModelToRemove || x.Target == nodeModelToRemove ) )
				{
					// Make sure each link is only removed once (avoids new variant attributes being added multiple times onto oncoming link)
					if ( !LinkModelsToRemove.Contains( linkToRemove ) )
					{
						// Skipping duplicates means a link that is both selected and attached to a
						// removed node is removed once, e.g. node A plus link A-B gives one link,
						// not two.
						LinkModelsToRemove.Add( linkToRemove );
					}
				}
			}
		}



		#region Transaction Methods
		/// <summary>
		/// A user-friendly description of the transaction
		/// </summary>
		public override string Description
		{
			get
			{
				// If there's only 1 object...
				if ( ObjectsToRemove.Count == 1 )
				{
					return string.Format( "Remove \"{0}\"", ObjectsToRemove[ 0 ].FriendlyName );
				}
				
				// Counts here include links pulled in through removed nodes, so selecting 2 nodes
				// joined by one link gives "Remove 2 nodes and 1 link".
				if ( NodeModelsToRemove.Count > 0 && LinkModelsToRemove.Count > 0 )
				{
					return string.Format( "Remove {0} {1} and {2} {3}", NodeModelsToRemove.Count, NodeModelsToRemove.Count == 1 ? "node" : "nodes", LinkModelsToRemove.Count, LinkModelsToRemove.Count == 1 ? "link" : "links" );
				}

				if ( NodeModelsToRemove.Count > 0 )
				{
					// Singular "node" is only used in the mixed case; one node alone is handled by
					// the single-object branch.
					return string.Format( "Remove {0} nodes", NodeModelsToRemove.Count );
				}

				return string.Format( "Remove {0} links", LinkModelsToRemove.Count );
			}
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		public override void Do()
		{
			HasDone		= true;

			// Do removing the links so that the streams are sane (compatible).
			// Do removing the nodes after removing the links.
			LinkModelsToRemove.ForEach( x => GraphModel.RemoveLink( x ) );
			NodeModelsToRemove.ForEach( x => GraphModel.RemoveNode( x ) );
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


			// Reverse order of Do: nodes come back before the links that refer to them.
			NodeModelsToRemove.ForEach( x => GraphModel.AddNode( x ) );
			LinkModelsToRemove.ForEach( x => GraphModel.AddLink( x ) );
		}
		#endregion
		#region Members
		/// <summary>
		/// The graph from which to remove the object
		/// </summary>
		private IGraph					GraphModel					{ get; set; }

		/// <summary>
		/// The objects to remove
		/// </summary>
		private List< IGraphObject >	ObjectsToRemove				{ get; set; }

		/// <summary>
		/// Has this transaction been performed at least once?
		/// </summary>
		private bool					HasDone						{ get; set; }

		/// <summary>
		/// What nodes will be removed?
		/// </summary>
		private List< INode >			NodeModelsToRemove;

		/// <summary>
		/// What links will be removed (including links from removed nodes)?
		/// </summary>
		private List< ILink >			LinkModelsToRemove;
		#endregion
	}
}
