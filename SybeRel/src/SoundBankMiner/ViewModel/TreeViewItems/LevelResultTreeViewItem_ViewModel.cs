/*
 * Tree node for one level; its size is the sum of its sound bank children and is shown in
 * megabytes as extra info.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems
{
	class LevelResultTreeViewItem_ViewModel : ResultTreeViewItem_ViewModel
	{
		public long SizeInBytes
		{
			get
			{
				var soundBankChildren = Children.OfType<SoundBankResultTreeViewItem_ViewModel>();
				// One bank of unknown size makes the whole level -1. For example, banks of
				// 1,048,576 and 524,288 bytes give 1,572,864 bytes, shown as "Size: 1.5MB";
				// children other than bank nodes are ignored.
				bool hasUnknownSize = soundBankChildren.Any( x => x.SizeInBytes == -1 );

				return !hasUnknownSize ? soundBankChildren.Sum( x => x.SizeInBytes ) : -1;
			}
		}

		float SizeInMB
		{
			get
			{
				return SizeInBytes / 1024.0f / 1024.0f;
			}
		}

		public override string ExtraInfo
		{
			get
			{
				return SizeInBytes != -1 ? string.Format( "Size: {0:0.##}MB", SizeInMB ) : "Size: unknown (check all bank files present)";
			}
		}

		public override string IconPath
		{
			get
			{
				return @"Resources\level.png";
			}
		}

		public LevelResultTreeViewItem_ViewModel( string name )
			: base( name, new List<ResultTreeViewItem_ViewModel>() )
		{
		}

		public LevelResultTreeViewItem_ViewModel( string name, IEnumerable<ResultTreeViewItem_ViewModel> children )
			: base( name, children )
		{
		}
	}
}
