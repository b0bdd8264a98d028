/*
 * Shows a modal Yes/No question asking to remove the selected notify events, and returns true only
 * when the user picks Yes.
 */
using System.Windows;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public static class Utils
    {
        public static bool UserConfirmRemoveNotifies()
        {
            string warning = "Are you sure you want to remove the selected notify events?";
            return (MessageBox.Show(warning, "Remove?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
        }
    }
}
