/*
 * Builds the sound bank miner's main window and attaches a MainWindow_ViewModel as its data
 * context. The constructor rejects a null miner, miner dispatcher or editor proxy and keeps them
 * until CreateWindow, the base launcher's override point, needs them.
 */
using System;
using JalraRia.NinjaGUI.Windows;
using JalraRia.SybeRel.SoundBankMiner.Model;
using JalraRia.SybeRel.SoundBankMiner.ViewModel;

namespace JalraRia.SybeRel.SoundBankMiner.View
{
	class AsyncMainWindowLauncher : AsyncWindowLauncher
	{
		IMiner Miner;
		System.Windows.Threading.Dispatcher MinerDispatcher;
		IUnrealEdProxy UnrealEd;

		public MainWindow MainWindow
		{
			get
			{
				return Window as MainWindow;
			}
		}

		public AsyncMainWindowLauncher( double x, double y, double width, double height, IMiner miner, System.Windows.Threading.Dispatcher minerDispatcher, IUnrealEdProxy unrealEd )
			: base( x, y, width, height )
		{
			if ( miner == null || minerDispatcher == null || unrealEd == null )
				throw new ArgumentNullException();

			Miner = miner;
			MinerDispatcher = minerDispatcher;
			UnrealEd = unrealEd;
		}

		protected override void CreateWindow()
		{
			base.CreateWindow();

			Window = new MainWindow();
			// The view model is built after the window so it can take Window.Dispatcher, to which
			// it sends UI updates, while mining work goes to MinerDispatcher.
			var windowViewModel = new MainWindow_ViewModel( Miner, UnrealEd, Window.Dispatcher, MinerDispatcher );

			Window.DataContext = windowViewModel;
		}
	}
}
