using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using JalraRia.NinjaGUI.Commands;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Expose public properties befitting a MainControl view model.
	/// </summary>
	public class MainControlViewModel : ObservableObject, IMainControlViewModel
	{
		/// <summary>
		/// Construct a MainControlViewModel.
		/// </summary>
		public MainControlViewModel()
		{
		}

		/// <summary>
		/// Construct a MainControlViewModel.
		/// </summary>
		public MainControlViewModel(IEditorViewModel editorViewModel, ITransactionStack transactionStack, IViewModelFactory viewModelFactory)
		{
			EditorViewModel = editorViewModel;
			TransactionStack = transactionStack;
			ViewModelFactory = viewModelFactory;
		}

		/// <summary>
		/// Graph view model accessor.
		/// </summary>
		public IGraphViewModel GraphViewModel
		{
			get
			{
				if ( graphViewModel == null )
				{
					// Fetched lazily on first access because the editor view model may not have
					// its graph ready at construction; the group event handlers are attached only
					// once, when the backing field is first filled with a graph view model.
					graphViewModel = EditorViewModel.GraphViewModel;
					if ( graphViewModel != null )
					{
						graphViewModel.GroupCollapsed += GraphViewModel_GroupCollapsedOrExpanded;
						graphViewModel.GroupExpanded += GraphViewModel_GroupCollapsedOrExpanded;
					}
				}

				return graphViewModel;
			}
		}

		/// <summary>
		/// Transaction stack accessor.
		/// </summary>
		public ITransactionStack TransactionStack
		{
			get;
			private set;
		}

		/// <summary>
		/// Editor view model accessor.
		/// </summary>
		public IEditorViewModel EditorViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Search control view model accessor.
		/// </summary>
		public ISearchControlViewModel SearchControlViewModel
		{
			get
			{
				if ( searchControlViewModel == null )
				{
					// Created on first use so it binds to the same graph view model the group
					// handlers hang off; the handlers are wired once here, alongside creation.
					searchControlViewModel = ViewModelFactory.CreateSearchControlViewModel( GraphViewModel );
					searchControlViewModel.ResultsUpdated += SearchControlViewModel_ResultsUpdated;
					searchControlViewModel.SelectionChanged += SearchControlViewModel_SelectionChanged;
				}

				return searchControlViewModel;
			}
		}

		#region Transaction stack

		/// <summary>
		/// undo command interface.
		/// </summary>
		public ICommand UndoCommand
		{
			get
			{
				if ( undoCommand == null )
				{
					undoCommand = new RelayCommand( Undo, CanUndo );
				}

				return undoCommand;
			}
		}

		/// <summary>
		/// Get the pending undo description.
		/// </summary>
		public string PendingUndoDescription
		{
			get
			{
				if ( TransactionStack.PendingUndoTransaction == null )
				{
					return string.Empty;
				}

				return TransactionStack.PendingUndoTransaction.Description;
			}
		}

		private void Undo()
		{
			if ( CanUndo() )
			{
				TransactionStack.Undo();
			}
		}

		private bool CanUndo()
		{
			return TransactionStack.CanUndo;
		}

		/// <summary>
		/// Redo command interface.
		/// </summary>
		public ICommand RedoCommand
		{
			get
			{
				if ( redoCommand == null )
				{
					redoCommand = new RelayCommand( Redo, CanRedo );
				}

				return redoCommand;
			}
		}

		/// <summary>
		/// Get the pending redo description.
		/// </summary>
		public string PendingRedoDescription
		{
			get
			{
				if ( TransactionStack.PendingRedoTransaction == null )
				{
					return string.Empty;
				}

				return TransactionStack.PendingRedoTransaction.Description;
			}
		}

		private void Redo()
		{
			if ( CanRedo() )
			{
				TransactionStack.Redo();
			}
		}

		private bool CanRedo()
		{
			return TransactionStack.CanRedo;
		}

		/// <summary>
		/// Get a null object from the internal binding members, useful for disabling graph bindings in the search control and for detaching the search control's
		/// result list from the backing view model search results.
		/// </summary>
		public object NullObject
		{
			get
			{
				return null;
			}
		}

		#endregion Transaction stack

		#region Search control

		private void SearchControlViewModel_ResultsUpdated()
		{
			// Lazily evaluated, so each Contains below re-enumerates Results; results whose
			// UserData is not a node view model become null entries and match nothing.
			IEnumerable<INodeViewModel> results = SearchControlViewModel.Results.Select( result => result.UserData as INodeViewModel );

			foreach ( INodeViewModel vertex in EditorViewModel.GraphViewModel.Vertices )
			{
				// Every vertex is rewritten, so vertices dropped from the results lose their mark
				// rather than keeping a stale one.
				vertex.IsSearchResult = results.Contains( vertex );
			}
		}

		private void SearchControlViewModel_SelectionChanged()
		{
			// always clear the selection
			EditorViewModel.GraphViewModel.ClearSelection();

			// if the selected result index is the sentinel, reset selection entirely
			if ( SearchControlViewModel.SelectedResultIndex == 0 )
			{
				// Index 0 stands for "no result" while Results is zero-based, so result i sits at
				// SelectedResultIndex i + 1; e.g. index 3 picks Results[2].
				return;
			}

			// select the result by reverse-lookup in the vertices
			ISearchResult result = SearchControlViewModel.Results[SearchControlViewModel.SelectedResultIndex - 1];
			foreach ( INodeViewModel vertex in EditorViewModel.GraphViewModel.Vertices )
			{
				if ( vertex.Equals( result.UserData ) )
				{
					// Passing false adds to the selection without clearing it again, since
					// ClearSelection above already did.
					vertex.Select( false );
				}
			}
		}

		#endregion Search control

		private void GraphViewModel_GroupCollapsedOrExpanded( IGroupViewModel groupViewModel )
		{
			// Collapsing or expanding hides or shows nodes, so the search results are recomputed
			// to match what is visible.
			SearchControlViewModel.RefreshResults();
		}

		/// <summary>
		/// Backing instance for the GraphViewModel property.
		/// </summary>
		private IGraphViewModel graphViewModel;

		/// <summary>
		/// Backing instance for commands.
		/// </summary>
		private ICommand undoCommand;
		private ICommand redoCommand;

		/// <summary>
		/// Backing instance for the search control view model.
		/// </summary>
		private ISearchControlViewModel searchControlViewModel;

		/// <summary>
		/// Reference to the view model factory, gets injected at construction time.
		/// </summary>
		private IViewModelFactory ViewModelFactory;
	}
}
