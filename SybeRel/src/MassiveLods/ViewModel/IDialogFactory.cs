using System.Windows;

namespace JalraRia.SybeRel.MassiveLods.ViewModel
{
    /// <summary>
    /// Shows the page's dialogs; for testability.
    /// </summary>
    public interface IDialogFactory
    {
        bool ShowOkMessageBox(string message, string title, MessageBoxImage image);
    }
}
