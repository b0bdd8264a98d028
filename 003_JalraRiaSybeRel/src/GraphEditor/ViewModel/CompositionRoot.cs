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
        /// Set by RegisterEditor but never read in this class.
        /// </summary>
        private IEditor CurrentEditorScope { get; set; }
        public StandardKernel NinjectKernel { get; private set; }

        public void RegisterEditor(IEditor editor)
        {
            this.CurrentEditorScope = editor;
        }

        public IBootstrap ResolveBootstrap()
        {
            // NinjectKernel is never assigned here, so this and Dispose rely on it being set
            // elsewhere before use.
            return this.NinjectKernel.Get<IBootstrap>();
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
