/*
 * Holds the view model of the graph being edited and exposes select, copy, paste and paste-onto
 * commands for the view to bind. SetGraph builds the graph view model through the factory, and the
 * commands work on whichever graph was set last. Copying serializes the selected model objects,
 * plus the links between them, into the clipboard proxy. Pasting reads those bytes back through
 * the graph's transaction executor and then selects what was pasted. Each command object is
 * created on first access and reused after that.
 */
namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using JalraRia.NinjaGUI.Commands;

    using JalraRia.SybeRel.GraphEditor.Model;

    public class EditorViewModel : ObservableObject, IEditorViewModel
    {
        private IClipboardProxy ClipboardProxy;

        private IGraphViewModel graphViewModel;
        private ICommand selectCommand;
        private ICommand copySelectedCommand;
        private ICommand pasteCommand;
        private ICommand pasteOntoCommand;

        public EditorViewModel(IEditor editorModel, IViewModelFactory viewModelFactory, IClipboardProxy clipboardProxy)
        {
            this.EditorModel = editorModel;
            this.ViewModelFactory = viewModelFactory;
            this.ClipboardProxy = clipboardProxy;
        }

        public IEditor EditorModel { get; private set; }
        public IViewModelFactory ViewModelFactory { get; private set; }

        public IGraphViewModel GraphViewModel
        {
            get
            {
                return this.graphViewModel;
            }
            private set
            {
                this.graphViewModel = value;
                // Raising the change notification lets bindings to GraphViewModel pick up a newly
                // set graph.
                OnPropertyChanged("GraphViewModel");
            }
        }

        public IGraphViewModel SetGraph(IGraph graphModel)
        {
            IGraphViewModel graphViewModel = this.ViewModelFactory.CreateGraphViewModel(graphModel);
            this.GraphViewModel = graphViewModel;

            return graphViewModel;
        }

        #region Commands

        public ICommand SelectCommand
        {
            get
            {
                // The command is created once and cached, so every read of the property returns
                // the same object.
                if (this.selectCommand == null)
                {
                    this.selectCommand = new RelayCommand<IInteractableObject>(this.Select);
                }

                return this.selectCommand;
            }
        }

        private void Select(object param)
        {
            // The parameter must be an IInteractableObject; any other type makes the cast throw.
            this.graphViewModel.Select((IInteractableObject)param);
        }

        public ICommand CopySelectedCommand
        {
            get
            {
                if (this.copySelectedCommand == null)
                {
                    this.copySelectedCommand = new RelayCommand(this.CopySelected, this.CanCopySelected);
                }

                return this.copySelectedCommand;
            }
        }

        private void CopySelected()
        {
            var graphObjects = this.GraphViewModel.SelectedObjects.SelectMany(x => x.GraphObjectModels).ToList();      //Materialize the selection so it isn't affected by lazy evaluation
            if (graphObjects.Count == 0)
            {
                return;
            }

            //Include the links of the copied nodes whose targets are also copied (or are dummies)
            List<INode> nodes = graphObjects.OfType<INode>().ToList();
            // Example: with nodes A and B selected, where A links to B and to an unselected C,
            // only the link from A to B is added, unless C is a dummy.
            foreach (INode node in nodes)
            {
                //Skip any links that refer to nodes not included, as they would no longer be valid
                var linksThatShouldBeIncluded = node.Links.Where(x => x.Target.IsDummy || graphObjects.Contains(x.Target));
                graphObjects.AddUnique(linksThatShouldBeIncluded.Cast<IGraphObject>());
            }

            // The serializer comes from the editor model on each copy, and the proxy stores its
            // own copy of the resulting bytes.
            this.ClipboardProxy.Data = this.EditorModel.CreateGraphObjectSerializer().Serialize(graphObjects).ToList();
        }

        private bool CanCopySelected()
        {
            // Mirrors CopySelected: a selection whose objects carry no model objects leaves
            // nothing to copy, so the command is disabled.
            if (this.GraphViewModel != null && this.GraphViewModel.SelectedObjects.Count() > 0)
            {
                if (this.GraphViewModel.SelectedObjects.SelectMany(x => x.GraphObjectModels).Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public ICommand PasteCommand
        {
            get
            {
                if (this.pasteCommand == null)
                {
                    this.pasteCommand = new RelayCommand(this.Paste, this.CanPaste);
                }

                return this.pasteCommand;
            }
        }

        private void Paste()
        {
            // The graph view model's own transaction executor performs the paste, and the list of
            // pasted objects it returns drives the selection.
            var pastedGraphObjects = this.GraphViewModel.TransactionExecutor.PasteGraphObjects(
                this.GraphViewModel.GraphModel,
                this.EditorModel.CreateGraphObjectSerializer(),
                this.ClipboardProxy.Data);

            this.SelectPastedGraphObjects(pastedGraphObjects);
        }

        private void SelectPastedGraphObjects(List<IGraphObject> pastedGraphObjects)
        {
            var pastedGraphObjectsInView = new List<IInteractableObject>();
            // Each pasted node must already have a vertex holding it once the transaction has run,
            // or First throws; the same holds for pasted links and edges.
            foreach (var pastedNode in pastedGraphObjects.OfType<INode>())
            {
                pastedGraphObjectsInView.Add(this.GraphViewModel.Vertices.First(x => x.GraphObjectModels.Contains(pastedNode)));
            }

            foreach (var pastedLink in pastedGraphObjects.OfType<ILink>())
            {
                pastedGraphObjectsInView.Add(this.GraphViewModel.Edges.First(x => x.GraphObjectModels.Contains(pastedLink)));
            }

            // The old selection is cleared only when a pasted object was found in the view, so an
            // empty paste leaves the selection as it was.
            if (pastedGraphObjectsInView.Count > 0)
            {
                this.GraphViewModel.ClearSelection();
                pastedGraphObjectsInView.ForEach(x => x.Select(false));
            }
        }

        private bool CanPaste()
        {
            // Only the presence of data is checked here; the bytes are not validated.
            return this.ClipboardProxy.HasData;
        }

        public ICommand PasteOntoCommand
        {
            get
            {
                if (this.pasteOntoCommand == null)
                {
                    this.pasteOntoCommand = new RelayCommand(this.PasteOnto, this.CanPasteOnto);
                }

                return this.pasteOntoCommand;
            }
        }

        private void PasteOnto()
        {
            // CanPasteOnto ensures exactly one selected object with a model object; only its first
            // model object is the paste target.
            IGraphObject graphObject = this.GraphViewModel.SelectedObjects[0].GraphObjectModels.First();
            
            // Unlike Paste, nothing is returned and the selection is left unchanged.
            this.GraphViewModel.TransactionExecutor.PasteOntoGraphObject(
                this.GraphViewModel.GraphModel,
                this.EditorModel.CreateGraphObjectSerializer(),
                this.ClipboardProxy.Data,
                graphObject);
        }

        private bool CanPasteOnto()
        {
            // Paste-onto needs exactly one target, so zero or several selected objects, or one with
            // no model object, disable it.
            return this.ClipboardProxy.HasData && this.GraphViewModel.SelectedObjects.Count == 1 && this.GraphViewModel.SelectedObjects[0].GraphObjectModels.Any();
        }

        #endregion
    }
}
