/*
 * Drives the main window: it runs a mine of the current world on the miner's dispatcher, turns the
 * returned level list into a tree of view models, and offers saving and exporting after a run
 * ends. Mining options are loaded from the application settings when the view model is built and
 * written back each time Find runs. Bound updates go through RunOnDispatcher to the window
 * dispatcher, while mining and object viewing go to the miner dispatcher. IsMining, HasStarted and
 * HasCompleted form a small state machine whose setters requery the commands, so Find is off
 * during a run and Save and Export turn on once a run ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using JalraRia.NinjaGUI;
using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.Properties;
using JalraRia.SybeRel.SoundBankMiner.Model;
using JalraRia.SybeRel.SoundBankMiner.ViewModel.TreeViewItems;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel
{
	class MainWindow_ViewModel : ObservableObject
	{
		#region Private variables

		IMiner Miner;
		Dispatcher WindowDispatcher;
		Dispatcher MinerDispatcher;
		IUnrealEdProxy UnrealEd;
		/// <summary>
		/// Assigned on the miner dispatcher by MineCurrentWorld and read on the window side by
		/// PopulateResultViewModelsFromModels, SaveCommand_Execute and ExportCommand_Execute; it
		/// stays null until a run returns.
		/// </summary>
		List<ILevelResult> ResultModels;
		ISimpleDialogProxy DialogProxy;

		ILevelResultExporter LevelResultExporter;

		/// <summary>
		/// Writable backing list for Results, which hands the view a read-only wrapper over the
		/// same items; only this class adds or clears entries.
		/// </summary>
		CustomObservableCollection<ResultTreeViewItem_ViewModel> ResultsPrivate;

		bool isMining, hasStarted, hasCompleted;
		string progressDescription;

		#endregion Private variables

		#region Public properties

		public MineOptions MineOptions { get; private set; }

		public ReadOnlyObservableCollection<ResultTreeViewItem_ViewModel> Results { get; private set; }

		public IRequeryableCommand StartMiningCommand { get; private set; }

		public IRequeryableCommand SaveCommand { get; private set; }

		public IRequeryableCommand ExportCommand { get; private set; }

		public bool IsMining
		{
			get
			{
				return isMining;
			}
			// Starting a run sets HasStarted and clears HasCompleted, and ending one sets
			// HasCompleted, whose setter requeries Save and Export. ResultDescription and
			// ResultIconPath are computed from IsMining, so their change notifications are raised
			// here as well.
			private set
			{
				if ( isMining == value )
					return;

				isMining = value;

				if ( isMining )
				{
					HasStarted = true;
					HasCompleted = false;
				}
				else
				{
					HasCompleted = true;
				}

				OnPropertyChanged( "IsMining" );
				OnPropertyChanged( "ResultDescription" );
				OnPropertyChanged( "ResultIconPath" );

				// Makes StartMiningCommand_CanExecute run again so Find is disabled while a run is
				// active and enabled once it ends.
				StartMiningCommand.RequeryCanExecute();
			}
		}

		public bool HasStarted
		{
			get
			{
				return hasStarted;
			}
			private set
			{
				if ( hasStarted == value )
					return;

				hasStarted = value;

				OnPropertyChanged( "HasStarted" );
			}
		}

		public bool HasCompleted
		{
			get
			{
				return hasCompleted;
			}
			private set
			{
				if ( hasCompleted == value )
					return;

				hasCompleted = value;

				OnPropertyChanged( "HasCompleted" );
				
				SaveCommand.RequeryCanExecute();
				ExportCommand.RequeryCanExecute();
			}
		}

		public string ResultDescription
		{
			get
			{
				// Before any run the prompt is shown; after that the text only switches between
				// the running and finished messages.
				if ( !HasStarted )
					return "Click \"Find\" to find the required banks.";

				return IsMining ? "Finding References to Sound Banks" : "Complete";
			}
		}

		public string ProgressDescription
		{
			get
			{
				return progressDescription;
			}
			set
			{
				progressDescription = value;
				OnPropertyChanged( "ProgressDescription" );
			}
		}

		public string ResultIconPath
		{
			get
			{
				return IsMining ? @"Resources\working.ico" : @"Resources\success.ico";
			}
		}

		/// <summary>
		/// The sum of the sizes of the levels whose bank files are all present.
		/// </summary>
		public float TotalSizeInMB
		{
			get
			{
				// Levels reporting -1 (some bank file not found) are left out rather than summed.
				// For example, levels of 3,145,728 and -1 bytes total 3,145,728 bytes, which
				// divides to 3.0 MB. Each read asks every bank node for its file size again.
				return ResultsPrivate.OfType<LevelResultTreeViewItem_ViewModel>().Select( x => x.SizeInBytes ).Where( x => x != -1 ).Sum() / 1024.0f / 1024.0f;
			}
		}

		#endregion Public properties

		#region Construction and Initialisation

		// Called at runtime.
		public MainWindow_ViewModel( IMiner miner, IUnrealEdProxy unrealEd, Dispatcher windowDispatcher, Dispatcher minerDispatcher )
			: this( miner, unrealEd, windowDispatcher, minerDispatcher, new SimpleDialogProxy(), new LevelResultExporter( unrealEd ) )
		{
		}

		/// <summary>
		/// Lets the dialog proxy and exporter be supplied directly; the public constructor passes
		/// SimpleDialogProxy and a LevelResultExporter. Either dispatcher may be null, in which
		/// case its handler is not hooked and RunOnDispatcher runs work inline.
		/// </summary>
		internal MainWindow_ViewModel( IMiner miner, IUnrealEdProxy unrealEd, Dispatcher windowDispatcher, Dispatcher minerDispatcher, ISimpleDialogProxy dialogProxy, ILevelResultExporter levelResultExporter )
		{
			if ( miner == null || unrealEd == null || dialogProxy == null )
				throw new ArgumentNullException();

			// An empty or whitespace setting gives a default MineOptions; otherwise the stored XML
			// is deserialised.
			MineOptions = ReadMineOptionsFromString( Settings.Default.SoundBankMiner_MineOptions );

			Miner = miner;
			Miner.ProgressChanged += Miner_ProgressChanged;
			UnrealEd = unrealEd;

			WindowDispatcher = windowDispatcher;
			if ( WindowDispatcher != null )
				WindowDispatcher.UnhandledException += WindowDispatcher_UnhandledException;

			MinerDispatcher = minerDispatcher;
			if ( MinerDispatcher != null )
				MinerDispatcher.UnhandledException += MinerDispatcher_UnhandledException;

			ResultsPrivate = new CustomObservableCollection<ResultTreeViewItem_ViewModel>();
			Results = new ReadOnlyObservableCollection<ResultTreeViewItem_ViewModel>( ResultsPrivate );

			DialogProxy = dialogProxy;
			LevelResultExporter = levelResultExporter;

			// Must stay last in the constructor path that touches state: the IsMining and
			// HasCompleted setters call RequeryCanExecute on these commands.
			CreateCommands();
		}

		void CreateCommands()
		{
			StartMiningCommand = new RelayCommand( StartMiningCommand_Execute, StartMiningCommand_CanExecute );
			SaveCommand = new RelayCommand( SaveCommand_Execute, SaveCommand_CanExecute );
			ExportCommand = new RelayCommand( ExportCommand_Execute, ExportCommand_CanExecute );
		}

		void WindowDispatcher_UnhandledException( object sender, DispatcherUnhandledExceptionEventArgs e )
		{
			// Marking the exception handled keeps the window's dispatcher running after the error
			// is reported.
			e.Handled = true;
			ErrorUtils.ReportError( e.Exception );
		}

		void MinerDispatcher_UnhandledException( object sender, DispatcherUnhandledExceptionEventArgs e )
		{
			e.Handled = true;
			ErrorUtils.ReportError( e.Exception );

			// A run that threw has ended, so Find can be run again.
			RunOnDispatcher( WindowDispatcher, () =>
			{
				IsMining = false;
			} );
		}

		delegate void RunOnDispatcherDelegate();

		/// <summary>
		/// Runs toRun at once when there is no dispatcher or the caller is already on its thread;
		/// otherwise queues it with BeginInvoke, so the caller returns without waiting for it.
		/// </summary>
		void RunOnDispatcher( Dispatcher dispatcher, RunOnDispatcherDelegate toRun )
		{
			if ( dispatcher == null || dispatcher.CheckAccess() )
			{
				toRun();
				return;
			}

			dispatcher.BeginInvoke( toRun );
		}

		void Miner_ProgressChanged( string message )
		{
			// Progress may be raised on the miner's thread, so the text is moved to the window
			// dispatcher before the bound property changes.
			RunOnDispatcher( WindowDispatcher, () =>
			{
				ProgressDescription = message;
			} );
		}

		MineOptions ReadMineOptionsFromString( string text )
		{
			if ( string.IsNullOrWhiteSpace( text ) )
				return new MineOptions();

			using ( var stringReader = new StringReader( text ) )
			using ( var xmlTextReader = new XmlTextReader( stringReader ) )
			{
				var dataContractSerializer = new DataContractSerializer( typeof( MineOptions ) );
				// Uses the same DataContractSerializer type as WriteMineOptionsToString, so saved
				// settings read back into the same shape.
				return dataContractSerializer.ReadObject( xmlTextReader ) as MineOptions;
			}
		}

		string WriteMineOptionsToString()
		{
			string result;

			using ( var stringWriter = new StringWriter() )
			{
				// The XML writer is disposed before stringWriter is read so all of its output has
				// reached the string.
				using ( var xmlTextWriter = new XmlTextWriter( stringWriter ) )
				{
					var dataContractSerializer = new DataContractSerializer( typeof( MineOptions ) );
					dataContractSerializer.WriteObject( xmlTextWriter, MineOptions );
				}

				result = stringWriter.ToString();
			}

			return result;
		}

		#endregion

		#region StartMiningCommand

		void StartMiningCommand_Execute()
		{
			// Options are stored before mining so the next session reloads the choices used for
			// this run.
			Settings.Default[ "SoundBankMiner_MineOptions" ] = WriteMineOptionsToString();
			Settings.Default.Save();

			MineCurrentWorld();
		}

		bool StartMiningCommand_CanExecute()
		{
			return !IsMining;
		}

		void MineCurrentWorld()
		{
			// Old results are cleared and IsMining is set on the calling thread before any work is
			// queued, so Find is disabled straight away.
			ResultsPrivate.Clear();
			IsMining = true;

			RunOnDispatcher( MinerDispatcher, () =>
			{
				// Runs on the miner dispatcher; sorting by Name makes the tree list levels in name
				// order.
				ResultModels = Miner.MineCurrentWorld( MineOptions );
				ResultModels.Sort( ( lr1, lr2 ) => lr1.Name.CompareTo( lr2.Name ) );

				// Building the tree and ending the run change bound collections and properties, so
				// both go back to the window dispatcher, in this order so results are present when
				// HasCompleted enables Save and Export.
				RunOnDispatcher( WindowDispatcher, () =>
				{
					PopulateResultViewModelsFromModels();
					IsMining = false;
				} );
			} );
		}

		/// <summary>
		/// Builds level, sound bank, sound event and referencer nodes, innermost first, because
		/// each node takes its finished child list in its constructor. Every referencer node's
		/// properties request is hooked to ReferencerViewModel_ViewPropertiesRequested.
		/// </summary>
		void PopulateResultViewModelsFromModels()
		{
			foreach ( var levelResult in ResultModels )
			{
				var levelResultViewModelChildren = new List<ResultTreeViewItem_ViewModel>();

				foreach ( var soundBankResult in levelResult.GetRequiredSoundBanks( UnrealEd ) )
				{
					var soundBankResultViewModelChildren = new List<ResultTreeViewItem_ViewModel>();

					foreach ( var soundEventResult in soundBankResult.RequiredSoundEvents )
					{
						var soundEventResultViewModelChildren = new List<ResultTreeViewItem_ViewModel>();

						foreach ( var referencerInfo in soundEventResult.Referencers )
						{
							var referencerViewModel = new UObjectResultTreeViewItem_ViewModel( referencerInfo );
							referencerViewModel.ViewPropertiesRequested += ReferencerViewModel_ViewPropertiesRequested;
							soundEventResultViewModelChildren.Add( referencerViewModel );
						}

						var soundEventResultViewModel = new SoundEventResultTreeViewItem_ViewModel( soundEventResult.Name, soundEventResultViewModelChildren );
						soundBankResultViewModelChildren.Add( soundEventResultViewModel );
					}

					var soundBankResultViewModel = new SoundBankResultTreeViewItem_ViewModel( soundBankResult.Name, soundBankResultViewModelChildren );
					levelResultViewModelChildren.Add( soundBankResultViewModel );
				}

				var levelResultViewModel = new LevelResultTreeViewItem_ViewModel( levelResult.Name, levelResultViewModelChildren );
				ResultsPrivate.Add( levelResultViewModel );
			}

			// TotalSizeInMB is computed rather than stored, so it is announced once the whole tree
			// is in place.
			OnPropertyChanged( "TotalSizeInMB" );
		}

		void ReferencerViewModel_ViewPropertiesRequested( ResultTreeViewItem_ViewModel referencerViewModel )
		{
			// Opening the object in the editor goes through the miner dispatcher, the same one
			// that runs mining.
			RunOnDispatcher( MinerDispatcher, () =>
			{
				UnrealEd.ViewObject( referencerViewModel.Name );
			} );
		}

		#endregion

		#region SaveCommand

		void SaveCommand_Execute()
		{
			// Saves the last run's models, not the view model tree, then confirms with a message
			// box.
			Miner.SaveResults( ResultModels );
			DialogProxy.ShowMessageBox( "Results saved successfully.", "UnrealEd", MessageBoxButton.OK, MessageBoxImage.Information );
		}

		bool SaveCommand_CanExecute()
		{
			return HasCompleted;
		}

		#endregion SaveCommand

		#region ExportCommand

		void ExportCommand_Execute()
		{
			string savePath = string.Empty;
			// Export runs only when the dialog returns exactly true; savePath starts empty and is
			// filled in by the dialog.
			if ( DialogProxy.ShowFileSaveDialog( "Tab files", "tab", ref savePath ) != true )
				return;

			LevelResultExporter.Export( ResultModels, savePath );
		}

		bool ExportCommand_CanExecute()
		{
			return HasCompleted;
		}

		#endregion ExportCommand
	}
}
