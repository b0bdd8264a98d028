using System.Windows.Threading;
using JalraRia.SybeRel.SoundBankMiner.Model;
using JalraRia.SybeRel.SoundBankMiner.View;

namespace JalraRia.SybeRel.SoundBankMiner
{
	/// <summary>
	/// Opens the sound bank miner window on its own thread, and closes it.
	/// </summary>
	public static class MainWindowBootstrap
	{
		static AsyncMainWindowLauncher Launcher;

		/// <summary>
		/// Called on the editor's thread: its dispatcher becomes the miner dispatcher, so mining
		/// and object viewing run where the editor's objects live. A window that is open already
		/// is closed first.
		/// </summary>
		public static void Show( IMiner miner, IUnrealEdProxy unrealEd )
		{
			Shutdown();

			Launcher = new AsyncMainWindowLauncher( 100, 100, 500, 700, miner, Dispatcher.CurrentDispatcher, unrealEd );
			Launcher.Launch();
		}

		public static void Shutdown()
		{
			if ( Launcher == null )
				return;

			Launcher.Close();
			Launcher = null;
		}
	}
}
