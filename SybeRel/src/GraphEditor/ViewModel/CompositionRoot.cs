namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    using System;

    using Ninject;

    using JalraRia.SybeRel.GraphEditor.Model;
    using JalraRia.SybeRel.GraphEditor.View;
    using JalraRia.SybeRel.GraphEditor.Transactions;
    using JalraRia.NinjaGUI.Transactions;

    public class CompositionRoot : IDisposable
    {
        /// <summary>
        /// Set by RegisterEditor; the scope of the editor's bindings, so each registered editor
        /// gets its own view, view models and transaction stack.
        /// </summary>
        private IEditor CurrentEditorScope { get; set; }
        public StandardKernel NinjectKernel { get; private set; }

        public CompositionRoot()
        {
            this.NinjectKernel = new StandardKernel();

            this.BindInEditorScope<MainControl, MainControl>();
            this.BindInEditorScope<IDialogFactory, DialogFactory>();
            this.BindInEditorScope<ITransactionExecutor, TransactionExecutor>();
            this.BindInEditorScope<ITransactionStack, TransactionStack>();
            this.BindInEditorScope<MainControlViewModel, MainControlViewModel>();
            this.BindInEditorScope<IViewModelFactory, ViewModelFactory>();
            this.BindInEditorScope<IEditorViewModel, EditorViewModel>();
            this.BindInEditorScope<INodeTypeFactory, NodeTypeFactory>();
            this.BindInEditorScope<IInputProvider, InputProvider>();
            this.BindInEditorScope<INodeGrouper, NodeGrouper>();

            // The clipboard is shared, so objects copied in one editor can be pasted in another.
            this.NinjectKernel.Bind<IClipboardProxy>().To<ClipboardProxy>().InSingletonScope();
            this.NinjectKernel.Bind<ClipboardProxy>().ToSelf().InSingletonScope();

            this.NinjectKernel.Bind<IBootstrap>().To<Bootstrap>();
            this.NinjectKernel.Bind<Bootstrap>().ToSelf();
        }

        public void RegisterEditor(IEditor editor)
        {
            this.CurrentEditorScope = editor;
            // The editor registered last replaces the one before, so one binding answers IEditor.
            this.NinjectKernel.Unbind<IEditor>();
            this.NinjectKernel.Bind<IEditor>().ToConstant(editor);
        }

        /// <summary>
        /// Resolves the view and view model of the editor registered last.
        /// </summary>
        public IBootstrap ResolveBootstrap()
        {
            return this.NinjectKernel.Get<IBootstrap>();
        }

        /// <summary>
        /// Binds the service and its implementation to one instance per registered editor; a service
        /// that is its own implementation is bound once.
        /// </summary>
        private void BindInEditorScope<TService, TImplementation>() where TImplementation : TService
        {
            this.NinjectKernel.Bind<TService>().To<TImplementation>().InScope(x => this.CurrentEditorScope);
            if (typeof(TService) != typeof(TImplementation))
                this.NinjectKernel.Bind<TImplementation>().ToSelf().InScope(x => this.CurrentEditorScope);
        }

        /// <summary>
        /// Removes the editor bindings before disposing the kernel, so nothing can resolve them
        /// during teardown.
        /// </summary>
        public void Dispose()
        {
            this.NinjectKernel.Unbind<IEditor>();
            this.NinjectKernel.Unbind<MainControl>();
            this.NinjectKernel.Unbind<DialogFactory>();
            this.NinjectKernel.Unbind<TransactionExecutor>();
            this.NinjectKernel.Unbind<TransactionStack>();
            this.NinjectKernel.Unbind<MainControlViewModel>();
            this.NinjectKernel.Unbind<Bootstrap>();
            this.NinjectKernel.Unbind<ViewModelFactory>();
            this.NinjectKernel.Unbind<EditorViewModel>();
            this.NinjectKernel.Unbind<GraphViewModel>();
            this.NinjectKernel.Unbind<SelectionBoxViewModel>();
            this.NinjectKernel.Unbind<NodeTypeFactory>();
            this.NinjectKernel.Unbind<InputProvider>();
            this.NinjectKernel.Unbind<ClipboardProxy>();
            this.NinjectKernel.Unbind<NodeSearchResultProvider>();
            this.NinjectKernel.Unbind<NodeGrouper>();

            this.NinjectKernel.Dispose();
        }
    }
}
