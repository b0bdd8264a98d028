// Stand-in of the in-house framework NinjaGUI: message box and file dialogs behind an interface,
// and the visual-tree lookup of a parent.
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace JalraRia.NinjaGUI
{
    public interface ISimpleDialogProxy
    {
        MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage image);
        bool? ShowFileSaveDialog(string filterName, string extension, ref string path);
    }

    public class SimpleDialogProxy : ISimpleDialogProxy
    {
        public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, button, image);
        }

        /// <summary>
        /// Starts at path and, when the user saves, sets path to the chosen file.
        /// </summary>
        public bool? ShowFileSaveDialog(string filterName, string extension, ref string path)
        {
            var dialog = new SaveFileDialog
            {
                FileName = path,
                DefaultExt = extension,
                Filter = string.Format("{0} (*.{1})|*.{1}", filterName, extension),
            };
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                path = dialog.FileName;
            }
            return result;
        }
    }

    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T in the visual tree, or null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (T)parent;
        }
    }
}
