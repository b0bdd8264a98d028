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
