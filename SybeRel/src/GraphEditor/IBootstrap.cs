using JalraRia.SybeRel.GraphEditor.View;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor
{
    /// <summary>
    /// The editor's view with its view model, as the composition root resolves them.
    /// </summary>
    public interface IBootstrap
    {
        MainControl View { get; }
        MainControlViewModel ViewModel { get; }
    }
}
