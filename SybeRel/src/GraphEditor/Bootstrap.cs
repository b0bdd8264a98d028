using JalraRia.SybeRel.GraphEditor.ViewModel;
using JalraRia.SybeRel.GraphEditor.View;

namespace JalraRia.SybeRel.GraphEditor
{
    /// <summary>
    /// This just helps group dependencies together and it's only valid parameters in Ninject InTransientScope
    /// </summary>
    public class Bootstrap : IBootstrap
    {
        public Bootstrap(MainControl view, MainControlViewModel viewModel)
        {
            View = view;
            ViewModel = viewModel;
        }

        public MainControl View { get; private set; }
        public MainControlViewModel ViewModel { get; private set; }
    }
}
