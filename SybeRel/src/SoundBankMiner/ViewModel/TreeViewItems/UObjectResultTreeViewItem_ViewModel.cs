/*
 * Leaf tree node for an object that references a sound event, named after the object and showing
 * the referencer's extra info.
 */
using System;
using JalraRia.SybeRel.SoundBankMiner.Model;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems
{
	class UObjectResultTreeViewItem_ViewModel : ResultTreeViewItem_ViewModel
	{
		ReferencerInfo Referencer;

		public override string ExtraInfo
		{
			get
			{
				return Referencer.ExtraInfo;
			}
		}

		public UObjectResultTreeViewItem_ViewModel( ReferencerInfo referencer )
			: base( referencer.ObjectName )
		{
			if ( referencer == null )
				throw new ArgumentNullException();

			Referencer = referencer;
		}

		public override string IconPath
		{
			get
			{
				return @"Resources\object.png";
			}
		}

		/// <summary>
		/// Returns true unconditionally; MainWindow_ViewModel handles ViewPropertiesRequested from
		/// these nodes by opening the object in the editor.
		/// </summary>
		protected override bool ShowPropertiesCommand_CanExecute()
		{
			return true;
		}
	}
}
