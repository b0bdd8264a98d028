/*
 * Tree node for one sound event whose children are the referencer nodes that use it; apart from
 * its own icon it relies on the base node.
 */
using System.Collections.Generic;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems
{
	class SoundEventResultTreeViewItem_ViewModel : ResultTreeViewItem_ViewModel
	{
		public SoundEventResultTreeViewItem_ViewModel( string name )
			: base( name, new List<ResultTreeViewItem_ViewModel>() )
		{
		}

		public SoundEventResultTreeViewItem_ViewModel( string name, IEnumerable<ResultTreeViewItem_ViewModel> children )
			: base( name, children )
		{
		}

		public override string IconPath
		{
			get
			{
				return @"Resources\sound.png";
			}
		}
	}
}
