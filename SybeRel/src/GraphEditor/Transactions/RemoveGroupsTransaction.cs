using System;
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
	/// <summary>
	/// Removes groups from the graph view model; member nodes lose their group name and regain it
	/// on undo.
	/// </summary>
	public class RemoveGroupsTransaction
		: Transaction
	{
		public RemoveGroupsTransaction( IGraphViewModel graphViewModel, IEnumerable< IGroupViewModel > groupsToRemove )
		{
			if ( graphViewModel == null )
			{
				throw new ArgumentNullException( "graphViewModel" );
			}

			if ( groupsToRemove == null )
			{
				throw new ArgumentNullException( "groupsToRemove" );
			}
			
			// At least one group is required so the description always has something to name.
			if ( groupsToRemove.Count() == 0 )
			{
				throw new ArgumentOutOfRangeException( "groupsToRemove", "Argument must contain at least one group to remove" );
			}
			
			GraphViewModel	= graphViewModel;
			GroupsToRemove	= new List< IGroupViewModel >( groupsToRemove );
			NodesInGroups	= new Dictionary< IGroupViewModel, List< INodeViewModel > >();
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
				if ( GroupsToRemove.Count == 1 )
				{
					return string.Format( "Remove \"{0}\"", GroupsToRemove[ 0 ].FriendlyName );
				}

				return string.Format( "Remove {0} groups", GroupsToRemove.Count );
			}
		}



		/// <summary>
		/// Perform the required action
		/// </summary>
		public override void Do()
		{
			HasDone					= true;

			foreach ( IGroupViewModel groupToRemove in GroupsToRemove )
			{
				// Membership is matched by name, ignoring case, so "Foo" and "foo" count as the
				// same group.
				List< INodeViewModel >	nodesInGroup	= GraphViewModel.Vertices.Where( x => string.Equals( x.GroupName, groupToRemove.Name, StringComparison.CurrentCultureIgnoreCase ) ).ToList();

				// Recorded per group in each Do, overwriting any earlier record so a redo uses
				// current membership.
				NodesInGroups[ groupToRemove ]			= nodesInGroup;

				GraphViewModel.RemoveGroup( groupToRemove );
				
				// Membership is cleared after the group is removed; nodes end with an empty group
				// name.
				nodesInGroup.ForEach( x => x.GroupName = string.Empty );
			}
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

			foreach ( IGroupViewModel removedGroup in GroupsToRemove )
			{
				// Throws if Do did not record this group; HasDone guards the normal case.
				List< INodeViewModel >	nodesInGroup	= NodesInGroups[ removedGroup ];

				// Members are re-tagged before the group is added back.
				nodesInGroup.ForEach( x => x.GroupName = removedGroup.Name );

				GraphViewModel.AddGroup( removedGroup );
			}
		}
		#endregion
		#region Members
		/// <summary>
		/// The view model of the graph containing the groups to be removed
		/// </summary>
		private IGraphViewModel									GraphViewModel						{ get; set; }

		/// <summary>
		/// The groups to be removed
		/// </summary>
		private List< IGroupViewModel >							GroupsToRemove						{ get; set; }

		/// <summary>
		/// Cache of nodes in the groups
		/// </summary>
		private Dictionary< IGroupViewModel, List< INodeViewModel > >	NodesInGroups;

		/// <summary>
		/// Has this transaction been performed at least once?
		/// </summary>
		private bool	HasDone			= false;
		#endregion
	}
}
