/*
 * Tree node for one sound bank that finds the bank's file by name and reports its size, with -1
 * when no path is found, which both this node's text and the level node treat as unknown.
 */
using System.Collections.Generic;
using JalraRia.SybeRel.SoundBankMiner.Model;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems
{
	class SoundBankResultTreeViewItem_ViewModel : ResultTreeViewItem_ViewModel
	{
		ISoundBankFileFinder BankFileFinder;
		IFileSystemProxy FsProxy;

		public long SizeInBytes
		{
			get
			{
				// Worked out on every read, so ExtraInfo, which reads it twice, queries the finder
				// and file size twice.
				string bankPath = BankFileFinder.FindFile( Name );

				return !string.IsNullOrEmpty( bankPath ) ? FsProxy.GetFileSize( bankPath ) : -1;
			}
		}

		float SizeInMB
		{
			get
			{
				// For example, 2,097,152 bytes gives 2.0, which the "0.##" format shows as "Size:
				// 2MB".
				return SizeInBytes / 1024.0f / 1024.0f;
			}
		}

		public override string ExtraInfo
		{
			get
			{
				return SizeInBytes != -1 ? string.Format( "Size: {0:0.##}MB", SizeInMB ) : "Size: unknown (check file exists)";
			}
		}

		public override string IconPath
		{
			get
			{
				return @"Resources\bank.png";
			}
		}

		public SoundBankResultTreeViewItem_ViewModel( string name )
			: this( name, new List<ResultTreeViewItem_ViewModel>() )
		{
		}

		public SoundBankResultTreeViewItem_ViewModel( string name, IEnumerable<ResultTreeViewItem_ViewModel> children )
			: this( name, children, new SoundBankFileFinder(), new FileSystemProxy() )
		{
		}

		// For unit testing sake.
		internal SoundBankResultTreeViewItem_ViewModel( string name, IEnumerable<ResultTreeViewItem_ViewModel> children, ISoundBankFileFinder bankFileFinder, IFileSystemProxy fsProxy )
			: base( name, children )
		{
			// Both helpers can be replaced through this constructor; the public constructors pass
			// SoundBankFileFinder and FileSystemProxy.
			BankFileFinder = bankFileFinder;
			FsProxy = fsProxy;
		}
	}
}
