using JalraRia.NinjaGUI.Commands;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// Provides a view model binding implementation for a search control.
    /// </summary>
    public class SearchControlViewModel : ObservableObject, ISearchControlViewModel
    {
        /// <summary>
        /// Raised when the selected search result in the control has changed.
        /// </summary>
        public event SearchResultSelectionChangedAction SelectionChanged = delegate {};
        
        /// <summary>
        /// Raised when the results panel has been updated with a new set of results.
        /// </summary>
        public event SearchResultsUpdatedAction ResultsUpdated = delegate {};

        /// <summary>
        /// Raised when the control has requested that it be focused.
        /// </summary>
        public event Action<ISearchControlViewModel> FocusRequested = delegate { };

        #region Bindable Properties

        /// <summary>
        /// The search query entered by the user.
        /// </summary>
        public string Query
        {
            get { return query; }
            set
            {
                query = value;
                OnPropertyChanged("Query");
                OnPropertyChanged("HasQuery");

                // Every change to the query reruns the provider, including the reset to an empty
                // string that ClearResults performs.
                RefreshResults();
            }
        }

        /// <summary>
        /// Whether the user has entered any characters.
        /// </summary>
        public bool HasQuery { get { return Query.Trim().Length > 0; } }

        private int SelectedResultIndexInternal
        {
            get { return selectedResultIndexInternal; }
            // SelectionChanged is raised on every assignment, even when the index does not change,
            // so listeners should read SelectedResultIndex themselves.
            set
            {
                selectedResultIndexInternal = value;
                SelectionChanged();
                OnPropertyChanged("SelectedResultIndex");
            }
        }

        /// <summary>
        /// The search-result index of the selected search result item, starting from 1 (NOT 0).
        /// </summary>
        public int SelectedResultIndex { get { return SelectedResultIndexInternal + 1; } }

        /// <summary>
        /// A collection of search results based on the user query that can be displayed in a list.
        /// </summary>
        public ReadOnlyCollection<ISearchResult> Results { get { return InternalResults.ToList().AsReadOnly(); } }

        /// <summary>
        /// Whether any search results exist for the current user query.
        /// </summary>
        public bool HasResults { get { return InternalResults.Count > 0; } }

        /// <summary>
        /// A command that selects the previous search result.
        /// </summary>
        public ICommand PreviousResultCommand { get; private set; }

        /// <summary>
        /// A command that selects the next search result.
        /// </summary>
        public ICommand NextResultCommand { get; private set; }

        /// <summary>
        /// A command that clears the query and the search results.
        /// </summary>
        public ICommand ClearResultCommand { get; private set; }

        /// <summary>
        /// A command that requests focus for the control.
        /// </summary>
        public ICommand FocusCommand { get; private set; }

        #endregion Bindable Properties

        /// <summary>
        /// Creates a search control view model with a result provider specifying what set of results to search.
        /// </summary>
        public SearchControlViewModel(ISearchResultProvider resultProvider)
        {
            PreviousResultCommand = new RelayCommand(PreviousResultExecuted, PreviousResultCanExecute);
            NextResultCommand = new RelayCommand(NextResultExecuted, NextResultCanExecute);
            ClearResultCommand = new RelayCommand(ClearResultExecuted);
            FocusCommand = new RelayCommand(FocusCommandExecuted);
            
            ResultProvider = resultProvider;
        }

        /// <summary>
        /// Updates the results container based on the result provider's current behaviour.
        /// </summary>
        public void RefreshResults()
        {
            InternalResults = new List<ISearchResult>(ResultProvider.GetResults(Query));
            // The first result is selected as soon as a search produces any, and -1 marks no
            // selection.
            SelectedResultIndexInternal = InternalResults.Count == 0 ? -1 : 0;

            OnPropertyChanged("Results");
            // Raised along with "Results" so bindings to the count refresh as well.
            OnPropertyChanged("Results.Count");
            OnPropertyChanged("HasResults");   
            ResultsUpdated();
        }

        private void ClearResults()
        {
            InternalResults = new List<ISearchResult>();
            // Setting Query calls RefreshResults, which asks the provider again; the empty query
            // gives no results there, and the next line sets the index to -1 a second time.
            Query = String.Empty;
            SelectedResultIndexInternal = -1;

            OnPropertyChanged("Results");
            OnPropertyChanged("Results.Count");
            OnPropertyChanged("HasResults");
            ResultsUpdated();
        }

        private void PreviousResultExecuted()
        {
            --SelectedResultIndexInternal;
        }

        private bool PreviousResultCanExecute()
        {
            // Requires at least two results, and the index never goes below 0.
            return Results.Count > 1 && SelectedResultIndexInternal > 0;
        }

        private void NextResultExecuted()
        {
            ++SelectedResultIndexInternal;
        }

        private bool NextResultCanExecute()
        {
            // Stops on the last result, so the index never exceeds Count - 1.
            return Results.Count > 1 && SelectedResultIndexInternal < Results.Count - 1;
        }

        private void ClearResultExecuted()
        {
            ClearResults();
        }

        private void FocusCommandExecuted()
        {
            FocusRequested(this);
        }

        private string query = String.Empty;
        private int selectedResultIndexInternal = -1;

        private ISearchResultProvider ResultProvider;
        private List<ISearchResult> InternalResults = new List<ISearchResult>();
    }
}
