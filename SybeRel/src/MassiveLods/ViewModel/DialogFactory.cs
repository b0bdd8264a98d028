/*
 * Shows a blocking WPF message box with only an OK button and reports whether the user answered
 * OK.
 */
using System.Windows;

namespace JalraRia.SybeRel.MassiveLods.ViewModel
{
    public class DialogFactory : IDialogFactory
    {
        public bool ShowOkMessageBox(string message, string title, MessageBoxImage image)
        {
            return (MessageBox.Show(message, title, MessageBoxButton.OK, image) == MessageBoxResult.OK);
        }
    }
}
