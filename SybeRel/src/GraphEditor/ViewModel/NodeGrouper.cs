using System;
using System.Collections.Generic;
using System.Linq;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Collapses a group by rerouting links that cross its boundary onto the group node and hiding
	/// the member nodes; expanding reverses the visibility without deleting the rerouted links.
	/// </summary>
	public class NodeGrouper : INodeGrouper
	{
		public void CollapseGroup( IGroupViewModel groupViewModel, IGraphViewModel graphViewModel )
		{
			// figure out all the nodes we're going to group
			List<INodeViewModel> groupNodeViewModels = GetNodeViewModelsInGroup( groupViewModel, graphViewModel );

			// pass 1:
			// sort the links crossing the group boundary by their outside node
			var targetsMap = new Dictionary<INodeViewModel, List<ILinkViewModel>>();
			var sourcesMap = new Dictionary<INodeViewModel, List<ILinkViewModel>>();

			// Self links and empty links are left out so they are never rerouted onto the group.
			var links = graphViewModel.Edges.Where( x => !x.IsLinkToSelf && !x.IsEmptyLink ).ToList();
			foreach ( ILinkViewModel linkViewModel in links )
			{
				// source inside, target outside
				if ( groupNodeViewModels.Contains( linkViewModel.Source ) && !groupNodeViewModels.Contains( linkViewModel.Target ) )
				{
					if ( !targetsMap.ContainsKey( linkViewModel.Target ) )
					{
						targetsMap.Add( linkViewModel.Target, new List<ILinkViewModel>() );
					}

					targetsMap[linkViewModel.Target].Add( linkViewModel );
				}

				// target inside, source outside
				if ( !groupNodeViewModels.Contains( linkViewModel.Source ) && groupNodeViewModels.Contains( linkViewModel.Target ) )
				{
					if ( !sourcesMap.ContainsKey( linkViewModel.Source ) )
					{
						sourcesMap.Add( linkViewModel.Source, new List<ILinkViewModel>() );
					}

					sourcesMap[linkViewModel.Source].Add( linkViewModel );
				}
			}

			// pass 2:
			// create new links to outside targets
			foreach ( KeyValuePair<INodeViewModel, List<ILinkViewModel>> keyValuePair in targetsMap )
			{
				INodeViewModel targetNodeViewModel = keyValuePair.Key;
				List<ILinkViewModel> internalLinkViewModels = keyValuePair.Value;

				foreach ( ILinkViewModel sourceLinkViewModel in internalLinkViewModels )
				{
					// check if we have an existing link to the target
					ILinkViewModel linkViewModel = graphViewModel.Edges.FirstOrDefault( x => x.Source == groupViewModel && x.Target == targetNodeViewModel );

					// create it with no model if we don't
					if ( linkViewModel == null )
					{
						linkViewModel = graphViewModel.AddLinkWithNoModel( groupViewModel, targetNodeViewModel );
					}

					linkViewModel.IsHidden = false;

					// move over the link model if we don't already have it
					foreach ( ILink linkModel in sourceLinkViewModel.LinkModels )
					{
						// Skipping models already present keeps a model from being counted twice
						// when several inner links share it or the group is collapsed again.
						if ( !linkViewModel.LinkModels.Contains( linkModel ) )
						{
							linkViewModel.LinkModels.Add( linkModel );
						}
					}

					// The inner link is hidden, not removed, so expanding can show it again.
					sourceLinkViewModel.IsHidden = true;
				}
			}

			// create new links from outside sources
			foreach ( KeyValuePair<INodeViewModel, List<ILinkViewModel>> keyValuePair in sourcesMap )
			{
				INodeViewModel sourceNodeViewModel = keyValuePair.Key;
				List<ILinkViewModel> internalLinkViewModels = keyValuePair.Value;

				foreach ( ILinkViewModel targetLinkViewModel in internalLinkViewModels )
				{
					// check if we have an existing link from the source
					ILinkViewModel linkViewModel = graphViewModel.Edges.FirstOrDefault( x => x.Target == groupViewModel && x.Source == sourceNodeViewModel );

					// create it with no model if we don't
					if ( linkViewModel == null )
					{
						linkViewModel = graphViewModel.AddLinkWithNoModel( sourceNodeViewModel, groupViewModel );
					}

					linkViewModel.IsHidden = false;

					// move over the link model if we don't already have it
					foreach ( ILink linkModel in targetLinkViewModel.LinkModels )
					{
						if ( !linkViewModel.LinkModels.Contains( linkModel ) )
						{
							linkViewModel.LinkModels.Add( linkModel );
						}
					}

					targetLinkViewModel.IsHidden = true;
				}
			}

			// hide the nodes in the group
			groupNodeViewModels.ForEach( x => x.IsHidden = true );

			// hide old edges
			List<ILinkViewModel> abandonedLinks = graphViewModel.Edges.Where( x => ShouldHideLinkWhenCollapsing( x, groupViewModel, groupNodeViewModels ) ).ToList();
			abandonedLinks.ForEach( x => x.IsHidden = true );

			// update all the link names
			var linksToUpdateNames = graphViewModel.Edges.OfType<LinkViewModel>().ToList();
			linksToUpdateNames.ForEach( x => x.ForceRefreshName() );
		}

		public void ExpandGroup( IGroupViewModel groupViewModel, IGraphViewModel graphViewModel )
		{
			// figure out what nodes are attached to this group
			List<INodeViewModel> nodeViewModelsInGroup = GetNodeViewModelsInGroup( groupViewModel, graphViewModel );

			// show all the nodes in the group
			nodeViewModelsInGroup.ForEach( x => x.IsHidden = false );

			// hide all the links from the collapsed group
			List<ILinkViewModel> everyLinkInCollapsedGroup = graphViewModel.Edges.Where( x => ShouldHideLinkWhenExpanding( x, groupViewModel ) ).ToList();
			everyLinkInCollapsedGroup.ForEach( x => x.IsHidden = true );

			// restore the original links
			List<ILinkViewModel> whatToRestore = graphViewModel.Edges.Except( everyLinkInCollapsedGroup ).Where( x => nodeViewModelsInGroup.Contains( x.Source ) || nodeViewModelsInGroup.Contains( x.Target ) ).ToList();
			whatToRestore.ForEach( x => x.IsHidden = false );

			// clear the selection and select the group nodes
			graphViewModel.ClearSelection();
			nodeViewModelsInGroup.ForEach( x => x.Select( false/*we already cleared the selection via ClearSelection()*/ ) );

			// update all the link names to make sure we only show active edges
			var linksToUpdateNames = graphViewModel.Edges.OfType<LinkViewModel>().ToList();
			linksToUpdateNames.ForEach( x => x.ForceRefreshName() );
		}

		private bool ShouldHideLinkWhenExpanding( ILinkViewModel link, IGroupViewModel group )
		{
			// hide any links attached to a node that is hidden
			if ( link.Source.IsHidden || link.Target.IsHidden )
			{
				return true;
			}

			// hide any links attached to the group that we are expanding
			// this is the "push" portion of the collapse, to test the link coming in or going out of the group will suffice
			// technically this hides too many internal links, but it's a fast assign and because we support multiple levels :-(
			if ( link.Source == group || link.Target == group )
			{
				return true;
			}

			// hide any links with group node that is expanded
			IGroupViewModel sourceAsGroup = link.Source as IGroupViewModel;
			if ( sourceAsGroup != null && sourceAsGroup.IsExpanded )
			{
				return true;
			}
			IGroupViewModel targetAsGroup = link.Target as IGroupViewModel;
			if ( targetAsGroup != null && targetAsGroup.IsExpanded )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// While collapsing we have to hide more stuff since multiple nodes or groups of nodes are involved. This means when collapsing two groups upon expand we
		/// MUST NOT attempt to restore all links.
		/// </summary>
		private bool ShouldHideLinkWhenCollapsing( ILinkViewModel link, IGroupViewModel group, IEnumerable<INodeViewModel> nodesInGroup )
		{
			// hide any links attached to a node that is hidden
			if ( link.Source.IsHidden || link.Target.IsHidden )
			{
				return true;
			}

			// hide any links attached to something being put into the group
			if ( nodesInGroup.Contains( link.Source ) || nodesInGroup.Contains( link.Target ) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Helper function to get node view models in a group.
		/// </summary>
		private List<INodeViewModel> GetNodeViewModelsInGroup( IGroupViewModel groupViewModel, IGraphViewModel graphViewModel )
		{
			// Membership is by case-insensitive, culture-aware name match; group nodes are never
			// members, so nested groups are not hidden by their parent.
			return graphViewModel.Vertices.Where( x => !( x is GroupViewModel ) && string.Equals( x.GroupName, groupViewModel.Name, StringComparison.CurrentCultureIgnoreCase ) ).ToList();
		}
	}
}
