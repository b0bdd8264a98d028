using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.QuariTo.GraphEditor
{
	partial class Graph : IGraph, IDisposable
	{
		unsafe INTGraphEditor_Graph_Interface *m_actualGraphInterface;
		unsafe UObject *m_actualGraphObject;
		/// <summary>
		/// Lazily created node with no native interface, shared across calls.
		/// </summary>
		INode m_dummyNode;

		#region Collections
		List<INode> m_nodes;
		List<ILink> m_links;
		List<INode> m_transientNodes;
		List<ILink> m_transientLinks;
		public virtual event LinkAction<INode, ILink> LinkAdded;
		public virtual event LinkAction<INode, ILink> LinkRemoved;
		public virtual event NodeAction<INode> NodeAdded;
		public virtual event NodeAction<INode> NodeRemoved;
		public virtual event Action<IGraph> GraphRebuilt;
		/// <summary>
		/// Nodes are generated on first access and cached afterwards.
		/// </summary>
		public virtual IEnumerable<INode> Nodes
		{
			get
			{
				if( m_nodes == null )
				{
					GenerateNodes();
				}

				return m_nodes;
			}
		}
		public virtual IEnumerable<ILink> Links
		{
			get
			{
				if( m_links == null )
				{
					CalculateLinks();
				}

				return m_links;
			}
		}

		public virtual event Action<INode> RootChanged;
		public virtual unsafe INode DummyNode
		{
			get
			{
				if( m_dummyNode == null )
				{
					m_dummyNode = new Node(null, this, true);
				}
				return m_dummyNode;
			}
		}
		#endregion

		public unsafe Graph( INTGraphEditor_Graph_Interface *actualGraphInterface )
		{
			m_actualGraphInterface = actualGraphInterface;
			m_actualGraphObject = Module1.GraphGetObject( actualGraphInterface );
			m_transientNodes = new List<INode>();
			m_transientLinks = new List<ILink>();
		}

		public unsafe string Name
		{
			get { return Module1.GetObjectName( m_actualGraphObject ); }
		}

		public virtual unsafe INode RootNode
		{
			get
			{
				INTGraphEditor_Node_Interface *actualRootInterface = Module1.GraphGetRootNode( m_actualGraphInterface );
				return ( actualRootInterface != null ) ? GetNode( actualRootInterface ) : null;
			}
			set
			{
				Module1.GraphSetRootNode( m_actualGraphInterface, ( value != null ) ? ( value as Node ).ActualNodeInterface : null );
				RootChanged?.Invoke( value );
			}
		}

		#region Mutators
		public virtual unsafe INode AddNode( INodeType nodeType, double x, double y )
		{
			UClass *nodeClass = Module1.GraphGetNodeClass( m_actualGraphInterface, nodeType.Id );
			return AddNewNode( Module1.GraphCreateNode( m_actualGraphInterface, nodeClass, m_actualGraphObject ), x, y );
		}

		/// <summary>
		/// Adds a node that is out of the graph (removed, or made by CreateNode) back at the index it
		/// had.
		/// </summary>
		public virtual unsafe void AddNode( INode node )
		{
			if( m_nodes == null )
			{
				GenerateNodes();
			}

			int index = Module1.GraphInsertNode( m_actualGraphInterface, ( node as Node ).ActualNodeInterface, ( node as Node ).MakeNonTransient() );
			m_transientNodes.Remove( node );
			m_nodes.Insert( Math.Min( index, m_nodes.Count ), node );
			NodeAdded?.Invoke( node );
		}

		/// <summary>
		/// Adds the host's browser selection as a node; null when the host refuses it (see
		/// CanAddExistingNode).
		/// </summary>
		public virtual unsafe INode AddExistingNode( INodeType nodeType, double x, double y )
		{
			UClass *nodeClass = Module1.GraphGetNodeClass( m_actualGraphInterface, nodeType.Id );
			INTGraphEditor_Node_Interface *actualNodeInterface = Module1.GraphCreateExistingNode( m_actualGraphInterface, nodeClass );
			return ( actualNodeInterface != null ) ? AddNewNode( actualNodeInterface, x, y ) : null;
		}

		/// <summary>
		/// The host's reason for refusing AddExistingNode; empty when it can be done.
		/// </summary>
		public virtual unsafe string CanAddExistingNode( INodeType nodeType )
		{
			FString reason;
			Module1.GraphCanAddExistingNode( m_actualGraphInterface, Module1.GraphGetNodeClass( m_actualGraphInterface, nodeType.Id ), &reason );
			return Module1.FStringToString( &reason );
		}

		public virtual unsafe ILink AddLink( INode source, INode target )
		{
			Link link = CreateLink( source, target, m_actualGraphObject );
			AddLink( link );
			return link;
		}

		/// <summary>
		/// Puts a link that is off its source node (removed, or made by CreateLink) back on it, at
		/// the index it had.
		/// </summary>
		public virtual void AddLink( ILink link )
		{
			if( m_links == null )
			{
				CalculateLinks();
			}

			( link.Source as Node ).InsertLink( link as Link, ( link as Link ).MakeNonTransient() );
			m_transientLinks.Remove( link );
			m_links.Add( link );
			LinkAdded?.Invoke( link );
		}

		/// <summary>
		/// Takes the node out of the native graph and keeps it, so it can be added back; its links
		/// are left to the caller.
		/// </summary>
		public virtual unsafe void RemoveNode( INode node )
		{
			if( m_nodes == null )
			{
				GenerateNodes();
			}

			( node as Node ).MakeTransient( Module1.GraphRemoveNode( m_actualGraphInterface, ( node as Node ).ActualNodeInterface ) );
			m_nodes.Remove( node );
			m_transientNodes.Add( node );
			NodeRemoved?.Invoke( node );
		}

		public virtual void RemoveLink( ILink link )
		{
			if( m_links == null )
			{
				CalculateLinks();
			}

			( link as Link ).MakeTransient( ( link.Source as Node ).RemoveLink( link as Link ) );
			m_links.Remove( link );
			m_transientLinks.Add( link );
			LinkRemoved?.Invoke( link );
		}

		/// <summary>
		/// False when the host knows of objects that refer to the node; the reason names them.
		/// </summary>
		public virtual unsafe bool CanSafelyRemoveNode( INode node, out string reason )
		{
			FString text;
			bool isSafe = Module1.GraphCanSafelyRemoveNode( m_actualGraphInterface, ( node as Node ).ActualNodeInterface, &text ) != 0;
			reason = Module1.FStringToString( &text );
			return isSafe;
		}

		/// <summary>
		/// Has the host mend the native graph, then wraps it again from scratch.
		/// </summary>
		public virtual unsafe void Rebuild()
		{
			Module1.GraphRebuild( m_actualGraphInterface );
			m_nodes = null;
			m_links = null;
			GraphRebuilt?.Invoke( this );
		}

		/// <summary>
		/// Wraps a native node made out of the graph; it stays transient until added.
		/// </summary>
		internal unsafe Node CreateNode( INTGraphEditor_Node_Interface *actualNodeInterface )
		{
			Node node = new Node( actualNodeInterface, this );
			node.MakeTransient( -1 );
			m_transientNodes.Add( node );
			return node;
		}

		/// <summary>
		/// A new native link from source to target (none for the dummy node), its object in outer;
		/// it stays transient until added.
		/// </summary>
		internal unsafe Link CreateLink( INode source, INode target, UObject *outer )
		{
			INTGraphEditor_Link_Interface *actualLinkInterface = Module1.GraphCreateLink( m_actualGraphInterface, outer );
			Module1.LinkSetTarget( actualLinkInterface, ( target as Node ).ActualNodeInterface );
			Link link = new Link( actualLinkInterface, source, target );
			link.MakeTransient( -1 );
			m_transientLinks.Add( link );
			return link;
		}

		unsafe INode AddNewNode( INTGraphEditor_Node_Interface *actualNodeInterface, double x, double y )
		{
			Node node = CreateNode( actualNodeInterface );
			node.X = x;
			node.Y = y;
			AddNode( node );
			return node;
		}
		#endregion

		/// <summary>
		/// Only links whose native object matches are told about the change; nodes are not notified
		/// here.
		/// </summary>
		public unsafe void OnObjectChangedExternally( UObject *modifiedObject )
		{
			foreach( Link link in Links )
			{
				if( link.ActualLinkObject == modifiedObject )
				{
					link.OnChangedExternally();
				}
			}
		}

		#region Dispose
		void Dispose_Managed()
		{
			Dispose_Native();
		}

		/// <summary>
		/// Links and nodes are taken out of the transient lists before disposal, so the transient
		/// pass later disposes only objects not in the main lists, and nothing is disposed twice.
		/// </summary>
		void Dispose_Native()
		{
			if( m_links != null )
			{
				foreach( var link in m_links )
				{
					m_transientLinks.Remove( link );

					(link as IDisposable)?.Dispose();
				}
			}

			if( m_nodes != null )
			{
				foreach( var node in m_nodes )
				{
					m_transientNodes.Remove( node );

					(node as IDisposable)?.Dispose();
				}
			}

			// Expects the transient lists to be non-null, since they are used without a check.
			foreach( var node in m_transientNodes )
			{
				(node as IDisposable)?.Dispose();
			}

			foreach( var link in m_transientLinks )
			{
				(link as IDisposable)?.Dispose();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Dispose_Managed();
			}
			else
			{
				Dispose_Native();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Helper Functions
		/// <summary>
		/// Wraps the native graph's nodes in its order; a node listed twice is wrapped once.
		/// </summary>
		unsafe void GenerateNodes()
		{
			m_nodes = new List<INode>();
			for( int i = 0; i < Module1.GraphGetNodeCount( m_actualGraphInterface ); ++i )
			{
				Node node = new Node( Module1.GraphGetNode( m_actualGraphInterface, i ), this );
				if( !m_nodes.Contains( node ) )
				{
					m_nodes.Add( node );
				}
			}
		}

		/// <summary>
		/// An unknown interface yields a new Node that is not added to the cached list, so repeated
		/// calls return different instances.
		/// </summary>
		public unsafe INode GetNode( INTGraphEditor_Node_Interface *actualNodeInterface )
		{
			foreach( INode node in Nodes )
			{
				if( ( node as Node ).ActualNodeInterface == actualNodeInterface )
				{
					return node;
				}
			}

			return new Node( actualNodeInterface, this );
		}
		/// <summary>
		/// A new Link is returned for an unknown interface without caching, just like GetNode.
		/// </summary>
		public unsafe ILink GetLink( INTGraphEditor_Link_Interface *actualNodeInterface, INode source, INode target )
		{
			foreach( ILink link in Links )
			{
				if( ( link as Link ).ActualLinkInterface == actualNodeInterface )
				{
					return link;
				}
			}

			return new Link( actualNodeInterface, source, target );
		}
		public unsafe INTGraphEditor_Graph_Interface* ActualGraphInterface
		{
			get
			{
				return m_actualGraphInterface;
			}
		}
		public unsafe UObject* ActualGraphObject
		{
			get
			{
				return m_actualGraphObject;
			}
		}
		/// <summary>
		/// True if the object backs any node or link; calling this may build the node and link
		/// caches.
		/// </summary>
		unsafe bool IsGraphObject( UObject* @object )
		{
			foreach( var node in Nodes )
			{
				if( ( node as Node ).ActualNodeObject == @object )
				{
					return true;
				}
			}

			foreach( var link in Links )
			{
				if( ( link as Link ).ActualLinkObject == @object )
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// The links are the concatenation of every node's links, so a link reachable from two
		/// nodes appears twice.
		/// </summary>
		void CalculateLinks()
		{
			if( m_nodes == null )
			{
				GenerateNodes();
			}
			m_links = new List<ILink>();
			foreach( var node in m_nodes )
			{
				m_links.AddRange( node.Links );
			}
		}
		#endregion
	}
}
