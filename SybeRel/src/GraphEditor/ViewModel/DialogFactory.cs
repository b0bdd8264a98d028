/*
 * Shows the editor's modal dialogs and turns each result into a bool. The delete warning counts a
 * null dialog result as refusal, and the message box returns true only for OK.
 */
namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    using System.Collections.Generic;
    using System.Windows;

    using JalraRia.SybeRel.GraphEditor.Model;
    using JalraRia.SybeRel.GraphEditor.View;

    public class DialogFactory : IDialogFactory
    {
        public bool ShowDeleteNodesWarning(Dictionary<INode, string> nodesAndInfo)
        {
            var dialog = new DeleteNodesWarningDialog(nodesAndInfo);
            return dialog.ShowDialog() ?? false;
        }

        public bool ShowOkMessageBox(string message, string title, MessageBoxImage image)
        {
            return MessageBox.Show(message, title, MessageBoxButton.OK, image) == MessageBoxResult.OK;
        }
    }
}
